namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.Globalization;

	/// <summary>
	/// State shared by the binary persisters: flags, culture, file contents and version. A binary
	/// stream has no named elements, so opening one always succeeds and closing it does nothing.
	/// </summary>
	internal abstract class SerializerBase
	{
		private PersFlags flags;
		private CultureInfo culture = CultureInfo.InvariantCulture;
		private int fileContents;
		private int fileVersion;
		private EventHandler createObjectDelegate;

		public PersFlags Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		public CultureInfo Culture
		{
			get { return culture; }
			set { culture = value; }
		}

		public int FileContents
		{
			get { return fileContents; }
			set { fileContents = value; }
		}

		public int FileVersion
		{
			get { return fileVersion; }
			set { fileVersion = value; }
		}

		public EventHandler CreateObjectDelegate
		{
			get { return createObjectDelegate; }
			set { createObjectDelegate = value; }
		}

		public bool OpenElement(string name)
		{
			return true;
		}

		public void CloseElement()
		{
		}
	}
}
