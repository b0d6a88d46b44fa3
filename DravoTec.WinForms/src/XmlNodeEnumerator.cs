/*
 * Walks the direct child nodes of one XmlNode by position, acting as both the enumerable and its
 * own enumerator.
 */
namespace DravoTec.WinForms {
    using System.Collections;
    using System.Xml;

    internal sealed class XmlNodeEnumerator: IEnumerator, IEnumerable {
        XmlNodeList   mNodeList_;
        int           mIndex_;

        // instance
        public XmlNodeEnumerator(XmlNode  theParent) {
            // -1 puts the cursor before the first child, so the first MoveNext lands on index 0.
            mIndex_      = -1;
            mNodeList_   = theParent.ChildNodes;
        }

        // IEnumerator Interface Implementation
        object IEnumerator.Current {
            get {
                return mNodeList_[mIndex_];
            }
        }

        // IEnumerator Interface Implementation
        bool IEnumerator.MoveNext() {
            mIndex_++;
            return mIndex_ < mNodeList_.Count;
        }

        // IEnumerator Interface Implementation
        void IEnumerator.Reset() {
            mIndex_ = -1;
        }

        // IEnumerable Interface Implementation
        IEnumerator IEnumerable.GetEnumerator() {
            // Returning this means every foreach over one instance shares a single cursor, so a
            // second pass needs Reset first.
            return this;
        }
    }
}
