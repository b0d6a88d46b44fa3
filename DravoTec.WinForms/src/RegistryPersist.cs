/*
 * Reads persisted settings from one registry section. Subkeys act as nested elements, and registry
 * values serve as both element text and attributes. The key being read sits in mKey_ and moves
 * down the tree: ExtractObject opens a named subkey and returns the previous key, and
 * ReleaseObject closes the subkey and puts that saved key back. These calls must therefore come in
 * matched pairs.
 */
namespace DravoTec.WinForms {
    using DravoTec.WinForms.Internal;
    using Microsoft.Win32;
    using System.Collections;

    internal sealed class RegistryPersist: PersistBase {

        /// <summary>
        /// Key currently being read. It is replaced on each descent and restored on each release.
        /// </summary>
        private RegistryKey mKey_;

        public RegistryPersist(RegistryKey root, string section) {
            // A missing section leaves mKey_ null, and Start then refuses to start.
            mKey_ = root.OpenSubKey(section);
        }

        public override bool Start(object root, string name, PersFlags flags) { 
            if(mKey_ == null) {
                return false;
            }
            return base.Start(root, name, flags);
        }

        protected override object FindObject(string name) {
            return name; // key is the actual name
        }

        protected override string ReadText(string name) {
            // A missing value yields null. Any other value, numbers included, is returned through
            // its ToString form.
            object obj = mKey_.GetValue(name);
            if(obj == null)
                return null;
            return obj.ToString();
        }

        protected override object ExtractObject(object value) {
            // If the subkey is absent, null is returned and mKey_ stays as it was, so no release
            // is due.
            RegistryKey target = mKey_.OpenSubKey((string)value);
            if(target == null)
                return null;
            // The previous key goes back to the caller so that ReleaseObject can restore it later.
            RegistryKey res = mKey_;
            mKey_ = target;
            return res;
        }

        protected override void ReleaseObject(object value) {
            mKey_.Close();
            mKey_ = (RegistryKey)value;
        }

        protected override string GetObjectTag(object obj) {
            return (string)obj;
        }

        protected override string ReadAttribute(string aName) {
            return ReadText(aName);
        }

        protected override IEnumerable GetChildren() {
            return mKey_.GetSubKeyNames();
        }

        protected override void ReleaseItem(object value) {
            // GetChildren yields subkey names as strings, so only RegistryKey items are closed
            // here.
            RegistryKey target = value as RegistryKey;
            if(target != null)
                target.Close();
        }

        public override void ReleaseStack() {
            base.ReleaseStack();
            mKey_.Close();
        }
    }
}
