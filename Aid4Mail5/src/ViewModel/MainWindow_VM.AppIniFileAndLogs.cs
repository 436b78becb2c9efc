/*
 * Loads the application settings from the main ini file into the shared settings singleton and
 * into this view model. It also keeps the progress and error logs of the selected session and the
 * shell actions on their files: open, copy path, locate. Each log has a raw list of text lines and
 * a bound line collection, rebuilt together under that log's own lock. The Copy methods index into
 * the raw lists, so their line numbers match the rows shown in the grid. The Set methods reset a
 * log for the current session and call the matching Reload method only when a log file exists. The
 * last three methods gate session list toggling and page navigation while a duplicating process
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Aid4Mail5.Model;
using Aid4Mail5.Interfaces;
using Aid4Mail5.Tools;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM : MVVM.Base_VM, INavigatorObserver
    {
        #region public functions

        /// <summary>
        /// Reads every known key and writes it to Aid4MailSettings_VM, to LastProjectPath and
        /// HasLastProjectPath, and to Zoom. A key that Read does not find usually leaves the
        /// setting unchanged. Some keys instead get an explicit default in their else branch. Order
        /// matters in places: CacheFolder is read before the old-format cleanup, and both
        /// CacheFolder and TempFolder are read before SetCacheTempRoot. The recent-projects scan
        /// runs after LastProjectPath so that its entry wins.
        /// </summary>
        private void _ReadAppIniFile()
        {
            // Reset first so the flag turns true only when this run finds a LastProjectPath key or
            // a recent-projects entry.
            HasLastProjectPath = false;

            // One outer catch swallows any exception. Reading stops at the failing key and every
            // setting after it keeps its prior value, with no message shown.
            try
            {
                var rdrIni = new IniFileReader(App.A4MIniPath);
                // Loads the ini contents into the reader. Every Read, FindSection and GetLine call
                // below works on what this loads.
                rdrIni.ReadAppIniFile();

                // detect old format files settings
                bool onOldFormat = false;
                string strvalue;
                // The old format is a FileVersion of exactly "1.0" or "1.1", or no FileVersion key
                // at all. A file with "2.0", for example, is treated as the current format.
                if (rdrIni.Read("INI", "FileVersion", out strvalue))
                {
                    if (strvalue == "1.0" || strvalue == "1.1")
                    {
                        onOldFormat = true;
                    }
                }
                else
                {
                    onOldFormat = true;
                }


                // check for update
                bool boolvalue;
                // Plain bool keys follow one pattern: the setting is assigned only when Read
                // succeeds, so an absent key keeps the singleton's current value.
                if (rdrIni.Read("App", "CheckAppUpdate", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().CheckAppUpdate = boolvalue;
                }

                // ReopenLastProjectOnStartup
                if (rdrIni.Read("App", "ReopenLastProjectOnStartup", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().ReopenLastProjectOnStartup = boolvalue;
                }

                // LicenseValidityWarning
                if (rdrIni.Read("App", "LicenseValidityWarning", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().LicenseValidityWarning = boolvalue;
                }

                // VersionLatest
                int intvalue;
                // Unlike most keys, a missing VersionLatest is set to null explicitly rather than
                // keeping an earlier value.
                if (rdrIni.Read("App", "VersionLatest", out intvalue))
                {
                    Aid4MailSettings_VM.Get().VersionLatest = intvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().VersionLatest = null;
                }

                // Projects Folder Path
                if (rdrIni.Read("App", "ProjectsFolderPath", out string strProjectFolder))
                {
                    // On a USB key the stored folder is ignored and the app's own projects folder
                    // is used, but only when the key exists in the file.
                    if (App.OnUsbKey)
                    {
                        Aid4MailSettings_VM.Get().ProjectsFolderPath = App.ProjectsFolderPath;
                    }
                    else
                    {
                        // An empty value falls back to the app's projects folder. Any other value
                        // is used with its surrounding whitespace trimmed.
                        Aid4MailSettings_VM.Get().ProjectsFolderPath = (strProjectFolder == "") ? App.ProjectsFolderPath : strProjectFolder.Trim();
                    }
                }

                // DisplayDate
                if (rdrIni.Read("App", "DisplayDate", out strvalue))
                {
                    // Only the exact text "Sent" gives true. Any other value, including a
                    // different case such as "sent", gives false.
                    Aid4MailSettings_VM.Get().SentIsPreferredDate = (strvalue == "Sent") ? true : false;
                }
                else
                {
                    Aid4MailSettings_VM.Get().SentIsPreferredDate = true;    // new default
                }

                // LogSilentExceptions
                if (rdrIni.Read("App", "LogSilentExceptions", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().LogSilentExceptions = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().LogSilentExceptions = false;    // new default
                }

                // cache folder
                if (rdrIni.Read("App", "CacheFolder", out string strCacheFolder))
                {
                    // This read must stay above the old-format block, which uses CacheFolder to
                    // find the folder to delete.
                    Aid4MailSettings_VM.Get().CacheFolder = strCacheFolder;
                }

                // Runs only for the old formats detected above. It removes the Mailbox folder kept
                // under the cache folder.
                if (onOldFormat)
                {
                    // detete old format folder Mailbox .a4m4 at startup
                    var cacheFolder = Aid4MailSettings_VM.Get().CacheFolder;
                    // An empty or null cache folder, from an absent key or an empty value, falls
                    // back to the app's cache folder path.
                    if (String.IsNullOrEmpty(cacheFolder))
                    {
                        cacheFolder = App.CacheFolderPath;  // sanity
                    }
                    // For a cache folder C:\Cache the path becomes C:\Cache plus a separator plus
                    // App.MailboxFolderName, joined by plain concatenation.
                    string strMailBoxPath = cacheFolder + Path.DirectorySeparatorChar + App.MailboxFolderName;
                    try
                    {
                        // Recursive delete of the whole folder tree. Any failure, such as the
                        // folder not existing, is ignored so startup goes on.
                        Directory.Delete(strMailBoxPath, true);
                    }
                    catch (Exception)
                    {
                    }
                }

                // temp folder
                if (rdrIni.Read("App", "TempFolder", out string strTempFolder))
                {
                    // TempFolder must be assigned before the query console call that follows,
                    // which takes both the cache and temp roots from the settings.
                    Aid4MailSettings_VM.Get().TempFolder = strTempFolder;
                }

                // set in query consonle stuff
                Model.A4MQueryConsoleModel.Get().SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

                // Python 
                if (Is64BitOS)
                {
                    // These three keys are read only on a 64-bit OS. On a 32-bit OS the settings
                    // keep whatever values they already hold.
                    if (rdrIni.Read("App", "Use64BitMode", out boolvalue))
                    {
                        Aid4MailSettings_VM.Get().Use64BitMode = boolvalue;
                    }

                    if (rdrIni.Read("App", "Python32", out strvalue))
                    {
                        Aid4MailSettings_VM.Get().Python32DllFolderPath = strvalue;
                    }
                    if (rdrIni.Read("App", "Python64", out strvalue))
                    {
                        Aid4MailSettings_VM.Get().Python64DllFolderPath = strvalue;
                    }
                }

                // Hash Value
                if (rdrIni.Read("App", "EmailHashValue", typeof(EmailHashValue), out Enum enumVal))
                {
                    // The typed Read overload gives back a general Enum, which is cast to the
                    // settings' enum type. The same pattern is used for Duplicates and the PDF
                    // enums.
                    Aid4MailSettings_VM.Get().EmailHashValue = (EmailHashValue)enumVal;
                }

                // AbortOnBadError
                if (rdrIni.Read("App", "AbortOnBadError", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().AbortOnBadError = boolvalue;
                }

                // UseFolderMapping
                if (rdrIni.Read("App", "UseFolderMapping", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().UseFolderMapping = boolvalue;
                }

                // CreateBackupOnFailure
                if (rdrIni.Read("App", "CreateBackupOnFailure", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().CreateBackupOnFailure = boolvalue;
                }

                // BatesNumberingScope
                if (rdrIni.Read("Bates", "BatesNumberingScope", out strvalue))
                {
                    // The three scope flags are set together, so exactly one of them is true after
                    // this switch.
                    switch (strvalue)
                    {
                        case "Global":
                            Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope = true;
                            Aid4MailSettings_VM.Get().IsProjectBatesNumberingScope = false;
                            Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope = false;
                            break;

                        case "Project":
                            Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope = false;
                            Aid4MailSettings_VM.Get().IsProjectBatesNumberingScope = true;
                            Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope = false;
                            break;

                        // session is used as a default value if value read from file is invalid
                        case "Session":
                        // Any value other than "Global" or "Project", such as a misspelled word,
                        // selects the session scope.
                        default:
                            Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope = false;
                            Aid4MailSettings_VM.Get().IsProjectBatesNumberingScope = false;
                            Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope = true;
                            break;
                    }
                }
                else // default value
                {
                    // With no BatesNumberingScope key at all, the session scope is chosen, the
                    // same as for an invalid value.
                    Aid4MailSettings_VM.Get().IsGlobalBatesNumberingScope = false;
                    Aid4MailSettings_VM.Get().IsProjectBatesNumberingScope = false;
                    Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope = true;
                }

                // smart case detection in the case filter
                if (rdrIni.Read("Filter", "SmartCaseDetection", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().SmartCaseDetection = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().SmartCaseDetection = false;   // new default
                }
                // boolvalue here is the value just read for SmartCaseDetection, or false when the
                // key is absent (TryRead-style out parameters are reset on failure by convention),
                // so CaseDetection follows SmartCaseDetection: true gives Auto, false gives
                // Ignore. Moving another Read between these lines would make CaseDetection follow
                // the wrong key.
                Aid4MailSettings_VM.Get().CaseDetection = boolvalue ? CaseDetection.Auto : CaseDetection.Ignore; // get a proper setting

                // tokenization in the case filter
                if (rdrIni.Read("Filter", "Tokenization", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().Tokenization = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().Tokenization = false;   // new default
                }
                // Same pattern as CaseDetection: TokenizationMode depends on the boolvalue left by
                // the Tokenization read just above, so true gives On and false or absent
                // gives Off. Keep this line directly after that read.
                Aid4MailSettings_VM.Get().TokenizationMode = boolvalue ? TokenizationMode.On : TokenizationMode.Off; // get a proper setting

                // filter out IncludeEmptyFolders
                if (rdrIni.Read("Filter", "IncludeEmptyFolders", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().IncludeEmptyFolders = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().IncludeEmptyFolders = true;    // historical default as now it defaults to false (do not)
                }

                // filter out SaveIncrementalData
                if (rdrIni.Read("Filter", "SaveIncrementalData", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().SaveIncrementalData = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().SaveIncrementalData = true;    // historical default as now it defaults to false (do not)
                }

                // filter out Only Emails
                if (rdrIni.Read("Filter", "ProcessOnlyEmails", out boolvalue))
                {
                    // If ProcessOnlyEmails is absent, the MapiProcessOnlyEmails key is tried in
                    // its place. If both are absent, the setting is left unchanged.
                    Aid4MailSettings_VM.Get().ProcessOnlyEmails = boolvalue;
                }
                else if (rdrIni.Read("Filter", "MapiProcessOnlyEmails", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().ProcessOnlyEmails = boolvalue;
                }

                // filter out Duplicates
                if (rdrIni.Read("Filter", "Duplicates", typeof(Duplicates), out enumVal))
                {
                    Aid4MailSettings_VM.Get().Duplicates = (Duplicates)enumVal;
                }

                // max search size
                if (rdrIni.Read("Filter", "MaxSearchSize", out strvalue))
                {
                    // The raw text is passed to a helper that turns it into the MaxSearchSize
                    // setting. MinImageSize below works the same way with its own helper.
                    Aid4MailSettings_VM.Get().MaxSearchSize = EnumsHelpers.ConvertStringToMaxSearchSize(strvalue);
                }

                // IncludeOnly > Ignore Images less than
                if (rdrIni.Read("Filter", "MinImageSize", out strvalue))
                {
                    Aid4MailSettings_VM.Get().MinImageSize = EnumsHelpers.ConvertStringToMinImageSize(strvalue);
                }

                // UseStrictAccountOrigin
                if (rdrIni.Read("Filter", "UseStrictAccountOrigin", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().UseStrictAccountOrigin = boolvalue;
                }

                // MaxConcurrentSessions
                if (rdrIni.Read("Options", "MaxConcurrentSessions", out intvalue))
                {
                    // option
                    Aid4MailSettings_VM.Get().MaxConcurrentSessions = intvalue;

                    // option overrinding
                    Aid4MailSettings_VM.Get().SavMaxConcurrentSessions = intvalue;
                }

                // ProjectNameTemplate
                if (rdrIni.Read("Options", "ProjectNameTemplate", out strvalue))
                {
                    // The template text is stored as read, with no trimming or check.
                    Aid4MailSettings_VM.Get().ProjectNameTemplate = strvalue;
                }

                // ProjectCounterStart
                if (rdrIni.Read("Options", "ProjectCounterStart", out intvalue))
                {
                    Aid4MailSettings_VM.Get().ProjectCounterStart = intvalue;
                }

                // SessionNameTemplate
                if (rdrIni.Read("Options", "SessionNameTemplate", out strvalue))
                {
                    Aid4MailSettings_VM.Get().SessionNameTemplate = strvalue;
                }

                // ResetSessionCounter
                if (rdrIni.Read("Options", "ResetSessionCounter", out boolvalue))
                {
                    // ResetSessionCounter takes priority. The AlwaysSessionCounterStartFromOne key
                    // is read only when ResetSessionCounter is missing.
                    Aid4MailSettings_VM.Get().ResetSessionCounter = boolvalue;
                }
                else if (rdrIni.Read("Options", "AlwaysSessionCounterStartFromOne", out boolvalue))  // old parameter
                {
                    Aid4MailSettings_VM.Get().ResetSessionCounter = boolvalue;
                }

                // SessionCounterStart
                if (rdrIni.Read("Options", "SessionCounterStart", out intvalue))
                {
                    Aid4MailSettings_VM.Get().SessionCounterStart = intvalue;
                }

                // PreserveSourcePst
                if (rdrIni.Read("Options", "PreserveSourcePst", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().PreserveSourcePst = boolvalue;
                }
                else
                {
                    // A missing key gives true, so source PST files are preserved by default.
                    Aid4MailSettings_VM.Get().PreserveSourcePst = true;    // new value - default
                }

                // Mbox Ext
                if (rdrIni.Read("Options", "MboxExt", out strvalue))
                {
                    Aid4MailSettings_VM.Get().MboxExt = strvalue;
                }
                else
                {
                    // A missing MboxExt key gives the app's default extension, not an empty
                    // string.
                    Aid4MailSettings_VM.Get().MboxExt = App.DefaultMboxExt; // default
                }

                // PDF
                if (rdrIni.Read("PDF", "AllowEmbeddedAttachments", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().AllowEmbeddedAttachments = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().AllowEmbeddedAttachments = false; // default
                }

                if (rdrIni.Read("PDF", "AllowEmbeddedFonts", out boolvalue))
                {
                    Aid4MailSettings_VM.Get().AllowEmbeddedFonts = boolvalue;
                }
                else
                {
                    Aid4MailSettings_VM.Get().AllowEmbeddedFonts = true;  // default
                }

                // Compression, DisplayMode, PageOrientation, Margins and PaperSize have no else
                // branch, so a missing key keeps the current value.
                if (rdrIni.Read("PDF", "Compression", typeof(Compression), out enumVal))
                {
                    Aid4MailSettings_VM.Get().Compression = (Compression)enumVal;
                }

                if (rdrIni.Read("PDF", "DisplayMode", typeof(DisplayMode), out enumVal))
                {
                    Aid4MailSettings_VM.Get().DisplayMode = (DisplayMode)enumVal;
                }

                if (rdrIni.Read("PDF", "FontName", typeof(FontName), out enumVal))
                {
                    Aid4MailSettings_VM.Get().FontName = (FontName)enumVal;
                }
                else
                {
                    // FontName falls back to Verdana, and FontSize below falls back to 9 points,
                    // when the key is missing.
                    Aid4MailSettings_VM.Get().FontName = FontName.Verdana;   // default
                }

                if (rdrIni.Read("PDF", "FontSize", out string pdfFontSize))
                {
                    // The ini holds the point size; the "_" prefix makes it the FontSize member
                    // name, so a read value of 9 maps to FontSize._9.
                    Aid4MailSettings_VM.Get().FontSize = _ConvertStringToFontSize("_" + pdfFontSize);
                }
                else
                {
                    Aid4MailSettings_VM.Get().FontSize = FontSize._9;   // default
                }

                if (rdrIni.Read("PDF", "PageOrientation", typeof(PageOrientation), out enumVal))
                {
                    Aid4MailSettings_VM.Get().PageOrientation = (PageOrientation)enumVal;
                }

                if (rdrIni.Read("PDF", "Margins", typeof(PageMargins), out enumVal))
                {
                    Aid4MailSettings_VM.Get().PageMargins = (PageMargins)enumVal;
                }

                if (rdrIni.Read("PDF", "PaperSize", typeof(PaperSize), out enumVal))
                {
                    Aid4MailSettings_VM.Get().PaperSize = (PaperSize)enumVal;
                }

                //---------------------------------------------

                // "last project path"
                if (rdrIni.Read(
                        "Project",
                        "LastProjectPath",
                        out strvalue
                    )
                )
                {
                    // Set as soon as the key exists, even when its value is empty.
                    HasLastProjectPath = true;
                    // On a USB key the drive letter can change, so relative paths are resolved
                    // against the executable's folder while absolute ones are kept.
                    if (App.OnUsbKey)
                    {
                        // get updated path on Drive letter chnaged
                        if (strvalue.StartsWith(Path.DirectorySeparatorChar.ToString()) || (strvalue.Length > 1 && strvalue.Substring(1, 1) == ":"))  // ancien chemin absolu ou déjà corrigé
                        {
                            // Kept as is when the value starts with a separator, such as
                            // \Projects\a, or has a drive colon as its second character, such as
                            // D:\Projects\a.
                            LastProjectPath = strvalue;
                        }
                        else // relatif
                        {
                            // A relative value such as Projects\a becomes the executable folder, a
                            // separator and Projects\a.
                            LastProjectPath = App.AppExeFolderPath + Path.DirectorySeparatorChar + strvalue; // concatenate
                        }
                    }
                    else // hard drive
                    {
                        LastProjectPath = strvalue;
                    }
                }

                // try get last one from the recent projects list
                var startList = rdrIni.FindSection("[recentprojects]");
                // FindSection gives the section header's line index. Only a positive result starts
                // the scan of the list that follows.
                if (startList > 0)
                {
                    // Any exception during the scan is swallowed, and LastProjectPath keeps the
                    // value taken from the LastProjectPath key, if there was one.
                    try
                    {
                        string option;
                        int nextRead = startList + 1;

                        // The first line after the header is taken, and blank or whitespace-only
                        // lines are skipped until a line has text.
                        option = rdrIni.GetLine(nextRead).Trim();
                        while (String.IsNullOrEmpty(option))
                        {
                            option = rdrIni.GetLine(++nextRead).Trim(); // skip empty lines
                        }
                        // if next section there were no list items
                        if (!(option.Substring(0, 1) == "["))
                        {
                            // The first non-blank line is the first recent project, unless it
                            // starts with [ and so is the next section's header. When it is used,
                            // it overrides the LastProjectPath key read above.
                            HasLastProjectPath = true;
                            // On a USB key the entry is joined to the projects folder, which was
                            // already set to the app's folder above. On a hard drive it is used as
                            // written.
                            if (App.OnUsbKey)
                            {
                                // get updated path on Drive letter changed
                                LastProjectPath = Path.Combine(Aid4MailSettings_VM.Get().ProjectsFolderPath, option);
                            }
                            else // hard drive
                            {
                                LastProjectPath = option;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // only if section exists in current A4M.ini file
                if (App.IsGuiSectionExistsIntoA4MIniFile)
                {
                    // GUI settings (source location...)
                    if (rdrIni.Read("UI-Source", MailFormat.DBX.ToString(), out strvalue))
                    {
                        // Each UI-Source key is named after a MailFormat member's name. Its value
                        // is stored as the last source location for that format.
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.EML.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_EML = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.EMLX.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.GoogleVault.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Maildir.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Msg.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.PST.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_PST = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Mbox.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Mimecast.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Msg.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.OLM.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.OST.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OST = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.OtherFormat.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Proofpoint.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.SeaMonkey.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Takeout.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout = strvalue;
                    }

                    if (rdrIni.Read("UI-Source", MailFormat.Thunderbird.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird = strvalue;
                    }

                    // GUI settings (target location...)
                    if (rdrIni.Read("UI-Target", MailFormat.CSV.ToString(), out strvalue))
                    {
                        // The UI-Target keys work the same way, storing the last target location
                        // for each output format.
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.EML.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_EML = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.FreeForm.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.HTML.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.IMAP.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.MAPI.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.Mbox.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.Msg.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.PDF.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.PlainText.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.SeaMonkey.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.TSV.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.Thunderbird.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird = strvalue;
                    }

                    if (rdrIni.Read("UI-Target", MailFormat.XML.ToString(), out strvalue))
                    {
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_XML = strvalue;
                    }

                    // GUI zoom
                    if (rdrIni.Read("GUI", "Zoom", out double guiZoom))
                    {
                        // The ini stores a percentage. A value such as 150 becomes a zoom of 1.5,
                        // while 90 or 300 falls outside 100 to 250 and resets to 1.0.
                        if (guiZoom >= 100 && guiZoom <= 250)
                        {
                            Zoom = guiZoom / 100.0;
                        }
                        else
                        {
                            Zoom = 1.0; // if no valid value present, we set the ZoomSlider to 100%
                        }
                    }
                    else
                    {
                        Zoom = 1.0; // if no valid value present, we set the ZoomSlider to 100%
                    }

                    // The final zoom is also copied to the Gui singleton's saved value.
                    Gui.Get().SavZoom = Zoom;
                }
            }
            catch (Exception)
            {
            }
        } // _ReadAppIniFile()

        /// <summary>
        /// Returns the Bates start number, or 1 when the key is missing or any exception occurs
        /// while reading.
        /// </summary>
        public long ReadStartNumberFromAppIniFile()
        {
            // start number - default
            long startNumber = 1;

            try
            {
                var rdrIni = new IniFileReader(App.A4MIniPath);
                // Uses ReadSettingsIniFile on the same path, a different load call from the one
                // _ReadAppIniFile makes.
                rdrIni.ReadSettingsIniFile();

                // StartNumber
                if (!rdrIni.Read("Bates", "StartNumber", out startNumber))
                {
                    // Reset because a failed Read may have left its out value at something other
                    // than the default.
                    startNumber = 1;
                }
            }
            catch (Exception)
            {
                startNumber = 1;
            }

            return startNumber;
        }


        // open a file under windows
        public void OpenFile(string filePath)
        {
            // Hands the path to the Windows shell, which opens it with the application associated
            // with its type.
            Process qProcess = new Process();
            try
            {
                qProcess.StartInfo.FileName = filePath;
                // UseShellExecute must be true for the Open verb and file associations to apply,
                // since the path is a document rather than an executable.
                qProcess.StartInfo.Verb = "Open";
                qProcess.StartInfo.UseShellExecute = true;
                qProcess.StartInfo.CreateNoWindow = true;
                qProcess.Start();
            }
            catch (Exception exc)
            {
                // Start failures, such as a missing file or no associated application, are shown
                // as a warning box instead of being thrown.
                MainWindow.ShowMessage(exc.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // copy a file path under windows in the windows clipboard
        public void CopyFilePath(string filePath)
        {
            // SetText gives back null on success or an error text, and that text is shown to the
            // user.
            string errorMessage = ClipboardHandler.SetText(filePath);
            if (errorMessage != null)
            {
                MainWindow.ShowMessage(errorMessage, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // locate in explorer
        public void LocateFileInExplorer(string filePath)
        {
            try
            {
                // Exceptions from the helper are caught and shown in a warning box.
                Helpers.LocateInExplorer(filePath);
            }
            catch (Exception app)
            {
                MainWindow.ShowMessage(app.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // reload the progress log from its file
        public void ReloadProgressLog(bool clearLog = true)
        {
            // Holds _lockProgressLog for the whole reload, so the raw list and the bound
            // collection are rebuilt without another caller of this lock interleaving.
            lock (_lockProgressLog)
            {
                // clear log?
                if (clearLog)
                {
                    // Clearing is optional because SetProgressLog has already cleared the list
                    // before it calls this.
                    _progressLogFile_Lines.Clear();
                }

                try
                {
                    // populate from file if any and if exists
                    if (SelectedSession.ProgressLogFilePath != "" && File.Exists(SelectedSession.ProgressLogFilePath))
                    {
                        string logText;
                        // FileShare.ReadWrite lets the log be read while another writer still has
                        // the file open.
                        using (StreamReader rdr = new StreamReader(new FileStream(SelectedSession.ProgressLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.UTF8))
                        {
                            logText = rdr.ReadToEnd();
                        }

                        // Splits only on CRLF, so a lone LF stays inside a line. For example,
                        // "a\r\nb\r\n" gives "a", "b" and a final empty line.
                        string[] arLines = Regex.Split(logText, "\r\n");
                        // Replaces the raw list with a new list, so the earlier clear matters only
                        // when no log file is read.
                        _progressLogFile_Lines = arLines.ToList();
                        if (_progressLogFile_Lines.Count == 0)
                        {
                            _progressLogFile_Lines.Add("The progress log file is empty.");
                        }

                        // The bound collection is rebuilt from the raw list, one row per line, so
                        // row i matches raw line i for the Copy methods.
                        ProgressLogLines.Clear();
                        for (var i = 0; i < _progressLogFile_Lines.Count; i++)
                        {
                            ProgressLogLines.Insert(i, new ProgressLogLine(_progressLogFile_Lines[i]));
                        }

                        // update progress log grid
                        try
                        {
                            // The change notification is sent through the UI dispatcher. When
                            // there is no current Application, for example outside the WPF app, it
                            // is skipped.
                            System.Windows.Application.Current?.Dispatcher.Invoke
                            (
                                () =>
                                {
                                    ProgressLogLines_NotifyCollectionChanged();
                                }
                            );
                        }
                        catch (Exception)
                        {
                            // Silenced
                        }
                    }

                    // Reached after a successful read or when there is no file. Both paths leave
                    // the raw list and grid as they are.
                    return;
                }
                catch (Exception error)
                {
                    // On a read failure the message is shown, and a line naming the file is
                    // appended to the raw list, though not to the bound collection.
                    MainWindow.ShowMessage(error.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, null, MessageBoxDefaultButton.Button1);
                    _progressLogFile_Lines.Add("There was a problem reading the progress log file:\n" + SelectedSession.ProgressLogFilePath);
                }
            }
        }

        /// <summary>
        /// Notifies the bound collection; callers are responsible for being on a thread where the
        /// grid can be updated.
        /// </summary>
        public void ProgressLogLines_NotifyCollectionChanged()
        {
            ProgressLogLines.NotifyCollectionChanged();
        }

        // copy bulk of lines in the windows clipboard
        public void CopyProgressLog(int start, int count)
        {
            try
            {
                // A start of -1 means no rows are selected, and nothing is copied.
                if (start > -1)
                {
                    // GetRange throws when start plus count goes past the list. That exception is
                    // caught below and shown as a copy error.
                    List<string> selLines = _progressLogFile_Lines.GetRange(start, count);
                    string errorMessage = ClipboardHandler.SetText(String.Join(Environment.NewLine, selLines));
                    if (errorMessage != null)
                    {
                        MainWindow.ShowMessage(errorMessage, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (Exception error)
            {
                MainWindow.ShowMessage(error.Message, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // copy bulk of lines in the windows clipboard
        public void CopyAllProgressLog(int selCount)
        {
            try
            {
                // Copies the first selCount lines joined with the platform newline. A count larger
                // than the list raises an exception that is shown as a copy error.
                List<string> selLines = _progressLogFile_Lines.GetRange(0, selCount);
                string errorMessage = ClipboardHandler.SetText(String.Join(Environment.NewLine, selLines));
                if (errorMessage != null)
                {
                    MainWindow.ShowMessage(errorMessage, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            catch (Exception error)
            {
                MainWindow.ShowMessage(error.Message, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Resets the progress log view for the currently selected session, then loads the file
        /// when one exists.
        /// </summary>
        public void SetProgressLog()
        {
            lock (_lockProgressLog)
            {
                // Both the raw list and the bound lines are emptied and the grid is notified
                // before any state checks.
                _progressLogFile_Lines.Clear();
                // The bound lines are cleared too, so a page with no log to show keeps no lines of
                // another session or of a reset run.
                ProgressLogLines.Clear();
                ProgressLogLines_NotifyCollectionChanged();

                // if there is no session, it's the initial state
                if (SelectedSession == null)
                {
                    // With no session, the list holds a single empty line.
                    _progressLogFile_Lines.Add(string.Empty);
                    // Returns with the single empty line in place and nothing shown in the grid.
                    return;   // do nothing
                }

                // if no log file, not yet processed session
                if (!File.Exists(SelectedSession.ProgressLogFilePath))
                {
                    // The placeholder goes into the raw list only. The grid stays empty because it
                    // was cleared above.
                    _progressLogFile_Lines.Add("There is currently no progress log.");
                    return;   // do nothing more
                }

                // read from log file
                bool clearlog = false;
                // The call takes _lockProgressLog again while this method holds it. C# lock is
                // reentrant on the same thread, so this does not deadlock.
                ReloadProgressLog(clearlog);
            }
        }


        // open log file path under windows
        public void OpenErrorLogFile()
        {
            // Same shell open as OpenFile, applied to the selected session's error log path.
            Process qProcess = new Process();
            try
            {
                qProcess.StartInfo.FileName = SelectedSession.ErrorLogFilePath;
                qProcess.StartInfo.Verb = "Open";
                qProcess.StartInfo.UseShellExecute = true;
                qProcess.StartInfo.CreateNoWindow = true;
                qProcess.Start();
            }
            catch (Exception exc)
            {
                MainWindow.ShowMessage(exc.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // reload the error log from its file
        public void ReloadErrorLog(bool clearLog = true)
        {
            // Mirrors ReloadProgressLog for the error log, using its own lock, raw list and bound
            // collection.
            lock (_lockErrorLog)
            {
                if (clearLog)
                {
                    _errorLogFile_Lines.Clear();
                }

                try
                {
                    if (SelectedSession.ErrorLogFilePath != "" && File.Exists(SelectedSession.ErrorLogFilePath))
                    {
                        string logText;
                        // Opened with FileShare.ReadWrite so the file can be read while it is
                        // still being written.
                        using (StreamReader rdr = new StreamReader(new FileStream(SelectedSession.ErrorLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.UTF8))
                        {
                            logText = rdr.ReadToEnd();
                        }

                        // Splits on CRLF only, as in the progress log, so a trailing CRLF leaves
                        // one final empty line.
                        string[] arLines = Regex.Split(logText, "\r\n");
                        _errorLogFile_Lines = arLines.ToList();
                        if (_errorLogFile_Lines.Count == 0)
                        {
                            _errorLogFile_Lines.Add("The error log file is empty.");
                        }

                        ErrorLogLines.Clear();
                        for (var i = 0; i < _errorLogFile_Lines.Count; i++)
                        {
                            ErrorLogLines.Insert(i, new ErrorLogLine(_errorLogFile_Lines[i]));
                        }

                        // update error log grid
                        try
                        {
                            System.Windows.Application.Current?.Dispatcher.Invoke
                            (
                                () =>
                                {
                                    ErrorLogLines_NotifyCollectionChanged();
                                }
                            );
                        }
                        catch (Exception)
                        {
                            // Silenced
                        }
                    }

                    return;
                }
                catch (Exception error)
                {
                    MainWindow.ShowMessage(error.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, null, MessageBoxDefaultButton.Button1);
                    // The failure line is appended to the raw list, not to the bound collection.
                    _errorLogFile_Lines.Add("There was a problem reading the error log file:\n" + SelectedSession.ErrorLogFilePath);
                }
            }
        }

        public void ErrorLogLines_NotifyCollectionChanged()
        {
            ErrorLogLines.NotifyCollectionChanged();
        }

        // copy bulk of lines in the windows clipboard
        public void CopyErrorLog(int start, int count)
        {
            try
            {
                if (start > -1)
                {
                    List<string> selLines = _errorLogFile_Lines.GetRange(start, count);
                    string errorMessage = ClipboardHandler.SetText(String.Join(Environment.NewLine, selLines));
                    if (errorMessage != null)
                    {
                        MainWindow.ShowMessage(errorMessage, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (Exception error)
            {
                MainWindow.ShowMessage(error.Message, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        // copy bulk of lines in the windows clipboard
        public void CopyAllErrorLog(int selCount)
        {
            try
            {
                List<string> selLines = _errorLogFile_Lines.GetRange(0, selCount);
                string errorMessage = ClipboardHandler.SetText(String.Join(Environment.NewLine, selLines));
                if (errorMessage != null)
                {
                    MainWindow.ShowMessage(errorMessage, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            catch (Exception error)
            {
                MainWindow.ShowMessage(error.Message, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Same reset sequence as SetProgressLog, for the error log under _lockErrorLog.
        /// </summary>
        public void SetErrorLog()
        {
            lock (_lockErrorLog)
            {
                _errorLogFile_Lines.Clear();
                ErrorLogLines.Clear();
                ErrorLogLines_NotifyCollectionChanged();

                // if there is no session selected, it's the initial state
                if (SelectedSession == null)
                {
                    // With no session selected, the raw list holds a single empty line.
                    _errorLogFile_Lines.Add(string.Empty);
                    return;   // do nothing
                }

                // if no log file, not yet processed session
                if (!File.Exists(SelectedSession.ErrorLogFilePath))
                {
                    _errorLogFile_Lines.Add("There is currently no error log.");
                    return;   // do nothing more
                }

                // read from log file
                bool clearlog = false;
                // Reentrant call under the same lock. The lists were already cleared above, so no
                // second clear is requested.
                ReloadErrorLog(clearlog);
            }
        }


        // when swithing log visible or hidden
        public void SwitchSessionListVisibility()
        {
            // Ignored while a duplicating process runs, so the layout and project file are not
            // changed mid-process.
            if (_isDuplicatingProcessRunning)
                return;

            // Also ignored when the show/hide menu entry is disabled.
            if (Enable_ShowHideSessionListMenu == false)
                return;

            // Toggles the list, then saves the project ini so the new visibility is written to the
            // project file.
            ShowSessionList(!SessionListIsOpen);

            // save to the current project file if we are in read/write
            Project.SaveProjectIniFile(true);
        }


        // sub page backward navigation
        public void BackwardNav()
        {
            // Navigation is blocked while a duplicating process runs.
            if (_isDuplicatingProcessRunning)
                return;

            // Loads the previous sub page state from the Navigator singleton, and does nothing
            // when its history is empty.
            if (!Navigator.Get().IsEmpty())
                LoadMainSubPageState(Navigator.Get().Previous());
        }


        // sub page forward navigation
        public void ForwardNav()
        {
            if (_isDuplicatingProcessRunning)
                return;

            // Loads the next sub page state, with the same empty-history check as BackwardNav.
            if (!Navigator.Get().IsEmpty())
                LoadMainSubPageState(Navigator.Get().Next());
        }

        #endregion
    }
}
