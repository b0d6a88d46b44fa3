using System;
using System.IO;
using System.IO.Compression;

namespace TorriRa.Utils.Zip
{
	/// <summary>
	/// Walks the entries of a zip file one at a time: MoveNext moves to the next entry and Read
	/// reads that entry's uncompressed data.
	/// </summary>
	public sealed class ZipReader : IDisposable
	{
		private readonly ZipArchive _Archive;
		private int _Index = -1;
		private ZipEntry _Current;
		private Stream _EntryStream;

		public ZipReader(string fileName)
		{
			FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				_Archive = new ZipArchive(file, ZipArchiveMode.Read);
			}
			catch (InvalidDataException ex)
			{
				file.Dispose();
				throw new ZipException(fileName + " is not a valid zip archive.", ex);
			}
		}

		/// <summary>
		/// The entry the reader is on; null before the first MoveNext and after the last.
		/// </summary>
		public ZipEntry Current
		{
			get { return _Current; }
		}

		public bool MoveNext()
		{
			CloseEntryStream();
			_Index++;
			if (_Index >= _Archive.Entries.Count)
			{
				_Current = null;
				return false;
			}
			ZipArchiveEntry entry = _Archive.Entries[_Index];
			_Current = new ZipEntry(entry.FullName, entry.Length);
			return true;
		}

		/// <summary>
		/// Reads the current entry's data; returns 0 at its end.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (_Current == null)
			{
				throw new InvalidOperationException("The reader is not on an entry.");
			}
			if (_Current.IsDirectory)
			{
				return 0;
			}
			if (_EntryStream == null)
			{
				_EntryStream = _Archive.Entries[_Index].Open();
			}
			return _EntryStream.Read(buffer, offset, count);
		}

		public void Close()
		{
			CloseEntryStream();
			_Archive.Dispose();
		}

		public void Dispose()
		{
			Close();
		}

		private void CloseEntryStream()
		{
			if (_EntryStream != null)
			{
				_EntryStream.Dispose();
				_EntryStream = null;
			}
		}
	}
}
