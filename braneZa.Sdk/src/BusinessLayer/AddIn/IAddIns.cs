/*
 * List of add-ins; AddNew builds one from a name, description and assembly path.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.AddIn
{
    public interface IAddIns : IList<IAddIn>
    {
        IAddIn AddNew(string Name, string Description, string AssemblyPath);
    }

}
