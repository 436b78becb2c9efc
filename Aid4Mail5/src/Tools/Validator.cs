using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows.Input;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.Tools
{
	/// <summary>
	/// Checks of the text typed into the settings pages.
	/// </summary>
	public static class Validator
	{
		public static bool IsValidEmailAddress(string emailAddress)
		{
			if (string.IsNullOrWhiteSpace(emailAddress))
				return false;
			try
			{
				// The parsed address must be the whole text, so "Name <a@b.c>" is refused.
				MailAddress mailAddress = new MailAddress(emailAddress);
				return mailAddress.Address == emailAddress.Trim() && mailAddress.Host.Contains('.');
			}
			catch (FormatException)
			{
				return false;
			}
		}

		public static bool IsValidFullPath(string path, bool mustExist)
		{
			if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathFullyQualified(path))
				return false;
			return !mustExist || Directory.Exists(path) || File.Exists(path);
		}

		public static bool IsPositiveInteger(string text)
		{
			return !string.IsNullOrEmpty(text) && text.All(char.IsAsciiDigit);
		}

		/// <summary>
		/// Keys that may reach a numeric-only box: digits and the keys that edit or move the caret.
		/// </summary>
		public static bool IsCompatibleWithNumericKey(Key key)
		{
			return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9)
				|| key == Key.Back || key == Key.Delete || key == Key.Tab || key == Key.Enter
				|| key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End;
		}

		public static bool IsIntegerOrAdditionalChars(string text, string additionalChars)
		{
			return !string.IsNullOrEmpty(text) && text.All(c => char.IsAsciiDigit(c) || additionalChars.Contains(c));
		}

		/// <summary>
		/// True when the text is a date in one of the formats; an empty text counts as valid only
		/// when allowEmpty is set.
		/// </summary>
		public static bool IsValidDate(string text, string[] formats, bool allowEmpty)
		{
			if (string.IsNullOrWhiteSpace(text))
				return allowEmpty;
			return DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
		}

		/// <summary>
		/// Checks that the folder (created when missing) can be listed and written to.
		/// </summary>
		public static DirectoryError CheckIfDirectoryIsFullyAccessible(string path)
		{
			if (!IsValidFullPath(path, false))
				return DirectoryError.Invalid;
			try
			{
				if (!new DriveInfo(Path.GetPathRoot(path)).IsReady)
					return DirectoryError.DriveInaccessible;
			}
			catch (Exception)
			{
				return DirectoryError.DriveInaccessible;
			}
			try
			{
				Directory.CreateDirectory(path);
				Directory.EnumerateFileSystemEntries(path).FirstOrDefault();
			}
			catch (Exception)
			{
				return DirectoryError.Inaccessible;
			}
			try
			{
				string testFile = Path.Combine(path, Path.GetRandomFileName());
				File.WriteAllText(testFile, "");
				File.Delete(testFile);
			}
			catch (Exception)
			{
				return DirectoryError.Unwritable;
			}
			return DirectoryError.None;
		}
	}
}
