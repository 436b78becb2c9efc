/*
 * Brings a session INI document, held in an IniFileReaderWriter, up to date with the current job
 * settings, one section at a time: INI, App, Source, Filter, Modify, Target and PDF. For each
 * section the code finds the header and walks to the last line of its block, or creates the header
 * when it is missing. insertionOrderLine is carried from section to section and marks where the
 * next new line goes. Most keys then follow one pattern: a missing key is inserted when the
 * settings call for it, and an existing key either gets the new value or is retyped LINE_TYPE.SKIP
 * when it no longer applies. Values come from this view model, the Aid4MailSettings_VM and
 * ProjectSettings_VM getters, the session license and App, and passwords pass through
 * StringEncryptDecrypt first. Obsolete keys and the monitor, ui-source and ui-target sections are
 * retired along the way, and any exception is rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.Model;

namespace Aid4Mail5.ViewModel
{
    public partial class SessionSettings : MVVM.Base_VM
    {
        //================================================================================================================================
        // Adds items to session ini file that can not be modified from the UI yet
        // They are important for the reproducibility of the job
        //================================================================================================================================
        private void _MergeIniFileLines(ref IniFileReaderWriter iniFileReaderWriter)
        {
            // Everything below edits the passed reader/writer's line list in place. An exception
            // from the version lookup, a settings getter, the encrypt call or the reader/writer
            // itself is caught at the end and rethrown, and edits made before the failure stay in
            // the document object.
            try
            {
                // Reset at the start of every section. It is true only when that section's header
                // had to be created, and then a blank line is added after the section's last key
                // so the new block is closed off from whatever follows it.
                bool didInsertSection;
                // Scratch index with three uses: first the header found for a section, then the
                // cursor of the walk to the end of that section, then the result of each
                // FindFullKey call. A negative value means the searched key or header is not in
                // the document.
                int insertPos;
                // Index of the current section header, passed as the start position of the key
                // lookups. Insertions only ever go below the header, so this index stays valid
                // while keys are added under it.
                int sectionLinePos;
                // Starting at -1 makes a missing [INI] header land at index 0. Each insertion uses
                // insertionOrderLine + 1 and stores that position back, so after any insert it
                // names the line just written and the next new line goes directly beneath it.
                int insertionOrderLine = -1;      // Last line of the section, followed by a blank line
                // Holds the result of the most recent StringEncryptDecrypt call. It is reassigned
                // for the source password, the target password and both PDF passwords, and each
                // result is read only in the block right after the call that produced it.
                StringEncryptDecryptArgs seda = null;

                //*** [INI]
                didInsertSection = false;

                // The [INI] header is searched from the top of the document. When it is found, the
                // loop below starts at the header itself and moves down until it reaches a BLANK
                // or END line, so the header and its contiguous lines form the block that new keys
                // are added to.
                if ((insertPos = iniFileReaderWriter.FindFullKey("ini", 0)) >= 0)
                {
                    // The header index becomes the start point for the INI key lookups below.
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        // Ends on the last line before the blank or end line. For a header with no
                        // keys, for example a header at 0 followed by a blank at 1, the loop runs
                        // once, insertionOrderLine becomes 0, and the first new key goes to 1.
                        insertionOrderLine = insertPos;
                        // Lines of any type other than BLANK or END, including lines already
                        // retyped SKIP, count as part of the block, so new keys go below them.
                        insertPos++;
                    }
                }
                else
                {
                    // No [INI] header exists, so this section will also get a closing blank line
                    // after its keys.
                    didInsertSection = true;
                    // insertionOrderLine is still -1 at this point, so the header goes to index 0
                    // and becomes the first line of the document, ahead of everything already in
                    // it.
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    // Written as "INI", while the lookup above used the lower-case full key "ini".
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "INI");
                }

                // The file-format version is inserted or overwritten on every merge with
                // App.CurrentVersionSessionIni, so a loaded file always leaves here stamped with
                // the current format value.
                if ((insertPos = iniFileReaderWriter.FindFullKey("ini.fileversion", sectionLinePos)) < 0)
                {
                    // In an empty-document trace this key goes to index 1, directly under the
                    // header at 0.
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "ini.fileversion", "FileVersion", App.CurrentVersionSessionIni);
                }
                else
                {
                    // An existing FileVersion line keeps its position; only its value changes.
                    iniFileReaderWriter.ModifyValue(insertPos, App.CurrentVersionSessionIni, true);
                }

                // Reads the FileVersion string from the version resource of the file named by
                // App.A4M32ExeName. FileVersionInfo.GetVersionInfo throws FileNotFoundException
                // when that file does not exist, which ends the merge through the catch at the
                // bottom. The string is null when the file carries no version information.
                var currentA4MVersion = FileVersionInfo.GetVersionInfo(App.A4M32ExeName).FileVersion;
                // AppVersion is written whether or not the key exists, just like FileVersion, so
                // each save records the version read above.
                if ((insertPos = iniFileReaderWriter.FindFullKey("ini.appversion", sectionLinePos)) < 0)
                {
                    // In the empty-document trace this key goes to index 2.
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "ini.appversion", "AppVersion", currentA4MVersion);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, currentA4MVersion, true);
                }

                // Only a newly created section needs a closing blank line, because an existing one
                // already ends at the BLANK or END line the walk stopped on. Traced from an empty
                // document: header at 0, FileVersion at 1, AppVersion at 2, blank at 3, leaving
                // insertionOrderLine at 3.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);

                //*** [APP]
                didInsertSection = false;

                // Like [INI], the [App] header is looked up from the top of the document, and the
                // walk below resets insertionOrderLine to the last line of the existing App block.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app", 0)) >= 0)
                {
                    // From here on the App key lookups start at the App header.
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        // Walking forward replaces whatever position was left over from the INI
                        // stage, so new App keys join the end of the App block rather than the INI
                        // block.
                        insertionOrderLine = insertPos;
                        insertPos++;
                    }
                }
                else
                {
                    // A missing [App] section is created directly after the last line written or
                    // found for [INI].
                    didInsertSection = true;
                    // A blank line is placed first to separate the new header from the previous
                    // block. Continuing the empty-document trace, this blank goes to index 4.
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    // The header then takes the next index, 5 in the trace, and both
                    // sectionLinePos and insertionOrderLine point at it, so the first App key
                    // lands at 6.
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    // When [INI] already existed, this header sits between INI's last key and
                    // INI's original blank line, which is pushed below the new App block.
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "App");
                }

                // AbortOnBadError comes from the shared application settings and is inserted or
                // updated on every merge, with no condition attached.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.abortonbaderror", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.abortonbaderror", "AbortOnBadError", Aid4MailSettings_VM.Get().AbortOnBadError);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().AbortOnBadError, true);
                }

                // The BatesCounter key is never rewritten. If it is present it is retyped SKIP,
                // and no new line with that key is ever created.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.batescounter", sectionLinePos)) >= 0)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // BatesNumber depends on the session license. It is inserted with
                // ProjectSettings_VM StartNumber only when CanUseBatesNumbering is true. An
                // existing key is retyped SKIP when the license does not allow Bates numbering,
                // and updated otherwise.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.batesnumber", sectionLinePos)) < 0)
                {
                    // Without the license right, a missing key simply stays missing; nothing is
                    // written in its place.
                    if (_session.MainWindow_VM.A4MLicense.CanUseBatesNumbering)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.batesnumber", "BatesNumber", ProjectSettings_VM.Get().StartNumber);
                }
                else if (!_session.MainWindow_VM.A4MLicense.CanUseBatesNumbering)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    // This update passes no third argument, unlike most ModifyValue calls in this
                    // method.
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().StartNumber);
                }

                // CacheFolder is written only when the setting is neither null nor empty. An
                // existing key is retyped SKIP once the setting is cleared. A set path is passed
                // through IniFileReaderWriter.AddQuotes on both the insert path and the update
                // path.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.cachefolder", sectionLinePos)) < 0)
                {
                    if (!(string.IsNullOrEmpty(Aid4MailSettings_VM.Get().CacheFolder)))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.cachefolder", "CacheFolder", IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().CacheFolder));
                    }
                }
                else if (string.IsNullOrEmpty(Aid4MailSettings_VM.Get().CacheFolder))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().CacheFolder), true);
                }

                // CreateBackupOnFailure is stored only when CanCreateBackupOnFailure is true. The
                // value written is the separate CreateBackupOnFailure flag, so the key can be
                // present with a false value.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.createbackuponfailure", sectionLinePos)) < 0)
                {
                    if (Aid4MailSettings_VM.Get().CanCreateBackupOnFailure)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.createbackuponfailure", "CreateBackupOnFailure", Aid4MailSettings_VM.Get().CreateBackupOnFailure);
                    }
                }
                else if (!Aid4MailSettings_VM.Get().CanCreateBackupOnFailure)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().CreateBackupOnFailure, true);
                }

                // The boolean preference becomes text: true writes "Sent", false writes
                // "Received". The chosen text is then inserted or updated without condition.
                var displayDate = Aid4MailSettings_VM.Get().SentIsPreferredDate ? "Sent" : "Received";
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.displaydate", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.displaydate", "DisplayDate", displayDate);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, displayDate, true);
                }

                // LogSilentExceptions is inserted or updated on every merge from the shared
                // settings.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.logsilentexceptions", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.logsilentexceptions", "LogSilentExceptions", Aid4MailSettings_VM.Get().LogSilentExceptions);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().LogSilentExceptions, true);
                }

                // EmailHashValue is written unconditionally. Its update passes no third argument
                // to ModifyValue.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.emailhashvalue", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.emailhashvalue", "EmailHashValue", Aid4MailSettings_VM.Get().EmailHashValue);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().EmailHashValue);
                }

                // Python32 uses IsNullOrWhiteSpace, while CacheFolder and TempFolder use
                // IsNullOrEmpty, so a path made only of spaces counts as unset here: the key is
                // omitted, or skipped if it already exists.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.python32", sectionLinePos)) < 0)
                {
                    if (!(string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python32DllFolderPath)))
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.python32", "Python32", IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().Python32DllFolderPath));
                }
                else if (string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python32DllFolderPath))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().Python32DllFolderPath), true);
                }

                // Same handling as Python32, applied to the 64-bit DLL folder path.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.python64", sectionLinePos)) < 0)
                {
                    if (!(string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python64DllFolderPath)))
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.python64", "Python64", IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().Python64DllFolderPath));
                }
                else if (string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python64DllFolderPath))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().Python64DllFolderPath), true);
                }

                // An existing SessionName key is always retyped SKIP and never recreated; the
                // session is identified by SessionUID below.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.sessionname", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // SessionUID is inserted or overwritten with this._session.UID, so the file
                // carries the UID of the session that saves it.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.sessionuid", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.sessionuid", "SessionUID", this._session.UID);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this._session.UID, true);
                }

                // TempFolder follows the same rule as CacheFolder: a null or empty value means
                // omit or skip, and any other value is quoted and written.
                if ((insertPos = iniFileReaderWriter.FindFullKey("app.tempfolder", sectionLinePos)) < 0)
                {
                    if (!(string.IsNullOrEmpty(Aid4MailSettings_VM.Get().TempFolder)))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "app.tempfolder", "TempFolder", IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().TempFolder));
                    }
                }
                else if (string.IsNullOrEmpty(Aid4MailSettings_VM.Get().TempFolder))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().TempFolder), true);
                }

                // Closes a newly created [App] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-APP]

                //*** [SOURCE]
                didInsertSection = false;

                // The [Source] header lookup starts at the App header's index, passed as
                // sectionLinePos, rather than at zero. When no header is found there, a new
                // [Source] block is created after the last line of the App stage.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source", sectionLinePos)) >= 0)
                {
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        // As in the earlier sections, the walk ends on the line just before the
                        // block's first BLANK or END line.
                        insertionOrderLine = insertPos;
                        insertPos++;
                    }
                }
                else
                {
                    // Creating [Source] follows the same steps as [App]: a blank line, then the
                    // header, with sectionLinePos and insertionOrderLine both set to the header.
                    didInsertSection = true;
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "Source");
                }

                // AuthTokenFile is written only for source formats that MailFormatHelper says need
                // an OAuth token file, and only when a token file is chosen; "(None)" counts as no
                // choice.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.authtokenfile", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.NeedsOAuthTokenFile(this.SourceMailFormat)
                        && SourceOAuthTokenFullFileName != "(None)")
                    {
                        // Only the file name part is stored: Path.GetFileName drops the folder, so
                        // a full name like folder\name.ext is written as name.ext.
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.authtokenfile", "AuthTokenFile",
                            Path.GetFileName(SourceOAuthTokenFullFileName));
                    }
                }
                else if (!MailFormatHelper.NeedsOAuthTokenFile(this.SourceMailFormat)
                    || SourceOAuthTokenFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Path.GetFileName(SourceOAuthTokenFullFileName), true);
                }

                // Works out the format name stored in the file. A Msg source with the Outlook
                // option becomes MapiMsg, a PST source with the Outlook option becomes MapiPst,
                // and every other case keeps SourceMailFormat as it is. For example, PST without
                // the Outlook option stays PST.
                MailFormat exportedMailFormat;
                if (this.SourceMailFormat == MailFormat.Msg)
                {
                    if (SourceHasOutlookOption)
                        exportedMailFormat = MailFormat.MapiMsg;
                    else
                        exportedMailFormat = this.SourceMailFormat;
                }
                else if (this.SourceMailFormat == MailFormat.PST)
                {
                    if (SourceHasOutlookOption)
                        exportedMailFormat = MailFormat.MapiPst;
                    else
                        exportedMailFormat = this.SourceMailFormat;
                }
                else
                {
                    exportedMailFormat = this.SourceMailFormat;
                }

                // Format is inserted or updated without condition, using the mapped value rather
                // than SourceMailFormat itself.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.format", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.format", "Format", exportedMailFormat);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, exportedMailFormat);
                }

                // HasDelegateAddress is written only for formats where AcceptsDelegateAddress is
                // true. An existing key is retyped SKIP when the current source format does not
                // accept a delegate address.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.hasdelegateaddress", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsDelegateAddress(this.SourceMailFormat))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.hasdelegateaddress", "HasDelegateAddress", SourceHasDelegateAddress);
                    }
                }
                else if (!MailFormatHelper.AcceptsDelegateAddress(this.SourceMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SourceHasDelegateAddress, true);
                }

                // HasNamespace applies only to an IMAP source that has an IMAP configuration file
                // chosen. If either condition fails, an existing key is retyped SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.hasnamespace", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.IMAP
                        && SourceImapFullFileName != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.hasnamespace", "HasNamespace", SourceHasNamespace);
                    }
                }
                else if (this.SourceMailFormat != MailFormat.IMAP
                    || SourceImapFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SourceHasNamespace, true);
                }

                // ImapConfig uses the same condition as HasNamespace and stores only the
                // configuration file's name, not its folder.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.imapconfig", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.IMAP
                        && SourceImapFullFileName != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.imapconfig", "ImapConfig",
                            Path.GetFileName(SourceImapFullFileName));
                    }
                }
                else if (this.SourceMailFormat != MailFormat.IMAP || SourceImapFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Path.GetFileName(SourceImapFullFileName), true);
                }

                // MapiProfile is written, quoted, for a MAPI source whose profile is not "(None)".
                // Any other state retypes an existing key SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.mapiprofile", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.MAPI
                        && SourceMapiProfile != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.mapiprofile", "MapiProfile",
                            IniFileReaderWriter.AddQuotes(SourceMapiProfile));
                    }
                }
                else if (this.SourceMailFormat != MailFormat.MAPI || SourceMapiProfile == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(SourceMapiProfile), true);
                }

                // MapiOpenRemoteStore depends only on the source being MAPI; the profile choice is
                // not checked here.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.mapiopenremotestore", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.MAPI)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.mapiopenremotestore", "MapiOpenRemoteStore", MapiOpenRemoteStore);
                    }
                }
                else if (this.SourceMailFormat != MailFormat.MAPI)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, MapiOpenRemoteStore, true);
                }

                // remove obsolete source.mapipst key - later version do not require it!
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.mapipst", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // FileStore and RootLocation both take SourceMailLocation, but their conditions
                // exclude each other. A format that accepts a file store gets FileStore, and
                // RootLocation is written only when a location is needed and no file store is
                // accepted, so at most one of the two is active.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.filestore", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsFileStore(this.SourceMailFormat))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.filestore", "FileStore",
                            IniFileReaderWriter.AddQuotes(SourceMailLocation));
                    }
                }
                else if (!MailFormatHelper.AcceptsFileStore(this.SourceMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(SourceMailLocation), true);
                }

                // The NeedsLocation result is compared with true and false explicitly. An existing
                // RootLocation is skipped when no location is needed or when the format takes
                // FileStore instead.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.rootlocation", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.NeedsLocation(this.SourceMailFormat, true) == true && !MailFormatHelper.AcceptsFileStore(this.SourceMailFormat))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.rootlocation", "RootLocation",
                            IniFileReaderWriter.AddQuotes(SourceMailLocation));
                    }
                }
                else if (MailFormatHelper.NeedsLocation(this.SourceMailFormat, true) == false || MailFormatHelper.AcceptsFileStore(this.SourceMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(SourceMailLocation), true);
                }

                // MapiStore shares MapiProfile's condition: a MAPI source with a profile other
                // than "(None)". The store name is quoted when it is written.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.mapistore", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.MAPI && SourceMapiProfile != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.mapistore", "MapiStore",
                            IniFileReaderWriter.AddQuotes(SourceMapiStore));
                    }
                }
                else if (this.SourceMailFormat != MailFormat.MAPI || SourceMapiProfile == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(SourceMapiStore), true);
                }

                // MimecastDownload is looked up from index 0 rather than from the Source header,
                // and it is written only for a Mimecast source.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.mimecastdownload", 0)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.Mimecast)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.mimecastdownload", "MimecastDownload", SourceMimecastDownload);
                    }
                }
                else if (this.SourceMailFormat != MailFormat.Mimecast)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SourceMimecastDownload, true);
                }

                // A new Namespace key has three outcomes. A namespace that differs from the
                // localized default text (or from the empty string when that resource is null) is
                // quoted and written. A namespace equal to the default becomes a bare Namespace
                // key line via InsertKeyLine. Any other state writes nothing.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.namespace", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.IMAP && SourceImapFullFileName != "(None)" && this.SourceHasNamespace == true)
                    {
                        if (SourceNamespace != (App.Localized["strDefaultNamespace"] ?? ""))
                            iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.namespace", "Namespace", IniFileReaderWriter.AddQuotes(SourceNamespace));
                        else
                            iniFileReaderWriter.InsertKeyLine(insertionOrderLine = insertionOrderLine + 1, "Namespace");
                    }
                }
                else if (this.SourceMailFormat != MailFormat.IMAP || SourceImapFullFileName == "(None)" || this.SourceHasNamespace == false)
                {
                    // An existing Namespace key is retyped SKIP when the source is not IMAP, no
                    // IMAP file is chosen, or HasNamespace is false.
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    // An existing key that survives those tests takes the quoted SourceNamespace;
                    // the default-namespace comparison is not applied on this path.
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(this.SourceNamespace), true);
                }

                // PreserveSourcePst needs four things at once: a PST source, the Outlook option,
                // an installed Outlook, and the ShowPreserveSourcePst setting. If any one of them
                // is missing, an existing key is retyped SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.preservesourcepst", sectionLinePos)) < 0)
                {
                    if (this.SourceMailFormat == MailFormat.PST && this.SourceHasOutlookOption && App.IsOutlookInstalled
                        && Aid4MailSettings_VM.Get().ShowPreserveSourcePst)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.preservesourcepst", "PreserveSourcePst", Aid4MailSettings_VM.Get().PreserveSourcePst);
                    }
                }
                else if (this.SourceMailFormat != MailFormat.PST || !this.SourceHasOutlookOption || !App.IsOutlookInstalled
                    || !Aid4MailSettings_VM.Get().ShowPreserveSourcePst)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().PreserveSourcePst, true);
                }

                // The separate PstPassword key is retired whenever it is found. The source
                // password now lives in the single Password key below.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.pstpassword", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // ZipPassword is retired the same way.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.zippassword", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);


                // Picks the one password relevant to the source: PST formats (per IsPstFormat) use
                // SourcePstPassword, Proofpoint uses SourceZipPassword, and any other format keeps
                // the empty string. An empty string leads to no Password key being written, and an
                // existing one is skipped.
                string sourcePassword = "";
                if (MailFormatHelper.IsPstFormat(this.SourceMailFormat))
                    sourcePassword = SourcePstPassword;
                else if (this.SourceMailFormat == MailFormat.Proofpoint)
                    sourcePassword = SourceZipPassword;

                // A new Password key needs a non-empty password and a StringEncryptDecrypt result
                // with ErrorCode Ok and a non-empty Result; the quoted Result is what gets stored.
                // If the call fails, nothing is inserted.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.password", sectionLinePos)) < 0)
                {
                    if (!(string.IsNullOrEmpty(sourcePassword)))
                    {
                        seda = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, sourcePassword, "");
                        if (seda.ErrorCode == (int)ErrorCode.Ok && !(string.IsNullOrEmpty(seda.Result)))
                            iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.password", "Password", IniFileReaderWriter.AddQuotes(seda.Result));
                    }
                }
                else if (!(string.IsNullOrEmpty(sourcePassword)))
                {
                    // An existing key is updated only under the same success test and is retyped
                    // SKIP when the call fails. sourcePassword itself is never written; only
                    // seda.Result is.
                    seda = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, sourcePassword, "");
                    if (seda.ErrorCode == (int)ErrorCode.Ok && !(string.IsNullOrEmpty(seda.Result)))
                        iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(seda.Result), true);
                    else
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // UserEmailAddress needs a format that accepts a delegate address and the
                // HasDelegateAddress flag. The address is trimmed and quoted, so surrounding
                // spaces are not stored.
                if ((insertPos = iniFileReaderWriter.FindFullKey("source.useremailaddress", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsDelegateAddress(this.SourceMailFormat) && SourceHasDelegateAddress)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "source.useremailaddress", "UserEmailAddress",
                            IniFileReaderWriter.AddQuotes(SourceDelegateAddress.Trim()));
                    }
                }
                else if (!MailFormatHelper.AcceptsDelegateAddress(this.SourceMailFormat) || SourceHasDelegateAddress == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(SourceDelegateAddress.Trim()), true);
                }

                // Closes a newly created [Source] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-SOURCE]

                //*** [FILTER]
                didInsertSection = false;

                // The [Filter] header is looked up from the top of the document and then handled
                // like the other sections.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter", 0)) >= 0)
                {
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        insertionOrderLine = insertPos;
                        insertPos++;
                    }
                }
                else
                {
                    didInsertSection = true;
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "Filter");
                }

                // Which controls feed DateFrom depends on ShowNativeFilterSection: the native date
                // filter fields when it is true, and the basic search fields otherwise. A date is
                // written only if its filter is on and either a specific non-blank date or a range
                // with at least one non-blank end is chosen.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.datefrom", sectionLinePos)) < 0)
                {
                    if (this.ShowNativeFilterSection)
                    {
                        // Example: the native range option with NativeDateFrom set and
                        // NativeDateTo blank passes this test, so DateFrom gets NativeDateFrom,
                        // and the DateTo block below writes the blank NativeDateTo.
                        if (this.IsChecked_NativeDateFilter == true &&
                            ((this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate))) ||
                            (this.IsChecked_NativeDateRange == true && (!(string.IsNullOrWhiteSpace(this.NativeDateFrom)) || !(string.IsNullOrWhiteSpace(this.NativeDateTo))))))
                        {
                            // A specific date wins over the range: when it is chosen and
                            // non-blank, its value is written even if range fields are also
                            // filled.
                            if (this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate)))
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.datefrom", "DateFrom", this.NativeDate);
                            else
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.datefrom", "DateFrom", NativeDateFrom);
                        }
                    }
                    else
                    {
                        // In the basic search branch the switch is IsChecked_BasicSearch itself.
                        // The date choices then come from IsChecked_SpecificDate,
                        // IsChecked_DateRange and the Date, DateFrom and DateTo fields.
                        if (this.IsChecked_BasicSearch
                            && ((this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                                || (this.IsChecked_DateRange == true && (!(string.IsNullOrWhiteSpace(this.DateFrom)) || !(string.IsNullOrWhiteSpace(this.DateTo))))))
                        {
                            if (this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.datefrom", "DateFrom", this.Date);
                            else
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.datefrom", "DateFrom", this.DateFrom);
                        }
                    }
                }
                else if (this.ShowNativeFilterSection)
                {
                    // For an existing DateFrom key the same native test decides between a new
                    // value and SKIP, so turning the date filter off retires the key rather than
                    // leaving a stale date in the file.
                    if (this.IsChecked_NativeDateFilter == true &&
                        ((this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate))) ||
                        (this.IsChecked_NativeDateRange == true && (!(string.IsNullOrWhiteSpace(this.NativeDateFrom)) || !(string.IsNullOrWhiteSpace(this.NativeDateTo))))))
                    {
                        if (this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate)))
                            iniFileReaderWriter.ModifyValue(insertPos, this.NativeDate, true);
                        else
                            iniFileReaderWriter.ModifyValue(insertPos, this.NativeDateFrom, true);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                }
                else
                {
                    // The basic search counterpart of the test above. If it fails, an existing
                    // DateFrom key is retyped SKIP.
                    if (this.IsChecked_BasicSearch &&
                        ((this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date))) ||
                        (this.IsChecked_DateRange == true && (!(string.IsNullOrWhiteSpace(this.DateFrom)) || !(string.IsNullOrWhiteSpace(this.DateTo))))))
                    {
                        if (this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                            iniFileReaderWriter.ModifyValue(insertPos, this.Date, true);
                        else
                            iniFileReaderWriter.ModifyValue(insertPos, this.DateFrom, true);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                }

                // DateTo mirrors DateFrom line by line. A specific date is written to both keys,
                // so a single-day filter is stored as a range whose two ends are the same value.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.dateto", sectionLinePos)) < 0)
                {
                    if (this.ShowNativeFilterSection)
                    {
                        if (this.IsChecked_NativeDateFilter == true &&
                            ((this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate))) ||
                             (this.IsChecked_NativeDateRange == true && (!(string.IsNullOrWhiteSpace(this.NativeDateFrom)) || !(string.IsNullOrWhiteSpace(this.NativeDateTo))))))
                        {
                            if (this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate)))
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.dateto", "DateTo", this.NativeDate);
                            else
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.dateto", "DateTo", NativeDateTo);
                        }
                    }
                    else
                    {
                        if (this.IsChecked_BasicSearch
                            && ((this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                                || (this.IsChecked_DateRange == true && (!(string.IsNullOrWhiteSpace(this.DateFrom)) || !(string.IsNullOrWhiteSpace(this.DateTo))))))
                        {
                            if (this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.dateto", "DateTo", this.Date);
                            else
                                iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.dateto", "DateTo", this.DateTo);
                        }
                    }
                }
                else if (this.ShowNativeFilterSection)
                {
                    // Native branch for an existing DateTo key: it takes NativeDate or
                    // NativeDateTo, or is retyped SKIP when the date filter test fails.
                    if (this.IsChecked_NativeDateFilter == true &&
                        ((this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate))) ||
                        (this.IsChecked_NativeDateRange == true && (!(string.IsNullOrWhiteSpace(this.NativeDateFrom)) || !(string.IsNullOrWhiteSpace(this.NativeDateTo))))))
                    {
                        if (this.IsChecked_NativeSpecificDate == true && !(string.IsNullOrWhiteSpace(this.NativeDate)))
                            iniFileReaderWriter.ModifyValue(insertPos, this.NativeDate, true);
                        else
                            iniFileReaderWriter.ModifyValue(insertPos, this.NativeDateTo, true);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                }
                else
                {
                    // Basic search branch for an existing DateTo key, with the same choice between
                    // Date and DateTo.
                    if (this.IsChecked_BasicSearch &&
                        ((this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date))) ||
                        (this.IsChecked_DateRange == true && (!(string.IsNullOrWhiteSpace(this.DateFrom)) || !(string.IsNullOrWhiteSpace(this.DateTo))))))
                    {
                        if (this.IsChecked_SpecificDate == true && !(string.IsNullOrWhiteSpace(this.Date)))
                            iniFileReaderWriter.ModifyValue(insertPos, this.Date, true);
                        else
                            iniFileReaderWriter.ModifyValue(insertPos, this.DateTo, true);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                }

                // Duplicates is written unconditionally from the shared settings, and its update
                // passes no third argument.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.duplicates", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.duplicates", "Duplicates", Aid4MailSettings_VM.Get().Duplicates);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().Duplicates);
                }

                // FolderSearch is only created, with an empty value, when it is missing. An
                // existing FolderSearch line is left exactly as it is.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.foldersearch", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.foldersearch", "FolderSearch", "");
                }

                // FolderList is inserted with an empty value when folder-tree selection is on. An
                // existing key never gets a new value here; it is only retyped SKIP when that
                // option is false.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.folderlist", sectionLinePos)) < 0)
                {
                    if (this.IsChecked_SelectInFolderTree == true)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.folderlist", "FolderList", "");
                }
                else if (this.IsChecked_SelectInFolderTree == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // FolderSearchCriteria follows the FolderList pattern but needs both
                // ShowFolderSearchQuery and the folder search query option. An existing key is
                // retyped SKIP when either is off, and otherwise left untouched.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.foldersearchcriteria", sectionLinePos)) < 0)
                {
                    if (this.ShowFolderSearchQuery && this.IsChecked_FolderSearchQuery == true)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.foldersearchcriteria", "FolderSearchCriteria", "");
                }
                else if (!this.ShowFolderSearchQuery || this.IsChecked_FolderSearchQuery == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // IncludeEmptyFolders is inserted or updated on every merge.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.includeemptyfolders", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.includeemptyfolders", "IncludeEmptyFolders", Aid4MailSettings_VM.Get().IncludeEmptyFolders);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().IncludeEmptyFolders, true);
                }

                // IncludeHiddenFolders needs two permissions: the source format must accept the
                // option (per MailFormatHelper), and the session license must allow showing it.
                // Each failing check retypes an existing key SKIP in its own branch.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.includehiddenfolders", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsIncludeHiddenFoldersOption(SourceMailFormat))
                    {
                        if (_session.MainWindow_VM.A4MLicense.CanShowIncludeHiddenFoldersOption)
                        {
                            iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.includehiddenfolders", "IncludeHiddenFolders",
                                this.IncludeHiddenFolders);
                        }
                    }
                }
                else if (!MailFormatHelper.AcceptsIncludeHiddenFoldersOption(SourceMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else if (_session.MainWindow_VM.A4MLicense.CanShowIncludeHiddenFoldersOption == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.IncludeHiddenFolders, true);
                }

                // IncrementalProcessing is written unconditionally from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.incrementalprocessing", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.incrementalprocessing", "IncrementalProcessing", IncrementalProcessing);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.IncrementalProcessing, true);
                }

                // Builds the NativeSearch value. The date filter wins over the native query: if
                // both flags were set, the value would be "DateRange". With neither set it stays
                // "ProcessAll".
                string nativeSearch = "ProcessAll";
                if (this.IsChecked_NativeDateFilter)
                    nativeSearch = "DateRange";
                else if (this.IsChecked_NativeSearchQuery)
                    nativeSearch = "NativeScript";

                // A new key is inserted when ProcessAll is chosen with the native section shown,
                // or when either native filter is on. Example: the native section shown with only
                // IsChecked_ProcessAll set writes "ProcessAll".
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.nativesearch", sectionLinePos)) < 0)
                {
                    if ((this.ShowNativeFilterSection && this.IsChecked_ProcessAll) || this.IsChecked_NativeDateFilter || this.IsChecked_NativeSearchQuery)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.nativesearch", "NativeSearch",
                            nativeSearch);
                    }
                }
                else
                {
                    // An existing key is retyped SKIP when the native section is hidden or none of
                    // the three options is chosen; otherwise it takes the nativeSearch value.
                    if (this.ShowNativeFilterSection == false || (!IsChecked_ProcessAll && !IsChecked_NativeDateFilter && !IsChecked_NativeSearchQuery))
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyValue(insertPos, nativeSearch, true);
                    }
                }

                // NativeSearchCriteria is kept only while the native section is shown and the
                // native query option is on. The criteria text is trimmed and quoted before it is
                // written.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.nativesearchcriteria", sectionLinePos)) < 0)
                {
                    if (this.ShowNativeFilterSection && this.IsChecked_NativeSearchQuery == true)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.nativesearchcriteria", "NativeSearchCriteria",
                            IniFileReaderWriter.AddQuotes(NativeSearchCriteria.Trim()));
                }
                else if (this.ShowNativeFilterSection && this.IsChecked_NativeSearchQuery == true)
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(NativeSearchCriteria.Trim()), true);
                else
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // Builds the ItemSearch value. Basic search wins over the item query: both set
                // gives "ItemSkip", only the query gives "ItemScript", and neither gives
                // "ProcessAll".
                string itemSearch = "ProcessAll";
                if (this.IsChecked_BasicSearch)
                    itemSearch = "ItemSkip";
                else if (this.IsChecked_ItemSearchQuery)
                    itemSearch = "ItemScript";

                // The key is inserted when any of the three item options is chosen. When none is
                // chosen, an existing key is retyped SKIP instead of being set to "ProcessAll".
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.itemsearch", sectionLinePos)) < 0)
                {
                    if ((this.IsChecked_ProcessAllItems || this.IsChecked_BasicSearch || this.IsChecked_ItemSearchQuery) == true)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.itemsearch", "ItemSearch",
                            itemSearch);
                    }
                }
                else
                {
                    if (!this.IsChecked_ProcessAllItems && !this.IsChecked_BasicSearch && !this.IsChecked_ItemSearchQuery)
                    {
                        iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyValue(insertPos, itemSearch, true);
                    }
                }

                // ItemSearchCriteria is gated by CanShowItemSearchSection and the item query
                // option. Unlike NativeSearchCriteria, the text is quoted but not trimmed.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.itemsearchcriteria", sectionLinePos)) < 0)
                {
                    if (this.CanShowItemSearchSection && this.IsChecked_ItemSearchQuery == true)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.itemsearchcriteria", "ItemSearchCriteria",
                            IniFileReaderWriter.AddQuotes(this.ItemSearchCriteria));
                }
                else if (!this.CanShowItemSearchSection || this.IsChecked_ItemSearchQuery == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(this.ItemSearchCriteria), true);
                }

                // MapiProcessOnlyEmails is retired whenever it is found, and the format-neutral
                // ProcessOnlyEmails key below is used instead.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.mapiprocessonlyemails", sectionLinePos)) >= 0)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // ProcessOnlyEmails is written only while ShowProcessOnlyEmails is true. Hiding
                // the option retypes an existing key SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.processonlyemails", sectionLinePos)) < 0)
                {
                    if (Aid4MailSettings_VM.Get().ShowProcessOnlyEmails)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.processonlyemails", "ProcessOnlyEmails", Aid4MailSettings_VM.Get().ProcessOnlyEmails);
                }
                else if (!Aid4MailSettings_VM.Get().ShowProcessOnlyEmails)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().ProcessOnlyEmails, true);
                }

                // MaxSearchSize is written unconditionally, converted to text by
                // EnumsHelpers.ConvertMaxSearchSizeToString rather than by the enum's own name.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.maxsearchsize", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.maxsearchsize", "MaxSearchSize", EnumsHelpers.ConvertMaxSearchSizeToString(Aid4MailSettings_VM.Get().MaxSearchSize));
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, EnumsHelpers.ConvertMaxSearchSizeToString(Aid4MailSettings_VM.Get().MaxSearchSize), true);
                }

                // MinImageSize is handled the same way through its own EnumsHelpers converter.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.minimagesize", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.minimagesize", "MinImageSize", EnumsHelpers.ConvertMinImageSizeToString(Aid4MailSettings_VM.Get().MinImageSize));
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, EnumsHelpers.ConvertMinImageSizeToString(Aid4MailSettings_VM.Get().MinImageSize), true);
                }

                // SaveIncrementalData is inserted or updated on every merge from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.saveincrementaldata", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.saveincrementaldata", "SaveIncrementalData", this.SaveIncrementalData);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.SaveIncrementalData, true);
                }

                // scriptName is computed even when no script is chosen. It is used only when
                // ScriptFileFullName is not "(None)", and a "(None)" choice retypes an existing
                // Script key SKIP.
                string scriptName = A4MFileManager.GetA4MFileNameWithoutExtension(ScriptFileFullName);
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.script", sectionLinePos)) < 0)
                {
                    if (ScriptFileFullName != "(None)")
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.script", "Script", scriptName);
                }
                else if (ScriptFileFullName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, scriptName, true);
                }

                // SearchAttachments, SearchFileMetadata and SearchInContainers are each written
                // unconditionally from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.searchattachments", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.searchattachments", "SearchAttachments", SearchAttachments);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SearchAttachments, true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.searchfilemetadata", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.searchfilemetadata", "SearchFileMetadata", SearchFileMetadata);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SearchFileMetadata, true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.searchincontainers", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.searchincontainers", "SearchInContainers", SearchInContainers);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SearchInContainers, true);
                }

                // SkipDuplicates is kept only while basic search is on; turning basic search off
                // retypes an existing key SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.skipduplicates", sectionLinePos)) < 0)
                {
                    if (this.IsChecked_BasicSearch)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.skipduplicates", "SkipDuplicates", this.SkipDuplicates);
                    }
                }
                else if (!this.IsChecked_BasicSearch)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.SkipDuplicates, true);
                }

                // SkipUnpurged shares the basic search condition with SkipDuplicates.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.skipunpurged", sectionLinePos)) < 0)
                {
                    if (this.IsChecked_BasicSearch)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.skipunpurged", "SkipUnpurged", this.SkipUnpurged);
                }
                else if (this.IsChecked_BasicSearch == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.SkipUnpurged, true);
                }

                // SmartCaseDetection is written only while the ShowSmartCaseDetection setting is
                // true.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.smartcasedetection", sectionLinePos)) < 0)
                {
                    if (Aid4MailSettings_VM.Get().ShowSmartCaseDetection)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.smartcasedetection", "SmartCaseDetection", this.SmartCaseDetection);
                }
                else if (!Aid4MailSettings_VM.Get().ShowSmartCaseDetection)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.SmartCaseDetection, true);
                }

                // Stemming comes from ProjectSettings_VM and is looked up from index 0. A value of
                // "(None)" means no stemming entry: nothing is inserted, and an existing key is
                // retyped SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.stemming", 0)) < 0)
                {
                    if (ProjectSettings_VM.Get().Stemming != "(None)")
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.stemming", "Stemming", ProjectSettings_VM.Get().Stemming);
                }
                else if (ProjectSettings_VM.Get().Stemming != "(None)")
                {
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().Stemming, true);
                }
                else
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // Tokenization is gated by the CanUseTokenization setting, and the value written
                // comes from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.tokenization", sectionLinePos)) < 0)
                {
                    if (Aid4MailSettings_VM.Get().CanUseTokenization)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.tokenization", "Tokenization", Tokenization);
                }
                else if (!Aid4MailSettings_VM.Get().CanUseTokenization)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Tokenization, true);
                }

                // TokenizationFile comes from project settings, is looked up from index 0, and
                // "(None)" means omit or skip.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.tokenizationfile", 0)) < 0)
                {
                    if (ProjectSettings_VM.Get().TokenizationFile != "(None)")
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.tokenizationfile", "TokenizationFile", ProjectSettings_VM.Get().TokenizationFile);
                }
                else if (ProjectSettings_VM.Get().TokenizationFile != "(None)")
                {
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().TokenizationFile, true);
                }
                else
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // SearchList needs basic search on and a list file other than "(None)". It is
                // looked up from index 0, and the file value is written without quotes.
                if ((insertPos = iniFileReaderWriter.FindFullKey("filter.searchlist", 0)) < 0)
                {
                    if (this.IsChecked_BasicSearch && SearchListFile != "(None)")
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "filter.searchlist", "SearchList", SearchListFile);
                }
                else if (this.IsChecked_BasicSearch && SearchListFile != "(None)")
                {
                    iniFileReaderWriter.ModifyValue(insertPos, SearchListFile, true);
                }
                else
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // Closes a newly created [Filter] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-FILTER]

                //*** [MODIFY]
                didInsertSection = false;

                // The [Modify] header is looked up from the top of the document and handled like
                // the sections before it.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify", 0)) >= 0)
                {
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        insertionOrderLine = insertPos;
                        insertPos++;
                    }
                }
                else
                {
                    didInsertSection = true;
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "Modify");
                }

                // AddMetadataToHeader and RemoveJournalingEnvelope are both inserted or updated on
                // every merge.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.addmetadatatoheader", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.addmetadatatoheader", "AddMetadataToHeader", this.AddMetadataToHeader);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.AddMetadataToHeader, true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.removejournalingenvelope", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.removejournalingenvelope", "RemoveJournalingEnvelope", this.RemoveJournalingEnvelope);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.RemoveJournalingEnvelope, true);
                }

                // modifyScript follows the same rule as the filter script: "(None)" means no
                // Script key in this section.
                string modifyScript = A4MFileManager.GetA4MFileNameWithoutExtension(this.ModifierScriptFullName);
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.script", sectionLinePos)) < 0)
                {
                    if (ModifierScriptFullName != "(None)")
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.script", "Script", modifyScript);
                }
                else if (ModifierScriptFullName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, modifyScript, true);
                }

                // TargetFileNameFormat matters only when the target format writes multiple files
                // and the export is not forced into a single file. Otherwise an existing key is
                // retyped SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.targetfilenameformat", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.CreatesMultipleFiles(TargetMailFormat) == true && ExportAllToASingleFile == false)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.targetfilenameformat", "TargetFileNameFormat", this.TargetFileNameFormat);
                }
                else if (!MailFormatHelper.CreatesMultipleFiles(TargetMailFormat) || ExportAllToASingleFile == true)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.TargetFileNameFormat);
                }

                // TargetFileNameTemplate also needs the Template file-name format and a non-blank
                // template. If any of the four conditions fails, an existing key is retyped SKIP.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.targetfilenametemplate", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.CreatesMultipleFiles(TargetMailFormat) == true && this.TargetFileNameFormat == TargetFileNameFormat.Template && !string.IsNullOrWhiteSpace(FileNameTemplate) && ExportAllToASingleFile == false)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.targetfilenametemplate", "TargetFileNameTemplate", FileNameTemplate);
                }
                else if (!MailFormatHelper.CreatesMultipleFiles(TargetMailFormat) || this.TargetFileNameFormat != TargetFileNameFormat.Template || string.IsNullOrWhiteSpace(FileNameTemplate) || ExportAllToASingleFile == true)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, FileNameTemplate, true);
                }

                // Exporting everything to a single file overrides the folder layout, except for
                // CSV and TSV targets. Example: ExportAllToASingleFile with a PST target writes
                // SingleFile whatever format was chosen, while a CSV target keeps the chosen
                // format.
                var targetFolderPathFormat = this.TargetFolderPathFormat;
                if (ExportAllToASingleFile && TargetMailFormat != MailFormat.CSV && TargetMailFormat != MailFormat.TSV)
                    targetFolderPathFormat = TargetFolderPathFormat.SingleFile;

                // TargetFolderPathFormat is written unconditionally with the value worked out
                // above.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.targetfolderpathformat", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.targetfolderpathformat", "TargetFolderPathFormat", targetFolderPathFormat);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, targetFolderPathFormat);
                }

                // The template is tested against the unadjusted property, and separately against
                // ExportAllToASingleFile false, so a single-file export also suppresses the folder
                // template. A null or empty template is never written.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.targetfolderpathtemplate", sectionLinePos)) < 0)
                {
                    if (this.TargetFolderPathFormat == TargetFolderPathFormat.Template && ExportAllToASingleFile == false
                        && TargetFolderPathTemplate != null && TargetFolderPathTemplate != "")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.targetfolderpathtemplate", "TargetFolderPathTemplate", TargetFolderPathTemplate);
                    }
                }
                else if (this.TargetFolderPathFormat != TargetFolderPathFormat.Template || ExportAllToASingleFile == true
                    || TargetFolderPathTemplate == null || TargetFolderPathTemplate == "")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, TargetFolderPathTemplate, true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.usefoldermapping", sectionLinePos)) < 0)
                {
                    // Folder mapping is written only when it is allowed, enabled, and the path
                    // format is MirrorSource or FirstLevel.
                    if (Aid4MailSettings_VM.Get().CanUseFolderMapping
                        && Aid4MailSettings_VM.Get().UseFolderMapping
                        && (TargetFolderPathFormat == TargetFolderPathFormat.MirrorSource
                        || TargetFolderPathFormat == TargetFolderPathFormat.FirstLevel))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.usefoldermapping", "UseFolderMapping", Aid4MailSettings_VM.Get().UseFolderMapping);
                    }
                }
                else if (!Aid4MailSettings_VM.Get().CanUseFolderMapping
                    || !Aid4MailSettings_VM.Get().UseFolderMapping
                    || (TargetFolderPathFormat != TargetFolderPathFormat.MirrorSource
                    && TargetFolderPathFormat != TargetFolderPathFormat.FirstLevel))
                {
                    // An existing UseFolderMapping key is retyped SKIP whenever any part of the
                    // insert condition fails; the test is the exact negation of the one above.
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().UseFolderMapping, true);
                }

                // UseStrictAccountOrigin is inserted or updated on every merge.
                if ((insertPos = iniFileReaderWriter.FindFullKey("modify.usestrictaccountorigin", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "modify.usestrictaccountorigin", "UseStrictAccountOrigin", Aid4MailSettings_VM.Get().UseStrictAccountOrigin);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().UseStrictAccountOrigin, true);
                }

                // Closes a newly created [Modify] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-MODIFY]

                //*** [TARGET]
                didInsertSection = false;

                // The [Target] header is looked up from the top of the document.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target", 0)) >= 0)
                {
                    sectionLinePos = insertPos;

                    // Find last key after section header and before first blank line
                    while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                        && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                    {
                        insertionOrderLine = insertPos;
                        insertPos++;
                    }
                }
                else
                {
                    // When [Target] is created, sectionLinePos keeps the Modify header's index,
                    // and the Target key lookups below start from there. New keys still go under
                    // the new header, because placement follows insertionOrderLine, not
                    // sectionLinePos.
                    didInsertSection = true;
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    // The blank line and the header each take the next index, so
                    // insertionOrderLine ends on the new header.
                    iniFileReaderWriter.InsertSectionLine(insertionOrderLine = insertionOrderLine + 1, "Target");
                }

                // CreateIndex is written only for target formats where
                // MailFormatHelper.CanCreateIndex is true.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.createindex", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.CanCreateIndex(this.TargetMailFormat) == true)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.createindex", "CreateIndex", this.CreateIndex);
                    }
                }
                else if (MailFormatHelper.CanCreateIndex(this.TargetMailFormat) == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, this.CreateIndex, true);
                }

                // AppendMail is inserted or updated without condition.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.appendmail", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.appendmail", "AppendMail", AppendMail);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, AppendMail, true);
                }

                // The target token file follows the same rule as the source one: a format that
                // needs OAuth, a chosen file, and only the file name stored.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.authtokenfile", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.NeedsOAuthTokenFile(this.TargetMailFormat)
                        && this.TargetOAuthTokenFullFileName != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.authtokenfile", "AuthTokenFile",
                            Path.GetFileName(TargetOAuthTokenFullFileName));
                    }
                }
                else if (!MailFormatHelper.NeedsOAuthTokenFile(TargetMailFormat)
                    || TargetOAuthTokenFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Path.GetFileName(TargetOAuthTokenFullFileName), true);
                }

                // FieldsFileName needs a format that requires a fields file and a name that is not
                // an empty string. The check calls GetA4MFileNameWithoutExtension again with the
                // same argument, and the value written is the quoted fieldsFileName.
                string fieldsFileName = A4MFileManager.GetA4MFileNameWithoutExtension(this.FieldsFileFullName);
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.fieldsfilename", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.NeedsFieldsFileName(TargetMailFormat) && A4MFileManager.GetA4MFileNameWithoutExtension(this.FieldsFileFullName) != "")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.fieldsfilename", "FieldsFileName",
                            IniFileReaderWriter.AddQuotes(fieldsFileName));
                    }
                }
                else if (!MailFormatHelper.NeedsFieldsFileName(TargetMailFormat) || A4MFileManager.GetA4MFileNameWithoutExtension(this.FieldsFileFullName) == "")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(fieldsFileName), true);
                }

                // Reuses exportedMailFormat from the Source stage. Besides the Outlook mappings
                // for Msg and PST, a CSV or TSV target with the Excel option becomes CsvExcel or
                // TsvExcel. For example, TSV without the Excel option stays TSV.
                if (this.TargetMailFormat == MailFormat.Msg)
                {
                    if (TargetHasOutlookOption)
                        exportedMailFormat = MailFormat.MapiMsg;
                    else
                        exportedMailFormat = this.TargetMailFormat;
                }
                else if (this.TargetMailFormat == MailFormat.PST)
                {
                    if (TargetHasOutlookOption)
                        exportedMailFormat = MailFormat.MapiPst;
                    else
                        exportedMailFormat = this.TargetMailFormat;
                }
                else if (this.TargetMailFormat == MailFormat.CSV && this.TargetHasExcelOption)
                {
                    exportedMailFormat = MailFormat.CsvExcel;
                }
                else if (this.TargetMailFormat == MailFormat.TSV && this.TargetHasExcelOption)
                {
                    exportedMailFormat = MailFormat.TsvExcel;
                }
                else
                {
                    exportedMailFormat = this.TargetMailFormat;
                }

                // The target Format is written unconditionally with the mapped value.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.format", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.format", "Format", exportedMailFormat);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, exportedMailFormat);
                }

                // MboxExt applies only to an Mbox target. The quoted extension comes from the
                // shared settings, not from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.mboxext", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.Mbox)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.mboxext", "MboxExt", IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().MboxExt));
                }
                else if (this.TargetMailFormat != MailFormat.Mbox)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(Aid4MailSettings_VM.Get().MboxExt), true);
                }

                // HasDelegateAddress for the target is looked up from index 0 and gated by
                // AcceptsDelegateAddress for the target format.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.hasdelegateaddress", 0)) < 0)
                {
                    if (MailFormatHelper.AcceptsDelegateAddress(TargetMailFormat))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.hasdelegateaddress", "HasDelegateAddress", TargetHasDelegateAddress);
                    }
                }
                else if (!MailFormatHelper.AcceptsDelegateAddress(TargetMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, TargetHasDelegateAddress, true);
                }

                // HasNamespace and ImapConfig for the target need an IMAP target with an IMAP
                // configuration file chosen, matching the source rules.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.hasnamespace", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.IMAP
                        && TargetImapFullFileName != "(None)" )
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.hasnamespace", "HasNamespace", TargetHasNamespace);
                    }
                }
                else if (this.TargetMailFormat != MailFormat.IMAP || TargetImapFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, TargetHasNamespace, true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("target.imapconfig", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.IMAP
                        && TargetImapFullFileName != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.imapconfig", "ImapConfig", Path.GetFileName(TargetImapFullFileName));
                    }
                }
                else if (this.TargetMailFormat != MailFormat.IMAP || TargetImapFullFileName == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, Path.GetFileName(TargetImapFullFileName), true);
                }

                // LimitPstFileSize is written for any format that IsPstFormat accepts, converted
                // to text by EnumsHelpers.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.limitpstfilesize", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.IsPstFormat(this.TargetMailFormat))
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.limitpstfilesize", "LimitPstFileSize", EnumsHelpers.ConvertLimitPstFileSizeToString(LimitPstFileSize));
                    }
                }
                else if (!MailFormatHelper.IsPstFormat(this.TargetMailFormat))
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, EnumsHelpers.ConvertLimitPstFileSizeToString(LimitPstFileSize), true);
                }

                // MapiProfile for the target needs a MAPI target and a profile other than
                // "(None)". The profile is quoted when written.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.mapiprofile", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.MAPI
                        && this.TargetMapiProfile != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.mapiprofile", "MapiProfile",
                            IniFileReaderWriter.AddQuotes(TargetMapiProfile));
                    }
                }
                else if (this.TargetMailFormat != MailFormat.MAPI || this.TargetMapiProfile == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetMapiProfile), true);
                }

                // remove obsolete target.mapipst key - later version do not require it!
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.mapipst", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // FileStore for the target needs a format that accepts a file store and a
                // TargetPstFile that is not the empty string. The PST file path is quoted.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.filestore", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsFileStore(this.TargetMailFormat)
                        && this.TargetPstFile != "")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.filestore", "FileStore", IniFileReaderWriter.AddQuotes(TargetPstFile));
                    }
                }
                else if (!MailFormatHelper.AcceptsFileStore(this.TargetMailFormat) || this.TargetPstFile == "")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetPstFile), true);
                }

                if ((insertPos = iniFileReaderWriter.FindFullKey("target.rootlocation", sectionLinePos)) < 0)
                {
                    // "[Root]" is saved as a bare RootLocation key line with no value. An existing
                    // key is emptied to the same bare line when the location is "[Root]".
                    if (TargetMailLocation == "[Root]")
                        iniFileReaderWriter.InsertKeyLine(insertionOrderLine = insertionOrderLine + 1, "RootLocation");
                    else
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.rootlocation", "RootLocation",
                            IniFileReaderWriter.AddQuotes(TargetMailLocation));
                }
                else if (TargetMailLocation != "[Root]")
                {
                    // An existing RootLocation is never retyped SKIP: it takes the quoted
                    // location, or an empty value when the location is "[Root]".
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetMailLocation), true);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, "", true);
                }

                // CloudAttachmentLocation is inserted or updated unconditionally and is always
                // passed through AddQuotes.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.cloudattachmentlocation", sectionLinePos)) < 0)
                {
                    iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.cloudattachmentlocation", "CloudAttachmentLocation", 
                        IniFileReaderWriter.AddQuotes(TargetCloudAttachmentLocation));
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetCloudAttachmentLocation), true);
                }

                // MapiStore for the target follows MapiProfile's condition.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.mapistore", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.MAPI && this.TargetMapiProfile != "(None)")
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.mapistore", "MapiStore",
                            IniFileReaderWriter.AddQuotes(TargetMapiStore));
                    }
                }
                else if (this.TargetMailFormat != MailFormat.MAPI || this.TargetMapiProfile == "(None)")
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetMapiStore), true);
                }

                // A new target Namespace key uses the same three outcomes as the source one: a
                // quoted non-default value, a bare key line for the default, or nothing.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.namespace", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.IMAP && TargetImapFullFileName != "(None)" && this.TargetHasNamespace == true)
                    {
                        if (TargetNamespace != (App.Localized["strDefaultNamespace"] ?? ""))
                            iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.namespace", "Namespace", IniFileReaderWriter.AddQuotes(TargetNamespace));
                        else
                            iniFileReaderWriter.InsertKeyLine(insertionOrderLine = insertionOrderLine + 1, "Namespace");
                    }
                }
                else if (this.TargetHasNamespace == false)
                {
                    // An existing key checks only HasNamespace and the default text. A false flag
                    // or the default namespace retypes it SKIP; any other namespace is quoted and
                    // written.
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else if (TargetNamespace != (App.Localized["strDefaultNamespace"] ?? ""))
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetNamespace), true);
                }
                else
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }

                // The separate PstPassword key is retired; the Password key below replaces it.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.pstpassword", sectionLinePos)) >= 0)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);

                // targetPassword stays empty unless the target is a PST format with a non-null,
                // non-empty TargetPstPassword.
                string targetPassword = "";
                if (MailFormatHelper.IsPstFormat(this.TargetMailFormat) && TargetPstPassword != null && TargetPstPassword != "")
                    targetPassword = TargetPstPassword;

                // The call runs on every merge, even with an empty targetPassword. Its result
                // matters only when the conditions of the Password block hold.
                seda = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, targetPassword, "");
                // A Password key is written only for a PST target with a PST file set, a non-blank
                // password, and ErrorCode Ok. It stores the quoted seda.Result, never the password
                // text itself.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.password", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.IsPstFormat(this.TargetMailFormat) == true && TargetPstFile != "" && !(string.IsNullOrWhiteSpace(this.TargetPstPassword)) && seda.ErrorCode == (int)ErrorCode.Ok)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.password", "Password", IniFileReaderWriter.AddQuotes(seda.Result));
                }
                else if (!MailFormatHelper.IsPstFormat(this.TargetMailFormat) || !(TargetPstFile != "") || string.IsNullOrWhiteSpace(this.TargetPstPassword) || seda.ErrorCode != (int)ErrorCode.Ok)
                {
                    // An existing key is retyped SKIP when any one of those conditions fails,
                    // including a failed encrypt call.
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(seda.Result), true);
                }

                // UserEmailAddress for the target needs delegate-address support and the
                // HasDelegateAddress flag; the address is trimmed and quoted.
                if ((insertPos = iniFileReaderWriter.FindFullKey("target.useremailaddress", sectionLinePos)) < 0)
                {
                    if (MailFormatHelper.AcceptsDelegateAddress(this.TargetMailFormat) && TargetHasDelegateAddress == true)
                    {
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "target.useremailaddress", "UserEmailAddress", IniFileReaderWriter.AddQuotes(TargetDelegateAddress.Trim()));
                    }
                }
                else if (!MailFormatHelper.AcceptsDelegateAddress(this.TargetMailFormat) || this.TargetHasDelegateAddress == false)
                {
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(insertPos, IniFileReaderWriter.AddQuotes(TargetDelegateAddress.Trim()), true);
                }

                // Closes a newly created [Target] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-TARGET]

                // Delete obsolete [monitor] section
                if (iniFileReaderWriter.FindFullKey("monitor", 0) >= 0)
                    iniFileReaderWriter.DeleteSection("monitor");

                //*** [PDF]
                didInsertSection = false;

                // A [PDF] section is kept only for a PDF target. An existing section is walked
                // like the others when the target is PDF and deleted otherwise, and a missing one
                // is created only for a PDF target.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf", 0)) >= 0)
                {
                    sectionLinePos = insertPos;

                    // Only when the target is PDF does insertionOrderLine move to the end of the
                    // existing PDF block.
                    if (this.TargetMailFormat == MailFormat.PDF)
                    {
                        // Find last key after section header and before first blank line
                        while (iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.BLANK
                            && iniFileReaderWriter.Lines[insertPos].lineType != LINE_TYPE.END)
                        {
                            insertionOrderLine = insertPos;
                            insertPos++;
                        }
                    }
                    else
                    {
                        // After the delete, none of the key blocks below inserts anything, because
                        // each insert requires a PDF target; any PDF key they still find is
                        // retyped SKIP.
                        iniFileReaderWriter.DeleteSection("pdf");
                    }
                }
                else if (this.TargetMailFormat == MailFormat.PDF)
                {
                    // With no header and a PDF target, the section is created with a leading blank
                    // line, and sectionLinePos moves to the new header.
                    didInsertSection = true;
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                    sectionLinePos = insertionOrderLine = insertionOrderLine + 1;
                    iniFileReaderWriter.InsertSectionLine(sectionLinePos, "PDF");
                }

                // Every PDF key follows one rule: it is inserted only for a PDF target, retyped
                // SKIP when found with another target, and updated otherwise.
                // AllowEmbeddedAttachments comes from this view model.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowembeddedattachments", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowembeddedattachments", "AllowEmbeddedAttachments", AllowEmbeddedAttachments);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, AllowEmbeddedAttachments, true);

                // AllowEmbeddedFonts comes from the shared application settings; the permission
                // keys that follow come from ProjectSettings_VM.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowembeddedfonts", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowembeddedfonts", "AllowEmbeddedFonts", Aid4MailSettings_VM.Get().AllowEmbeddedFonts);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().AllowEmbeddedFonts, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowcopying", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowcopying", "AllowCopying", ProjectSettings_VM.Get().AllowCopying);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().AllowCopying, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowediting", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowediting", "AllowEditing", ProjectSettings_VM.Get().AllowEditing);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().AllowEditing, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowprinting", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowprinting", "AllowPrinting", ProjectSettings_VM.Get().AllowPrinting);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().AllowPrinting, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.allowremotecontent", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.allowremotecontent", "AllowRemoteContent", ProjectSettings_VM.Get().AllowRemoteContent);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().AllowRemoteContent, true);

                // Compression, DisplayMode, FontName, Margins, PageOrientation and PaperSize come
                // from Aid4MailSettings_VM, and their updates pass no third argument to
                // ModifyValue.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.compression", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.compression", "Compression", Aid4MailSettings_VM.Get().Compression);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().Compression);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.displaymode", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.displaymode", "DisplayMode", Aid4MailSettings_VM.Get().DisplayMode);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().DisplayMode);

                // FileStandard is converted to text by EnumsHelpers.ConvertPdfFileStandardToString
                // on both the insert path and the update path.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.filestandard", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.filestandard", "FileStandard",
                            EnumsHelpers.ConvertPdfFileStandardToString(PdfFileStandard));
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, EnumsHelpers.ConvertPdfFileStandardToString(this.PdfFileStandard), true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.fontname", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.fontname", "FontName", Aid4MailSettings_VM.Get().FontName);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().FontName);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.fontsize", sectionLinePos)) < 0)
                {
                    // The value written is the text of the FontSize setting without its first
                    // character, so a value whose text were "X12" would be stored as "12".
                    // Substring(1) throws if that text is empty.
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.fontsize", "FontSize", Aid4MailSettings_VM.Get().FontSize.ToString().Substring(1));
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().FontSize.ToString().Substring(1), true);

                // The four header and footer text keys come from project settings and are written
                // as they are, without AddQuotes.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.footertextleft", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.footertextleft", "FooterTextLeft", ProjectSettings_VM.Get().FooterTextLeft);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().FooterTextLeft, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.footertextright", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.footertextright", "FooterTextRight", ProjectSettings_VM.Get().FooterTextRight);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().FooterTextRight, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.headertextleft", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.headertextleft", "HeaderTextLeft", ProjectSettings_VM.Get().HeaderTextLeft);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().HeaderTextLeft, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.headertextright", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.headertextright", "HeaderTextRight", ProjectSettings_VM.Get().HeaderTextRight);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().HeaderTextRight, true);

                // Margins is stored from the PageMargins setting.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.margins", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.margins", "Margins", Aid4MailSettings_VM.Get().PageMargins);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().PageMargins);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.pageorientation", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.pageorientation", "PageOrientation", Aid4MailSettings_VM.Get().PageOrientation);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().PageOrientation);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.papersize", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.papersize", "PaperSize", Aid4MailSettings_VM.Get().PaperSize);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, Aid4MailSettings_VM.Get().PaperSize);

                // The owner password goes through StringEncryptDecrypt before the lookup.
                // PasswordOwner is inserted for a PDF target only when ErrorCode is Ok, and an
                // existing key is retyped SKIP when the call fails. Unlike the source and target
                // passwords, the result is written without quotes.
                seda = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, ProjectSettings_VM.Get().PasswordOwner, "");
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.passwordowner", sectionLinePos)) < 0)
                {
                    if (TargetMailFormat == MailFormat.PDF && seda.ErrorCode == (int)ErrorCode.Ok)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.passwordowner", "PasswordOwner", seda.Result);
                }
                else if (TargetMailFormat != MailFormat.PDF || seda.ErrorCode != (int)ErrorCode.Ok)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, seda.Result, true);

                // The user password also goes through StringEncryptDecrypt. Its key is inserted or
                // updated with seda.Result whenever the target is PDF; this block tests only the
                // target format.
                seda = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, ProjectSettings_VM.Get().PasswordUser, "");
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.passworduser", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.passworduser", "PasswordUser", seda.Result);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, seda.Result, true);

                // The four document-property keys (author, keywords, subject, title) come from
                // ProjectSettings_VM and are written unquoted for a PDF target.
                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.pdfauthor", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.pdfauthor", "PdfAuthor", ProjectSettings_VM.Get().PdfAuthor);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().PdfAuthor, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.pdfkeywords", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.pdfkeywords", "PdfKeywords", ProjectSettings_VM.Get().PdfKeywords);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().PdfKeywords, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.pdfsubject", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.pdfsubject", "PdfSubject", ProjectSettings_VM.Get().PdfSubject);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().PdfSubject, true);

                if ((insertPos = iniFileReaderWriter.FindFullKey("pdf.pdftitle", sectionLinePos)) < 0)
                {
                    if (this.TargetMailFormat == MailFormat.PDF)
                        iniFileReaderWriter.InsertLine(insertionOrderLine = insertionOrderLine + 1, "pdf.pdftitle", "PdfTitle", ProjectSettings_VM.Get().PdfTitle);
                }
                else if (this.TargetMailFormat != MailFormat.PDF)
                    iniFileReaderWriter.ModifyType(insertPos, LINE_TYPE.SKIP);
                else
                    iniFileReaderWriter.ModifyValue(insertPos, ProjectSettings_VM.Get().PdfTitle, true);

                // Closes a newly created [PDF] block with a blank line.
                if (didInsertSection)
                    iniFileReaderWriter.InsertBlankLine(insertionOrderLine = insertionOrderLine + 1);
                //*** [-PDF]

                // remove obsolete ui-source and ui-target sections
                if ((insertPos = iniFileReaderWriter.FindFullKey("ui-source", 0)) >= 0)
                    iniFileReaderWriter.DeleteSection("ui-source");
                // ui-target is removed the same way as ui-source above; both are looked up from
                // the top of the document.
                if ((insertPos = iniFileReaderWriter.FindFullKey("ui-target", 0)) >= 0)
                    iniFileReaderWriter.DeleteSection("ui-target");
            }
            catch (Exception err)
            {
                // The caught exception is rethrown, so the caller receives it; lines changed
                // before the failure remain in the reader/writer's line list.
                throw err;
            }
        }
    }
}
