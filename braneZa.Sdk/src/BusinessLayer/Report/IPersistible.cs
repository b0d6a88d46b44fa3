/*
 * Identifiable RDL element that adds a settable Guid ObjectId and read-only IMetaDataProperties
 * metadata.
 */
namespace TorriRa.BusinessLayer.Report
{
    using TorriRa.BusinessLayer.Repository;
    using System;

    public interface IPersistible : IIdentifiable, IRdlBase
    {
        #region Properties

        Guid ObjectId { get; set; }
        IMetaDataProperties MetaData { get; }

        #endregion Properties
    }
}
