/*
 * A named, described RDL text template, plus a list type whose AddNew builds one from those three
 * strings.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.AddIn
{
    public interface IAddInTemplate
    {
        string Name { get; }
        string Description { get; }
        string RDL { get; }
    }

    public interface IAddInTemplates : IList<IAddInTemplate>
    {
        IAddInTemplate AddNew(string Name, string Description, string RDL);
    }
}
