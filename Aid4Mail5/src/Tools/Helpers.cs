using System;
using System.Diagnostics;
using System.IO;

namespace Aid4Mail5.Tools
{
	public static class Helpers
	{
		/// <summary>
		/// Opens Explorer on a folder, or on the parent folder with the item selected when
		/// selectItem is set or the path is a file. Throws when the path does not exist.
		/// </summary>
		public static void LocateInExplorer(string path, bool selectItem = false)
		{
			if (!selectItem && Directory.Exists(path))
				Process.Start("explorer.exe", "\"" + path + "\"");
			else if (File.Exists(path) || Directory.Exists(path))
				Process.Start("explorer.exe", "/select,\"" + path + "\"");
			else
				throw new FileNotFoundException("The location \"" + path + "\" does not exist.");
		}

		/// <summary>
		/// Path of toPath relative to fromPath, which is a folder when fromIsFolder is set and a
		/// file otherwise; toPath itself when both are on different drives.
		/// </summary>
		public static string GetRelativePath(string fromPath, string toPath, bool fromIsFolder)
		{
			string fromFolder = fromIsFolder ? fromPath : Path.GetDirectoryName(fromPath);
			return Path.GetRelativePath(fromFolder, toPath);
		}

		/// <summary>
		/// Shortens a path to maxLength characters by putting "..." after its root, keeping the
		/// last folders whole, e.g. "C:\...\Projects\My project".
		/// </summary>
		public static string ShortenPathname(string path, int maxLength)
		{
			if (path == null || path.Length <= maxLength)
				return path;
			string root = Path.GetPathRoot(path) + "...";
			string tail = path.Substring(path.Length - (maxLength - root.Length));
			int separator = tail.IndexOf(Path.DirectorySeparatorChar);
			return root + (separator >= 0 ? tail.Substring(separator) : Path.DirectorySeparatorChar + tail);
		}

		/// <summary>
		/// "hh:mm:ss", with the days counted into the hours.
		/// </summary>
		public static string ConvertTimeSpanToString(TimeSpan timeSpan)
		{
			return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
		}
	}
}
