/*
 * Lists add-ins, fetches one by Guid, imports a package from a path, and clears the temporary
 * folder.
 */
using System;

namespace TorriRa.BusinessLayer.AddIn
{
    public interface IAddInEngineManager
    {
        IAddIns GetAddIns();
        IAddIn GetAddIn(Guid ID);
        IAddIn ImportAddInFromPackage(string packagePath);
        void ClearAddInTempFolder();
    }
}
