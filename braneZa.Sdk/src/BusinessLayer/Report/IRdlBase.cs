/*
 * Base RDL contract: raises PropertyChanged, supplies a tag string, and writes itself to an
 * XmlTextWriter.
 */
using System.Xml;
using System.ComponentModel;


namespace TorriRa.BusinessLayer.Report
{
    public interface IRdlBase : INotifyPropertyChanged
    {
        string GetTag();
        void WriteRdl(XmlTextWriter writer);
    }
}
