/*
 * Loads an INI-style text file into the inherited Lines list as typed entries (blank, comment,
 * section, key/value pair, bare value, end marker) and writes that list back out. Each
 * Read...IniFile method makes one pass over the trimmed lines, and the methods differ only in
 * which sections or lines they keep; each appends an END entry that DeleteSection uses as a stop.
 * While reading, the kept content is folded into _signature, and WriteFile builds the same kind of
 * string from Lines and rewrites the file only when the two differ or force is set. The Insert,
 * Modify and Delete methods work on list indexes, and FindFullKey turns a lowercase "section.key"
 * name into such an index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aid4Mail5.ViewModel
{
    // ******************************************************************
    //  This class reads/writes direly from/to the ini file.

    // ******************************************************************

    class IniFileReaderWriter : IniFileIOBase
    {
        /// <summary>
        /// Concatenation of what was read: lowercase full key plus value for pairs, raw text for
        /// other lines. WriteFile compares it to _ComputeNewSignature to decide whether anything
        /// changed. It only grows: a second Read call appends to it, and WriteFile does not refresh
        /// it after writing.
        /// </summary>
        private string _signature = "";
        /// <summary>
        /// Static, so writes from every instance in the process are serialized; the Read methods do
        /// not take this lock.
        /// </summary>
        private static readonly Object _lockReadWriteFile = new Object();

        // ******************************************************************
        public IniFileReaderWriter(string filePath) : base(filePath)
        {
            // Directory.CreateDirectory also creates any missing parent folders, so a later
            // WriteFile to a new path has a folder to create the file in.
            var dirPath = Path.GetDirectoryName(_filePath);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
        }

        // ******************************************************************
        public int ReadSettingsIniFile()
        {
            // Returns 0 on success and -1 if anything inside the try throws; entries added before
            // the failure stay in Lines and no END entry is appended.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                // fileEncoding is filled through the ref argument and then handed to
                // File.ReadAllLines.
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                // A missing file is treated as empty. Lines then holds only the END
                // line, the signature stays empty, and the method still returns 0.
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }


                for (var i = 0; i < lines.Count; i++)
                {
                    // Trimming first lets indented comments and headers be recognized, and the
                    // trimmed text is what gets stored as originalLine.
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        // Drops the first and last characters on the assumption that the line ends
                        // in ']': "[ Main ]" gives "Main". A lone "[" makes Substring throw, so
                        // the whole read returns -1.
                        section = line.Substring(1, line.Length - 2).Trim();
                        _AddSectionLine(section);
                    }
                    // Do we have a property.value line
                    else
                    {
                        // The first '=' splits the line, so "Filter=a=b" gives key "Filter" and
                        // value "a=b". A line that starts with '=' yields 0 and is not treated as
                        // a pair.
                        commentPos = line.IndexOf("=");
                        if (commentPos > 0)
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            // Lowercase "section.key" is the lookup name FindFullKey uses: section
                            // "Main" with "Path = C:\Data" gives "main.path", key "Path" and value
                            // "C:\Data". Pairs before any header get a leading dot, e.g. ".path".
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            // This is the same lcFullKey+value string that _ComputeNewSignature
                            // builds for a PAIR entry, so an untouched pair contributes
                            // identically to both signatures.
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            // Only lines without '=' inside [FilterFolderList] (any case) become
                            // VALUE entries. Elsewhere such lines go into the signature but not
                            // into Lines, so the computed signature differs and the next
                            // non-forced WriteFile rewrites the file without them.
                            if (section.ToLower() == "filterfolderlist")
                            {
                                _AddValueLine(line);
                                // _AddValueLine stores the line as value, and _ComputeNewSignature
                                // adds a VALUE entry's value, so these lines match on both sides.
                                _signature += line;
                            }
                            else
                            {
                                _signature += line;
                            }
                        }
                    }
                }

                // Marks the end of the list: DeleteSection stops at it, and WriteFile writes
                // nothing for it.
                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public int ReadProjectIniFile()
        {
            // Same pass as ReadSettingsIniFile, except that the [FilterFolderList] header is not
            // kept and SessionList pairs go only into the signature.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }

                for (var i = 0; i < lines.Count; i++)
                {
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        // Only the header is dropped. Pairs under it are still added with
                        // lcFullKey "filterfolderlist.<key>", and lines without '=' enter only the
                        // signature.
                        if (section.ToLower() != "filterfolderlist") // handled in Settings file
                            _AddSectionLine(section);
                    }
                    // Do we have a property.value line
                    else
                    {
                        commentPos = line.IndexOf("=");
                        // This section test is case-sensitive, unlike the FilterFolderList one, so
                        // pairs under "[sessionlist]" are kept. Skipped SessionList pairs still
                        // enter the signature as raw lines that no entry in Lines reproduces.
                        if (commentPos > 0 && section != "SessionList") // handled in Settings file
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            _signature += line;
                        }
                    }
                }

                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public int ReadAppIniFile()
        {
            // Same pass as the other readers, except that [RecentProjects] is handled on its own:
            // neither its header nor its entries are added to Lines.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }

                // Counts the non-blank, non-comment lines under [RecentProjects]; it is not reset,
                // so it runs across all such sections in the file.
                var numOfRecentProjects = 0;
                // Set on entering [RecentProjects] and cleared by the next header. Blank and
                // comment lines are still added while it is set, because those checks come first.
                var readingRecentProjects = false;

                for (var i = 0; i < lines.Count; i++)
                {
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        if (section.ToLower() == "recentprojects")
                            readingRecentProjects = true;
                        else
                        {
                            readingRecentProjects = false;
                            _AddSectionLine(section);
                        }
                    }
                    else if (readingRecentProjects)
                    {
                        // Only the first App.MaxRecentProjects entries reach the signature. If the
                        // limit were 5, a sixth line would be ignored entirely. None of these
                        // lines are put into Lines.
                        if (++numOfRecentProjects <= App.MaxRecentProjects)
                            _signature += line;
                    }
                    // Do we have a property.value line
                    else
                    {
                        commentPos = line.IndexOf("=");
                        if (commentPos > 0)
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            // Outside [RecentProjects], lines without '=' enter the signature
                            // only, as in the other readers.
                            _signature += line;
                        }
                    }
                }

                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public int ReadGuiIniFile()
        {
            // Plain pass with no special sections: every header is kept, pairs become PAIR
            // entries, and other text lines enter only the signature.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }

                for (var i = 0; i < lines.Count; i++)
                {
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        // Every header is kept here, including FilterFolderList and SessionList,
                        // which other readers treat specially.
                        _AddSectionLine(section);
                    }
                    // Do we have a property.value line
                    else
                    {
                        commentPos = line.IndexOf("=");
                        if (commentPos > 0)
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            // Such a line is not kept in Lines, so a file that contains one has a
                            // signature mismatch and is rewritten without it on the next
                            // non-forced WriteFile.
                            _signature += line;
                        }
                    }
                }

                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public int ReadProgressIniFile()
        {
            // Same logic as ReadGuiIniFile; which file is read depends only on the path given to
            // the constructor.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }

                for (var i = 0; i < lines.Count; i++)
                {
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        _AddSectionLine(section);
                    }
                    // Do we have a property.value line
                    else
                    {
                        commentPos = line.IndexOf("=");
                        if (commentPos > 0)
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            // Later duplicates of a key are kept as separate PAIR entries;
                            // FindFullKey returns the first of them.
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            _signature += line;
                        }
                    }
                }

                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public int ReadAuthGoogleIniFile()
        {
            // Same logic as ReadGuiIniFile and ReadProgressIniFile, applied to the file at
            // _filePath.
            var rc = 0;
            Encoding fileEncoding = null;

            try
            {
                GetFileEncoding(ref fileEncoding);

                var commentPos = 0;
                var line = "";
                var section = "";
                var lcFullKey = "";
                var key = "";
                var value = "";

                var lines = new List<string>();
                try
                {
                    lines = File.ReadAllLines(_filePath, fileEncoding).ToList();
                }
                catch (FileNotFoundException)
                {
                }

                for (var i = 0; i < lines.Count; i++)
                {
                    line = lines[i].Trim();

                    // Check for blank line
                    if (line == "")
                    {
                        _AddBlankLine();
                    }
                    // Do we have a comment line
                    else if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        _AddCommentLine(line);
                    }
                    // Do we have a section line
                    else if (line.Substring(0, 1) == "[")
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        _AddSectionLine(section);
                    }
                    // Do we have a property.value line
                    else
                    {
                        commentPos = line.IndexOf("=");
                        if (commentPos > 0)
                        {
                            key = line.Substring(0, commentPos).Trim();
                            value = line.Substring(commentPos + 1, line.Length - commentPos - 1).Trim();
                            lcFullKey = (section + "." + key).ToLower();
                            _AddLine(line, lcFullKey, key, value);
                            // Values enter the signature verbatim, so any change to a value text
                            // makes WriteFile rewrite the file.
                            _signature = _signature + lcFullKey + value;
                        }
                        else
                        {
                            _signature += line;
                        }
                    }
                }

                _AddEndLine();
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        private void _AddBlankLine()
        {
            // Line arguments run type, originalLine, lcFullKey, key, value, the same order in
            // which ModifyType copies them.
            Lines.Add(new Line(LINE_TYPE.BLANK, "", "", "", ""));
        }

        // ******************************************************************
        private void _AddEndLine()
        {
            Lines.Add(new Line(LINE_TYPE.END, "", "", "", ""));
        }

        // ******************************************************************
        private void _AddCommentLine(string comment)
        {
            Lines.Add(new Line(LINE_TYPE.COMMENT, comment, "", "", ""));
        }

        // ******************************************************************
        private void _AddSectionLine(string section)
        {
            // Section entries store the lowercased name as lcFullKey and the original name as key,
            // so FindFullKey("main") finds "[Main]", and WriteFile writes it back in its original
            // case.
            Lines.Add(new Line(LINE_TYPE.SECTION, "", section.ToLower(), section, ""));
        }

        // ******************************************************************
        private void _AddValueLine(string value)
        {
            // A bare value keeps its text in value and leaves originalLine empty; InsertValueLine
            // fills both.
            Lines.Add(new Line(LINE_TYPE.VALUE, "", "", "", value));
        }

        // ******************************************************************
        private void _AddLine(string originalLine, string lcFullKey, string key, string value)
        {
            // originalLine is kept, but WriteFile rebuilds PAIR text from key and value, so
            // spacing around '=' is not preserved.
            Lines.Add(new Line(LINE_TYPE.PAIR, originalLine, lcFullKey, key, value));
        }

        // ******************************************************************
        public void InsertBlankLine(int index)
        {
            // Each Insert shifts every later entry up by one, so indexes obtained earlier for
            // those entries point one entry too low afterwards.
            Lines.Insert(index, new Line(LINE_TYPE.BLANK, "", "", "", ""));
        }

        // ******************************************************************
        public void InsertSectionLine(int index, string section)
        {
            Lines.Insert(index, new Line(LINE_TYPE.SECTION, "", section.ToLower(), section, ""));
        }

        // ******************************************************************
        public void InsertLine(int index, string lcFullKey, string key, string value)
        {
            // The new PAIR has no originalLine. FindFullKey compares exactly, so lcFullKey needs
            // the lowercase "section.key" form used by read entries to be found the same way.
            Lines.Insert(index, new Line(LINE_TYPE.PAIR, "", lcFullKey, key, value));
        }

        // ******************************************************************
        public void InsertLine(int index, string lcFullKey, string key, bool value)
        {
            // Booleans are stored as "Yes" or "No".
            Lines.Insert(index, new Line(LINE_TYPE.PAIR, "", lcFullKey, key, value ? "Yes" : "No"));
        }

        // ******************************************************************
        public void InsertLine(int index, string lcFullKey, string key, Enum value)
        {
            // Enum.ToString writes the member name, or the number if the value matches no member.
            Lines.Insert(index, new Line(LINE_TYPE.PAIR, "", lcFullKey, key, value.ToString()));
        }

        // ******************************************************************
        public void InsertLine(int index, string lcFullKey, string key, int value)
        {
            Lines.Insert(index, new Line(LINE_TYPE.PAIR, "", lcFullKey, key, value.ToString()));
        }

        // ******************************************************************
        public void InsertLine(int index, string lcFullKey, string key, double value)
        {
            // double.ToString uses the current culture, so the decimal separator can be a comma.
            Lines.Insert(index, new Line(LINE_TYPE.PAIR, "", lcFullKey, key, value.ToString()));
        }

        // ******************************************************************
        public void InsertKeyLine(int index, string key)
        {
            // KEY entries are written as "key=" with nothing after it, and they contribute the
            // lowercased key to the signature.
            Lines.Insert(index, new Line(LINE_TYPE.KEY, "", key.ToLower(), key, ""));
        }

        // ******************************************************************
        public void InsertValueLine(int index, string value)
        {
            // VALUE entries are written as their value text alone, on a line of their own.
            Lines.Insert(index, new Line(LINE_TYPE.VALUE, value, "", "", value));
        }

        // ******************************************************************
        public void ModifyType(int index, LINE_TYPE lineType)
        {
            // Rebuilds the entry with only the type changed. Setting SKIP hides an entry from both
            // WriteFile and the signature without removing it, so other indexes stay valid.
            Lines[index] = new Line(
                lineType,
                Lines[index].originalLine,
                Lines[index].lcFullKey,
                Lines[index].key,
                Lines[index].value
            );
        }

        // ******************************************************************
        public void ModifyValue(int index, string value, bool canModify = true)
        {
            // Clears originalLine and keeps type, lcFullKey and key; for a PAIR, the new value
            // changes both the written text and the signature.
            Lines[index] = new Line(Lines[index].lineType, "", Lines[index].lcFullKey, Lines[index].key, value);
        }

        // ******************************************************************
        public void ModifyValue(int index, bool value, bool canModify = true)
        {
            // Stored as "Yes" or "No", the same text the bool InsertLine uses.
            Lines[index] = new Line(Lines[index].lineType, "", Lines[index].lcFullKey, Lines[index].key, value ? "Yes" : "No");
        }

        // ******************************************************************
        public void ModifyValue(int index, Enum value)
        {
            Lines[index] = new Line(Lines[index].lineType, "", Lines[index].lcFullKey, Lines[index].key, value.ToString());
        }

        // ******************************************************************
        public void ModifyValue(int index, int value)
        {
            Lines[index] = new Line(Lines[index].lineType, "", Lines[index].lcFullKey, Lines[index].key, value.ToString());
        }

        // ******************************************************************
        public void ModifyValue(int index, double value)
        {
            // Formatted with the current culture, as in the double InsertLine.
            Lines[index] = new Line(Lines[index].lineType, "", Lines[index].lcFullKey, Lines[index].key, value.ToString());
        }

        // ******************************************************************
        private void _DeleteLine(int index)
        {
            // RemoveAt shifts every later entry down by one.
            Lines.RemoveAt(index);
        }

        // ******************************************************************
        public void DeleteSection(string section)
        {
            // Section entries carry their lowercase name as lcFullKey, so the argument must be
            // lowercase to find "[Main]" as "main".
            var index = FindFullKey(section);
            if (index > -1)
            {
                // Removes entries starting at the header until it reaches a BLANK or END entry,
                // which is left in place. A following section with no blank line in between is
                // removed too. The END entry added by each Read method keeps the loop inside the
                // list.
                while (Lines[index].lineType != LINE_TYPE.BLANK && Lines[index].lineType != LINE_TYPE.END)
                {
                    _DeleteLine(index);
                }
            }
        }

        // ******************************************************************
        public int FindFullKey(string lcFullKey, int start = 0)
        {
            // Linear search from start for the first exact, case-sensitive match; returns -1 if
            // there is none. Passing a later start finds repeated keys.
            var index = -1;
            for (var i = start; i < Lines.Count; i++)
            {
                if (Lines[i].lcFullKey == lcFullKey)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        // ******************************************************************
        public bool Read(string lcFullKey, out int value)
        {
            var retCode = true;

            try
            {
                // A missing key gives index -1, and Lines[-1] throws; that, or a value int.Parse
                // rejects, ends in the catch with 0 and false.
                value = int.Parse(Lines[FindFullKey(lcFullKey)].value);
            }
            catch (System.Exception)
            {
                value = 0;
                retCode = false;
            }

            return retCode;
        }

        // ******************************************************************
        public bool WriteFile(bool force=false)
        {
            // Returns true both after writing and when nothing changed; an exception from opening
            // the file is not caught here and reaches the caller.
            var retCode = false;
            var newSignature = "";
            if (!force)
            {                
                // With force set, the signature is not computed and stays empty, and the file is
                // written regardless.
                newSignature = _ComputeNewSignature();
            }
            if (newSignature != _signature || force)
            {
                lock (_lockReadWriteFile)
                {
                    // StreamWriter given only a path creates or truncates the file and writes
                    // UTF-8.
                    using (var file = new StreamWriter(_filePath))
                    {
                        // Starting at BLANK drops blank entries at the top of the list. Later runs
                        // of blanks collapse to one, because a BLANK right after a BLANK is
                        // skipped.
                        var lastType = LINE_TYPE.BLANK;
                        var fileLine = "";
                        for (var i = 0; i < Lines.Count; i++)
                        {
                            if (Lines[i].lineType == LINE_TYPE.SKIP) continue;
                            if (Lines[i].lineType == LINE_TYPE.BLANK && lastType == LINE_TYPE.BLANK) continue;

                            lastType = Lines[i].lineType;
                            switch (Lines[i].lineType)
                            {
                                case LINE_TYPE.BLANK:
                                    // This is the composite-format overload WriteLine(string,
                                    // object): the text is the format and Encoding.UTF8 is an
                                    // unused argument, not the file encoding.
                                    file.WriteLine("", Encoding.UTF8);
                                    break;
                                case LINE_TYPE.COMMENT:
                                case LINE_TYPE.UNDEFINED:
                                    fileLine = Lines[i].originalLine;
                                    // Braces are doubled because the text is used as a format
                                    // string; formatting turns "{{x}}" back into "{x}" in the
                                    // file.
                                    fileLine = fileLine.Replace("{", "{{");
                                    fileLine = fileLine.Replace("}", "}}");
                                    try
                                    {
                                        file.WriteLine(fileLine, Encoding.UTF8);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                case LINE_TYPE.SECTION:
                                    // Written from key, so the header keeps the case it was read
                                    // or inserted with.
                                    fileLine = "[" + Lines[i].key + "]";
                                    fileLine = fileLine.Replace("{", "{{");
                                    fileLine = fileLine.Replace("}", "}}");
                                    try
                                    {
                                        file.WriteLine(fileLine, Encoding.UTF8);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                case LINE_TYPE.PAIR:
                                    // Written as key=value with no spaces, so "Path = X" read in
                                    // is written back as "Path=X".
                                    fileLine = Lines[i].key + "=" + Lines[i].value;
                                    fileLine = fileLine.Replace("{", "{{");
                                    fileLine = fileLine.Replace("}", "}}");
                                    try
                                    {
                                        file.WriteLine(fileLine, Encoding.UTF8);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                case LINE_TYPE.KEY:
                                    try
                                    {
                                        // Only the key and '=' are written; the key passes through
                                        // the format string without its braces doubled.
                                        file.WriteLine(Lines[i].key + "=", Encoding.UTF8);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                case LINE_TYPE.VALUE:
                                    // The value text is written alone, with braces doubled as for
                                    // the other cases.
                                    fileLine = Lines[i].value;
                                    fileLine = fileLine.Replace("{", "{{");
                                    fileLine = fileLine.Replace("}", "}}");
                                    try
                                    {
                                        file.WriteLine(fileLine, Encoding.UTF8);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                            }
                        }
                    }
                    retCode = true;
                }
            }
            else if (newSignature == _signature)
            {
                retCode = true;
            }

            return retCode;
        }

        // ******************************************************************
        private string _ComputeNewSignature()
        {
            // Uses the same skipping rules as WriteFile so that the signature reflects what would
            // be written.
            var lastType = LINE_TYPE.BLANK;
            var lcLine = "";
            var sig = "";

            for (var i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].lineType == LINE_TYPE.SKIP) continue;
                if (Lines[i].lineType == LINE_TYPE.BLANK && lastType == LINE_TYPE.BLANK) continue;
                
                lastType = Lines[i].lineType;
                // SECTION and UNDEFINED entries have no case here and add nothing, so renaming a
                // section alone does not change the signature.
                switch (Lines[i].lineType)
                {
                    case LINE_TYPE.BLANK:
                        break;
                    case LINE_TYPE.COMMENT:
                        break;
                    case LINE_TYPE.END:
                        break;
                    case LINE_TYPE.PAIR:
                        // Matches the lcFullKey+value string the Read methods appended for each
                        // pair, so unchanged pairs compare equal.
                        lcLine = Lines[i].lcFullKey + Lines[i].value;
                        sig += lcLine;
                        break;
                    case LINE_TYPE.KEY:
                        // Lowercased here, so a KEY entry whose key differs only in case gives the
                        // same signature.
                        sig += Lines[i].key.ToLower();
                        break;
                    case LINE_TYPE.VALUE:
                        // Matches the raw line appended for FilterFolderList values during
                        // ReadSettingsIniFile.
                        sig += Lines[i].value;
                        break;
                }
            }

            return sig;
        }
    }
}
