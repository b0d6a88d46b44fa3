using TorriRa.Common;

namespace TorriRa.UI
{
    /// <summary>
    /// Names the designer shows for repository element types whose RDL name differs from the
    /// designer's wording (a DataSet is a query, a DataSource a connection).
    /// </summary>
    internal static class UITags
    {
        public static string Query
        {
            get { return CommonResources.GetString("Designer.Query"); }
        }

        public static string Connection
        {
            get { return CommonResources.GetString("Designer.Connection"); }
        }
    }
}
