/*
 * Cloneable RDL node linked into a report: a read-only OwnerReport, a settable ParentElement link,
 * and an UpdateNamedReferences call.
 */
namespace TorriRa.BusinessLayer.Report
{
    using TorriRa.RDL;
    using System;

    public interface IReportLink : ICloneable, IRdlBase
    {
        #region Properties

        Report OwnerReport { get; }
        IReportLink ParentElement { get; set; }

        #endregion Properties

        #region Methods

        void UpdateNamedReferences();

        #endregion Methods
    }
}
