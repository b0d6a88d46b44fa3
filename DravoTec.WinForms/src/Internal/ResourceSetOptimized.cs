namespace DravoTec.WinForms.Internal
{
	using System.IO;
	using System.Resources;

	/// <summary>
	/// The resource set of the layouts of the chart's dialogs. It reads the whole set once when
	/// created, so looking up the many small layout values does not go back to the stream.
	/// </summary>
	public sealed class ResourceSetOptimized : ResourceSet
	{
		public ResourceSetOptimized(Stream stream) : base(stream)
		{
		}

		public ResourceSetOptimized(IResourceReader reader) : base(reader)
		{
		}

		/// <summary>
		/// Lookups ignore the case of the name, as the layouts are written by hand.
		/// </summary>
		public override object GetObject(string name)
		{
			return base.GetObject(name, true);
		}

		public override string GetString(string name)
		{
			return base.GetString(name, true);
		}
	}
}
