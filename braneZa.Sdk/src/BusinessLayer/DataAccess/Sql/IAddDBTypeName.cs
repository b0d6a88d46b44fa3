/*
 * Two small contracts: one exposes a settable DbParameterCollection, the other a single settable
 * DbParameter.
 */
namespace TorriRa.BusinessLayer.DataAccess.Sql
{
    public interface IHasDbParameters
    {
        System.Data.Common.DbParameterCollection Parameters { get; set; }
    }

    public interface IHasParameterValue
    {
        System.Data.Common.DbParameter Parameter { get; set; }
    }
}
