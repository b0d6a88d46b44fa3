namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Lets the end user keep the changes made to a chart: they are saved to a file in the user's
	/// application data folder, named after <see cref="Name"/>, and loaded again later. The
	/// settings the chart had before the first load can be restored.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PersonalizeAttributes : IPersistable
	{
		Chart chart;
		string name;
		bool enabled;
		bool autoLoad;
		bool autoSave;
		bool enableRestore;
		byte[] defaultSettings;

		internal PersonalizeAttributes(Chart chart)
		{
			this.chart = chart;
			enableRestore = true;
		}

		public PersonalizeAttributes() : this(null)
		{
		}

		internal void SetChart(Chart chart)
		{
			this.chart = chart;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Name", ref name);
			persist.Serialize("Enabled", ref enabled, false);
			persist.Serialize("AutoLoad", ref autoLoad, false);
			persist.Serialize("AutoSave", ref autoSave, false);
			persist.Serialize("EnableRestore", ref enableRestore, true);
		}

		/// <summary>Name of the saved settings; charts with the same name share them.</summary>
		[DefaultValue(null)]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>Whether the user can save and load the settings.</summary>
		[DefaultValue(false)]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>Whether saved settings are loaded when the chart is first drawn.</summary>
		[DefaultValue(false)]
		public bool AutoLoad
		{
			get { return autoLoad && enabled; }
			set { autoLoad = value; }
		}

		/// <summary>Whether changed settings are saved when the chart closes.</summary>
		[DefaultValue(false)]
		public bool AutoSave
		{
			get { return autoSave && enabled; }
			set { autoSave = value; }
		}

		/// <summary>Whether the settings the chart started with are kept, so they can be restored.</summary>
		[DefaultValue(true)]
		public bool EnableRestore
		{
			get { return enableRestore; }
			set { enableRestore = value; }
		}

		/// <summary>Whether there are settings to restore.</summary>
		[Browsable(false)]
		public bool CanRestore
		{
			get { return defaultSettings != null; }
		}

		string FilePath
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DravoTec");
				string file = string.IsNullOrEmpty(name) ? (chart.Name.Length > 0 ? chart.Name : "Chart") : name;
				return Path.Combine(folder, file + ".xml");
			}
		}

		/// <summary>
		/// Keeps the current settings as those to restore.
		/// </summary>
		public void SetAsDefault()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				chart.Export(FileFormat.Xml, stream);
				defaultSettings = stream.ToArray();
			}
		}

		/// <summary>
		/// Saves the current settings for the user.
		/// </summary>
		public void Save()
		{
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
				chart.Export(FileFormat.Xml, stream);
		}

		/// <summary>
		/// Loads the settings the user saved; does nothing when there are none.
		/// </summary>
		public void Load()
		{
			string path = FilePath;
			if (!File.Exists(path))
				return;
			using (FileStream stream = File.OpenRead(path))
				chart.Import(FileFormat.Xml, stream);
		}

		/// <summary>
		/// Puts back the settings kept by <see cref="SetAsDefault"/>.
		/// </summary>
		public void RestoreDefault()
		{
			if (defaultSettings == null)
				return;
			using (MemoryStream stream = new MemoryStream(defaultSettings, false))
				chart.Import(FileFormat.Xml, stream);
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
