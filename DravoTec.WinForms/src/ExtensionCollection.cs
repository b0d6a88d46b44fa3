namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using System.Reflection;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Objects that extend the chart. The chart calls into them by method name: an extension
	/// takes part in a call when it has a public method named like the method id, and a method
	/// that returns true stops the call from going to later extensions. Extensions that are
	/// gallery types add their galleries to the gallery command.
	/// </summary>
	public sealed class ExtensionCollection : IEnumerable
	{
		Chart chart;
		readonly ArrayList items;
		readonly Hashtable galleries;

		internal ExtensionCollection(Chart chart)
		{
			this.chart = chart;
			items = new ArrayList();
			galleries = new Hashtable();
		}

		internal void SetChart(Chart chart)
		{
			this.chart = chart;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public object this[int index]
		{
			get { return items[index]; }
		}

		/// <summary>
		/// Adds an extension. A gallery type gets its galleries added to the chart's commands.
		/// </summary>
		public void Add(object extension)
		{
			items.Add(extension);
			AmbientUtils.SetAmbient(extension, chart);
			IGalleryType galleryType = extension as IGalleryType;
			if (galleryType != null && chart != null && chart.ShouldSerializeCommands())
				CommandHelper.BuildGalleryCommands(chart, galleryType);
		}

		public void Remove(object extension)
		{
			items.Remove(extension);
			foreach (object key in new ArrayList(galleries.Keys))
				if (((GalleryEntry) galleries[key]).type == extension)
				{
					galleries.Remove(key);
					if (chart != null && chart.ShouldSerializeCommands())
						CommandHelper.RemoveSubCommand(chart, (int) key);
				}
		}

		public int IndexOf(object extension)
		{
			return items.IndexOf(extension);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		/// <summary>
		/// Calls the method on every extension that has it, until one returns true.
		/// </summary>
		internal bool Dispatch(ExtensionId id, Enum method, params object[] args)
		{
			foreach (object extension in items)
			{
				MethodInfo info = extension.GetType().GetMethod(method.ToString(), BindingFlags.Public | BindingFlags.Instance);
				if (info == null || info.GetParameters().Length != args.Length)
					continue;
				object result = info.Invoke(extension, args);
				if (result is bool && (bool) result)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Calls the method on every extension that has it.
		/// </summary>
		internal void Invoke(ExtensionId id, Enum method, params object[] args)
		{
			foreach (object extension in items)
			{
				MethodInfo info = extension.GetType().GetMethod(method.ToString(), BindingFlags.Public | BindingFlags.Instance);
				if (info != null && info.GetParameters().Length == args.Length)
					info.Invoke(extension, args);
			}
		}

		internal void InvokeMethod(ExtensionId id, Enum method, object[] args)
		{
			Invoke(id, method, args);
		}

		/// <summary>
		/// Adds the galleries of every gallery extension to the gallery command.
		/// </summary>
		internal void MergeCommands(CommandCollection commands)
		{
			galleries.Clear();
			foreach (object extension in items)
			{
				IGalleryType galleryType = extension as IGalleryType;
				if (galleryType != null)
					CommandHelper.BuildGalleryCommands(chart, galleryType);
			}
		}

		/// <summary>
		/// Records that the command <paramref name="commandId"/> selects sub-gallery
		/// <paramref name="index"/> of <paramref name="galleryType"/>.
		/// </summary>
		internal void RegisterGallery(int commandId, IGalleryType galleryType, int index)
		{
			galleries[commandId] = new GalleryEntry(galleryType, index);
		}

		/// <summary>
		/// The gallery type of an extension gallery, by the command that selects it; null when none.
		/// </summary>
		internal IGalleryType ResolveGallery(int commandId, out int index)
		{
			GalleryEntry entry = (GalleryEntry) galleries[commandId];
			if (entry == null)
			{
				index = 0;
				return null;
			}
			index = entry.index;
			return entry.type;
		}

		sealed class GalleryEntry
		{
			internal readonly IGalleryType type;
			internal readonly int index;

			internal GalleryEntry(IGalleryType type, int index)
			{
				this.type = type;
				this.index = index;
			}
		}
	}
}
