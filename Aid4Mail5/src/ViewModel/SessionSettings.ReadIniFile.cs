/*
 * Restores a saved session from its settings INI file into this view model, section by section:
 * App, Source, Filter, Modify, Target and PDF. One IniFileReader is opened and then queried key by
 * key, and each setting is mapped onto a bound property. Values that name a format, script, IMAP
 * config, token file or fields file are kept only if the license configuration or the file
 * manager's dictionaries know them; otherwise a fallback such as MailFormat.None or "(None)" is
 * used. The source and target formats are resolved before the settings that depend on them, such
 * as the token file type, the fields file name and the native filter section. Stored passwords
 * pass through A4MQueryConsoleModel before being kept, and the method returns true only when the
 * session was renamed to match the SessionName in the file.
 */
using MVVM;
using System;
using System.Collections.Generic;
using System.Windows;
using Aid4Mail5.View;
using Aid4Mail5.Model;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Security.Policy;
using System.Security.Cryptography;

namespace Aid4Mail5.ViewModel
{
    public partial class SessionSettings : Base_VM
    {
        /// <summary>
        /// Overwrites the session and view-model settings in file-section order. A non-empty UID
        /// argument becomes the session UID as is, and the file's SessionUID is then ignored. Any
        /// exception ends reading early and still returns the flag as it stood, so settings read
        /// before the failure stay applied and later ones keep their previous values.
        /// </summary>
        public bool ReadSessionIniFile(string UID = "")
        {
            // Set only in the rename branch below and returned to the caller at the end, whether
            // or not reading finishes.
            bool RecreateUidBehaviorFile = false;

            // One outer try covers the whole read. An exception from any step, such as a missing
            // file, a failing Remove or a failing rename, skips every later setting without an
            // error being shown.
            try
            {
                // Asterisks are not valid in Windows file names, so any '*' in the stored path is
                // swapped for App.SpecialDuplicateChar to get the path that actually exists on
                // disk.
                string SettingsFilePath = _session.SettingsFilePath.Replace("*", App.SpecialDuplicateChar);

                IniFileReader ifr = new IniFileReader(SettingsFilePath);
                // Parses the file before any lookup. Every Read call below queries this one
                // reader, and a Read that returns false leaves the out value unused, which is why
                // each read is guarded by an if.
                ifr.ReadSettingsIniFile();

                string value;

                if (ifr.Read("App", "SessionName", out value))
                {
                    _session.Name = value;

                    string IniFileWithExtension = Path.GetFileName(SettingsFilePath);
                    // Derives the name the file is saved under: for a file named "Alpha" followed
                    // by App.SettingsIniExt, Remove drops the last SettingsIniExt.Length
                    // characters and leaves "Alpha". A file name shorter than the extension makes
                    // Remove throw, and the outer catch absorbs that.
                    string IniFileWithoutExtension = IniFileWithExtension.Remove(IniFileWithExtension.Length - App.SettingsIniExt.Length);

                    // When the name inside the file differs from its file name, the folder is
                    // renamed first and the session paths are rebuilt from the new name
                    // afterwards, so later path-based steps point at the renamed folder.
                    if (IniFileWithoutExtension != _session.Name)
                    {
                        _session.RenameSessionFolder(_session.Name);
                        _session.UpdateSessionPaths(_session.Name);
                        RecreateUidBehaviorFile = true;
                    }
                }

                // The file's SessionUID is consulted only when no UID was passed in. An empty
                // SessionUID asks the query console for a new one; if Run fails or the ErrorCode
                // is not Ok, value stays empty and the session gets an empty UID.
                if (UID == "" && ifr.Read("App", "SessionUID", out value))
                {
                    if (value == "")
                    {
                        // Run must succeed before GetSessionUID is asked, and only an Ok result
                        // replaces the empty value.
                        A4MQueryConsoleModel m = A4MQueryConsoleModel.Get(false);
                        if (m.Run())
                        {
                            SessionUIDArgs response = m.GetSessionUID();
                            if (response.ErrorCode == (int)ErrorCode.Ok)
                            {
                                value = response.Result;
                            }
                        }
                    }
                    UID = value;
                }

                // Assigned unconditionally. When UID was empty and the file has no SessionUID key,
                // the session UID becomes "".
                _session.UID = UID;

                // Holds the boxed enum from the typed Read overload; it is reused for the source
                // format, both Modify formats and the target format.
                Enum eValue;

                // Source format resolution. The license key is built by stripping the dots from a
                // path, so format PST checks
                // "ResultsectionsSourcesettingsFormatvaluesPSTavailable". If that entry is "true",
                // the MAPI variants collapse onto Msg or PST with the Outlook option tied to
                // App.IsOutlookInstalled. If it is not, Msg/MapiMsg and PST/MapiPst are each tried
                // against the other one's entry, and any other unlicensed format becomes
                // MailFormat.None.
                if (ifr.Read("Source", "Format", typeof(MailFormat), out eValue))
                {
                    try
                    {
                        // Cleared first so that only a licensed MailFormat.MAPI turns it back on
                        // below.
                        ShowMapiOpenRemoteStore = false;

                        string FormatItemPath = $"Result.sections.Source.settings.Format.values.{((MailFormat)eValue).ToString()}.available";

                        // Any exception from this lookup lands in the catch below, which leaves
                        // the source format as MailFormat.None.
                        if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                        {
                            if ((MailFormat)eValue == MailFormat.Msg)
                            {
                                SourceMailFormat = MailFormat.Msg;
                                SourceHasOutlookOption = false;
                            }
                            else if ((MailFormat)eValue == MailFormat.MapiMsg)
                            {
                                SourceMailFormat = MailFormat.Msg;
                                SourceHasOutlookOption = App.IsOutlookInstalled;
                            }
                            else if ((MailFormat)eValue == MailFormat.PST)
                            {
                                SourceMailFormat = MailFormat.PST;
                                SourceHasOutlookOption = false;
                            }
                            else if ((MailFormat)eValue == MailFormat.MapiPst)
                            {
                                SourceMailFormat = MailFormat.PST;
                                SourceHasOutlookOption = App.IsOutlookInstalled;
                            }
                            else
                            {
                                // In the generic branch, Outlook365 is rewritten to Microsoft365
                                // before the dictionary check, although the license entry tested
                                // above was the one for Outlook365. The format is then kept only
                                // if SourceMailFormatDictionary contains it; for example, a
                                // licensed Outlook365 becomes Microsoft365 and then None if the
                                // dictionary lacks Microsoft365.
                                if ((MailFormat)eValue == MailFormat.Outlook365)
                                {
                                    eValue = MailFormat.Microsoft365;
                                }
                                else if ((MailFormat)eValue == MailFormat.MAPI)
                                {
                                    // MAPI is the only source format that makes the remote-store
                                    // option visible.
                                    ShowMapiOpenRemoteStore = true;
                                }

                                SourceMailFormat = (MailFormat)eValue;
                                if (!_session.MainWindow_VM.SourceMailFormatDictionary.ContainsKey(SourceMailFormat))
                                {
                                    SourceMailFormat = MailFormat.None;
                                }
                                SourceHasOutlookOption = false;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.MapiMsg)
                        {
                            // An unlicensed MapiMsg falls back to plain Msg when Msg itself is
                            // licensed, with no Outlook option.
                            FormatItemPath = "Result.sections.Source.settings.Format.values.Msg.available";

                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                SourceMailFormat = MailFormat.Msg;
                                SourceHasOutlookOption = false;
                            }
                            else
                            {
                                SourceMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.Msg)
                        {
                            // An unlicensed Msg is still loaded as Msg when MapiMsg is licensed.
                            // Its Outlook option is set to the inverse of
                            // IsMsgSourceOutlookOptionAvailable.
                            FormatItemPath = "Result.sections.Source.settings.Format.values.MapiMsg.available";

                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                SourceMailFormat = MailFormat.Msg;
                                SourceHasOutlookOption = !_session.MainWindow_VM.IsMsgSourceOutlookOptionAvailable;
                            }
                            else
                            {
                                SourceMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.MapiPst)
                        {
                            // Same fallback as for MapiMsg: an unlicensed MapiPst becomes PST if
                            // PST is licensed.
                            FormatItemPath = "Result.sections.Source.settings.Format.values.PST.available";

                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                SourceMailFormat = MailFormat.PST;
                                SourceHasOutlookOption = false;
                            }
                            else
                            {
                                SourceMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.PST)
                        {
                            // An unlicensed PST stays PST when MapiPst is licensed, with the
                            // Outlook option set to the inverse of
                            // IsPstSourceOutlookOptionAvailable.
                            FormatItemPath = "Result.sections.Source.settings.Format.values.MapiPst.available";

                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                SourceMailFormat = MailFormat.PST;
                                SourceHasOutlookOption = !_session.MainWindow_VM.IsPstSourceOutlookOptionAvailable;
                            }
                            else
                            {
                                SourceMailFormat = MailFormat.None;
                            }
                        }
                        else
                        {
                            // Any other unlicensed format is dropped.
                            SourceMailFormat = MailFormat.None;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception anywhere in the resolution also leaves no source format.
                        SourceMailFormat = MailFormat.None;
                    }
                    // Runs only when the Format key was read, so the popup flag keeps its earlier
                    // value if the file has no source format.
                    _session.ShowSourceFolderOrFilePopup = MailFormatHelper.AcceptsPathOrFileName(SourceMailFormat, true);
                }

                // ImapConfig=Imap-GMail.json

                bool fileFound = false;
                try
                {
                    // Only the bare file name is matched, so a stored "dir\Imap-X.json" is looked
                    // up as "Imap-X.json". An empty value, an unknown name or an exception all
                    // lead to "(None)" below.
                    if (ifr.Read("Source", "ImapConfig", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (_session.MainWindow_VM.A4MFileManager.SourceImapFileDictionary.ContainsKey(FileName))
                        {
                            SourceImapFullFileName = FileName;
                            fileFound = true;
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    SourceImapFullFileName = "(None)";
                }

                // Called after SourceImapFullFileName is final, so the log path reflects the
                // chosen config or "(None)".
                _session.UpdateSourceImapLogFilePath();

                // AuthTokenFile=OAuth-Access_tokens-Outlook365.txt

                SourceOAuthTokenFullFileName = "(None)";
                // The "(None)" default is set before the try, so no found flag is needed here. A
                // token file is kept only when the file manager knows it and its token type
                // matches the type derived from SourceMailFormat, which is why the source format
                // must be resolved first.
                try
                {
                    if (ifr.Read("Source", "AuthTokenFile", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (_session.MainWindow_VM.A4MFileManager.SourceOAuthTokenFileDictionary.ContainsKey(FileName) &&
                            A4MFileManager.GetOAuthTokenType(FileName) == A4MFileManager.GetA4MFileTypeFromMailFormat(SourceMailFormat))
                        {
                            SourceOAuthTokenFullFileName = FileName;
                        }
                    }
                }
                catch (Exception) { }

                if (ifr.Read("Source", "MapiProfile", out value))
                {
                    // An absent key and an empty value both give the localized default. A missing
                    // localized string gives "".
                    DelayedSourceMapiProfile = (value != "" ? value : App.Localized["strDefaultMapiProfile"] ?? "");
                }
                else
                {
                    DelayedSourceMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
                }
                // Same default rule as the profile, using the localized default store name.
                if (ifr.Read("Source", "MapiStore", out value))
                {
                    DelayedSourceMapiStore = (value != "" ? value : App.Localized["strDefaultMapiStore"] ?? "");
                }
                else if (ifr.Read("Source", "MapiStore", out value))
                {
                    DelayedSourceMapiStore = (value != "" ? value : App.Localized["strDefaultMapiStore"] ?? "");
                }
                else
                {
                    DelayedSourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
                }

                // Unlike the other Source flags, MapiOpenRemoteStore defaults to true when the key
                // is absent.
                if (ifr.Read("Source", "MapiOpenRemoteStore", out bool b))
                {
                    MapiOpenRemoteStore = b;
                }
                else
                {
                    MapiOpenRemoteStore = true;
                }

                // These flags are set to false when their keys are absent, so values from a
                // previously loaded session do not carry over.
                if (ifr.Read("Source", "MimecastDownload", out b))
                {
                    SourceMimecastDownload = b;
                }
                else
                {
                    SourceMimecastDownload = false;
                }

                if (ifr.Read("Source", "HasNamespace", out b))
                {
                    SourceHasNamespace = b;
                }
                else
                {
                    SourceHasNamespace = false;
                }

                // Same default rule as the MAPI profile, using the localized default namespace.
                if (ifr.Read("Source", "Namespace", out value))
                {
                    DelayedSourceNamespace = (value != "" ? value : App.Localized["strDefaultNamespace"] ?? "");
                }
                else
                {
                    DelayedSourceNamespace = App.Localized["strDefaultNamespace"] ?? "";
                }

                if (ifr.Read("Source", "HasDelegateAddress", out b))
                {
                    SourceHasDelegateAddress = b;
                }
                else
                {
                    SourceHasDelegateAddress = false;
                }

                // The delegate address comes from the UserEmailAddress key; an absent key means
                // "".
                if (ifr.Read("Source", "UserEmailAddress", out value))
                {
                    SourceDelegateAddress = value;
                }
                else
                {
                    SourceDelegateAddress = "";
                }

                // RootLocation wins, and only when it is absent are the MapiPst and FileStore keys
                // consulted. Both of those are checked in turn, so if both exist the FileStore
                // path is the one kept. Each also reloads the PST password, preferring the
                // Password key over PstPassword.
                if (ifr.Read("Source", "RootLocation", out value))
                {
                    // The location is also handed to SaveLastSourceMailLocationFromFormat each
                    // time it is set.
                    SourceMailLocation = value;
                    SaveLastSourceMailLocationFromFormat(value);
                }
                else
                {
                    if (ifr.Read("Source", "MapiPst", out value))
                    {
                        SourceMailLocation = value;
                        SaveLastSourceMailLocationFromFormat(value);
                        if (ifr.Read("Source", "Password", out value))
                        {
                            // The stored value passes through the query console's
                            // StringEncryptDecrypt. SourcePstPassword changes only when ErrorCode
                            // is Ok; otherwise it keeps its earlier value.
                            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                            if (args.ErrorCode == (int)ErrorCode.Ok)
                            {
                                SourcePstPassword = args.Result;
                            }
                        }
                        else if (ifr.Read("Source", "PstPassword", out value))
                        {
                            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                            if (args.ErrorCode == (int)ErrorCode.Ok)
                            {
                                SourcePstPassword = args.Result;
                            }
                        }
                    }
                    // Runs even after the MapiPst branch above and overrides its location and
                    // password when this key is present.
                    if (ifr.Read("Source", "FileStore", out value))
                    {
                        SourceMailLocation = value;
                        SaveLastSourceMailLocationFromFormat(value);
                        if (ifr.Read("Source", "Password", out value))
                        {
                            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                            if (args.ErrorCode == (int)ErrorCode.Ok)
                            {
                                SourcePstPassword = args.Result;
                            }
                        }
                        else if (ifr.Read("Source", "PstPassword", out value))
                        {
                            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                            if (args.ErrorCode == (int)ErrorCode.Ok)
                            {
                                SourcePstPassword = args.Result;
                            }
                        }
                    }
                }

                // Relies on SourceMailFormat having been resolved above. Both ZipPassword and
                // Password are read into SourceZipPassword, so when both exist and decode, the
                // Password result is the one left.
                if (SourceMailFormat == MailFormat.Proofpoint)
                {
                    if (ifr.Read("Source", "ZipPassword", out value))
                    {
                        StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                        if (args.ErrorCode == (int)ErrorCode.Ok)
                        {
                            SourceZipPassword = args.Result;
                        }
                    }
                    if (ifr.Read("Source", "Password", out value))
                    {
                        StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                        if (args.ErrorCode == (int)ErrorCode.Ok)
                        {
                            SourceZipPassword = args.Result;
                        }
                    }
                }

                // The three folder-scope flags act as one choice: all are cleared here and exactly
                // one is set below.
                IsChecked_ProcessAllFolders = false;
                IsChecked_SelectInFolderTree = false;
                IsChecked_FolderSearchQuery = false;

                if (ifr.Read("Filter", "FolderSearch", out value))
                {
                    FolderSearch = value;

                    // Compared case-insensitively, so "FolderList" and "folderlist" both match.
                    // For a folder list, the saved selection is also copied into FilterFolderList.
                    if (FolderSearch.ToLower() == "folderlist")
                    {
                        IsChecked_SelectInFolderTree = true;
                        ifr.CopyFilterFolderList(ref FilterFolderList);
                    }
                    else if (FolderSearch.ToLower() == "folderscript")
                    {
                        // A folder script is shown as a query only when the license allows it;
                        // otherwise the session falls back to processing all folders.
                        IsChecked_ProcessAllFolders = !_session.MainWindow_VM.A4MLicense.CanShowFolderSearchQuery;
                        IsChecked_FolderSearchQuery = _session.MainWindow_VM.A4MLicense.CanShowFolderSearchQuery;
                    }
                    else
                    {
                        IsChecked_ProcessAllFolders = true;
                    }
                }
                else
                {
                    IsChecked_ProcessAllFolders = true;
                }

                // FolderSearch keeps its earlier value when its key was absent, and that value
                // decides here. For "nativescript", the FolderSearchCriteria key is read into
                // NativeSearchCriteria, with the NativeSearchCriteria key as a fallback; otherwise
                // each key feeds its own property.
                if (FolderSearch.ToLower() == "nativescript")
                {
                    if (ifr.Read("Filter", "FolderSearchCriteria", out value))
                    {
                        NativeSearchCriteria = value;
                    }
                    else if (ifr.Read("Filter", "NativeSearchCriteria", out value))
                    {
                        NativeSearchCriteria = value;
                    }
                }
                else
                {
                    if (ifr.Read("Filter", "FolderSearchCriteria", out value))
                    {
                        FolderSearchCriteria = value;
                    }

                    if (ifr.Read("Filter", "NativeSearchCriteria", out value))
                    {
                        NativeSearchCriteria = value;
                    }
                }

                // The native filter section is offered only for formats that MailFormatHelper
                // accepts together with SourceHasOutlookOption from the format resolution.
                // ShowNativeSearchQuery is updated only when the section is accepted.
                if (MailFormatHelper.AcceptsNativeFilterSection(SourceMailFormat, SourceHasOutlookOption))
                {
                    ShowNativeFilterSection = _session.MainWindow_VM.A4MLicense.CanShowNativeFilterSection;

                    ShowNativeSearchQuery = MailFormatHelper.AcceptsNativeSearchQuery(SourceMailFormat, SourceHasOutlookOption);
                }
                else
                {
                    ShowNativeFilterSection = false;
                }

                // Item scope works the same way: exactly one of the three flags ends up set.
                // Unlike FolderSearch, the comparisons are case-sensitive, so "itemscript" selects
                // process-all.
                IsChecked_ProcessAllItems = false;
                IsChecked_BasicSearch = false;
                IsChecked_ItemSearchQuery = false;

                if (ifr.Read("Filter", "ItemSearch", out value))
                {
                    ItemSearch = value;

                    if (ItemSearch == "ItemScript")
                    {
                        IsChecked_ItemSearchQuery = true;
                    }
                    else if (ItemSearch == "ItemSkip")
                    {
                        IsChecked_BasicSearch = true;
                    }
                    else
                    {
                        IsChecked_ProcessAllItems = true;
                    }
                }
                else
                {
                    IsChecked_ProcessAllItems = true;
                }

                // Read into the native date properties whether or not the native section is shown;
                // the non-native branch below reads the same keys again into DateFrom and DateTo.
                if (ifr.Read("Filter", "DateFrom", out value))
                {
                    NativeDateFrom = value;
                }

                if (ifr.Read("Filter", "DateTo", out value))
                {
                    NativeDateTo = value;
                }

                // Native filter choice. An explicit NativeSearch key decides directly. Without it
                // the choice is inferred: a "nativescript" folder search or any non-blank
                // NativeSearchCriteria selects the query, and otherwise a basic item search with
                // at least one date selects the date filter. Example: ItemSearch=ItemSkip, no
                // NativeSearch key, DateFrom set and DateTo empty gives
                // IsChecked_NativeDateFilter.
                if (ShowNativeFilterSection)
                {
                    IsChecked_ProcessAll = false;
                    IsChecked_DateRange = false;
                    IsChecked_NativeSearchQuery = false;

                    if (ifr.Read("Filter", "NativeSearch", out value))
                    {
                        NativeSearch = value;

                        if (NativeSearch == "DateRange")
                        {
                            IsChecked_NativeDateFilter = true;
                        }
                        else if (NativeSearch == "NativeScript")
                        {
                            IsChecked_NativeSearchQuery = true;
                        }
                        else
                        {
                            IsChecked_ProcessAll = true;
                        }
                    }
                    else if (FolderSearch.ToLower() == "nativescript" || !string.IsNullOrWhiteSpace(NativeSearchCriteria))
                    {
                        IsChecked_NativeSearchQuery = true;
                    }
                    else
                    {
                        if (IsChecked_BasicSearch && (!string.IsNullOrWhiteSpace(NativeDateFrom) || !string.IsNullOrWhiteSpace(NativeDateTo)))
                        {
                            IsChecked_NativeDateFilter = true;
                        }
                        else
                        {
                            IsChecked_ProcessAll = true;
                        }
                    }

                    // The date mode comes from the two bounds. Equal non-blank bounds become a
                    // single date: with both set to D1, NativeDate becomes D1 and both bounds are
                    // cleared. Different bounds, or only one bound, select a range, and no bounds
                    // select any date.
                    IsChecked_NativeAnyDate = false;
                    IsChecked_NativeSpecificDate = false;
                    IsChecked_NativeDateRange = false;

                    if (!String.IsNullOrWhiteSpace(NativeDateFrom) && !String.IsNullOrWhiteSpace(NativeDateTo))
                    {
                        if (NativeDateFrom == NativeDateTo)
                        {
                            IsChecked_NativeSpecificDate = true;
                            NativeDate = NativeDateFrom;
                            NativeDateFrom = "";
                            NativeDateTo = "";
                        }
                        else
                        {
                            IsChecked_NativeDateRange = true;
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(NativeDateFrom) || !String.IsNullOrWhiteSpace(NativeDateTo))
                    {
                        IsChecked_NativeDateRange = true;
                    }
                    else
                    {
                        IsChecked_NativeAnyDate = true;
                    }
                }
                else
                {
                    // The same date-mode rules as the native branch, applied to the basic date
                    // properties.
                    if (ifr.Read("Filter", "DateFrom", out value))
                    {
                        DateFrom = value;
                    }

                    if (ifr.Read("Filter", "DateTo", out value))
                    {
                        DateTo = value;
                    }

                    IsChecked_AnyDate = false;
                    IsChecked_SpecificDate = false;
                    IsChecked_DateRange = false;

                    if (!String.IsNullOrWhiteSpace(DateFrom) && !String.IsNullOrWhiteSpace(DateTo))
                    {
                        if (DateFrom == DateTo)
                        {
                            IsChecked_SpecificDate = true;
                            Date = DateFrom;
                            DateFrom = "";
                            DateTo = "";
                        }
                        else
                        {
                            IsChecked_DateRange = true;
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(DateFrom) || !String.IsNullOrWhiteSpace(DateTo))
                    {
                        IsChecked_DateRange = true;
                    }
                    else
                    {
                        IsChecked_AnyDate = true;
                    }
                }

                // The label is the enum member name, On or Off. When the key is absent, neither
                // the flag nor the label changes.
                if (ifr.Read("Filter", "Tokenization", out b))
                {
                    Tokenization = b;
                    TokenizationLabel = (Tokenization ? TokenizationMode.On.ToString() : TokenizationMode.Off.ToString());
                }

                // Unlike the script and config files, the value is looked up as stored, without
                // stripping a directory. It falls back to "(None)" when it is unknown or absent.
                if (ifr.Read("Filter", "SearchList", out value))
                {
                    if (_session.MainWindow_VM.A4MFileManager.SearchListFileDictionary.ContainsKey(value))
                    {
                        SearchListFile = value;
                    }
                    else
                    {
                        SearchListFile = "(None)";
                    }
                }
                else
                {
                    SearchListFile = "(None)";
                }

                // The label is CaseDetection.Auto or Ignore by name and stays unchanged when the
                // key is absent.
                if (ifr.Read("Filter", "SmartCaseDetection", out b))
                {
                    SmartCaseDetection = b;
                    CaseDetectionLabel = (SmartCaseDetection ? CaseDetection.Auto.ToString() : CaseDetection.Ignore.ToString());
                }

                // SkipDuplicates=true

                if (ifr.Read("Filter", "SkipDuplicates", out b))
                {
                    SkipDuplicates = b;
                }

                // SkipUnpurged=true

                if (ifr.Read("Filter", "SkipUnpurged", out b))
                {
                    SkipUnpurged = b;
                }

                // Like the flags around it, ItemSearchCriteria is set only when its key is
                // present; an absent key keeps whatever the property held before this call.
                if (ifr.Read("Filter", "ItemSearchCriteria", out value))
                {
                    ItemSearchCriteria = value;
                }

                if (ifr.Read("Filter", "SaveIncrementalData", out b))
                {
                    SaveIncrementalData = b;
                }

                // IncludeHiddenFolders=false

                if (ifr.Read("Filter", "IncludeHiddenFolders", out b))
                {
                    IncludeHiddenFolders = b;
                }

                if (ifr.Read("Filter", "IncrementalProcessing", out b))
                {
                    IncrementalProcessing = b;
                }

                // SearchAttachments=true

                if (ifr.Read("Filter", "SearchAttachments", out b))
                {
                    SearchAttachments = b;
                }

                // SearchInContainers=false

                if (ifr.Read("Filter", "SearchInContainers", out b))
                {
                    SearchInContainers = b;
                }

                if (ifr.Read("Filter", "SearchFileMetadata", out b))
                {
                    SearchFileMetadata = b;
                }

                fileFound = false;
                try
                {
                    // The filter script name is normalized: directories are dropped and
                    // FilterScriptFileExt is appended if missing, so a stored "Clean" is looked up
                    // as "Clean" plus that extension. Unknown or empty names give "(None)".
                    if (ifr.Read("Filter", "Script", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (!FileName.EndsWith(A4MFileManager.FilterScriptFileExt))
                        {
                            FileName += A4MFileManager.FilterScriptFileExt;
                        }

                        if (_session.MainWindow_VM.A4MFileManager.FilterScriptDictionary.ContainsKey(FileName))
                        {
                            ScriptFileFullName = FileName;
                            fileFound = true;
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    ScriptFileFullName = "(None)";
                }

                if (ifr.Read("Filter", "FolderList", out value))
                {
                    FolderList = value;
                }

                // Modify flags change only when their keys are present.
                if (ifr.Read("Modify", "AddMetadataToHeader", out b))
                {
                    AddMetadataToHeader = b;
                }

                if (ifr.Read("Modify", "RemoveJournalingEnvelope", out b))
                {
                    RemoveJournalingEnvelope = b;
                }

                // The path format is kept only if its license entry is "true". An unlicensed value
                // or any lookup exception falls back to MirrorSource, and an absent key leaves the
                // property unchanged.
                if (ifr.Read("Modify", "TargetFolderPathFormat", typeof(TargetFolderPathFormat), out eValue))
                {
                    try
                    {
                        string FormatItemPath = $"Result.sections.Modify.settings.TargetFolderPathFormat.values.{((TargetFolderPathFormat)eValue).ToString()}.available";
                        if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                        {
                            TargetFolderPathFormat = (TargetFolderPathFormat)eValue;
                        }
                        else
                        {
                            TargetFolderPathFormat = TargetFolderPathFormat.MirrorSource;
                        }
                    }
                    catch (Exception)
                    {
                        TargetFolderPathFormat = TargetFolderPathFormat.MirrorSource;
                    }
                }

                // Hack for compatibility with Aid4Mail v6

                if (TargetFolderPathFormat == TargetFolderPathFormat.SingleFile)
                {
                    // This check also runs when the key was absent, on the property's current
                    // value. SingleFile is turned into MirrorSource plus ExportAllToASingleFile,
                    // which this method only ever sets to true.
                    ExportAllToASingleFile = true;
                    TargetFolderPathFormat = TargetFolderPathFormat.MirrorSource;
                }

                if (ifr.Read("Modify", "TargetFolderPathTemplate", out value))
                {
                    TargetFolderPathTemplate = value;
                }

                // Same license rule as the path format, with MatchSource as the fallback.
                if (ifr.Read("Modify", "TargetFileNameFormat", typeof(TargetFileNameFormat), out eValue))
                {
                    try
                    {
                        string FormatItemPath = $"Result.sections.Modify.settings.TargetFileNameFormat.values.{((TargetFileNameFormat)eValue).ToString()}.available";
                        if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                        {
                            TargetFileNameFormat = (TargetFileNameFormat)eValue;
                        }
                        else
                        {
                            TargetFileNameFormat = TargetFileNameFormat.MatchSource;
                        }
                    }
                    catch (Exception)
                    {
                        TargetFileNameFormat = TargetFileNameFormat.MatchSource;
                    }
                }

                if (ifr.Read("Modify", "TargetFileNameTemplate", out value))
                {
                    FileNameTemplate = value;
                }

                fileFound = false;
                try
                {
                    // Same normalization as the filter script, using ModifierScriptFileExt and
                    // ModifierScriptDictionary.
                    if (ifr.Read("Modify", "Script", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (!FileName.EndsWith(A4MFileManager.ModifierScriptFileExt))
                        {
                            FileName += A4MFileManager.ModifierScriptFileExt;
                        }

                        if (_session.MainWindow_VM.A4MFileManager.ModifierScriptDictionary.ContainsKey(FileName))
                        {
                            ModifierScriptFullName = FileName;
                            fileFound = true;
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    ModifierScriptFullName = "(None)";
                }

                // The target format follows the source rules with two additions. CsvExcel and
                // TsvExcel become CSV and TSV with TargetHasExcelOption set, and the generic
                // branch clears the Excel option and checks TargetMailFormatDictionary. The
                // Outlook365 rename and the MAPI remote-store flag apply only to the source.
                if (ifr.Read("Target", "Format", typeof(MailFormat), out eValue))
                {
                    try
                    {
                        string FormatItemPath = $"Result.sections.Target.settings.Format.values.{((MailFormat)eValue).ToString()}.available";
                        if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                        {
                            if ((MailFormat)eValue == MailFormat.Msg)
                            {
                                TargetMailFormat = MailFormat.Msg;
                                TargetHasOutlookOption = false;
                            }
                            else if ((MailFormat)eValue == MailFormat.MapiMsg)
                            {
                                TargetMailFormat = MailFormat.Msg;
                                TargetHasOutlookOption = App.IsOutlookInstalled;
                            }
                            else if ((MailFormat)eValue == MailFormat.PST)
                            {
                                TargetMailFormat = MailFormat.PST;
                                TargetHasOutlookOption = false;
                            }
                            else if ((MailFormat)eValue == MailFormat.MapiPst)
                            {
                                TargetMailFormat = MailFormat.PST;
                                TargetHasOutlookOption = App.IsOutlookInstalled;
                            }
                            else if ((MailFormat)eValue == MailFormat.CsvExcel)
                            {
                                TargetMailFormat = MailFormat.CSV;
                                TargetHasExcelOption = true;
                            }
                            else if ((MailFormat)eValue == MailFormat.TsvExcel)
                            {
                                TargetMailFormat = MailFormat.TSV;
                                TargetHasExcelOption = true;
                            }
                            else
                            {
                                TargetMailFormat = (MailFormat)eValue;
                                if (!_session.MainWindow_VM.TargetMailFormatDictionary.ContainsKey(TargetMailFormat))
                                {
                                    TargetMailFormat = MailFormat.None;
                                }
                                TargetHasExcelOption = false;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.MapiMsg)
                        {
                            // An unlicensed MapiMsg target falls back to Msg when Msg is licensed.
                            FormatItemPath = "Result.sections.Target.settings.Format.values.Msg.available";
                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                TargetMailFormat = MailFormat.Msg;
                                TargetHasOutlookOption = false;
                            }
                            else
                            {
                                TargetMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.Msg)
                        {
                            // An unlicensed Msg target is kept when MapiMsg is licensed, with the
                            // Outlook option set to the inverse of
                            // IsMsgTargetOutlookOptionAvailable.
                            FormatItemPath = "Result.sections.Target.settings.Format.values.MapiMsg.available";
                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                TargetMailFormat = MailFormat.Msg;
                                TargetHasOutlookOption = !_session.MainWindow_VM.IsMsgTargetOutlookOptionAvailable;
                            }
                            else
                            {
                                TargetMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.MapiPst)
                        {
                            // An unlicensed MapiPst target becomes PST when PST is licensed.
                            FormatItemPath = "Result.sections.Target.settings.Format.values.PST.available";
                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                TargetMailFormat = MailFormat.PST;
                                TargetHasOutlookOption = false;
                            }
                            else
                            {
                                TargetMailFormat = MailFormat.None;
                            }
                        }
                        else if ((MailFormat)eValue == MailFormat.PST)
                        {
                            // An unlicensed PST target is kept when MapiPst is licensed, with the
                            // Outlook option set to the inverse of
                            // IsPstTargetOutlookOptionAvailable.
                            FormatItemPath = "Result.sections.Target.settings.Format.values.MapiPst.available";
                            if (_session.MainWindow_VM.A4MLicense.ConfigDictionary[FormatItemPath.Replace(".", "")] == "true")
                            {
                                TargetMailFormat = MailFormat.PST;
                                TargetHasOutlookOption = !_session.MainWindow_VM.IsPstTargetOutlookOptionAvailable;
                            }
                            else
                            {
                                TargetMailFormat = MailFormat.None;
                            }
                        }
                        else
                        {
                            TargetMailFormat = MailFormat.None;
                        }
                    }
                    catch (Exception)
                    {
                        TargetMailFormat = MailFormat.None;
                    }
                }

                //  ImapConfig=Imap-GMail.json

                fileFound = false;
                try
                {
                    // Same bare-file-name match as the source IMAP config.
                    if (ifr.Read("Target", "ImapConfig", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (_session.MainWindow_VM.A4MFileManager.TargetImapFileDictionary.ContainsKey(FileName))
                        {
                            TargetImapFullFileName = FileName;
                            fileFound = true;
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    TargetImapFullFileName = "(None)";
                }

                // Called after TargetImapFullFileName is final.
                _session.UpdateTargetImapLogFilePath();

                // AuthTokenFile=OAuth-Access_tokens-Outlook365.txt

                fileFound = false;
                try
                {
                    // The token type must match the type derived from TargetMailFormat, so a token
                    // file made for another kind of target is replaced by "(None)".
                    if (ifr.Read("Target", "AuthTokenFile", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);

                        if (_session.MainWindow_VM.A4MFileManager.TargetOAuthTokenFileDictionary.ContainsKey(FileName) &&
                            A4MFileManager.GetOAuthTokenType(FileName) == A4MFileManager.GetA4MFileTypeFromMailFormat(TargetMailFormat))
                        {
                            TargetOAuthTokenFullFileName = FileName;
                            fileFound = true;
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    TargetOAuthTokenFullFileName = "(None)";
                }

                // FieldsFileName=Fields-CrossTenantMigration.json

                fileFound = false;
                try
                {
                    if (ifr.Read("Target", "FieldsFileName", out value) && value != "")
                    {
                        string FileName = Path.GetFileName(value);
                        // The name is completed for the target format before the existence checks,
                        // and only the bare name is stored, whichever folder it was found in.
                        FileName = A4MFileManager.CompleteFieldsFileName(TargetMailFormat, FileName);

                        // Is it in the user templates folder?
                        if (File.Exists($@"{App.UserTemplatesFolderPath}{Path.DirectorySeparatorChar}{App.FieldsFolderName}{Path.DirectorySeparatorChar}{FileName}"))
                        {
                            FieldsFileFullName = FileName;
                            fileFound = true;
                        }
                        else
                        {
                            // Is it in the shared templates folder?
                            if (File.Exists($@"{App.TemplatesFolderPath}{Path.DirectorySeparatorChar}{App.FieldsFolderName}{Path.DirectorySeparatorChar}{FileName}"))
                            {
                                FieldsFileFullName = FileName;
                                fileFound = true;
                            }
                        }
                    }
                }
                catch (Exception) { }

                if (!fileFound)
                {
                    FieldsFileFullName = "(None)";
                }

                // For the target, MapiPst is preferred over FileStore, and TargetPstFile is
                // cleared when neither key exists.
                if (ifr.Read("Target", "MapiPst", out value))
                {
                    TargetPstFile = value;
                }
                else if (ifr.Read("Target", "FileStore", out value))
                {
                    TargetPstFile = value;
                }
                else
                {
                    TargetPstFile = "";
                }

                // Password is tried before PstPassword, and the result is "" when neither key
                // exists. A failed decode keeps the earlier value.
                if (ifr.Read("Target", "Password", out value))
                {
                    StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                    if (args.ErrorCode == (int)ErrorCode.Ok)
                    {
                        TargetPstPassword = args.Result;
                    }
                }
                else if (ifr.Read("Target", "PstPassword", out value))
                {
                    StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value, "");
                    if (args.ErrorCode == (int)ErrorCode.Ok)
                    {
                        TargetPstPassword = args.Result;
                    }
                }
                else
                {
                    TargetPstPassword = "";
                }

                // Same default rules as the source MAPI profile and store.
                if (ifr.Read("Target", "MapiProfile", out value))
                {
                    DelayedTargetMapiProfile = (value != "" ? value : App.Localized["strDefaultMapiProfile"] ?? "");
                }
                else
                {
                    DelayedTargetMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
                }

                if (ifr.Read("Target", "MapiStore", out value))
                {
                    DelayedTargetMapiStore = (value != "" ? value : App.Localized["strDefaultMapiStore"] ?? "");
                }
                else
                {
                    DelayedTargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
                }

                if (ifr.Read("Target", "HasNamespace", out b))
                {
                    TargetHasNamespace = b;
                }
                else
                {
                    TargetHasNamespace = false;
                }

                if (ifr.Read("Target", "Namespace", out value))
                {
                    DelayedTargetNamespace = (value != "" ? value : App.Localized["strDefaultNamespace"] ?? "");
                }
                else
                {
                    DelayedTargetNamespace = App.Localized["strDefaultNamespace"] ?? "";
                }

                if (ifr.Read("Target", "HasDelegateAddress", out b))
                {
                    TargetHasDelegateAddress = b;
                }
                else
                {
                    TargetHasDelegateAddress = false;
                }

                if (ifr.Read("Target", "UserEmailAddress", out value))
                {
                    TargetDelegateAddress = value;
                }
                else
                {
                    TargetDelegateAddress = "";
                }

                // RootLocation changes only when present and is then also passed to
                // SaveLastTargetMailLocationFromFormat.
                if (ifr.Read("Target", "RootLocation", out value))
                {
                    TargetMailLocation = value;
                    SaveLastTargetMailLocationFromFormat(value);
                }

                if (ifr.Read("Target", "CloudAttachmentLocation", out value))
                {
                    TargetCloudAttachmentLocation = value;
                }

                if (ifr.Read("Target", "LimitPstFileSize", out value))
                {
                    // The string is converted by EnumsHelpers, and an absent key means NoLimit.
                    LimitPstFileSize = EnumsHelpers.ConvertStringToLimitPstFileSize(value);
                }
                else
                {
                    LimitPstFileSize = LimitPstFileSize.NoLimit;
                }

                if (ifr.Read("Target", "CreateIndex", out b))
                {
                    CreateIndex = b;
                }

                if (ifr.Read("Target", "AppendMail", out b))
                {
                    AppendMail = b;
                }

                // PDF defaults when the keys are absent: embedded attachments are off and the
                // standard is Full.
                if (ifr.Read("PDF", "AllowEmbeddedAttachments", out b))
                {
                    AllowEmbeddedAttachments = b;
                }
                else
                {
                    AllowEmbeddedAttachments = false;
                }

                if (ifr.Read("PDF", "FileStandard", out value))
                {
                    PdfFileStandard = EnumsHelpers.ConvertStringToPdfFileStandard(value);
                }
                else
                {
                    PdfFileStandard = PdfFileStandard.Full;
                }
            }
            catch (Exception) { }

            // Reached both after a full read and after a swallowed exception. It is true only if
            // the session folder was renamed.
            return RecreateUidBehaviorFile;
        }
    }
}
