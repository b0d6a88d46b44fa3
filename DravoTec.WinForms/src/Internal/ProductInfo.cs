namespace DravoTec.WinForms.Internal
{
	using System.IO;

	/// <summary>
	/// Where the library's own files are installed.
	/// </summary>
	internal static class ProductInfo
	{
		/// <summary>
		/// The path of a file beside the library's assembly; with <paramref name="mustExist"/>,
		/// null when there is no such file.
		/// </summary>
		internal static string GetFullPath(string fileName, bool mustExist)
		{
			string folder = Path.GetDirectoryName(typeof(ProductInfo).Assembly.Location);
			string path = Path.Combine(folder ?? string.Empty, fileName);
			return mustExist && !File.Exists(path) ? null : path;
		}
	}
}
