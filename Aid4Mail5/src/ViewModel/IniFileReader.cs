/*
 * Loads an INI-style text file into a lookup from lowercased section-plus-key strings to values,
 * and can also keep the file's raw or filtered lines for index-based access. The constructor only
 * checks that the file exists; nothing is read until one of the Read...File or ReadSection...
 * methods runs. Each of those gets the encoding from the base class, reads every line, skips
 * blanks and lines starting with ";" or "#", and adds entries to the shared dictionary. An
 * existing key is never overwritten, so when several readers run on one instance, the first value
 * seen is kept. The typed Read overloads, GetValue, FindKey, FindSection and GetLine then query
 * what was loaded, while folder paths under a FilterFolderList section go onto a separate stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aid4Mail5.ViewModel
{
	internal class IniFileReader : FileIOBase
	{
		/// <summary>
		/// Set to -1 by the constructor; no method here reads or changes it afterwards.
		/// </summary>
		public int SessionListSectionIndex
		{
			get;
			set;
		}

		/// <summary>
		///		List holding all Section & Key pairs
		/// </summary>
		protected Dictionary<string, string> _dictionary = new Dictionary<string, string>();

		/// <summary>
		/// Filled by ReadFile and ReadSettingsIniFile in file order, so the last folder listed ends
		/// up on top.
		/// </summary>
		private Stack<string> _filterFolderList = new Stack<string>();

		/// <summary>
		///	Constructor - Open the file and gather all sections and their keys.
		/// </summary>
		/// <param name="filePath"></param>
		public IniFileReader(string filePath)
			: base(filePath)
		{
			SessionListSectionIndex = -1;

			// The file's existence is checked only here, at construction; the read methods handle
			// their own failures later.
			if (!File.Exists(_filePath))
			{
				throw new IOException("INI file doesn't exist:\n" + _filePath);
			}
		}

		/// <summary>
		///		Reads the entire INI file and collects all Section/Key/Value pairs
		///	Stores the pairs in the dictionary List
		/// </summary>
		/// <returns>returns -1 if can't open file</returns>
		public int ReadFile()
		{
			int retVal = 0;

			Encoding encoding = null;

			// A false result from the base class's encoding lookup stops the read before the file
			// is opened, returning -1 with nothing changed.
			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				int separatorIndex = 0;
				string line = "";
				string currentSection = "";

				string key = "";
				string value = "";

				//***************************************************************************
				// Open the INI file
				Lines = File.ReadAllLines(_filePath, encoding).ToList();
				// Lines now holds every raw line of the file, including comments and blanks, so
				// FindKey, FindSection and GetLine see the file as written.
				for (int i = 0; i < Lines.Count; ++i)
				{
					if (Lines[i].Trim() != "")
					{
						line = Lines[i].Trim();
						if (line.StartsWith(";"))
						{
							continue;
						}
						else if (line.StartsWith("#"))
						{
							continue;
						}

						// Any line starting with "[" is taken as a header, and its first and last
						// characters are dropped, so "[ Main ]" gives "Main". A lone "[" makes
						// Substring throw, and the catch then returns -1.
						if (line.Substring(0, 1) == "[")
						{
							currentSection = line.Substring(1, line.Length - 2).Trim();
						}
						else
						{
							//***************************************************************************
							// Must be a Key/Value pair
							separatorIndex = line.IndexOf("=");
							// Requiring separatorIndex > 0 means the key can't be empty, so
							// "=value" lines and lines without "=" are not stored; values read
							// here keep any quotes.
							if (separatorIndex > 0)
							{
								key = line.Substring(0, separatorIndex).Trim();
								value = line.Substring(separatorIndex + 1, line.Length - separatorIndex - 1).Trim();
								string fullKey = (currentSection + key).ToLower();
								if (!_dictionary.ContainsKey(fullKey))
								{
									_dictionary.Add(fullKey, value);
								}
							}
							else if (currentSection.ToLower() == "filterfolderlist")
							{
								// Only lines without "=" in a section named FilterFolderList, in
								// any letter case, become folder entries, with quotes removed.
								_filterFolderList.Push(IniFileIOBase.RemoveQuotes(line));
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception ends the scan with -1, but the dictionary entries and folders
				// added before it stay in place.
				retVal = -1;
			}

			return retVal;
		}

		/// <summary>
		/// Read a section's lines from the settings file.
		/// </summary>
		/// <param name="searchedSection"></param>
		/// <param name="maxLines"></param>
		/// <returns></returns>
		public int ReadSectionFullLines(string searchedSection, int maxLines = 0)
		{
			bool inSection = false;
			int retVal = 0;

			Encoding encoding = null;

			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				string line = "";
				// Lines is emptied before the file is read, so afterwards it holds only the chosen
				// section's lines, or nothing if reading fails.
				Lines.Clear();
				List<string> tmpLines = new List<string>();

				string currentSection = "";
				//***************************************************************************
				// Open the INI file
				tmpLines = File.ReadAllLines(_filePath, encoding).ToList();
				int numLines = 0;

				for (int i = 0; i < tmpLines.Count; ++i)
				{
					line = tmpLines[i].Trim();

					//***************************************************************************
					// ignore empty lines
					if (line == "")
					{
						continue;
					}
					if (line.StartsWith(";"))
					{
						continue;
					}
					else if (line.StartsWith("#"))
					{
						continue;
					}

					if (line.Substring(0, 1) == "[")
					{
						currentSection = line.Substring(1, line.Length - 2).Trim();
						// Header names are trimmed but compared case-sensitively, so "main" does
						// not select "[Main]". A later header with the same name switches
						// collection back on.
						inSection = (currentSection == searchedSection);
					}
					else if (inSection)	// Within section already. Just grab all lines
					{
						// numLines is never reset. With maxLines 2 and the section appearing twice
						// with three lines each, only the first two lines of the first occurrence
						// are kept, and all later lines are counted and skipped. A maxLines of 0
						// or less keeps everything.
						if (maxLines > 0)
						{
							++numLines;

							if (numLines > maxLines)
							{
								continue;
							}
						}
						// Stored lines are trimmed, and the header lines themselves are not added.
						Lines.Add(line);
					}
				}// EndInt for
			}
			catch (Exception)
			{
			}
			// Returns 0 even when the read throws, because the catch sets nothing; -1 comes only
			// from the encoding lookup, and otherwise an empty Lines is the only sign of failure.
			return retVal;

		}

		/// <summary>
		/// Read a section with its keys/value pairs from the gui.ini file
		/// </summary>
		/// <param name="searchedSection"></param>
		/// <returns></returns>
		public int ReadSectionKeysAndValues(string searchedSection)
		{
			bool inSection = false;
			int retVal = 0;

			Encoding encoding = null;

			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				int separatorIndex = 0;
				string line = "";
				// Lines is cleared here but never refilled by this method, so it is empty after
				// the call.
				Lines.Clear();
				List<string> tmpLines = new List<string>();

				string currentSection = "";

				string key = "";
				string value = "";
				string strippedString = "";

				//***************************************************************************
				// Open the INI file
				tmpLines = File.ReadAllLines(_filePath, encoding).ToList();

				for (int i = 0; i < tmpLines.Count; ++i)
				{
					if (tmpLines[i].Trim() != "")
					{
						line = tmpLines[i].Trim().TrimStart();
						if (line.StartsWith(";"))
						{
							continue;
						}
						else if (line.StartsWith("#"))
						{
							continue;
						}

						if (line.Substring(0, 1) == "[")
						{
							// Unlike ReadFile, the name between the brackets is not trimmed, so "[
							// Main ]" yields " Main " and only an identical searchedSection
							// matches, letter case included.
							strippedString = line.Substring(1, line.Length - 2);
							currentSection = strippedString;
							inSection = (currentSection == searchedSection);
						}
						else if (inSection)
						{
							//***************************************************************************
							// Must be a Key/Value pair
							separatorIndex = line.IndexOf("=");
							if (separatorIndex > 0)
							{
								key = line.Substring(0, separatorIndex).TrimEnd();
								value = line.Substring(separatorIndex + 1, line.Length - separatorIndex - 1);
								value = value.Trim();
								// Values are trimmed and then stripped of quotes before they are
								// stored; keys from other sections are ignored.
								value = IniFileIOBase.RemoveQuotes(value);
								string fullKey = (currentSection + key).ToLower();
								if (!_dictionary.ContainsKey(fullKey))
								{
									_dictionary.Add(fullKey, value);
								}
							}
						}
					}
				}// EndInt for
			}
			catch (Exception)
			{
				retVal = -1;
			}
			return retVal;
		}

		/// <summary>
		/// Read all the key/value pairs of an INI file.
		/// </summary>
		/// <returns>returns -1 if can't open file</returns>
		public int ReadIniFile()
		{
			int retVal = 0;

			Encoding encoding = null;

			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				int i = 0;
				int separatorIndex = 0;
				string line = "";
				string currentSection = "";

				string key = "";
				string value = "";
				string strippedLine = "";

				//***************************************************************************
				// Open the INI file
				Lines = File.ReadAllLines(_filePath, encoding).ToList();
				for (i = 0; i < Lines.Count; ++i)
				{
					if (Lines[i].Trim() != "")
					{
						// Only leading whitespace is removed, so the line may still end in spaces;
						// the value's own Trim takes care of them.
						line = Lines[i].TrimStart();
						if (line.StartsWith(";"))
						{
							continue;
						}
						else if (line.StartsWith("#"))
						{
							continue;
						}

						if (line.Substring(0, 1) == "[")
						{
							// The length comes from the right-trimmed copy while Substring runs on
							// the left-trimmed line: "[Main]  " gives length 6 and Substring(1, 4)
							// = "Main". Spaces inside the brackets are kept.
							strippedLine = line.TrimEnd();
							currentSection = line.Substring(1, strippedLine.Length - 2);
						}
						else
						{
							//***************************************************************************
							// Must be a Key/Value pair
							separatorIndex = line.IndexOf("=");
							if (separatorIndex > 0)
							{
								key = line.Substring(0, separatorIndex).TrimEnd();
								value = line.Substring(separatorIndex + 1, line.Length - separatorIndex - 1);
								value = value.Trim();
								// Values lose their quotes here, unlike in ReadFile and
								// ReadProjectIniFile. No filter folders are collected by this
								// method.
								value = IniFileIOBase.RemoveQuotes(value);
								string fullKey = (currentSection + key).ToLower();
								if (!_dictionary.ContainsKey(fullKey))
								{
									_dictionary.Add(fullKey, value);
								}
							}
						}
					}
				}//EndInt for
			}
			catch (Exception)
			{
				retVal = -1;
			}

			return retVal;
		}

		/// <summary>
		/// Read the app.ini file
		/// </summary>
		/// <returns></returns>
		public int ReadAppIniFile()
		{
			// The app, gui, progress and authentication readers all parse the same way, through
			// ReadIniFile.
			return ReadIniFile();
		}

		/// <summary>
		/// Read the gui.ini file
		/// </summary>
		/// <returns></returns>
		public int ReadGuiIniFile()
		{
			return ReadIniFile();
		}

		/// <summary>
		/// Read the progress.ini file
		/// </summary>
		/// <returns></returns>
		public int ReadProgressIniFile()
		{
			return ReadIniFile();
		}

		/// <summary>
		/// Read the Google App authentication file.
		/// </summary>
		/// <returns></returns>
		public int ReadAuthGoogleIniFile()
		{
			return ReadIniFile();
		}
		/// <summary>
		/// Read a project file.
		/// </summary>
		/// <returns></returns>
		public int ReadProjectIniFile()
		{
			int retVal = 0;

			Encoding encoding = null;

			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				int separatorIndex = 0;
				string line = "";
				string currentSection = "";

				string key = "";
				string value = "";

				bool first = true;

				List<string> lines = new List<string>();
				// A failure to read the file is swallowed here and leaves an empty list, so the
				// method returns 0 with nothing loaded.
				try
				{
					lines = File.ReadAllLines(_filePath, encoding).ToList();
				}
				catch (Exception)
				{
					// no worries
				}

				// Unlike the other readers, this one neither replaces nor clears Lines. It appends
				// a normalized copy of the file: trimmed lines, comments and blanks dropped, and
				// one empty line before every header after the first.
				for (int i = 0; i < lines.Count; ++i)
				{
					line = lines[i].Trim();
					if (line == "")
					{
						continue;
					}
					if (line.StartsWith(";"))
					{
						continue;
					}
					else if (line.StartsWith("#"))
					{
						continue;
					}

					if (line.Substring(0, 1) == "[")
					{
						currentSection = line.Substring(1, line.Length - 2).Trim();
						// first puts the blank line only between sections, giving for example
						// "[A]", "x=1", "", "[B]".
						if (first)
						{
							first = false;
						}
						else
						{
							Lines.Add("");
						}
						Lines.Add(line);
					}
					else
					{
						//***************************************************************************
						// Must be a Key/Value pair
						separatorIndex = line.IndexOf("=");
						if (separatorIndex > 0)
						{
							key = line.Substring(0, separatorIndex).Trim();
							value = line.Substring(separatorIndex + 1, line.Length - separatorIndex - 1).Trim();
							string fullKey = (currentSection + key).ToLower();
							if (!_dictionary.ContainsKey(fullKey))
							{
								_dictionary.Add(fullKey, value);
							}
						}
						// Every non-header line goes into Lines, including lines without "=", even
						// though only key/value lines enter the dictionary; values here keep their
						// quotes.
						Lines.Add(line);
					}
				}//EndInt for
			}
			catch (Exception)
			{
				retVal = -1;
			}

			return retVal;
		}

		/// <summary>
		///		Reads the Settings INI file and collects all Section/Key/Value pairs
		///	Stores the pairs in the dictionary List
		/// </summary>
		/// <returns>returns -1 if can't open file</returns>
		public int ReadSettingsIniFile()
		{
			bool inFilterFolderList = false;
			int retVal = 0;

			Encoding encoding = null;

			if (!GetFileEncoding(ref encoding))
			{
				return -1;
			}

			try
			{
				int i = 0;
				int separatorIndex = 0;
				string line = "";

				string line2;
				//***************************************************************************
				// Open the INI file
				Lines = File.ReadAllLines(_filePath, encoding).ToList();

				//***************************************************************************
				// Parse the file
				string currentSection = "";

				// Skip comments which start at the beginning of the line and
				// blank lines, and remove leading/trailing blanks.

				//***************************************************************************
				string key = "";
				string value = "";

				string strippedString = "";

				for (i = 0; i < Lines.Count; ++i)
				{
					if (Lines[i].Trim() != "")
					{
						line = Lines[i];
						line2 = line.TrimStart();
						if (line2.StartsWith(";"))
						{
							continue;
						}
						else if (line2.StartsWith("#"))
						{
							continue;
						}

						if (line2.Substring(0, 1) == "[")
						{
							strippedString = line2.TrimEnd();
							currentSection = line2.Substring(1, strippedString.Length - 2);
							// This is an exact, case-sensitive match, so only "[FilterFolderList]"
							// turns on folder collection. While it is on, no line of that section
							// enters the dictionary.
							inFilterFolderList = (currentSection == "FilterFolderList");
						}
						else
						{

							//***************************************************************************
							// Must be a Key/Value pair
							separatorIndex = line2.IndexOf("=");
							if (separatorIndex > 0 && !inFilterFolderList)
							{
								key = line2.Substring(0, separatorIndex).TrimEnd();
								value = line2.Substring(separatorIndex + 1, line2.Length - separatorIndex - 1);
								value = value.Trim();
								value = IniFileIOBase.RemoveQuotes(value);
								string fullKey = (currentSection + key).ToLower();
								if (!_dictionary.ContainsKey(fullKey))
								{
									_dictionary.Add(fullKey, value);
								}
							}
							else if (inFilterFolderList)
							{
								// RemoveQuotes gets the original line, not the left-trimmed copy,
								// and lines containing "=" are taken as folders too.
								string srcFolderPath = IniFileIOBase.RemoveQuotes(line);
								// An unquoted "[ROOT]" would be read as a section header, so only
								// the quoted form reaches this point. It is stored as "Root", the
								// root node's path in the source folder tree.
								if (srcFolderPath == "[ROOT]")
								{
									srcFolderPath = "Root";
								}

								_filterFolderList.Push(srcFolderPath);
							}
						}
					}
				}// EndChild for
			}
			catch (Exception)
			{
				retVal = -1;
			}

			return retVal;
		}

		/// <summary>
		/// Compares each whole stored line, lowercased but not trimmed, with lcKey, so the argument
		/// must be the complete line in lowercase, such as "name=value". Returns the first matching
		/// index, or -1 if none matches.
		/// </summary>
		public int FindKey(string lcKey)
		{
			int retIndex = -1;

			for (int i = 0; i < Lines.Count; ++i)
			{
				string tmp = Lines[i];

				if (tmp.ToLower() == lcKey)
				{
					retIndex = i;
					break;
				}
			}

			return retIndex;// not found
		}

		/// <summary>
		/// Each line is trimmed and lowercased before the comparison, so a stored "  [Main]"
		/// matches the argument "[main]"; an argument with any capital letters never matches.
		/// </summary>
		public int FindSection(string section)
		{
			int retIndex = -1;

			for (int i = 0; i < Lines.Count; ++i)
			{
				string tmp = Lines[i].Trim();

				if (tmp.ToLower() == section)
				{
					retIndex = i;
					break;
				}
			}

			return retIndex;// not found
		}

		public string GetLine(int index)
		{
			string retVal = "";

			// An out-of-range index throws instead of returning "", so check for the -1 that
			// FindKey and FindSection return before calling this.
			if (index < 0 || index >= Lines.Count)
			{
				// bad array subscript.
				throw new ArgumentOutOfRangeException();
			}

			retVal = Lines[index];

			return retVal;
		}
		/// <summary>
		/// fullKey must already be in stored form, the lowercased section and key joined; a missing
		/// key returns null rather than "".
		/// </summary>
		public string GetValue(string fullKey)
		{
			string retVal;
			_dictionary.TryGetValue(fullKey, out retVal);
			return retVal;
		}

		public void CopyFilterFolderList(ref Stack filterFolderList)
		{
			// The non-generic Stack enumerates the generic one from the top and pushes in that
			// order, which reverses it. For folders read as A, B, C, the field pops C, B, A but
			// the copy pops A, B, C.
			filterFolderList = new Stack(_filterFolderList);
		}

		/// <summary>
		/// A missing key is caught and reported as false, with value set to "".
		/// </summary>
		public bool Read(string section, string key, out string value)
		{
			bool retVal = true;
			try
			{
				value = _dictionary[(section + key).ToLower()];
			}
			catch (Exception)
			{
				value = "";
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Parsing uses the current culture; a missing key, or text that is not a whole number in
		/// range, gives 0 and false.
		/// </summary>
		public bool Read(string section, string key, out int value)
		{
			bool retVal = true;
			try
			{
				value = int.Parse(_dictionary[(section + key).ToLower()]);
			}
			catch (Exception)
			{
				value = 0;
				retVal = false;
			}

			return retVal;
		}

		public bool Read(string section, string key, out long value)
		{
			bool retVal = true;
			try
			{
				value = long.Parse(_dictionary[(section + key).ToLower()]);
			}
			catch (Exception)
			{
				value = 0;
				retVal = false;
			}

			return retVal;
		}

		public bool Read(string section, string key, out double value)
		{
			bool retVal = true;
			try
			{
				value = double.Parse(_dictionary[(section + key).ToLower()]);
			}
			catch (Exception)
			{
				value = 0;
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Only "yes", "true" or "1", in any letter case, give true. Any other stored value, such
		/// as "no" or "on", gives false while the method still returns true.
		/// </summary>
		public bool Read(string section, string key, out bool value)
		{
			bool retVal = true;
			try
			{
				string tmp = _dictionary[(section + key).ToLower()].ToLower();

				value = (tmp == "yes" || tmp == "true" || tmp == "1");
			}
			catch (Exception)
			{
				value = false;
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Parsing ignores case and also accepts numeric text; a missing key, an unknown name or a
		/// type that isn't an enum gives null and false.
		/// </summary>
		public bool Read(string section, string key, System.Type enumType, out Enum value)
		{
			bool retVal = true;
			try
			{
				string strValue = _dictionary[(section + key).ToLower()];
				value = (Enum)Enum.Parse(enumType, strValue, true);
			}
			catch (Exception)
			{
				value = null;
				retVal = false;
			}

			return retVal;
		}
	}// End class
}
