/*
 * Reads persisted settings back from an XML document that is loaded whole from a stream. mNode_
 * holds the current element: ExtractObject makes a found child current and returns the previous
 * node, and ReleaseObject restores that node, so descents and releases must pair up. Lookups
 * compare element names case-insensitively against direct children only, using the culture passed
 * to the base class.
 */
namespace DravoTec.WinForms {
    using DravoTec.WinForms.Internal;
    using System;
    using System.IO;
    using System.Globalization;
    using System.Collections;
    using System.Xml;

    internal sealed class XmlPersistReader: PersistBase, IPersistBase {

        private XmlDocument mDoc_;
        private XmlNode mNode_;

        public XmlPersistReader(Stream stream, object containerObj, CultureInfo culture)
            : base(containerObj, culture) {
            XmlDocument doc = new XmlDocument();
            try {
                doc.Load(stream);
                // The root element is where reading starts.
                mNode_ = doc.DocumentElement;
            }
            catch(XmlException) {
                // invalid format of the xml document - won't be imported
                doc = null;
            }
            mDoc_ = doc;
        }

        protected override object FindObject(string elementName) {
            // Without a loaded document every lookup fails, so ReadText with a name also returns
            // null.
            if(mDoc_ == null)
                return null;

            // Non-null text from GetElementText is put in front of elementName before the
            // comparison.
            string elementFullName = GetElementText();
            if(elementFullName == null)
                elementFullName = elementName;
            else
                elementFullName += elementName;

            // Only the first matching direct child is returned, and deeper descendants are not
            // searched.
            foreach(XmlNode n in mNode_) {
                if(string.Compare(elementFullName, n.Name, true, Culture) != 0)
                    continue;
                return n;
            }
            return null;
        }

        protected override string ReadText(string name) {
            XmlNode n = mNode_;

            // A null name reads the text of the current node itself rather than a child.
            if(name != null) {
                n = (XmlNode)FindObject(name);
                if(n == null)
                    return null;
            }
            // Surrounding whitespace is trimmed, such as the tabs and line breaks the writer puts
            // around a value placed on its own line.
            return n.InnerText.Trim();
        }

        protected override object ExtractObject(object value) {
            XmlNode node = mNode_;
            mNode_ = (XmlNode)value;
            return node;
        }

        protected override void ReleaseObject(object value) {
            mNode_ = (XmlNode)value;
        }

        protected override string GetObjectTag(object obj) {
            return ((XmlNode)obj).Name;
        }

        protected override string ReadAttribute(string aName) {
            XmlAttribute attr = mNode_.Attributes[aName];
            if(attr != null)
                return attr.Value;

            return null;
        }

        protected override IEnumerable GetChildren() {
            return new XmlNodeEnumerator(mNode_);
        }

	    protected override void ReleaseItem(object value) { }
    }
}
