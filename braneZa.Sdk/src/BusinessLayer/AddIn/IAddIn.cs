/*
 * Defines a loadable add-in: identity and assembly details, Save and Delete calls, per-report
 * UserControls, and a template list.
 */
using System;
using TorriRa.RDL;
using System.Windows.Forms;

namespace TorriRa.BusinessLayer.AddIn
{
    public interface IAddIn
    {
        Guid Guid { get; }
        string Name { get; }
        string Description { get; }
        string AssemblyName { get; }

        void Save();
        void Delete();

        UserControl[] GetAddInControls(TorriRa.RDL.Report report);
        IAddInTemplates GetTemplates();
    }
}
