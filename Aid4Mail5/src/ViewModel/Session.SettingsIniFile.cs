/*
 * Saves session data as INI text and reads it back, using the in-memory line lists of
 * IniFileReader and IniFileReaderWriter. Folder filter entries go into a reader-writer that the
 * caller has already loaded and passes by ref. Progress data has a file of its own: reading fills
 * the session's ProgressData object, and saving merges the session's current progress values into
 * the lines already in the file. Every write finds a key's line index, then either changes that
 * line or inserts a new one at a running insert index that is increased before each insert, so new
 * entries appear in the order of the calls. Saving progress always runs in this order: make sure
 * the file exists, load its lines, merge the values, then write the cache back. Read and save
 * return false on any exception, and the merge helper rethrows so that save can report it.
 */
using System;
using System.IO;
using System.Windows;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// This section of the Session class contains code to save and read options to and from the session ini file.
    /// </summary>
    public partial class SessionSettings : MVVM.Base_VM
    {
        /// <summary>        
        /// Create corresponding INI file session entries depending on selected source.
        /// </summary>       
        /// <param name="iniFileReaderWriter"></param>
        void _InsertFilterFolderList(ref IniFileReaderWriter iniFileReaderWriter, bool resetFilterFolderList = false)
        {
            // Writes the filter entries for the folder option the user chose: checked folders in
            // the tree, a folder search query, or all folders. The three options are tested in
            // that order as an if/else-if chain, so only the first one set is written. If none is
            // set, only the optional reset and the removal of the folder list section take place.
            // Everything changes the caller's cached lines, and nothing goes to disk here. The
            // caller owns the reader-writer and must write the file afterwards.
            int index;
            // Stays -1 when the file has no "filter" key. Any insert that uses it then starts from
            // that value.
            int sectionFilterIndex = -1;

            if ((index = iniFileReaderWriter.FindFullKey("filter", 0)) >= 0)
            {
                // The loop has an empty body and only moves the index forward. It stops at a BLANK
                // or END line, so it relies on the line list ending with an END line.
                for (; iniFileReaderWriter.Lines[index].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[index].lineType != LINE_TYPE.END; index++);

                // This is now the insert point for the filter keys. Each branch below
                // pre-increments it or moves it to a line it found, so later inserts land after
                // earlier ones.
                sectionFilterIndex = index;
            }
            
            // A reset changes the FolderList property as well as the value written to the file.
            if(resetFilterFolderList)
            {
                // Setting the property here keeps the view model in step with the "Skip" value
                // that the tree branch writes below when a reset is asked for.
                FolderList = "Skip";
            }

            // When tree selection is not the active option, any stored folder list no longer
            // applies, so its section is removed.
            if (!IsChecked_SelectInFolderTree)
            {
                iniFileReaderWriter.DeleteSection("filterfolderlist");
            }

            // Tree selection writes anything only when the source tree is loaded. If the tree is
            // not loaded, the existing folder list section and the FolderSearch key are left as
            // they are.
            if (IsChecked_SelectInFolderTree)
            {
                if (_session.IsSourceFolderTreeLoaded)
                {
                    // The old list is removed first because the new one is rebuilt from the
                    // current check state, not merged with the old one.
                    iniFileReaderWriter.DeleteSection("filterfolderlist");

                    // The two counters go to CountCheckedFolderTreeItems by ref and decide whether
                    // the list names the checked folders or the unchecked ones.
                    int numberOfCheckedFolders = 0;
                    int numberOfFolders = 0;

                    // An empty tree writes no FolderList key and no list section, but it still
                    // reaches the FolderSearch step below.
                    if (_session.SourceFolderTreeView.Count > 0)
                    {
                        // The root node is counted here by hand, before the helper is called with
                        // that root.
                        numberOfFolders++;

                        if (_session.SourceFolderTreeView[0].IsChecked == true)
                        {
                            numberOfCheckedFolders++;
                        }

                        // After this call the totals cover the whole tree. They drive the choice
                        // made just below between "Process" and "Skip".
                        _session.ManageFolderTree.CountCheckedFolderTreeItems(_session.SourceFolderTreeView[0], ref numberOfFolders, ref numberOfCheckedFolders);

                        // Find out which option yields the shortest INI file.
                        bool process = numberOfCheckedFolders <= numberOfFolders / 2;

                        // FolderList
                        if ((index = iniFileReaderWriter.FindFullKey("filter.folderlist", 0)) > 0)
                        {
                            // The file stores whichever group is smaller. Example: 10 folders with
                            // 3 checked gives 3 <= 10/2 = 5, so process is true, the 3 checked
                            // paths are listed and the value is "Process". With 7 checked, 7 <= 5
                            // is false, so the 3 unchecked paths are listed under "Skip". Integer
                            // division rounds down, so 5 folders with 3 checked gives 3 <= 2,
                            // which is false, and that case uses "Skip". A reset always writes
                            // "Skip".
                            iniFileReaderWriter.ModifyValue(index, process ? (resetFilterFolderList == true ? "Skip" : "Process") : "Skip", true);
                        }
                        else
                        {
                            // When no FolderList line exists yet, it is inserted at the end of the
                            // filter block found above.
                            iniFileReaderWriter.InsertLine(sectionFilterIndex, "filter.folderlist", "FolderList", process ? (resetFilterFolderList == true ? "Skip" : "Process") : "Skip");
                        }

                        // FilterFolderList
                        iniFileReaderWriter.InsertSectionLine(++sectionFilterIndex, "FilterFolderList");

                        // On a reset, the section header and the closing blank line are still
                        // written, but no paths go between them, so the list is empty.
                        if (!resetFilterFolderList)
                        {
                            // Root path
                            if (_session.SourceFolderTreeView[0].IsChecked == process)
                            {
                                // The root has no path of its own, so the root marker is listed
                                // instead. It is listed only when the root's check state matches
                                // the side being stored.
                                iniFileReaderWriter.InsertValueLine(++sectionFilterIndex, IniFileIOBase.AddQuotesInList("[ROOT]"));
                            }

                            // Adds the path of every descendant whose check state equals process.
                            // It moves sectionFilterIndex forward by ref so that each path follows
                            // the one before it.
                            _SavePathFolderTreeChildren(ref iniFileReaderWriter, ref sectionFilterIndex, _session.SourceFolderTreeView[0], process);
                        }

                        // Closes the list section with a blank line, which is where the
                        // end-of-block scans in this code stop.
                        iniFileReaderWriter.InsertBlankLine(++sectionFilterIndex);
                    }

                    // FolderSearch
                    if ((index = iniFileReaderWriter.FindFullKey("filter.foldersearch", 0)) > 0)
                    {
                        // Marks the folder list as the search mode. This runs even when the tree
                        // was empty.
                        iniFileReaderWriter.ModifyValue(index, "FolderList", true);
                    }
                    else
                    {
                        // Inserted after the list section's closing blank line when a list was
                        // written, or directly at the filter block end when the tree was empty.
                        iniFileReaderWriter.InsertLine(++sectionFilterIndex, "filter.foldersearch", "FolderSearch", "FolderList");
                    }

                }
            }
            else if (IsChecked_FolderSearchQuery)
            {
                // FolderSearch
                if ((index = iniFileReaderWriter.FindFullKey("filter.foldersearch", 0)) > 0)
                {
                    // Moves the insert point to the existing FolderSearch line so that a missing
                    // criteria line is inserted right after it.
                    sectionFilterIndex = index;

                    // FolderScript mode uses the query text in FolderSearchCriteria instead of a
                    // list of paths.
                    iniFileReaderWriter.ModifyValue(sectionFilterIndex, "FolderScript", true);
                }
                else
                {
                    // The index is not increased here, so the line goes at the filter block end
                    // found at the start.
                    iniFileReaderWriter.InsertLine(sectionFilterIndex, "filter.foldersearch", "FolderSearch", "FolderScript");
                }

                // FolderSearchCriteria
                if ((index = iniFileReaderWriter.FindFullKey("filter.foldersearchcriteria", 0)) > 0)
                {
                    // Points the insert index at the existing criteria line, the same way as for
                    // FolderSearch above.
                    sectionFilterIndex = index;

                    // The criteria text is quoted before it is stored, both when the line is
                    // changed and when it is inserted.
                    iniFileReaderWriter.ModifyValue(sectionFilterIndex, IniFileIOBase.AddQuotes(FolderSearchCriteria), true);
                }
                else
                {
                    // Follows the FolderSearch line placed or found above, because the index is
                    // pre-incremented.
                    iniFileReaderWriter.InsertLine(++sectionFilterIndex, "filter.foldersearchcriteria", "FolderSearchCriteria", IniFileIOBase.AddQuotes(FolderSearchCriteria));
                }

                // Sources that do not accept a native filter section have their native criteria
                // line switched off. Sources that do accept one keep it.
                if (!MailFormatHelper.AcceptsNativeFilterSection(SourceMailFormat, SourceHasOutlookOption))
                {
                    // Only an existing line is affected. When the key is missing, nothing is
                    // inserted.
                    if ((index = iniFileReaderWriter.FindFullKey("filter.nativesearchcriteria", 0)) > 0)
                    {
                        // The line keeps its key and value in the cache but is marked as SKIP
                        // instead of being removed.
                        iniFileReaderWriter.ModifyType(index, LINE_TYPE.SKIP);
                    }
                }
            }
            else if (IsChecked_ProcessAllFolders)
            {
                // FolderSearch
                if ((index = iniFileReaderWriter.FindFullKey("filter.foldersearch", 0)) > 0)
                {
                    // The same placement rule as in the query branch: a found FolderSearch line
                    // becomes the insert point.
                    sectionFilterIndex = index;

                    // ProcessAll needs no criteria or list, so only the FolderSearch value
                    // changes.
                    iniFileReaderWriter.ModifyValue(sectionFilterIndex, "ProcessAll", true);
                }
                else
                {
                    // A new line goes at the filter block end. Any FolderSearchCriteria left over
                    // from a query is not removed.
                    iniFileReaderWriter.InsertLine(sectionFilterIndex, "filter.foldersearch", "FolderSearch", "ProcessAll");
                }

                // Native criteria are handled the same way as in the query branch, so switching to
                // all folders does not leave an active native filter for formats that do not
                // accept one.
                if (!MailFormatHelper.AcceptsNativeFilterSection(SourceMailFormat, SourceHasOutlookOption))
                {
                    if ((index = iniFileReaderWriter.FindFullKey("filter.nativesearchcriteria", 0)) > 0)
                    {
                        // Marking the line as SKIP leaves its value in the cache in case the user
                        // changes the format back.
                        iniFileReaderWriter.ModifyType(index, LINE_TYPE.SKIP);
                    }
                }
            }
        }

        /// <summary>
        /// Reads an ini-file that contains progress data into the session's ProgressData object.  
        /// </summary>
        /// <returns></returns>
        public bool ReadProgressIniFile()
        {
            // Loads the progress file and copies each key of its Progress section into the
            // session's ProgressData. It returns false on any exception, including one from the
            // constructor or the file read.
            bool success = true;

            try
            {
                // The path comes from the session, and nothing here checks that the file exists. A
                // missing or unreadable file ends up in the catch below.
                IniFileReader iniFileReader = new IniFileReader(_session.ProgressFilePath);

                // The file lines must be loaded before any Read call, because the Read calls
                // search those loaded lines.
                iniFileReader.ReadProgressIniFile();

                // One out variable per type is reused for every key of that type.
                int int_value;

                // Each key has its own fallback. When Read returns false the field is set to zero,
                // empty or NotReady, so a value from an earlier load never survives a missing key.
                if (iniFileReader.Read("Progress", "TotalItems", out int_value))
                {
                    // TotalItems and the other item and folder counts use the int overload of
                    // Read.
                    _session.Progress.ProgressData.TotalItems = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.TotalItems = 0;
                }

                // Sizes and byte counters use the long overload, so they can hold values above
                // int.MaxValue (2,147,483,647).
                long long_value;

                // The source size is stored the same way as the other byte counts below.
                if (iniFileReader.Read("Progress", "SourceSize", out long_value))
                {
                    _session.Progress.ProgressData.SourceSize = long_value;
                }
                else
                {
                    _session.Progress.ProgressData.SourceSize = 0;
                }

                if (iniFileReader.Read("Progress", "PercentProcessed", out int_value))
                {
                    _session.Progress.ProgressData.PercentProcessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.PercentProcessed = 0;
                }

                if (iniFileReader.Read("Progress", "BytesProcessed", out long_value))
                {
                    _session.Progress.ProgressData.BytesProcessed = long_value;
                }
                else
                {
                    _session.Progress.ProgressData.BytesProcessed = 0;
                }

                // Text fields fall back to an empty string, never to null, when the key is
                // missing.
                string string_value;

                if (iniFileReader.Read("Progress", "ItemName", out string_value))
                {
                    _session.Progress.ProgressData.ItemName = string_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemName = "";
                }

                // Rate values use the double overload so they keep their fractional part.
                double double_value;

                // ItemsPerSecond is stored as a double, the same as BytesPerSecond further down.
                if (iniFileReader.Read("Progress", "ItemsPerSecond", out double_value))
                {
                    _session.Progress.ProgressData.ItemsPerSecond = double_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsPerSecond = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsProcessed", out int_value))
                {
                    _session.Progress.ProgressData.ItemsProcessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsProcessed = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsCompleted", out int_value))
                {
                    _session.Progress.ProgressData.ItemsCompleted = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsCompleted = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsSkipped", out int_value))
                {
                    _session.Progress.ProgressData.ItemsSkipped = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsSkipped = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsFailed", out int_value))
                {
                    _session.Progress.ProgressData.ItemsFailed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsFailed = 0;
                }

                // The FolderName through FolderBytesProcessed keys below describe the current
                // folder. The counters after them cover all folders.
                if (iniFileReader.Read("Progress", "FolderName", out string_value))
                {
                    _session.Progress.ProgressData.FolderName = string_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderName = "";
                }

                if (iniFileReader.Read("Progress", "FolderSize", out long_value))
                {
                    _session.Progress.ProgressData.FolderSize = long_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderSize = 0;
                }

                if (iniFileReader.Read("Progress", "FolderItems", out int_value))
                {
                    _session.Progress.ProgressData.FolderItems = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderItems = 0;
                }

                if (iniFileReader.Read("Progress", "FolderProcessed", out int_value))
                {
                    _session.Progress.ProgressData.FolderProcessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderProcessed = 0;
                }

                if (iniFileReader.Read("Progress", "FolderPercent", out int_value))
                {
                    _session.Progress.ProgressData.FolderPercent = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderPercent = 0;
                }

                if (iniFileReader.Read("Progress", "FolderBytesProcessed", out long_value))
                {
                    _session.Progress.ProgressData.FolderBytesProcessed = long_value;
                }
                else
                {
                    _session.Progress.ProgressData.FolderBytesProcessed = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersProcessed", out int_value))
                {
                    _session.Progress.ProgressData.FoldersProcessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersProcessed = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersCompleted", out int_value))
                {
                    _session.Progress.ProgressData.FoldersCompleted = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersCompleted = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersFailed", out int_value))
                {
                    _session.Progress.ProgressData.FoldersFailed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersFailed = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersSkipped", out int_value))
                {
                    _session.Progress.ProgressData.FoldersSkipped = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersSkipped = 0;
                }

                // The skip counters below split the folder and item skips by reason. Each one is
                // read separately and set to zero when missing.
                if (iniFileReader.Read("Progress", "FoldersSkippedFilter", out int_value))
                {
                    _session.Progress.ProgressData.FoldersSkippedFilter = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersSkippedFilter = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersSkippedIncremental", out int_value))
                {
                    _session.Progress.ProgressData.FoldersSkippedIncremental = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersSkippedIncremental = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersSkippedInvalid", out int_value))
                {
                    _session.Progress.ProgressData.FoldersSkippedInvalid = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersSkippedInvalid = 0;
                }

                if (iniFileReader.Read("Progress", "FoldersSkippedUnprocessed", out int_value))
                {
                    _session.Progress.ProgressData.FoldersSkippedUnprocessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.FoldersSkippedUnprocessed = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsSkippedFilter", out int_value))
                {
                    _session.Progress.ProgressData.ItemsSkippedFilter = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsSkippedFilter = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsSkippedIncremental", out int_value))
                {
                    _session.Progress.ProgressData.ItemsSkippedIncremental = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsSkippedIncremental = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsSkippedInvalid", out int_value))
                {
                    _session.Progress.ProgressData.ItemsSkippedInvalid = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsSkippedInvalid = 0;
                }

                if (iniFileReader.Read("Progress", "ItemsSkippedUnprocessed", out int_value))
                {
                    _session.Progress.ProgressData.ItemsSkippedUnprocessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ItemsSkippedUnprocessed = 0;
                }

                // This key, without an "Items" or "Folders" prefix, is separate from
                // ItemsSkippedUnprocessed and FoldersSkippedUnprocessed.
                if (iniFileReader.Read("Progress", "SkippedUnprocessed", out int_value))
                {
                    _session.Progress.ProgressData.SkippedUnprocessed = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.SkippedUnprocessed = 0;
                }

                // The three error counters are read one by one, and each falls back to zero on its
                // own.
                if (iniFileReader.Read("Progress", "ErrorSource", out int_value))
                {
                    _session.Progress.ProgressData.ErrorSource = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ErrorSource = 0;
                }

                if (iniFileReader.Read("Progress", "ErrorTarget", out int_value))
                {
                    _session.Progress.ProgressData.ErrorTarget = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ErrorTarget = 0;
                }

                if (iniFileReader.Read("Progress", "ErrorOther", out int_value))
                {
                    _session.Progress.ProgressData.ErrorOther = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ErrorOther = 0;
                }

                // Elapsed time is read as an int, while the remaining time below is read as text.
                if (iniFileReader.Read("Progress", "ElapsedTime", out int_value))
                {
                    _session.Progress.ProgressData.ElapsedTime = int_value;
                }
                else
                {
                    _session.Progress.ProgressData.ElapsedTime = 0;
                }

                // Read as a string, not a number, so whatever text was saved is shown unchanged.
                if (iniFileReader.Read("Progress", "SecondsRemaining", out string_value))
                {
                    _session.Progress.ProgressData.SecondsRemaining = string_value;
                }
                else
                {
                    _session.Progress.ProgressData.SecondsRemaining = "";
                }

                if (iniFileReader.Read("Progress", "BytesPerSecond", out double_value))
                {
                    _session.Progress.ProgressData.BytesPerSecond = double_value;
                }
                else
                {
                    _session.Progress.ProgressData.BytesPerSecond = 0;
                }

                // The mail store name is text and falls back to an empty string.
                if (iniFileReader.Read("Progress", "MailStoreName", out string_value))
                {
                    _session.Progress.ProgressData.MailStoreName = string_value;
                }
                else
                {
                    _session.Progress.ProgressData.MailStoreName = "";
                }

                // The status is stored as its integer value. The cast accepts any integer,
                // including one that matches no named SessionStatus member.
                if (iniFileReader.Read("Progress", "SessionStatus", out int_value))
                {
                    _session.Progress.ProgressData.SessionStatus = (SessionStatus)int_value;
                }
                else
                {
                    // A missing status sets the session to NotReady instead of a running state.
                    _session.Progress.ProgressData.SessionStatus = SessionStatus.NotReady;
                }
            }
            catch (Exception /* ex */)
            {
                // The exception is discarded, and the caller sees only the false return.
                success = false;
            }

            // True only when every step above ran without throwing. A missing key does not count
            // as a failure.
            return success;
        }

        /// <summary>
        /// Saves the session's ProgressData object to an ini-file.  
        /// </summary>
        /// <param name="force">When true, forces overwriting of session values even when config files has changed since last load.</param>
        public bool SaveProgressIniFile(bool force = false, bool resetFilterFolderList = false)
        {
            // Writes the session's current progress values into the progress file and keeps the
            // other lines of that file. The force flag goes straight to WriteFile.
            bool success = true;

            try
            {
                // The session supplies the path, so reading and saving always use the same file.
                string progressFilePath = _session.ProgressFilePath;

                // If the file doesn't exist, create a blank one
                if (!File.Exists(progressFilePath))
                {
                    // The reader-writer below reads the file, so a missing file and its folder are
                    // created first.
                    string directory = Path.GetDirectoryName(progressFilePath);

                    if (!Directory.Exists(directory))
                    {
                        // CreateDirectory also creates any missing parent folders.
                        Directory.CreateDirectory(directory);
                    }

                    // File.Create returns an open stream. Closing it at once leaves an empty file
                    // and frees the handle before the reader-writer opens the file.
                    File.Create(progressFilePath).Close();
                }

                // The file's lines are cached in this object until WriteFile copies them back.
                IniFileReaderWriter iniFileReaderWriter = new IniFileReaderWriter(progressFilePath);

                // Loading must happen before the merge, because the merge finds and changes lines
                // by their index in this cache.
                iniFileReaderWriter.ReadProgressIniFile();

                // Any exception thrown while merging passes to the catch below, and the method
                // returns false.
                _MergeProgressIniFileLines(ref iniFileReaderWriter);

                // Write the file from the cache
                success = iniFileReaderWriter.WriteFile(force);
            }
            catch (Exception /* ex */)
            {
                // Errors from creating the file or folder, reading, merging or writing all end
                // here as a false return.
                success = false;
            }

            // Reports WriteFile's result when no exception occurred.
            return success;
        }

        /// <summary>
        /// Private method used to merge application values with existing values in the progress ini file.
        /// </summary>
        void _MergeProgressIniFileLines(ref IniFileReaderWriter iniFileReaderWriter)
        {
            // Makes sure there is a Progress section and writes one key per progress value,
            // changing lines that exist and adding lines that are missing. Each added line goes
            // one after the next, so the order of the calls below is the order of the keys in a
            // new section.
            try
            {
                // newSection records whether a header was created here, so that a closing blank
                // line is added only in that case.
                bool        newSection;
                // sectionIndex limits each key search to lines from the section header onward.
                int         index, sectionIndex;
                int         insertIndex = -1;

                // Find the settings section
                iniFileReaderWriter.DeleteSection("progress");  // current code doesn't accept multiple sections.

                // Whether the lookup below finds a section after the delete call above depends on
                // DeleteSection, so both paths are handled.
                newSection = false;
                // The section name alone is passed as the full key, which finds the section's
                // header line.
                if ((index = iniFileReaderWriter.FindFullKey("progress", 0)) >= 0)
                {
                    // Walks from the header to the last line before a blank or END line.
                    // insertIndex ends on the section's last line, so new keys are added after it.
                    for (sectionIndex = index; iniFileReaderWriter.Lines[index].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[index].lineType != LINE_TYPE.END; index++)
                    {
                        // Each pass records the current line, so after the loop insertIndex is the
                        // last line of the section.
                        insertIndex = index;
                    }
                }
                else
                {
                    // Set so that a closing blank line is added after the last key further down.
                    newSection = true;
                    // Example: with insertIndex at -1, a blank line is inserted at 0, the header
                    // goes at 1 and sectionIndex is 1. The first missing key then goes at 2, the
                    // next at 3, and so on.
                    iniFileReaderWriter.InsertBlankLine(++insertIndex);
                    // The header line becomes the start of every key search below.
                    sectionIndex = ++insertIndex;
                    // The header is inserted after the blank line, so the new section stands apart
                    // from any lines that follow it.
                    iniFileReaderWriter.InsertSectionLine(sectionIndex, "Progress");
                }

                // Every key uses the same pattern: a negative index means the key is missing, so a
                // line is inserted after the last one added; otherwise the value on the found line
                // is replaced where it is.
                if ((index = iniFileReaderWriter.FindFullKey("progress.totalitems", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.totalitems", "TotalItems", _session.Progress.TotalItems);
                }
                else
                {
                    // Changing the value in place keeps the line where it is in the file.
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.TotalItems);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.sourcesize", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.sourcesize", "SourceSize", _session.Progress.SourceSize);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.SourceSize);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.percentprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.percentprocessed", "PercentProcessed", _session.Progress.PercentProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.PercentProcessed);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.bytesprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.bytesprocessed", "BytesProcessed", _session.Progress.BytesProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.BytesProcessed);
                }

                // The item counters are merged in a fixed order, which is also their order in a
                // newly created section.
                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsprocessed", "ItemsProcessed", _session.Progress.ItemsProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsProcessed);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemscompleted", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemscompleted", "ItemsCompleted", _session.Progress.ItemsCompleted);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsCompleted);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsskipped", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsskipped", "ItemsSkipped", _session.Progress.ItemsSkipped);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsSkipped);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsfailed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsfailed", "ItemsFailed", _session.Progress.ItemsFailed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsFailed);
                }

                // The skip counters are written one by one with the same find-or-insert pattern.
                // The write order differs from the read order, which does not matter because every
                // lookup is by key.
                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsskippedincremental", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsskippedincremental", "ItemsSkippedIncremental", _session.Progress.ItemsSkippedIncremental);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsSkippedIncremental);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsskippedfilter", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsskippedfilter", "ItemsSkippedFilter", _session.Progress.ItemsSkippedFilter);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsSkippedFilter);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsskippedinvalid", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsskippedinvalid", "ItemsSkippedInvalid", _session.Progress.ItemsSkippedInvalid);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsSkippedInvalid);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.itemsskippedunprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemsskippedunprocessed", "ItemsSkippedUnprocessed", _session.Progress.ItemsSkippedUnprocessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsSkippedUnprocessed);
                }

                // Folder counters follow the item counters. In a new section this order is the
                // order of the lines in the file.
                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersprocessed", "FoldersProcessed", _session.Progress.FoldersProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersProcessed);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.folderscompleted", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.folderscompleted", "FoldersCompleted", _session.Progress.FoldersCompleted);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersCompleted);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersskipped", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersskipped", "FoldersSkipped", _session.Progress.FoldersSkipped);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersSkipped);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersfailed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersfailed", "FoldersFailed", _session.Progress.FoldersFailed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersFailed);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersskippedfilter", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersskippedfilter", "FoldersSkippedFilter", _session.Progress.FoldersSkippedFilter);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersSkippedFilter);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersskippedincremental", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersskippedincremental", "FoldersSkippedIncremental", _session.Progress.FoldersSkippedIncremental);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersSkippedIncremental);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersskippedinvalid", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersskippedinvalid", "FoldersSkippedInvalid", _session.Progress.FoldersSkippedInvalid);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersSkippedInvalid);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersskippedunprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersskippedunprocessed", "FoldersSkippedUnprocessed", _session.Progress.FoldersSkippedUnprocessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FoldersSkippedUnprocessed);
                }

                // This key is separate from the item and folder skip counters, the same as on the
                // read side.
                if ((index = iniFileReaderWriter.FindFullKey("progress.skippedunprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.skippedunprocessed", "SkippedUnprocessed", _session.Progress.SkippedUnprocessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.SkippedUnprocessed);
                }

                // The three error counters are merged one after another.
                if ((index = iniFileReaderWriter.FindFullKey("progress.errorsource", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.errorsource", "ErrorSource", _session.Progress.ErrorSource);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ErrorSource);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.errortarget", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.errortarget", "ErrorTarget", _session.Progress.ErrorTarget);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ErrorTarget);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.errorother", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.errorother", "ErrorOther", _session.Progress.ErrorOther);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ErrorOther);
                }

                // Elapsed time is written as a number, while the remaining time below is written
                // as text.
                if ((index = iniFileReaderWriter.FindFullKey("progress.elapsedtime", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.elapsedtime", "ElapsedTime", _session.Progress.ElapsedTime);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ElapsedTime);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.secondsremaining", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.secondsremaining", "SecondsRemaining", _session.Progress.SecondsRemaining);
                }
                else
                {
                    // The text values pass true as the third argument to ModifyValue, and the
                    // numeric values pass only two arguments.
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.SecondsRemaining, true);
                }

                // Rates are merged near the end, before the store, folder and item names.
                if ((index = iniFileReaderWriter.FindFullKey("progress.itemspersecond", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemspersecond", "ItemsPerSecond", _session.Progress.ItemsPerSecond);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemsPerSecond);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.bytespersecond", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.bytespersecond", "BytesPerSecond", _session.Progress.BytesPerSecond);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.BytesPerSecond);
                }

                // The mail store name is text and passes true to ModifyValue, like the other text
                // keys.
                if ((index = iniFileReaderWriter.FindFullKey("progress.mailstorename", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.mailstorename", "MailStoreName", _session.Progress.MailStoreName);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.MailStoreName, true);
                }

                // FolderName is a text value, and the folder counters follow it.
                if ((index = iniFileReaderWriter.FindFullKey("progress.foldername", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldername", "FolderName", _session.Progress.FolderName);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderName, true);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.foldersize", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.foldersize", "FolderSize", _session.Progress.FolderSize);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderSize);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.folderitems", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.folderitems", "FolderItems", _session.Progress.FolderItems);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderItems);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.folderprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.folderprocessed", "FolderProcessed", _session.Progress.FolderProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderProcessed);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.folderpercent", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.folderpercent", "FolderPercent", _session.Progress.FolderPercent);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderPercent);
                }

                if ((index = iniFileReaderWriter.FindFullKey("progress.folderbytesprocessed", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.folderbytesprocessed", "FolderBytesProcessed", _session.Progress.FolderBytesProcessed);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.FolderBytesProcessed);
                }

                // The current item name is written last among the progress values.
                if ((index = iniFileReaderWriter.FindFullKey("progress.itemname", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemname", "ItemName", _session.Progress.ItemName);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemName, true);
                }

                // This lookup runs after the block above has ensured the key exists, so it finds
                // that line and replaces its value.
                if ((index = iniFileReaderWriter.FindFullKey("progress.itemname", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.itemname", "ItemName", _session.Progress.ItemName);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, _session.Progress.ItemName, true);
                }

                // The status is changed on the live session, not only in the file. After a save, a
                // paused or processing session reads as Stopped, and that is the value stored.
                if (_session.Status == SessionStatus.Paused || _session.Status == SessionStatus.Processing)
                {
                    // This assignment happens before the status key is written, so the file never
                    // records Paused or Processing.
                    _session.Status = SessionStatus.Stopped;
                }

                // The enum is stored as its integer value, which ReadProgressIniFile casts back.
                if ((index = iniFileReaderWriter.FindFullKey("progress.sessionstatus", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.sessionstatus", "SessionStatus", (int)_session.Status);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, (int)_session.Status);
                }

                // This value comes from the settings object's own property, not from the session's
                // progress data. ReadProgressIniFile does not read it back.
                if ((index = iniFileReaderWriter.FindFullKey("progress.targetmaillocationlink", sectionIndex)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "progress.targetmaillocationlink", "TargetMailLocationLink", TargetMailLocationLink);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(index, TargetMailLocationLink, true);
                }

                // Only a section created here gets a closing blank line. An existing section keeps
                // whatever follows it.
                if (newSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++insertIndex);
                }
            }
            catch (Exception /* ex */)
            {
                // Rethrows the exception unchanged so that SaveProgressIniFile's catch turns it
                // into a false return.
                throw;
            }
        }

        /// <summary>
        /// Iterative method to save recursively push checked folder tree paths to ini file lines. 
        /// </summary>
        /// <param name="iniFileReaderWriter"></param>
        /// <param name="index"></param>
        /// <param name="folderTree_VM"></param>
        void _SavePathFolderTreeChildren(ref IniFileReaderWriter iniFileReaderWriter, ref int index, FolderTree_VM folderTree_VM, bool process)
        {
            // Children
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                // The node's check state must equal the side being stored, so a single call lists
                // either the checked folders or the unchecked ones. Example: with process set to
                // false, only the unchecked children are listed.
                if (folderTree_VM.Children[i].IsChecked == process)
                {
                    // Each listed folder is stored as its full path, so the nesting does not need
                    // to be written.
                    string path = folderTree_VM.Children[i].Path;

                    // The value is quoted the same way as the root marker, and the shared index
                    // moves forward so the paths come out in the order of a pre-order walk of the
                    // tree.
                    iniFileReaderWriter.InsertValueLine(++index, IniFileIOBase.AddQuotesInList(path));
                }

                // The walk goes into every child whether or not the child was listed, so a match
                // under a parent that was not listed is still found. Recursion depth grows with
                // the depth of the tree.
                _SavePathFolderTreeChildren(ref iniFileReaderWriter, ref index, folderTree_VM.Children[i], process);
            }
        }


        /// <summary>
        /// Sets the target-related flags back to their defaults for the chosen format. The
        /// single-file flag is always cleared, and the append flag is cleared only for PDF.
        /// </summary>
        public void ResetDefaultTargetSettings(MailFormat mailFormat)
        {
            // Turn export all to a single target off
            ExportAllToASingleFile = false;

            // Turn append off for PDF only because PDF has special handling for Appending.
            if (mailFormat == MailFormat.PDF)
            {
                // Other formats keep the AppendMail value they already had.
                AppendMail = false;
            }
        }
    }

    /// <summary>
    /// Struct to hold some edition related info together.
    /// </summary>
    public struct A4MEdition
    {
        /// <summary>
        /// Gets or sets the Aid4Mail Edition.
        /// </summary>
        public Edition Edition { get; set; }
        /// <summary>
        /// Gets or sets if this is the trial edition.
        /// </summary>
        public bool IsTrial { get; set; }
        /// <summary>
        /// Gets or sets if this is the light edition.
        /// </summary>
        public bool IsLight { get; set; }

        /// <summary>
        /// A constructor for the struct to initialize the values.
        /// </summary>
        /// <param name="edition"></param>
        /// <param name="isTrial"></param>
        /// <param name="isLight"></param>
        public A4MEdition(Edition edition = Edition.None, bool isTrial = false, bool isLight = false)
        {
            // With no arguments the constructor gives Edition.None with both flags false. The
            // trial and light flags are set separately and do not depend on each other.
            Edition = edition;
            IsTrial = isTrial;
            IsLight = isLight;
        }
    }
}
