using System;

namespace TorriRa.Utils.Zip
{
	/// <summary>
	/// One entry of a zip archive, as the ZipReader is positioned on it.
	/// </summary>
	public sealed class ZipEntry
	{
		private readonly string _Name;
		private readonly long _Size;

		internal ZipEntry(string name, long size)
		{
			_Name = name;
			_Size = size;
		}

		/// <summary>
		/// The entry's path inside the archive.
		/// </summary>
		public string Name
		{
			get { return _Name; }
		}

		/// <summary>
		/// Uncompressed size in bytes.
		/// </summary>
		public long Size
		{
			get { return _Size; }
		}

		/// <summary>
		/// Folder entries end with a path separator and hold no data.
		/// </summary>
		public bool IsDirectory
		{
			get { return _Name.EndsWith("/", StringComparison.Ordinal) || _Name.EndsWith("\\", StringComparison.Ordinal); }
		}
	}
}
