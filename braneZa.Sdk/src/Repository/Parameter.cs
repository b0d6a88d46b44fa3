using System.Runtime.Serialization;

namespace TorriRa.Repository
{
    /// <summary>
    /// A named value bound to a token of a repository query; it travels with the query to other
    /// peers.
    /// </summary>
    [DataContract(Namespace = "http://TorriRa.Repository")]
    public class Parameter
    {
        [DataMember(Name = "Name", IsRequired = true)]
        private string _parameterName;
        [DataMember(Name = "Value", IsRequired = false)]
        private object _value;

        public Parameter(string parameterName, object value)
        {
            _parameterName = parameterName;
            _value = value;
        }

        public string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
