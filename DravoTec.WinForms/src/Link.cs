/*
 * Link stores a hyperlink's URL, target, postback URL and client script handler strings, plus a
 * word of bit flags, and binds them to an owning UI object and a link host. Init or the internal
 * constructor attaches owner and host, and Initialized then tells the host it has URLs. Setting
 * Url re-checks the text for macros and records the result in the Script bit. FinalUrl resolves
 * the URL through the host and expands macros only when owner, host and that bit are all present.
 * IPersistable.Serialize moves the strings by name and moves the flags either option by option or
 * as one whole value.
 */
using System;
using System.ComponentModel;

using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {

    /// <summary>Represents a hypertext link.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class Link : ILink, IPersistable {

        // the link Url
        private string url;
        // general link options
        private LinkFlags flags;
        // owner of the link
        private IUIObject owner;
		// the link's target
		private string target;
		// link host
		private ILinkHost host;
		// post back URL
		private string postBackUrl;
		// properties
		private string onMouseOver;
		private string onMouseOut;
		private string onClick;
		private string onMouseDown;
		private string onMouseUp;
		private string onContextMenu;

        /// <include file='doc.xml' path='doc/class[@name="Link"]/ctoN/*' />
        public Link() {

		}

        /// <summary>
        /// Init runs first so the host is set before the flag bits change; reload only adds bits
        /// and never clears any.
        /// </summary>
        internal Link(IUIObject owner, ILinkHost host, bool reload) {
            Init(owner, host);

            // Setting both bits makes PostBack true and also records true as its baseline, so
            // ShouldSerializePostBack reports false until PostBack is changed.
            if(reload)
                flags |= LinkFlags.Unused1 | LinkFlags.PostBack2;
        }
		
        /// <include file='doc.xml' path='doc/class[@name="Link"]/Init(System.Object)/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Init(IUIObject owner, ILinkHost host) {
			// Passes false, which leaves an Attached bit set by an earlier call in place.
			Init(owner, host, false);
		}

        /// <include file='doc.xml' path='doc/class[@name="Link"]/Init(System.Object,bool)/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Init(IUIObject owner, ILinkHost host, bool forceCallback) {
			if (forceCallback)
				flags |= LinkFlags.Attached;

			// Owner and host must be assigned before Initialized, which reads host.
			this.owner = owner;
			this.host = host;

			Initialized();
        }

        void IPersistable.Serialize(bool getting, IPersistBase stream) {
			stream.Serialize("Url", ref url);
			stream.Serialize("Target", ref target);
			stream.Serialize("PostBackUrl", ref postBackUrl);
			stream.Serialize("OnMouseOver", ref onMouseOver);
			stream.Serialize("OnMouseOut", ref onMouseOut);
			stream.Serialize("OnClick", ref onClick);
			stream.Serialize("OnMouseDown", ref onMouseDown);
			stream.Serialize("OnMouseUp", ref onMouseUp);
			stream.Serialize("OnContextMenu", ref onContextMenu);

			// In the Copy case the options go through DrawingHelpers one name at a time, and
			// UpdateFlags then recomputes the Script bit from the restored url.
			if ((stream.Flags & PersFlags.Copy) != 0) {
				uint linkOptions = (uint)flags;
				linkOptions = DrawingHelpers.SerializeFlags(stream, "Reload", linkOptions, (uint)LinkFlags.Reload2, false, true);
				linkOptions = DrawingHelpers.SerializeFlags(stream, "PostBack", linkOptions, (uint)LinkFlags.Unused1, (flags & LinkFlags.PostBack2) != 0, true);
                UpdateFlags();
            }
            else
                flags = (LinkFlags)stream.Serialize(null, flags, default(LinkFlags));
        }

        /// <summary>Returns the URL as a string.</summary>
        public override string ToString() {
            return "Hyperlink";
        }

        string ILink.FinalUrl {
            get {
				// A null or empty url is returned unchanged; resolving and macro expansion apply
				// only to non-empty text.
				if (!string.IsNullOrEmpty(url)) {
					string resolvedUrl = url;
					if (host != null)
						resolvedUrl = host.ResolveUrl(url);

					return ExpandUrl(resolvedUrl);
				}
				return url;
            }
        }

		internal string ResolvedUrl() {
			return ComputeFinalUrl(owner, host);
		}

        /// <summary>
        /// With owner null the result is empty. Otherwise it is the owner's postback string,
        /// prefixed only when a host and a LinkFormat value both exist: extension index 3 and
        /// postback "x" give "E,3,x".
        /// </summary>
        internal static string ComputeFinalUrl(IUIObject owner, ILinkHost host) {
            if (owner == null)
				return string.Empty;

            string value = owner.GetString(UIString.PostBack);
            object format = owner.GetValue(UIValue.LinkFormat);

            if(host != null && format != null)
                value = string.Format("{0},{1},{2}", 'E', host.GetExtensionIndex(format), value);
            return value;
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/IsEmpty/*' />
        bool ILink.IsEmpty {
            get {
                // Any non-null url counts, even an empty one, while the script strings must be
                // non-empty; Target and PostBackUrl do not affect the result.
                if (url != null)
                    return false;
                if (!string.IsNullOrEmpty(onMouseDown))
                    return false;
                if (!string.IsNullOrEmpty(onMouseOut))
                    return false;
                if (CanPostBack)
                    return false;
                if (!string.IsNullOrEmpty(onMouseUp))
                    return false;
                if (!string.IsNullOrEmpty(onClick))
                    return false;
                if (!string.IsNullOrEmpty(onMouseOver))
                    return false;
                return string.IsNullOrEmpty(onContextMenu);
            }
        }

		private bool CanPostBack {
			get {
				// PostBack counts toward IsEmpty only while the link is attached to both an owner
				// and a host.
				if (owner != null && host != null)
					return PostBack;
				return false;
			}
		}

        /// <summary>
        /// Returns true when some '%' is followed by a non-digit: "%X" and "%%1" are true, while
        /// "a%1b" and a trailing "%" are false.
        /// </summary>
        private bool IsMacro(string value) {
            if (value != null) {
                int index = 0;
                while (true) {
                    index = value.IndexOf('%', index);
                    if (index < 0 || index + 1 >= value.Length)
                        break;
					if (!char.IsDigit(value[index + 1]))
						return true;
					// Resumes one character past the '%' that was just checked, so the next '%'
					// found is always a later one.
					index++;
                }
            }
            return false;
        }

        private void UpdateFlags() {
            if (IsMacro(url))
                flags |= LinkFlags.Script;
            else
                flags &= ~LinkFlags.Script;
        }

        /// <summary>
        /// Only ever sets HasUrls to true, and only when a host exists and either URL field is
        /// non-null; it never clears the flag.
        /// </summary>
        private void Initialized() {
            if (host == null)
                return;
            if (url != null || postBackUrl != null)
                host.HasUrls = true;
        }

        internal Link Clone(IUIObject owner, ILinkHost host) {
            // MemberwiseClone copies the strings and flags, then the copy is bound to the new
            // owner and host; unlike Init, it does not call Initialized.
            Link res = (Link)MemberwiseClone();
            res.owner = owner;
            res.host = host;
            return res;
        }

        internal string ExpandUrl(string value) {
            // Expansion needs owner, host and the Script bit, so an unattached link returns its
            // macro text as it stands.
            if (owner != null && host != null && (flags & LinkFlags.Script) != 0)
                return host.ExpandMacros(value, owner);
            return value;
        }

        internal static Link Deserialize(bool getting, IPersistBase stream, object data) {
            // The serialized object is cast straight to Link.
            return (Link)stream.Serialize("Link", data, "Link", 0);
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/Url/*' />
        [NotifyParentProperty(true)]
        [EldevexDescription("Link.Url")]
        [DefaultValue(null)]
        public string Url {
            get {
                return url;
            }
            set {
                // UpdateFlags must run after the field is assigned so the Script bit matches the
                // new text before Initialized informs the host.
                url = value;
                UpdateFlags();
                Initialized();
            }
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/Target/*' />
        [NotifyParentProperty(true)]
        [EldevexDescription("Link.Target")]
        [DefaultValue(null)]
        public string Target {
            get {
                return target;
            }
            set {
                target = value;
            }
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/Reload/*' />
        [NotifyParentProperty(true)]
        [EldevexDescription("Link.Reload")]
        [DefaultValue(false)]
        public bool Reload {
            get {
                // Reload is stored in the Reload2 bit.
                return (flags & LinkFlags.Reload2) != 0;
            }
            set {
                if (value)
                    flags |= LinkFlags.Reload2;
                else
                    flags &= ~LinkFlags.Reload2;
            }
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/PostBack/*' />
        [EldevexDescription("Link.PostBack")]
        [NotifyParentProperty(true)]
        public bool PostBack {
            get {
                // PostBack is stored in the Unused1 bit.
                return (flags & LinkFlags.Unused1) != 0;
            }
            set {
                if (value)
                    flags |= LinkFlags.Unused1;
                else
                    flags &= ~LinkFlags.Unused1;
            }
        }

        /// <include file='doc.xml' path='doc/class[@name="Link"]/ShouldSerializePostBack/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePostBack() {
            // Compares PostBack with the baseline kept in PostBack2: a link built with reload true
            // and PostBack later set false returns true.
            return (flags & LinkFlags.PostBack2) != 0 != PostBack;
        }

        /// <summary>
        /// Single-character marker constants, grouped under one nested class.
        /// </summary>
        internal sealed class UrlMarkers
        {
            public const char ClickMarker = 'C';
            public const char PostBackMarker = 'P';
            public const char AnchorMarker = 'A';
            public const char UrlMarker = 'U';
        }

        /// <summary>
        /// Case matters here: SeriesMarker 'S' and LowerSeriesMarker 's' are different constants.
        /// </summary>
        internal sealed class MacroCodes
        {
            public const char PercentMarker = 'P';
            public const char XMarker = 'X';
            public const char YMarker = 'Y';
            public const char BarMarker = 'B';
            public const char TitleMarker = 'T';
            public const char GroupMarker = 'G';
            public const char SeriesMarker = 'S';
            public const char DataMarker = 'D';
            public const char LowerSeriesMarker = 's';
            public const char ElementMarker = 'E';
        }

        /// <summary>
        /// Distinct powers of two, so each option is an independent bit in the flags field.
        /// </summary>
        private enum LinkFlags
        {
            Unused1 = 0x1,
            Script = 0x2,
            Reload2 = 0x4,
            PostBack2 = 0x8,
            Attached = 0x10
        }
    }
}
