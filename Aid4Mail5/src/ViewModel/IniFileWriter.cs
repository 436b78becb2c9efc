/*
 * Builds INI text line by line in memory, writing booleans as Yes and No, then WriteFile saves all
 * lines in UTF-8, either replacing the file or appending to it.
 */
using System;
using System.IO;
using System.Text;

namespace Aid4Mail5.ViewModel
{
	internal class IniFileWriter : FileIOBase
	{
		private static readonly object _lockWriteFile = new object();

		/// <summary>
		/// Creates the target directory up front, so WriteFile does not fail because the folder is
		/// missing.
		/// </summary>
		public IniFileWriter(string filePath) : base(filePath) 
		{
			string dirPath = Path.GetDirectoryName(_filePath);
			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}
		}

		public void AddSectionWithoutNewLine(string section)
		{
			Lines.Add("[" + section + "]");
		}

		public void AddSection(string section)
		{
			// Prefixes a line break so each section follows a blank line; use
			// AddSectionWithoutNewLine for the first section.
			Lines.Add(Environment.NewLine + "[" + section + "]");
		}

		public void AddLine(string value)
		{
			Lines.Add(value);
		}

		public void AddKey(string key)
		{
			Lines.Add(key + "=");
		}

		public void AddLine(string key, string value)
		{
			Lines.Add(key + "=" + value);
		}

		public void AddLine(string key, bool value)
		{
			Lines.Add(key + "=" + (value ? "Yes" : "No"));
		}

		public void AddLine(string key, Enum value)
		{
			Lines.Add(key + "=" + value.ToString());
		}

		public void AddLine(string key, int? value)
		{
			if (value == null)
			{
				AddKey(key);
			}
			else
			{
				Lines.Add(key + "=" + value.ToString());
			}
		}

		public void AddLine(string key, int value)
		{
			Lines.Add(key + "=" + value.ToString());
		}

		public void AddLine(string key, double value)
		{
			// Formats with the current culture, so the decimal separator depends on the machine's
			// regional settings.
			Lines.Add(key + "=" + value.ToString());
		}

		public void AddBlankLine()
		{
			Lines.Add(Environment.NewLine);
		}

		public int WriteFile(bool append = false)
		{
			// The static lock serializes writes from all instances in the process. Returns 0 on
			// success or when there are no lines, and -1 if writing throws; Lines is kept after
			// writing.
			lock(_lockWriteFile)
			{
				int result = 0;

				if (Lines.Count > 0)
				{
					if (Lines[0].Trim() == "")     // First blank line may cause problems to Aid4MailEngine, remove it
						Lines.RemoveAt(0);

					try
					{
						if (append == true)
						{
							File.AppendAllLines(_filePath, Lines, Encoding.UTF8);
						}
						else
						{
							File.WriteAllLines(_filePath, Lines, Encoding.UTF8);
						}
					}
					catch (Exception exc)
					{
						result = -1;
					}
				}

				return result;
			}
		}
	}

}
