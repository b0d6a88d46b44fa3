using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorriRa.Repository
{
    /// <summary>
    /// The parameters of a repository query, in the order they were added.
    /// </summary>
    [CollectionDataContract(Namespace = "http://TorriRa.Repository", ItemName = "Parameter")]
    public class Parameters : List<Parameter>, IParameters
    {
        public Parameter Add(string name, object value)
        {
            Parameter parameter = new Parameter(name, value);
            Add(parameter);
            return parameter;
        }
    }
}
