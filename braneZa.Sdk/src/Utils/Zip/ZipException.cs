using System;
using System.Runtime.Serialization;

namespace TorriRa.Utils.Zip
{
	/// <summary>
	/// Thrown by ZipReader when a file is not a readable zip archive.
	/// </summary>
	[Serializable]
	public class ZipException : Exception
	{
		public ZipException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ZipException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
