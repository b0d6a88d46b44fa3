/*
 * Reads one RDL Class element from XML and writes it back. The constructor takes ClassName and
 * InstanceName from the element's children and hands any other child to the base's
 * ProcessUnknownElement. Each missing value is passed to RDLExceptionHelper. WritePropertyRDL
 * writes both values inside the Class tag that ReportLink.WriteRdl opens.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Class element: a .NET class the report creates an instance of under InstanceName,
    /// for use in expressions as Code.InstanceName.
    /// </summary>
    [Serializable]
    public sealed class ReportClass : ReportLink
    {
        private string _ClassName;
        private string _InstanceName;

        internal ReportClass(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Comments, text and whitespace nodes are skipped, so only elements are matched by
                // name.
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "ClassName":
                        // Trimmed, so whitespace around the value in the XML is not kept.
                        _ClassName = xNodeLoop.InnerText.Trim();
                        break;
                    case "InstanceName":
                        _InstanceName = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
            // These checks run after the loop, so the order of the two children does not matter. A
            // child given twice keeps its last value.
            if (_ClassName == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("ClassName", this.GetType().Name);
            if (_InstanceName == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("InstanceName", this.GetType().Name);
        }

        public string ClassName
        {
            get { return _ClassName; }
        }

        public string InstanceName
        {
            get { return _InstanceName; }
        }

        public override string GetTag()
        {
            return RDLTags.Class;
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString(RDLTags.ClassName, _ClassName);
            rdlWriter.WriteElementString(RDLTags.InstanceName, _InstanceName);
        }
    }
}
