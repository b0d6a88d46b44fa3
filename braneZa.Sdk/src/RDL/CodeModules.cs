/*
 * Reads a CodeModules element into a list of trimmed CodeModule texts, hands every other child
 * element to the base handler, and reports an error through the owner report when no item was
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using TorriRa.BusinessLayer;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class CodeModules : ReportLink
    {
        List<string> _Items;

        public CodeModules(Report r, XmlNode xNode)
            : base(r, null)
        {
            // Loop thru all the child nodes
            string strItem = null;
            // The list is created before the loop, so Items is never null, even for a node with no
            // element children.
            this._Items = new List<string>();
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    case "CodeModule":
                        strItem = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        base.ProcessUnknownElement(xNodeLoop);
                        break;
                }
                if (strItem != null)
                    this._Items.Add(strItem);
            }
            // The count is checked only after all children are read, so a CodeModules element
            // without any CodeModule child reaches this error call.
            if (this._Items.Count == 0)
                this.OwnerReport.rl.LogError(8, "At least one item must be in the CodeModules.");
        }

        public List<string> Items
        {
            get { return this._Items; }
        }
    }
}
