using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.Interfaces;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Microsoft.Win32;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM : MVVM.Base_VM, INavigatorObserver
    {
        /// <summary>
        /// Merges the current settings into the INI lines held by iniFileReaderWriter, keeping
        /// existing lines in place and adding only keys that are missing. Sections are handled one
        /// after another in a fixed order: INI, App, Bates, Filter, Options, PDF, RecentProjects.
        /// Obsolete entries are then dropped. Any exception ends the merge silently, and the edits
        /// made up to that point stay in the reader.
        /// </summary>
        void _MergeAppIniFileLines(ref IniFileReaderWriter iniFileReaderWriter, List<String> recentProjectPaths, Int64 startNumber)
        {
            try
            {
                Boolean boolInsertedSection;
                Int32 posLastSectionValue;
                Int32 key;

                Int32 line;

                int iItemsRecentProjectPath;

                // This is the insertion cursor. Every insert uses ++posLastSectionValue, so each
                // new line lands right after the previous one, and the first insert into a file
                // with no INI section goes to index 0. Changing any pre-increment to
                // post-increment would overwrite the cursor line's slot and reverse the order of
                // added lines.
                posLastSectionValue = -1;   // section about to be inserted

                boolInsertedSection = false;
                // Looking up the bare section name returns the header line. The loop then leaves
                // the cursor on the last non-blank line of that section, so any missing keys are
                // appended at the end of the section rather than after the header.
                if ((key = iniFileReaderWriter.FindFullKey("ini", 0)) >= 0)
                {
                    // Position to after the section
                    while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                        posLastSectionValue = key++;
                }
                else
                {
                    // A section created here has no blank line after it yet. This flag makes the
                    // code add one once the section's keys are written, so the next section stays
                    // separated.
                    boolInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                    iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "INI");
                }

                // Every key is looked up as "section.key" in lower case. When it is absent, the
                // line is inserted at the cursor with its display-cased name. When it is present,
                // it is updated where it stands and the cursor does not move.
                if ((key = iniFileReaderWriter.FindFullKey("ini.fileversion", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "ini.fileversion", "FileVersion", App.CurrentVersionA4MIni);
                else
                    iniFileReaderWriter.ModifyValue(key, App.CurrentVersionA4MIni, true);

                // Only a newly created section gets a trailing blank line. An existing section
                // already ends at the blank or END line that the scan stopped on.
                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);



                boolInsertedSection = false;
                // When App already exists, the cursor jumps to the end of that section wherever it
                // sits in the file. When it does not exist, App is created directly after the
                // lines just written for INI.
                if ((key = iniFileReaderWriter.FindFullKey("app", 0)) >= 0)
                {
                    // Position to after the section
                    while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                        posLastSectionValue = key++;
                }
                else
                {
                    boolInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                    iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "App");
                }
                // ----------------------------------------------------------------------------------------
                if ((key = iniFileReaderWriter.FindFullKey("app.abortonbaderror", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.abortonbaderror", "AbortOnBadError", Aid4MailSettings_VM.Get().AbortOnBadError);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().AbortOnBadError, true);

                // An optional path key is written only when the value is non-empty. A stored key
                // whose value has become empty is marked SKIP rather than kept with a blank value.
                if ((key = iniFileReaderWriter.FindFullKey("app.cachefolder", 0)) < 0)
                {
                    if (!String.IsNullOrEmpty(Aid4MailSettings_VM.Get().CacheFolder))
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.cachefolder", "CacheFolder", IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().CacheFolder));
                }
                else
                {
                    if (String.IsNullOrEmpty(Aid4MailSettings_VM.Get().CacheFolder))
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                        iniFileReaderWriter.ModifyValue(key, IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().CacheFolder), true);
                }

                // This key has been replaced by app.checkappupdate, so an old line is marked SKIP
                // and nothing is written in its place.
                if ((key = iniFileReaderWriter.FindFullKey("app.checksoftwareupdates", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);

                if ((key = iniFileReaderWriter.FindFullKey("app.checkappupdate", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.checkappupdate", "CheckAppUpdate", Aid4MailSettings_VM.Get().CheckAppUpdate);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().CheckAppUpdate, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.reopenlastprojectonstartup", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.reopenlastprojectonstartup", "ReopenLastProjectOnStartup", Aid4MailSettings_VM.Get().ReopenLastProjectOnStartup);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().ReopenLastProjectOnStartup, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.createbackuponfailure", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.createbackuponfailure", "CreateBackupOnFailure", Aid4MailSettings_VM.Get().CreateBackupOnFailure);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().CreateBackupOnFailure, true);

                // The preference is stored as the text Sent or Received, not as a boolean.
                string sentOrReceived = Aid4MailSettings_VM.Get().SentIsPreferredDate ? "Sent" : "Received";
                if ((key = iniFileReaderWriter.FindFullKey("app.displaydate", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.displaydate", "DisplayDate", sentOrReceived);
                else
                    iniFileReaderWriter.ModifyValue(key, sentOrReceived, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.logsilentexceptions", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.logsilentexceptions", "LogSilentExceptions", Aid4MailSettings_VM.Get().LogSilentExceptions);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().LogSilentExceptions, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.emailhashvalue", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.emailhashvalue", "EmailHashValue", Aid4MailSettings_VM.Get().EmailHashValue);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().EmailHashValue);

                // License Validity
                if ((key = iniFileReaderWriter.FindFullKey("app.licensevaliditywarning", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.licensevaliditywarning", "LicenseValidityWarning", Aid4MailSettings_VM.Get().LicenseValidityWarning);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().LicenseValidityWarning, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.tempfolder", 0)) < 0)
                {
                    if (!String.IsNullOrEmpty(Aid4MailSettings_VM.Get().TempFolder))
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.tempfolder", "TempFolder", IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().TempFolder));
                }
                else
                {
                    if (String.IsNullOrEmpty(Aid4MailSettings_VM.Get().TempFolder))
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                        iniFileReaderWriter.ModifyValue(key, IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().TempFolder), true);
                }

                // This falls back to the application's default projects folder when no folder is
                // set.
                string projectsFolderPath = Aid4MailSettings_VM.Get().ProjectsFolderPath;
                if (String.IsNullOrEmpty(projectsFolderPath))
                    projectsFolderPath = App.ProjectsFolderPath;

                // Save a relative path if the projects folder is on the USB key
                if (App.OnUsbKey)
                    projectsFolderPath = Helpers.GetRelativePath(AppDomain.CurrentDomain.BaseDirectory, projectsFolderPath, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.projectsfolderpath", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.projectsfolderpath", "ProjectsFolderPath", IniFileIOBase.AddQuotes(projectsFolderPath));
                else
                    iniFileReaderWriter.ModifyValue(key, IniFileIOBase.AddQuotes(projectsFolderPath), true);


                // These keys are read or written only on a 64-bit OS. On a 32-bit OS any existing
                // python or 64-bit mode lines are left exactly as they are.
                if (Is64BitOS)
                {
                    if ((key = iniFileReaderWriter.FindFullKey("app.use64bitmode", 0)) < 0)
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.use64bitmode", "Use64BitMode", Aid4MailSettings_VM.Get().Use64BitMode);
                    else
                        iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().Use64BitMode, true);

                    if ((key = iniFileReaderWriter.FindFullKey("app.python32", 0)) < 0)
                    {
                        // IsNullOrWhiteSpace is used here, unlike the folder keys above. A path
                        // made only of spaces counts as unset, and an existing line is marked
                        // SKIP.
                        if (!String.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python32DllFolderPath))
                            iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.python32", "Python32", IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().Python32DllFolderPath));
                    }
                    else
                    {
                        if (String.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python32DllFolderPath))
                            iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                        else
                            iniFileReaderWriter.ModifyValue(key, IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().Python32DllFolderPath), true);
                    }

                    if ((key = iniFileReaderWriter.FindFullKey("app.python64", 0)) < 0)
                    {
                        if (!String.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python64DllFolderPath))
                            iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.python64", "Python64", IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().Python64DllFolderPath));
                    }
                    else
                    {
                        if (String.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().Python64DllFolderPath))
                            iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                        else
                            iniFileReaderWriter.ModifyValue(key, IniFileIOBase.AddQuotes(Aid4MailSettings_VM.Get().Python64DllFolderPath), true);
                    }
                }

                if ((key = iniFileReaderWriter.FindFullKey("app.usefoldermapping", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.usefoldermapping", "UseFolderMapping", Aid4MailSettings_VM.Get().UseFolderMapping);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().UseFolderMapping, true);

                if ((key = iniFileReaderWriter.FindFullKey("app.versionlatest", 0)) < 0)
                {
                    // A null VersionLatest means no known version. An existing line is then marked
                    // SKIP instead of being written as empty text.
                    if (Aid4MailSettings_VM.Get().VersionLatest.HasValue)
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "app.versionlatest", "VersionLatest", Aid4MailSettings_VM.Get().VersionLatest.ToString());
                }
                else
                {
                    if (!Aid4MailSettings_VM.Get().VersionLatest.HasValue)
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                        iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().VersionLatest.ToString(), true);
                }

                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);

                // Bates
                boolInsertedSection = false;
                // Without the Bates licence, the section is neither created nor updated, and any
                // existing Bates lines are kept unchanged.
                if (A4MLicense.CanUseBatesNumbering)
                {
                    if ((key = iniFileReaderWriter.FindFullKey("bates", 0)) >= 0)
                    {
                        // Need to position to after the section before updating the values
                        while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                            posLastSectionValue = key++;
                    }
                    else
                    {
                        boolInsertedSection = true;

                        iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);

                        iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "Bates");
                    }

                    // If none of the three scope flags is set, an empty scope value is written.
                    String batesNumberingScope = "";
                    if (Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope)
                        batesNumberingScope = "Global";
                    else if (Aid4MailSettings_VM.Get().IsProjectBatesNumberingScope)
                        batesNumberingScope = "Project";
                    else if (Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope)
                        batesNumberingScope = "Session";

                    if ((key = iniFileReaderWriter.FindFullKey("bates.batesnumberingscope", 0)) < 0)
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "bates.batesnumberingscope", "BatesNumberingScope", batesNumberingScope);
                    else
                        iniFileReaderWriter.ModifyValue(key, batesNumberingScope, true);

                    // Save the global bates start number
                    if (Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope)
                    {
                        // The start number is saved only for global scope. A negative startNumber
                        // means none, so the key is not written, or an existing line is marked
                        // SKIP. For example, 1000 is stored as 1000 and -1 removes the key.
                        if ((key = iniFileReaderWriter.FindFullKey("bates.startnumber", 0)) < 0)
                        {
                            if (startNumber >= 0)
                                iniFileReaderWriter.InsertLine(++posLastSectionValue, "bates.startnumber", "StartNumber", (double)startNumber);
                        }
                        else
                        {
                            if (startNumber >= 0)
                                iniFileReaderWriter.ModifyValue(key, (double)startNumber);
                            else
                                iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                        }
                    }
                }

                // This stays false whenever Bates was skipped or already present, so no stray
                // blank line is added.
                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);



                // FILTER SECTION
                boolInsertedSection = false;
                if ((key = iniFileReaderWriter.FindFullKey("filter", 0)) >= 0)
                {
                    // Position to after the section
                    while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                        posLastSectionValue = key++;
                }
                else
                {
                    boolInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                    iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "Filter");
                }
                // ----------------------------------------------------------------------------------------
                if ((key = iniFileReaderWriter.FindFullKey("filter.duplicates", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.duplicates", "Duplicates", Aid4MailSettings_VM.Get().Duplicates);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().Duplicates);

                if ((key = iniFileReaderWriter.FindFullKey("filter.includeemptyfolders", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.includeemptyfolders", "IncludeEmptyFolders", Aid4MailSettings_VM.Get().IncludeEmptyFolders);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().IncludeEmptyFolders, true);

                if ((key = iniFileReaderWriter.FindFullKey("filter.saveincrementaldata", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.saveincrementaldata", "SaveIncrementalData", Aid4MailSettings_VM.Get().SaveIncrementalData);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().SaveIncrementalData, true);

                // The old MAPI-specific key is dropped in favour of filter.processonlyemails
                // below.
                if ((key = iniFileReaderWriter.FindFullKey("filter.mapiprocessonlyemails", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);

                if ((key = iniFileReaderWriter.FindFullKey("filter.processonlyemails", 0)) < 0)
                {
                    // ProcessOnlyEmails is persisted only while its option is shown. Once the
                    // option is hidden, the stored line is marked SKIP.
                    if (Aid4MailSettings_VM.Get().ShowProcessOnlyEmails)
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.processonlyemails", "ProcessOnlyEmails", Aid4MailSettings_VM.Get().ProcessOnlyEmails);
                }
                else
                {
                    if (!Aid4MailSettings_VM.Get().ShowProcessOnlyEmails)
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                        iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().ProcessOnlyEmails, true);
                }

                if ((key = iniFileReaderWriter.FindFullKey("filter.maxsearchsize", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.maxsearchsize", "MaxSearchSize", EnumsHelpers.ConvertMaxSearchSizeToString(Aid4MailSettings_VM.Get().MaxSearchSize));
                else
                    iniFileReaderWriter.ModifyValue(key, EnumsHelpers.ConvertMaxSearchSizeToString(Aid4MailSettings_VM.Get().MaxSearchSize), true);

                if ((key = iniFileReaderWriter.FindFullKey("filter.minimagesize", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.minimagesize", "MinImageSize", EnumsHelpers.ConvertMinImageSizeToString(Aid4MailSettings_VM.Get().MinImageSize));
                else
                    iniFileReaderWriter.ModifyValue(key, EnumsHelpers.ConvertMinImageSizeToString(Aid4MailSettings_VM.Get().MinImageSize), true);

                if ((key = iniFileReaderWriter.FindFullKey("filter.tokenization", 0)) < 0)
                {
                    // The Tokenization key exists only while tokenization is available. Otherwise
                    // a stored line is marked SKIP.
                    if (Aid4MailSettings_VM.Get().CanUseTokenization)
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.tokenization", "Tokenization", Aid4MailSettings_VM.Get().Tokenization);
                }
                else
                {
                    if (!Aid4MailSettings_VM.Get().CanUseTokenization)
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                        iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().Tokenization, true);
                }

                if ((key = iniFileReaderWriter.FindFullKey("filter.smartcasedetection", 0)) < 0)
                {
                    if (Aid4MailSettings_VM.Get().ShowSmartCaseDetection)
                    {
                        // This is stored as a boolean that is true only for CaseDetection.Auto.
                        // Every other mode is saved as false.
                        iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.smartcasedetection", "SmartCaseDetection", Aid4MailSettings_VM.Get().CaseDetection == CaseDetection.Auto);
                    }
                }
                else
                {
                    if (!Aid4MailSettings_VM.Get().ShowSmartCaseDetection)
                        iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);
                    else
                    {
                        iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().CaseDetection == CaseDetection.Auto, true);
                    }
                }

                if ((key = iniFileReaderWriter.FindFullKey("filter.usestrictaccountorigin", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "filter.usestrictaccountorigin", "UseStrictAccountOrigin", Aid4MailSettings_VM.Get().UseStrictAccountOrigin);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().UseStrictAccountOrigin, true);

                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);



                // OPTIONS SECTION
                boolInsertedSection = false;
                if ((key = iniFileReaderWriter.FindFullKey("options", 0)) >= 0)
                {
                    // Position to after the section
                    while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                        posLastSectionValue = key++;
                }
                else
                {
                    boolInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                    iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "Options");
                }
                // ----------------------------------------------------------------------------------------
                if ((key = iniFileReaderWriter.FindFullKey("options.alwayssessioncounterstartfromone", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);

                // The value written is SavMaxConcurrentSessions, not a live session count.
                if ((key = iniFileReaderWriter.FindFullKey("options.maxconcurrentsessions", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.maxconcurrentsessions", "MaxConcurrentSessions", Aid4MailSettings_VM.Get().SavMaxConcurrentSessions);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().SavMaxConcurrentSessions);

                if ((key = iniFileReaderWriter.FindFullKey("options.mboxext", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.mboxext", "MboxExt", Aid4MailSettings_VM.Get().MboxExt);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().MboxExt, true);

                // This is superseded by app.reopenlastprojectonstartup, so the old line is marked
                // SKIP.
                if ((key = iniFileReaderWriter.FindFullKey("options.openlastproject", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);

                if ((key = iniFileReaderWriter.FindFullKey("options.preservesourcepst", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.preservesourcepst", "PreserveSourcePst", Aid4MailSettings_VM.Get().PreserveSourcePst);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().PreserveSourcePst, true);


                if ((key = iniFileReaderWriter.FindFullKey("options.projectcounterstart", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.projectcounterstart", "ProjectCounterStart", Aid4MailSettings_VM.Get().ProjectCounterStart);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().ProjectCounterStart);

                if ((key = iniFileReaderWriter.FindFullKey("options.projectnametemplate", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.projectnametemplate", "ProjectNameTemplate", Aid4MailSettings_VM.Get().ProjectNameTemplate);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().ProjectNameTemplate, true);

                if ((key = iniFileReaderWriter.FindFullKey("options.resetsessioncounter", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.resetsessioncounter", "ResetSessionCounter", Aid4MailSettings_VM.Get().ResetSessionCounter);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().ResetSessionCounter, true);

                if ((key = iniFileReaderWriter.FindFullKey("options.sessioncounterstart", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.sessioncounterstart", "SessionCounterStart", Aid4MailSettings_VM.Get().SessionCounterStart);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().SessionCounterStart);

                if ((key = iniFileReaderWriter.FindFullKey("options.sessionnametemplate", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "options.sessionnametemplate", "SessionNameTemplate", Aid4MailSettings_VM.Get().SessionNameTemplate);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().SessionNameTemplate, true);

                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);



                // PDF SECTION
                boolInsertedSection = false;
                if ((key = iniFileReaderWriter.FindFullKey("pdf", 0)) >= 0)
                {
                    // Position to after the section
                    while (iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[key].lineType != LINE_TYPE.END)
                        posLastSectionValue = key++;
                }
                else
                {
                    boolInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                    iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "PDF");
                }
                // ----------------------------------------------------------------------------------------
                if ((key = iniFileReaderWriter.FindFullKey("pdf.allowembeddedattachments", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.allowembeddedattachments", "AllowEmbeddedAttachments", Aid4MailSettings_VM.Get().AllowEmbeddedAttachments);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().AllowEmbeddedAttachments, true);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.allowembeddedfonts", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.allowembeddedfonts", "AllowEmbeddedFonts", Aid4MailSettings_VM.Get().AllowEmbeddedFonts);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().AllowEmbeddedFonts, true);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.compression", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.compression", "Compression", Aid4MailSettings_VM.Get().Compression);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().Compression);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.displaymode", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.displaymode", "DisplayMode", Aid4MailSettings_VM.Get().DisplayMode);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().DisplayMode);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.fontname", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.fontname", "FontName", Aid4MailSettings_VM.Get().FontName);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().FontName);

                // The text written is the FontSize name with its first character removed.
                if ((key = iniFileReaderWriter.FindFullKey("pdf.fontsize", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.fontsize", "FontSize", Aid4MailSettings_VM.Get().FontSize.ToString().Substring(1));
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().FontSize.ToString().Substring(1), true);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.margins", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.margins", "Margins", Aid4MailSettings_VM.Get().PageMargins);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().PageMargins);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.pageorientation", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.pageorientation", "PageOrientation", Aid4MailSettings_VM.Get().PageOrientation);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().PageOrientation);

                if ((key = iniFileReaderWriter.FindFullKey("pdf.papersize", 0)) < 0)
                    iniFileReaderWriter.InsertLine(++posLastSectionValue, "pdf.papersize", "PaperSize", Aid4MailSettings_VM.Get().PaperSize);
                else
                    iniFileReaderWriter.ModifyValue(key, Aid4MailSettings_VM.Get().PaperSize);

                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);



                // Project section - NO LONGER NEEDED
                if ((key = iniFileReaderWriter.FindFullKey("project", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);

                // The Project section and its key are no longer used. Both lines are marked SKIP
                // so neither is written out again.
                if ((key = iniFileReaderWriter.FindFullKey("project.lastprojectpath", 0)) >= 0)
                    iniFileReaderWriter.ModifyType(key, LINE_TYPE.SKIP);



                // Recent projects section
                boolInsertedSection = false;

                // A null or empty list leaves any existing RecentProjects section untouched.
                if (recentProjectPaths != null)
                {
                    iItemsRecentProjectPath = recentProjectPaths.Count;
                    if (iItemsRecentProjectPath > 0)
                    {
                        // Position to after the section header
                        if ((key = iniFileReaderWriter.FindFullKey("recentprojects", 0)) >= 0)
                        {
                            // Here the cursor is set to the header itself and not to the end of
                            // the section. New entries therefore go directly under the header,
                            // ahead of any existing lines, in list order.
                            posLastSectionValue = key++;
                        }
                        else
                        {
                            boolInsertedSection = true;
                            iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);
                            iniFileReaderWriter.InsertSectionLine(++posLastSectionValue, "RecentProjects");
                        }

                        for (int i = 0; i < iItemsRecentProjectPath; i++)
                        {
                            string recentFile = recentProjectPaths[i];
                            // On a USB key each entry is made relative to App.ProjectsFolderPath,
                            // so the list survives a change of drive letter.
                            if (App.OnUsbKey)
                                recentFile = Helpers.GetRelativePath(App.ProjectsFolderPath, recentFile, true);
                            // Entries are bare value lines with no key. Index i keeps them in the
                            // order of recentProjectPaths.
                            iniFileReaderWriter.InsertValueLine(++posLastSectionValue, recentFile);
                        }
                    }
                }

                if (boolInsertedSection)
                    iniFileReaderWriter.InsertBlankLine(++posLastSectionValue);


                //
                // Obsolete sections
                //

                line = iniFileReaderWriter.FindFullKey("gui", 0);
                // Obsolete sections are deleted only after all inserts are done. Deleting lines
                // earlier would shift the indices that posLastSectionValue and key still point to.
                if (line >= 0)
                    iniFileReaderWriter.DeleteSection("gui");

                line = iniFileReaderWriter.FindFullKey("splitter", 0);
                if (line >= 0)
                    iniFileReaderWriter.DeleteSection("splitter");

                line = iniFileReaderWriter.FindFullKey("ui-source", 0);
                if (line >= 0)
                    iniFileReaderWriter.DeleteSection("ui-source");

                line = iniFileReaderWriter.FindFullKey("ui-target", 0);
                if (line >= 0)
                    iniFileReaderWriter.DeleteSection("ui-target");

                line = iniFileReaderWriter.FindFullKey("recentfiles", 0);
                if (line >= 0)
                    iniFileReaderWriter.DeleteSection("recentfiles");
            }
            catch (Exception)
            {
            }
        }
    }
}
