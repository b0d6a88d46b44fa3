/*
 * Writes objects as indented XML to a UTF-8 stream, with one element per value that differs from
 * its default. Start tags are not written at once: OpenElement appends them to mBuilder_ and
 * pushes them on mStack_. They reach the stream only when Write emits a value beneath them, which
 * first flushes every pending tag. CloseElement then drops a still-pending start tag, turns it
 * into an empty tag, or writes an end tag, so elements with nothing inside leave no output. Start
 * must come first and Dispose last, because they write and close the root element.
 */
namespace DravoTec.WinForms {
    using DravoTec.WinForms.Internal;
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Text;

    internal sealed class XmlPersistWriter: IPersistBase {

        private TextWriter mWriter_;
        private PersFlags mFlags_;
        private int mFileContents_;
        private string mElement_;
        /// <summary>
        /// Holds start tags that have not yet reached the stream. When it is empty, every opened
        /// element has been written out.
        /// </summary>
        private StringBuilder mBuilder_;
        /// <summary>
        /// Tab count for the next line, one for each open element including the root.
        /// </summary>
        private int mIndent_;
        private int mVersion_;
        private CultureInfo mCulture_;
        /// <summary>
        /// Prefix put before value tags while an embedded object is written, built by joining the
        /// uppercased names of the nested embedded objects.
        /// </summary>
        private string mObjName_;
        /// <summary>
        /// Names and start tags of the open elements, so CloseElement can write the matching end
        /// tag or cut a pending start tag back out.
        /// </summary>
        private ElementStack mStack_;

        // instance

        public XmlPersistWriter(Stream stream, CultureInfo culture) {
            // The encoding matches the UTF-8 declaration that Start writes.
            mWriter_   = new StreamWriter(stream, System.Text.Encoding.UTF8);
            mFlags_    = PersFlags.ShowParentProperties | PersFlags.ShowReadOnlyProps;
            mBuilder_  = new StringBuilder(256);
            mCulture_  = culture == null ? CultureInfo.CurrentCulture : culture;
            mStack_    = new ElementStack();
        }

        // start Persisting
        public bool Start(object root, string name, PersFlags flags) {
            mElement_ = name;
            // The declaration and root tag go straight to the stream, bypassing mBuilder_. The
            // indent then rises to one for everything inside the root.
            mWriter_.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            mWriter_.WriteLine("<{0}>", mElement_);
            mIndent_++;

            mStack_.Clear();
            return true;
        }

        /// <summary>
        /// Puts one tab per indent level before the formatted line.
        /// </summary>
        private void Indent(string s, params object[] args) {
            StringBuilder tabs = new StringBuilder();
            tabs.Append('\t', mIndent_);
            mWriter_.Write(tabs);                             
            mWriter_.WriteLine(s, args);
        }

        private bool Write(string name, object obj, object defaultObj) {
            // Null values and values equal to their default are skipped, and the false result
            // tells callers nothing was written. Equals compares boxed values, so a double 8d
            // equals 8d but an int 8 would not.
            if(obj == null)
                return false;
            if(obj.Equals(defaultObj))
                return false;

            // Pending start tags of the enclosing elements must be written before this value, or
            // it would land outside them.
            Flush();

            if(name == null) {
                // A null name writes the bare escaped text on a line of its own, which is what the
                // converter path in SerializeObjCore uses.
                Indent("{0}", SecurityElement.Escape(Convert.ToString(obj, mCulture_)));
            }
            else {
                // The tag is mObjName_ followed by the uppercased name. For example, with
                // mObjName_ "BORDER" and name "width" the line is
                // <BORDERWIDTH>value</BORDERWIDTH>, and with a null prefix it is
                // <WIDTH>value</WIDTH>.
                Indent("<{2}{0}>{1}</{2}{0}>", name.ToUpper(mCulture_), SecurityElement.Escape(Convert.ToString(obj, mCulture_)), mObjName_);
            }
            return true;      
        }

        private void Flush() {
            // The body runs once, since setting Length to 0 ends the loop.
            while(mBuilder_.Length > 0) {
                mWriter_.Write(mBuilder_.ToString());
                mBuilder_.Length = 0;
            }
        }

        public bool Serialize(string name, ref bool value, bool defaultValue) {
            return Write(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref int value, int defaultValue) {
            return Write(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref short value, short defaultValue) {
            return Write(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref double value, double defaultValue) {
            return Write(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref float value, float defaultValue) {
            return Write(name, value, defaultValue);
        }

        public bool Serialize(string name, ref string value) {
            return Write(name, value, null);
        }

        bool IPersistBase.Serialize(string name, ref Color value) {
            if(value.IsEmpty)
                return false;

            // An unnamed color's Name is its ARGB hex, written with a leading #, such as
            // #ff336699. Named colors are written by name, such as Red.
            if(!value.IsNamedColor) {
                return Write(name, "#" + value.Name, null);
            }
            return Write(name, value.Name, null);
        }

        bool IPersistBase.Serialize(string name, ref Point value) {
            if(!value.IsEmpty) {
                // The value is written in Point.ToString form, such as {X=10,Y=20}. The empty
                // point at 0,0 writes nothing.
                return Write(name, value.ToString(), null);
            }
            return false;
        }

        bool IPersistBase.Serialize(string name, ref Image value) {
            // Images are never written.
            return false;
        }

        bool IPersistBase.Serialize(string name, ref Font value) {
            if(value == null)
                return false;


            string elementName, fontName;
            float fontSize;
            bool bold, italic, underline, strikeout;

            // Remembers where the font start tag begins, so it can be cut out again if no property
            // gets written.
            int position = mBuilder_.Length;

            // The start tag goes into the pending buffer at the current indent, and the indent
            // rises for its property lines.
            mBuilder_.Append('\t', mIndent_++);
            elementName = name.ToUpper(mCulture_);
            mBuilder_.Append(string.Format(mCulture_, "<{0}>\r\n", elementName));
            fontName = value.Name;
            fontSize = value.Size;
            bold = value.Bold;
            italic = value.Italic;
            underline = value.Underline;
            strikeout = value.Strikeout;
            Write("Name", fontName, "Arial");
            // Size is boxed as a double so it can equal the 8d default. A boxed float would never
            // equal it.
            Write("Size", (double)fontSize, 8d);
            Write("Bold"     , bold, false);
            Write("Italic"   , italic, false);
            Write("Underline", underline, false);
            Write("Strikeout", strikeout, false);

            mIndent_--;
            
            // Any property that was written flushed the buffer, font start tag included, so an
            // empty buffer means an end tag is due.
            if(mBuilder_.Length == 0) {
                Indent("</{0}>", elementName);
                return true;
            }
                        
            // Nothing was written, for example for Arial 8 regular, so only the font start tag is
            // removed and any earlier pending tags stay.
            mBuilder_.Length = position;

            return true;


        }

        public Enum SerializeEnum(string name, Enum value, Enum defaultValue) {
            // The result of Write is dropped, and the value is returned unchanged whether or not
            // it was written.
            Write(name, value, defaultValue);
            return value;
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue) {
            return SerializeEnum(name, value, defaultValue);
        }

        public object Serialize(string name, object value, string type, ObjFlags flags) {
            return Serialize(name, value, type, null, flags);
        }

        PersFlags IPersistBase.Flags {
            get { return mFlags_; }
            set { mFlags_ = value; }
        }

        int IPersistBase.FileContents {
            get { return mFileContents_; }
            set { mFileContents_ = value; }
        }

        int IPersistBase.FileVersion {
            get { return mVersion_; }
            set { mVersion_ = value; }
        }

        CultureInfo IPersistBase.Culture {
            get { return mCulture_; }
            set { mCulture_ = value; }
        }


        // stop Persisting
        public void Dispose() {
            // Closes the root element opened by Start and flushes the writer. The stream itself is
            // left open.
            mIndent_--;
            mWriter_.WriteLine("</{0}>", mElement_);
            mWriter_.Flush();
        }

        public bool CanSerialize(string name) {
            return true;
        }


        EventHandler IPersistBase.CreateObjectDelegate {
            get {
                // The getter always returns null, and the setter ignores any value it is given.
                return null;
            }

            set {
                /* dummy property */
            }
        }

        public bool OpenElement(string aElement) {
            return OpenElement(aElement, string.Empty);
        }

        private bool OpenElement(string aElement, string aType) {
            string startTag;

            if(aType == null)
                aType = string.Empty;

            // Element names are uppercased, matching the tags that Write produces.
            aElement = aElement.ToUpper();

            // Appends mIndent_ tabs and then raises the indent, so these tabs plus the start tag
            // are exactly what CloseElement removes again.
            mBuilder_.Append('\t', mIndent_++);
            // aType carries attribute text such as a type attribute, placed right after the name.
            startTag = string.Format(mCulture_, "<{0}{1}>\r\n", aElement, aType);
            mBuilder_.Append(startTag);

            mStack_.Push(new ElementEntry(aElement, startTag));
            return true;
        }

        public void CloseElement() {
            CloseElement(true);
        }

        private bool CloseElement(bool aWrite) {
            ElementEntry   entry;

            // Takes the innermost open element, so calls must match OpenElement one for one. With
            // nothing open, Stack.Pop throws InvalidOperationException.
            entry = mStack_.Pop();

            // Close the element
            mIndent_--;

            // A non-empty buffer means nothing was written since this element opened, so its start
            // tag is still the last thing pending.
            if(mBuilder_.Length != 0) {
                // Empty element!
                if(aWrite) {
                    // The lowered indent equals the tab count appended at open, so this removes
                    // exactly the start tag. For example, with indent 2 and "<ITEM>\r\n" it
                    // removes 10 characters.
                    mBuilder_.Length -= (entry.markup.Length+mIndent_);
                    return false;
                }
                else {
                    // Turn the start tag into an empty element tag
                    mBuilder_.Insert(mBuilder_.Length-3, '/');
                    Flush();
                    return true;
                }
            }
            else {

                // Not an empty element
                Indent("</{0}>", entry.name);

                return true;
            }
        }

        private object Serialize(string name, object value, string type, string value_type, ObjFlags flags) {
            bool needs_closing;
            string lstr_type, lstr_attributes, lstr_objname;
            Assembly ltype_assembly;

            // A null value produces no element and returns null.
            if(value == null)
                return null;

            needs_closing = false;
            // Keeps the caller's type before the parameter is reused for the built type name.
            lstr_type = type;

            if(name != null)
                name = name.ToUpper(mCulture_);

            // Embedded or NoElement values get no element of their own, so their properties are
            // written into the enclosing element.
            if(name != null && (flags & (ObjFlags.Embedded | ObjFlags.NoElement)) == 0) {
                // value_type carries ready-made attribute text, such as the index attributes that
                // SerializeObjCore builds.
                lstr_attributes = value_type != null ? value_type : string.Empty;

                // A type attribute is added only when the caller gave no type and
                // NoAdvancedSerialize is clear.
                if(type == null && (flags & ObjFlags.NoAdvancedSerialize) == 0) {
                    // Build type string
                    Type ltype = value.GetType();

                    type = ltype.ToString();

                    ltype_assembly = ltype.Assembly;
                    // With CreateObject set and a type from another assembly, the assembly name is
                    // written too. GetAssemblyName includes versions according to
                    // ShowRequiresVersions.
                    if((flags & ObjFlags.CreateObject) != 0 && ltype_assembly != GetType().Assembly) {
                        // This is a different assembly
                        lstr_attributes += string.Format(mCulture_, " type=\"{0}\" assembly=\"{1}\"", type, GetAssemblyName(ltype_assembly));
                    }
                    else {
                        lstr_attributes += string.Format(mCulture_, " type=\"{0}\"", type);
                    }
                }

                OpenElement(name, lstr_attributes);
                needs_closing = true;
            }

            IPersistable lpersistable = value as IPersistable;
            if(lpersistable != null) {
                lstr_objname = null;
                // For an embedded object the name is added to mObjName_ while the object writes
                // itself, so its value tags carry the prefix. The previous prefix is restored
                // afterwards.
                if((flags & ObjFlags.Embedded) != 0) {
                    lstr_objname = mObjName_;
                    if(mObjName_ != null)
                        mObjName_ += name;
                    else
                        mObjName_ = name;
                }

                lpersistable.Serialize(true, this);

                if((flags & ObjFlags.Embedded) != 0)
                    mObjName_ = lstr_objname;
            }

            // Enumerable contents are written only when Collection or WriteIndex is set.
            if((flags & (ObjFlags.Collection | ObjFlags.WriteIndex)) != 0)
                SerializeObjCore(value, lstr_type, flags);

            // Write object to the stream
            if(needs_closing) {
                // With CreateObject the element is kept, as an empty tag if nothing was written
                // inside, so the object is still recorded. Otherwise an empty element is dropped.
                CloseElement((flags & ObjFlags.CreateObject) == 0);
            }

            return value;
        }

        private void SerializeObjCore(object obj, string aArrayName, ObjFlags flags) {
            Type t;
            int i;

            int leni;

            int n;

            object oitem;
            object item;
            TypeConverter converter;
            StringBuilder propBuilder;

            string[] properties;
            IEnumerable en;
            IListPersist persist;
            int[] indices;

            en      = obj as IEnumerable;
            persist = obj as IListPersist;

            // Items get type attributes only with WriteTypeInfo. Otherwise NoAdvancedSerialize
            // suppresses them.
            ObjFlags f = ((flags & ObjFlags.WriteTypeInfo) != 0) ? 0 : ObjFlags.NoAdvancedSerialize;

            // Objects that are not enumerable write nothing here.
            if(en == null)
                return;

            if(persist != null) {
                // The count of index names sets how many index attributes each item gets.
                leni = persist.GetIndexes(out properties);
            } else {
                properties = null;
                leni = 0;
            }

            i = 0;
            IEnumerator items = en.GetEnumerator();
            try {
                while(items.MoveNext()) {
                    oitem = items.Current;
                    if(oitem != null) {
                            item  = oitem;
                            t     = oitem.GetType();
                            propBuilder = new StringBuilder();

                            if(persist != null) {
                                // The list maps each enumerated entry to its indices and to the
                                // value to write, which may differ from the entry.
                                persist.EnumeratedItemToIndex(oitem, out indices, out item);

                                for(n = 0; n < leni; n++) {
                                    // Without indices, the running position is used for every
                                    // attribute. For example, names Row and Col at position 3 give
                                    // Row="3" Col="3".
                                    int index = indices != null ? indices[n] : i;

                                    propBuilder.Append(string.Format(mCulture_, " {0}=\"{1}\"", properties[n], index));
                                }                            

                                // Items on this path go through Serialize without CreateObject, so
                                // an item that writes nothing leaves no ITEM element.
                                Serialize("ITEM", item, null, propBuilder.ToString(), f);
                            }
                            else {
                                // The index records the enumeration position, so the third item
                                // gets index="2".
                                if((flags & ObjFlags.WriteIndex) != 0)
                                    propBuilder.Append(string.Format(mCulture_, " index=\"{0}\"", i));

                                // Types that AssemblyNames.Serializable rejects are written as
                                // nested objects. Others become a single string through their
                                // TypeConverter, using mCulture_.
                                if(!AssemblyNames.Serializable(t)) {
                                    Serialize("ITEM", item, null, propBuilder.ToString(), f);
                                } else {
                                    // object has it's own converter, so use it and save it's value as a string
                                    converter = TypeDescriptor.GetConverter(t);
                                    OpenElement("ITEM", propBuilder.ToString());
                                    Write(null, converter.ConvertTo(null, mCulture_, item, typeof(string)), null);
                                    // CloseElement(false) keeps the element: written text gets an
                                    // end tag, and an empty element becomes a self-closing tag.
                                    CloseElement(false);
                                }
                            }
                    }
                    // The counter also advances on null items, so indices keep matching positions
                    // even when entries are skipped.
                    i++;
                }
            }
            finally {
                // The enumerator is disposed if it supports disposal, even when writing an item
                // throws.
                IDisposable disposable = items as IDisposable;
                if(disposable != null)
                    disposable.Dispose();
            }
        }

        private string GetAssemblyName(Assembly assembly) {
            return AssemblyNames.GetAssemblyName(assembly, ((PersFlags.ShowRequiresVersions & mFlags_) != 0));
        }

        /// <summary>
        /// A typed wrapper over a Stack, so Pop hands back ElementEntry values without casts at the
        /// call sites.
        /// </summary>
        private class ElementStack {
            private Stack mStack_;

            public ElementStack() {
                mStack_ = new Stack();
            }

            public void Push(ElementEntry aEntry) {
                mStack_.Push(aEntry);
            }

            public ElementEntry Pop() {
                return (ElementEntry)mStack_.Pop();
            }

            public void Clear() {
                mStack_.Clear();
            }
        }

        /// <summary>
        /// Pairs an element's uppercased name, used for the end tag, with its full start-tag text,
        /// whose length CloseElement uses to cut the tag from the buffer.
        /// </summary>
        private class ElementEntry {
            public ElementEntry(string aElementName, string aStartTag) {
                this.name = aElementName;
                this.markup = aStartTag;
            }

            public string name;
            public string markup;
        }
    }
}
