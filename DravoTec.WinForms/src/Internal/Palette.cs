/*
 * Loads a named palette from a .pal file or from resources, keeping its 49 colors and the series
 * and element index tables of one chosen sub-palette. GetPalette splits a name such as "Base.Sub"
 * and returns the raw buffer. SetPalette decodes that buffer and finds the sub-palette to keep.
 * GetSeriesColor and GetElementColor then look colors up through those tables. Persisting stores
 * either the name, which is reloaded on read, or, for resource-file palettes, the decoded arrays
 * themselves.
 */
namespace DravoTec.WinForms.Internal {
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using System.Text;

	public sealed class Palette : IPersistable {
		// FIELDS

		private const short MAX_SERIES=16;
		/// <summary>
		/// Number of palette colors; element indices at or above this do not index mColors.
		/// </summary>
		private const short MAX_ELEMENT=49;
		public const string DefaultPaletteName="Default";
		private Color[] mColors;
		/// <summary>
		/// Sixteen indices into mColors, one per series slot.
		/// </summary>
		private byte[] mSeriesAssignments;
		/// <summary>
		/// One entry per ElementColor value, 28 bytes filled by SetPalette; entries below
		/// MAX_ELEMENT index mColors, others go through GetElementColor's switch.
		/// </summary>
		private byte[] mElements;
		private string mName;
		private bool mUser;	// if true, the palette was read from a resource file, so its colors are persisted

		// METHODS

		public Palette() {
		}

		public Palette(string sName) {
			SetName(sName);
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool bWrite, IPersistBase s) {
			s.Serialize("User", ref mUser, false);
			if(mUser) {
				// Resource-file palettes keep their decoded arrays in the stream instead of the
				// name, so reading them does not reload anything.
				mColors=(System.Drawing.Color[])s.Serialize("Colors",mColors, null, ObjFlags.Binary);
				mSeriesAssignments=(byte[])s.Serialize("Series",mSeriesAssignments, null, ObjFlags.Binary);
				mElements=(byte[])s.Serialize("Elem",mElements, null, ObjFlags.Binary);
				return;
			}
			s.Serialize("Name", ref mName);
			if(bWrite)
				return;
			// On read the name is normalized and the palette is reloaded from it, so only the name
			// needs to be stored.
			mName = Undesign(mName);
			SetName(mName);
		}

		#endregion

		// PROPERTIES

		public string Name {
			get { return mName; }
		}

		// METHODS

		public Color GetElementColor(ElementColor elem) {
			// Indices 0 to 48 pick a palette color, 242 to 255 map to system colors or
			// Transparent, and any other value yields black; for example 250 returns
			// SystemColors.ControlText.
			byte idx=mElements[(int)elem];
			if(idx<Palette.MAX_ELEMENT)
				return mColors[idx];
			switch(idx) {
				case 242:
					return DrawingHelpers.ColorWithAlpha(32, SystemColors.Highlight);
				case 243:
					return SystemColors.HighlightText;
				case 244:
					return SystemColors.Highlight;
				case 245:
					return SystemColors.ActiveCaptionText;
				case 246:
					return SystemColors.ActiveCaption;
				case 247:
					return SystemColors.ControlDarkDark;
				case 248:
					if(DrawingHelpers.IsHighContrastMode())
						return SystemColors.Control;
					return SystemColors.ControlLightLight;
				case 249:
					if(DrawingHelpers.IsHighContrastMode())
						return SystemColors.Control;
					return SystemColors.ControlLight;
				case 250:
					return SystemColors.ControlText;
				case 251:
					return SystemColors.WindowText;
				case 252:
					return SystemColors.ControlDark;
				case 253:
					return SystemColors.Control;
				case 254:
					return SystemColors.Window;
				case 255:
					return Color.Transparent;
				default:
					return Color.Black;
			}
		}

		public Color GetSeriesColor(int nSeries) {
			if(nSeries<0)
				return Color.Empty;
			// Series numbers wrap every 16 slots, so series 17 uses the assignment at slot 1;
			// negative numbers give Color.Empty.
			return mColors[ mSeriesAssignments[ nSeries%MAX_SERIES ] ];
		}

		// PROPERTIES

		public Color[] Colors {
			get { return mColors; }
		}

		// METHODS

		private byte[] GetPalette(string sPal, out string szColors) {
			string szPal;
			// A trailing dot part names the sub-palette: "Name.Sub" gives file "Name.pal" and
			// sub-palette "Sub", while a name without a dot leaves szColors null so the first
			// sub-palette is used.
			int lastDot=sPal.LastIndexOf('.');
			if(lastDot!=-1) {
				szPal=sPal.Substring(0, lastDot);
				szColors=sPal.Substring(lastDot+1);
			} else {
				szColors=null;
				szPal=sPal;
			}

			string path= szPal + ".pal";
			byte[] bufPalette= (byte[])Chart.LoadFileData(path, true);
			if(bufPalette!=null)
				return bufPalette;

			ResourceSet rs=null;
			try {
				// Failing a file, the whole name is read as '|'-separated parts: four parts mean
				// assembly, resource base name, key and sub-palette; two or three mean resource
				// file, key and optional sub-palette.
				string[] names=sPal.Split('|');
				if(names.Length<2)
					return bufPalette;
				if(names.Length==4) {
					Assembly assembly=Assembly.Load(names[0]);
					ResourceManager resourceManager=new ResourceManager(names[1], assembly, null);
					rs=resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
					bufPalette=(byte[])DrawingHelpers.GetResourceValue(rs, names[2], true);
					szColors=names[3];
				}
				// This branch also runs when a four-part lookup finds nothing, reusing the first
				// two parts as file and key, and it marks the palette as user data.
				if(bufPalette==null) {
					if(names.Length>=3)
						szColors=names[2];
					else
						szColors=null;
					rs=new ResourceSet(names[0]);
					bufPalette=(byte[])DrawingHelpers.GetResourceValue(rs, names[1], true);
					mUser=true;
				}
				if(rs!=null) rs.Close();
			} catch(System.IO.FileNotFoundException) {
			} catch(InvalidCastException) {
			}
			// A missing file or a non-byte-array resource ends here with the buffer found so far,
			// usually null, which callers treat as failure.
			return bufPalette;
		}

		private void SetName(string sName) {
			if(sName==null)
				sName=Palette.DefaultPaletteName;
			// The result of the fallback to the default palette is not checked.
			if(!this.SetPalette(sName))
				this.SetPalette(Palette.DefaultPaletteName);
		}

		bool SetPalette(string sName) {
			// The name is set before loading, so it holds the last name tried even when loading
			// fails.
			this.mName=sName;
			string szColors;
			byte[] bufPalette=this.GetPalette(sName, out szColors);
			if(bufPalette==null)
				return false;

			int nBufCur=0;
			mColors=new Color[Palette.MAX_ELEMENT];
			for(int i=0 ; i<Palette.MAX_ELEMENT ; i++) {
				mColors[i]=Color.FromArgb( bufPalette[nBufCur], bufPalette[nBufCur+1], bufPalette[nBufCur+2] );
				nBufCur+=3;
			}

			int nFileLength=bufPalette.Length;
			StringBuilder sb=new StringBuilder(20);
			// Each record is one leading byte, a name ended by '.', then 16 series and 28 element
			// bytes; the first record matching szColors case-insensitively, or the first record
			// when szColors is null, is taken, and running past the end fails.
			for( ;; ) {
				sb.Length=0;
				nBufCur++;
				if(nBufCur>nFileLength)
					return false;
				// the name ends at a '.' that is not followed by a letter
				while(nBufCur<nFileLength) {
					if(bufPalette[nBufCur]==(byte)'.' && (nBufCur+1>=nFileLength || !char.IsLetter((char)bufPalette[nBufCur+1])))
						break;
					sb.Append( (char)bufPalette[nBufCur] );
					nBufCur++;
				}
				nBufCur++;
				if(szColors==null || string.Compare(sb.ToString(), szColors, true, CultureInfo.InvariantCulture)==0)
					break;
				nBufCur+=44;	// skip the series and element assignments of this sub-palette
			}

			// nBufCur now points just past the matched name's '.', at its 16 series bytes and then
			// its 28 element bytes.
			mSeriesAssignments=new byte[Palette.MAX_SERIES];
			for(int nCur=0 ; nCur<Palette.MAX_SERIES; nCur++) {
				mSeriesAssignments[nCur]=bufPalette[nBufCur];
				nBufCur++;
			}
			int nElements=28;
			mElements=new byte[nElements];
			for(int i=0 ; i<nElements; i++) {
				mElements[i]=bufPalette[nBufCur];
				nBufCur++;
			}
			return true;
		}

		public void GetSubPalettes(string sName, string[] palettes, int[] pos) {
			string szColors;
			byte[]  bufPalette=this.GetPalette(sName, out szColors);
			if(bufPalette==null)
				return;
			int nFileLength=bufPalette.Length;
			// 0x93 is 147, the end of the 49 RGB triples; records follow the same layout as in
			// SetPalette, but here any '.' ends a name.
			int nBufCur=0x93;
			StringBuilder sb=new StringBuilder(20);
			for(int i=0; i<pos.Length; i++) {
				sb.Length=0;
				nBufCur++;
				while(nBufCur<nFileLength && bufPalette[nBufCur]!=(byte)'.') {
					sb.Append((char)bufPalette[nBufCur]);
					nBufCur++;
				}
				// A position of -1 still advances past the record; stored entries take the form
				// "sName.SubName".
				if(pos[i]!=-1)
					palettes[pos[i]]=string.Format(CultureInfo.InvariantCulture, "{0}.{1}", sName, sb);
				nBufCur+=45;	// skip the '.' and everything defined for the colors of the enum
			}
		}

		/// <summary>
		/// Normalizes the assembly and resource names of a resource-qualified palette name
		/// </summary>
		/// <param name="sName"></param>
		/// <returns></returns>
		private string Undesign(string sName) {
			if(sName==null)
				return null;
			string[] names=sName.Split('|');
			if(names.Length!=4)
				return sName;
			// Only names that refer to DravoTec assemblies are rewritten; any other name is
			// returned unchanged.
			if(sName.IndexOf("DravoTec.")<0)
				return sName;
			names[0]=AssemblyNames.ToRuntimeName(names[0]);
			names[1]=AssemblyNames.ToRuntimeName(names[1]);
			// The string array becomes the format's argument array, so its four parts fill the
			// four slots.
			sName=string.Format("{0}|{1}|{2}|{3}", names);
			return sName;
		}

		// FUNCTIONS

		internal static bool IsCustomName(string name) {
			// The comparison is exact and case-sensitive, so null or "default" also count as
			// custom.
			return (name!= DefaultPaletteName);
		}
	}
}
