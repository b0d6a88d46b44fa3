/*
 * A log4net pattern converter that writes a folder path into the log output. The path comes from
 * the converter's Option, read as a special folder name, with fallbacks when that folder is empty.
 */
using System;

using log4net;
using log4net.Util;
using System.IO;


namespace TorriRa.Logging
{
	public class FolderPatternConverter : PatternConverter
	{
		protected override void Convert(TextWriter writer, object state)
		{
			// Option is parsed ignoring case, so "applicationdata" and "ApplicationData" name the
			// same folder. An unknown name makes Enum.Parse throw.
			Environment.SpecialFolder folderId =
				 (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), Option, true);

			string folderName = Environment.GetFolderPath(folderId);

			if (string.IsNullOrEmpty(folderName))
			{
				// use the ApplicationData folder as a backup location
				folderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

				// if empty use Temp folder
				if (string.IsNullOrEmpty(folderName))
				{
					folderName = Path.GetTempPath();
				}
			}

			writer.Write(folderName);
		}

	}

}
