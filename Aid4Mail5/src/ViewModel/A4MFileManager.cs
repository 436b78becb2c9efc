/*
 * Keeps one dictionary per kind of support file (filter and modifier scripts, IMAP settings, OAuth
 * tokens, per-format field lists, stemming, tokenization and search-list files), each mapping a
 * file name to a display name built by scanning a user folder and a built-in folder. One shared
 * instance from Get holds these dictionaries. Each Load method rebuilds its dictionary through
 * _LoadDictionary and then raises a property-change notification, so bound views see the new
 * instance. InstallA4MFile copies or imports a chosen file and then reloads the matching
 * dictionary. The remaining helpers map between extensions, mail formats and file types, all by
 * case-sensitive suffix checks on the file name.
 */
using Aid4Mail5.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace Aid4Mail5.ViewModel
{
    public class A4MFileManager : MVVM.Base_VM
    {
        /// <summary>
        /// Backing field for the shared instance; it is created on the first call to Get and reused
        /// by every later call.
        /// </summary>
        private static A4MFileManager _A4MFileManager = null;

        /// <summary>
        /// Two-part extensions such as ".flt.py" let scripts and field files of different kinds
        /// share one folder while still being told apart by suffix alone.
        /// </summary>
        public static readonly string FilterScriptFileExt = ".flt.py";
        public static readonly string ModifierScriptFileExt = ".mod.py";
        public static readonly string CsvFieldsFileExt = ".csv.ini";
        public static readonly string HtmlFieldsFileExt = ".html.ini";
        public static readonly string JsonFieldsFileExt = ".json.ini";
        public static readonly string PdfFieldsFileExt = ".pdf.ini";
        public static readonly string TextFieldsFileExt = ".txt.ini";
        public static readonly string TsvFieldsFileExt = ".tsv.ini";
        public static readonly string XmlFieldsFileExt = ".xml.ini";
        /// <summary>
        /// Generic token extension, used only as the folder search pattern; it also matches the two
        /// provider-specific extensions below, which end in ".auth".
        /// </summary>
        public static readonly string OAuthTokenFileExt = ".auth";
        public static readonly string GoogleOAuthTokenFileExt = ".Google.auth";
        public static readonly string MicrosoftOAuthTokenFileExt = ".Microsoft.auth";
        public static readonly string StemmingFileExt = ".stm";
        public static readonly string TokenizationFileExt = ".tkn";
        /// <summary>
        /// Shares its suffix with nothing else in the extension checks, because ".txt.ini" ends in
        /// ".ini", so a field file is never taken for a search list.
        /// </summary>
        public static readonly string SearchListFileExt = ".txt";

        /// <summary>
        /// File kinds the manager can tell apart. None is both the "detect from the name" request
        /// in InstallA4MFile and the "unrecognised" result of the lookup helpers.
        /// </summary>
        public enum A4MFileType
        {
            None,
            FilterScript,
            ImapFile,
            ModifierScript,
            OAuthToken,
            GoogleOAuthToken,
            MicrosoftOAuthToken,
            FieldsFile,
            CsvFieldsFile,
            FreeformFieldsFile,
            HtmlFieldsFile,
            JsonFieldsFile,
            PdfFieldsFile,
            TextFieldsFile,
            TsvFieldsFile,
            XmlFieldsFile,
            StemmingFile,
            TokenizationFile,
            SearchListFile
        };

        /// <summary>
        /// Lazily creates the shared instance on the first call and returns that same instance
        /// afterwards.
        /// </summary>
        public static A4MFileManager Get()
        {
            if (_A4MFileManager == null)
            {
                _A4MFileManager = new A4MFileManager();
            }

            return _A4MFileManager;
        }

        /// <summary>
        /// Each dictionary maps a file name with its extension (the key) to the name shown without
        /// its extension (the value). It always starts with a "(None)" entry once loaded.
        /// </summary>
        private Dictionary<string, string> _sourceOAuthTokenFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _targetOAuthTokenFileDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Source and target IMAP lists are filled from the same folder in the same way, but they
        /// are separate instances, so replacing one does not affect the other.
        /// </summary>
        private Dictionary<string, string> _sourceImapFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _targetImapFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _filterScriptDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _modifierScriptDictionary = new Dictionary<string, string>();
        /// <summary>
        /// One dictionary is shared by every field-file format, so it only ever holds the format
        /// loaded last. Loading CSV and then HTML leaves only HTML entries.
        /// </summary>
        private Dictionary<string, string> _fieldsFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _stemmingFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _tokenizationFileDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _searchListFileDictionary = new Dictionary<string, string>();

        public A4MFileManager()
        {
        }

        /// <summary>
        /// Installs a file and refreshes the matching list, returning true on success. If no type
        /// is given, it is inferred from the source file name. For an unrecognised name the result
        /// is None, and the method returns false without touching the disk.
        /// </summary>
        public bool InstallA4MFile(string srcFilePath, string dstFilePath, A4MFileType a4MFileType = A4MFileType.None)
        {
            bool success = false;

            if (a4MFileType == A4MFileType.None)
            {
                // Get file type from filename
                a4MFileType = GetA4MFileType(srcFilePath);
            }

            // Stemming files are not copied. They are imported through the query console model, so
            // dstFilePath is not used on this path. The console must start (Run) before the
            // import, and the list is reloaded only when both steps succeed.
            if (a4MFileType == A4MFileType.StemmingFile)
            {
                // Need to import the dict because the normal dict will be overwritten
                A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
                if (a4MQueryConsoleModel.Run())
                {
                    if (a4MQueryConsoleModel.ImportStemmingFile(srcFilePath))
                    {
                        LoadStemmingFileDictionary();
                        success = true;
                    }
                }
            }
            else if (a4MFileType != A4MFileType.None)
            {
                // Install the A4M file
                try
                {
                    // Create the destination folder
                    string dstFolder = Path.GetDirectoryName(dstFilePath);
                    // The destination folder may not exist yet on a first install, and File.Copy
                    // does not create folders.
                    if (!Directory.Exists(dstFolder))
                    {
                        Directory.CreateDirectory(dstFolder);
                    }

                    // The third argument allows overwriting, so installing a file with an existing
                    // name replaces it silently.
                    File.Copy(srcFilePath, dstFilePath, true);

                    // Add the file to the appropriate dictionary
                    switch (a4MFileType)
                    {
                        // Only the types listed here trigger a reload. Any other recognised type
                        // is still copied and reported as success, but no dictionary is refreshed.
                        case A4MFileType.FilterScript:
                            LoadFilterScriptDictionary();
                            break;
                        // An IMAP file serves both the source and target lists, so both are
                        // rebuilt.
                        case A4MFileType.ImapFile:
                            LoadSourceImapFileDictionary();
                            LoadTargetImapFileDictionary();
                            break;
                        case A4MFileType.ModifierScript:
                            LoadModifierScriptDictionary();
                            break;
                        case A4MFileType.OAuthToken:
                            LoadSourceOAuthTokenDictionary();
                            LoadTargetOAuthTokenDictionary();
                            break;
                        case A4MFileType.CsvFieldsFile:
                        case A4MFileType.HtmlFieldsFile:
                        case A4MFileType.JsonFieldsFile:
                        case A4MFileType.PdfFieldsFile:
                        case A4MFileType.TextFieldsFile:
                        case A4MFileType.TsvFieldsFile:
                        case A4MFileType.XmlFieldsFile:
                            // Reloading with the installed file's own format switches the shared
                            // fields dictionary to that format.
                            _LoadFieldsFileDictionary(a4MFileType);
                            break;
                        case A4MFileType.TokenizationFile:
                            LoadTokenizationFileDictionary();
                            break;
                        case A4MFileType.SearchListFile:
                            LoadSearchListFileDictionary();
                            break;
                    }

                    // Reached only if the copy and the reload both ran without throwing. Any
                    // exception, such as a missing source or a denied folder, is swallowed and
                    // leaves success false.
                    success = true;
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        /// <summary>
        /// Each Load method assigns the field through ref, which bypasses the property setter. That
        /// is why it raises the change notification itself afterwards.
        /// </summary>
        public void LoadSourceOAuthTokenDictionary()
        {
            _LoadDictionary(ref _sourceOAuthTokenFileDictionary, A4MFileType.OAuthToken);
            NotifyPropertyChanged(nameof(SourceOAuthTokenFileDictionary));
        }
        public void LoadTargetOAuthTokenDictionary()
        {
            _LoadDictionary(ref _targetOAuthTokenFileDictionary, A4MFileType.OAuthToken);
            NotifyPropertyChanged(nameof(TargetOAuthTokenFileDictionary));
        }
        public void LoadSourceImapFileDictionary()
        {
            _LoadDictionary(ref _sourceImapFileDictionary, A4MFileType.ImapFile);
            NotifyPropertyChanged(nameof(SourceImapFileDictionary));
        }
        /// <summary>
        /// Looks up by key, so the argument must be the file name including its IMAP extension, not
        /// the display name. Only the source list is consulted.
        /// </summary>
        public bool CheckIfImapFileExists(string imapFile)
        {
            return _sourceImapFileDictionary.ContainsKey(imapFile);
        }
        public void LoadTargetImapFileDictionary()
        {
            _LoadDictionary(ref _targetImapFileDictionary, A4MFileType.ImapFile);
            NotifyPropertyChanged(nameof(TargetImapFileDictionary));
        }
        public void LoadFilterScriptDictionary()
        {
            _LoadDictionary(ref _filterScriptDictionary, A4MFileType.FilterScript);
            NotifyPropertyChanged(nameof(FilterScriptDictionary));
        }
        public void LoadModifierScriptDictionary()
        {
            _LoadDictionary(ref _modifierScriptDictionary, A4MFileType.ModifierScript);
            NotifyPropertyChanged(nameof(ModifierScriptDictionary));
        }
        /// <summary>
        /// Converts the mail format to its field-file type first. Formats without a field-file type
        /// fall to the default branch of _LoadDictionary, which returns early and leaves the
        /// current dictionary and its contents unchanged.
        /// </summary>
        public void LoadFieldsFileDictionary(MailFormat mailFormat)
        {
            _LoadFieldsFileDictionary(GetA4MFileTypeFromMailFormat(mailFormat));
        }
        private void _LoadFieldsFileDictionary(A4MFileType a4MFileType)
        {
            _LoadDictionary(ref _fieldsFileDictionary, a4MFileType);
            NotifyPropertyChanged(nameof(FieldsFileDictionary));
        }
        public void LoadStemmingFileDictionary()
        {
            _LoadDictionary(ref _stemmingFileDictionary, A4MFileType.StemmingFile);
            NotifyPropertyChanged(nameof(StemmingFileDictionary));
        }
        public void LoadTokenizationFileDictionary()
        {
            _LoadDictionary(ref _tokenizationFileDictionary, A4MFileType.TokenizationFile);
            NotifyPropertyChanged(nameof(TokenizationFileDictionary));
        }
        public void LoadSearchListFileDictionary()
        {
            _LoadDictionary(ref _searchListFileDictionary, A4MFileType.SearchListFile);
            NotifyPropertyChanged(nameof(SearchListFileDictionary));
        }

        /// <summary>
        /// Forces the result conversion dictionary to update if the result mail format changes
        /// </summary>
        public void UpdateFieldsFileDictionary(MailFormat mailFormat)
        {
            // Clear empties the old instance itself, so anything still holding that reference also
            // sees it empty. The two assignments that follow each raise a notification.
            FieldsFileDictionary.Clear();
            FieldsFileDictionary = null;
            FieldsFileDictionary = new Dictionary<string, string>();

            // For a format that has no field-file type, the load below returns early, so the
            // dictionary stays as the empty instance assigned just above.
            _LoadFieldsFileDictionary(GetA4MFileTypeFromMailFormat(mailFormat));
        }

        /// <summary>
        /// Only the formats listed map to a type; any other format gives None. Two mail formats map
        /// to OAuth token types rather than field-file types, so passing them to the fields loaders
        /// loads nothing.
        /// </summary>
        public static A4MFileType GetA4MFileTypeFromMailFormat(MailFormat mailFormat)
        {
            A4MFileType a4MFileType = A4MFileType.None;

            switch (mailFormat)
            {
                case MailFormat.Gmail:
                    a4MFileType = A4MFileType.GoogleOAuthToken;
                    break;
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                    a4MFileType = A4MFileType.CsvFieldsFile;
                    break;
                case MailFormat.HTML:
                    a4MFileType = A4MFileType.HtmlFieldsFile;
                    break;
                case MailFormat.JSON:
                    a4MFileType = A4MFileType.JsonFieldsFile;
                    break;
                case MailFormat.Microsoft365:
                    // Assume Microsoft365 to be Microsoft
                    a4MFileType = A4MFileType.MicrosoftOAuthToken;
                    break;
                case MailFormat.PDF:
                    a4MFileType = A4MFileType.PdfFieldsFile;
                    break;
                case MailFormat.PlainText:
                    a4MFileType = A4MFileType.TextFieldsFile;
                    break;
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    a4MFileType = A4MFileType.TsvFieldsFile;
                    break;
                case MailFormat.XML:
                    a4MFileType = A4MFileType.XmlFieldsFile;
                    break;
            }

            return a4MFileType;
        }

        /// <summary>
        /// Returns None for a plain ".auth" name, because only the two provider-specific suffixes
        /// are recognised.
        /// </summary>
        public static A4MFileType GetOAuthTokenType(string fullFilename)
        {
            A4MFileType a4MFileType = A4MFileType.None;
            if (fullFilename.EndsWith(GoogleOAuthTokenFileExt))
            {
                a4MFileType = A4MFileType.GoogleOAuthToken;
            }
            else if (fullFilename.EndsWith(MicrosoftOAuthTokenFileExt))
            {
                a4MFileType = A4MFileType.MicrosoftOAuthToken;
            }
            return a4MFileType;
        }

        /// <summary>
        /// Appends the format's field extension unless the file name part already ends with it. For
        /// example, CSV with "Report" gives "Report.csv.ini", while "Report.csv.ini" is returned
        /// unchanged. Formats not listed return the input as is.
        /// </summary>
        public static string CompleteFieldsFileName(MailFormat mailFormat, string fieldFileName)
        {
            string completedFileName = fieldFileName;
            switch (mailFormat)
            {
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                    if (!Path.GetFileName(fieldFileName).EndsWith(CsvFieldsFileExt))
                    {
                        completedFileName += CsvFieldsFileExt;
                    }
                    break;
                case MailFormat.HTML:
                    if (!Path.GetFileName(fieldFileName).EndsWith(HtmlFieldsFileExt))
                    {
                        completedFileName += HtmlFieldsFileExt;
                    }
                    break;
                case MailFormat.JSON:
                    if (!Path.GetFileName(fieldFileName).EndsWith(JsonFieldsFileExt))
                    {
                        completedFileName += JsonFieldsFileExt;
                    }
                    break;
                case MailFormat.PDF:
                    if (!Path.GetFileName(fieldFileName).EndsWith(PdfFieldsFileExt))
                    {
                        completedFileName += PdfFieldsFileExt;
                    }
                    break;
                case MailFormat.PlainText:
                    if (!Path.GetFileName(fieldFileName).EndsWith(TextFieldsFileExt))
                    {
                        completedFileName += TextFieldsFileExt;
                    }
                    break;
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    if (!Path.GetFileName(fieldFileName).EndsWith(TsvFieldsFileExt))
                    {
                        completedFileName += TsvFieldsFileExt;
                    }
                    break;
                case MailFormat.XML:
                    if (!Path.GetFileName(fieldFileName).EndsWith(XmlFieldsFileExt))
                    {
                        completedFileName += XmlFieldsFileExt;
                    }
                    break;
            }

            return completedFileName;
        }

        /// <summary>
        /// Rebuilds one dictionary from disk. The switch picks the folder and extension, plus two
        /// labels for the "(None)" entry: one used when files are found and one used when none are.
        /// The method then scans the user folder and, for some types, a built-in folder, and
        /// finally replaces the caller's field through ref.
        /// </summary>
        private void _LoadDictionary(ref Dictionary<string, string> dictionary, A4MFileType a4MFileType)
        {
            string folderPath;
            string extension;
            string none;
            string defaultKey;

            switch (a4MFileType)
            {
                case A4MFileType.FilterScript:
                    folderPath = App.UserScriptsFolderPath;
                    extension = FilterScriptFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.ModifierScript:
                    folderPath = App.UserScriptsFolderPath;
                    extension = ModifierScriptFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.OAuthToken:
                    folderPath = App.OAuthTokensFolderPath;
                    extension = OAuthTokenFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.ImapFile:
                    folderPath = App.ImapFilesFolderPath;
                    extension = App.ImapIniExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.CsvFieldsFile:
                    // Field files live in a subfolder of the user templates folder. The built-in
                    // scan below uses the same subfolder name under the built-in templates folder.
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = CsvFieldsFileExt;
                    // For field files, the first entry reads "(Default)" while at least one field
                    // file exists. The final check switches it back to "(None)" when none are
                    // found.
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.HtmlFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = HtmlFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.JsonFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = JsonFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.PdfFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = PdfFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.TextFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = TextFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.TsvFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = TsvFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.XmlFieldsFile:
                    folderPath = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName;
                    extension = XmlFieldsFileExt;
                    none = "(Default)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.StemmingFile:
                    folderPath = App.UserDictionariesFolderPath;
                    extension = StemmingFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.TokenizationFile:
                    // A null folder skips the user-folder scan, so only the built-in folder is
                    // listed for this type.
                    folderPath = null; // only want built-in scripts to load so standard folder isn't needed for scripts
                    extension = TokenizationFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                case A4MFileType.SearchListFile:
                    folderPath = null;
                    extension = SearchListFileExt;
                    none = "(None)";
                    defaultKey = "(None)";
                    break;
                // Any other type, including None, the generic FieldsFile and the provider-specific
                // token types, leaves the caller's dictionary untouched.
                default:
                    // Not currently handled
                    return;
            }

            // None
            dictionary = new Dictionary<string, string> { { "(None)", none } };
            // Holds the display name of the file currently being examined.
            string description = "";

            // Handle content found in the user's application folder
            if (folderPath != null)
            {
                // A missing user folder is created and then left unscanned, since it is empty.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                else
                {
                    try
                    {
                        // An error while listing the folder is swallowed, so the dictionary keeps
                        // whatever was added before the failure.
                        string[] filePaths = Directory.GetFiles(folderPath, "*" + extension);
                        foreach (string filePath in filePaths)
                        {
                            // A name with no recognised extension yields "", and such a file is
                            // skipped. For the OAuth token type, this means a plain ".auth" file
                            // never appears; only the provider-specific suffixes do.
                            description = GetA4MFileNameWithoutExtension(filePath);
                            if (description != "")
                            {
                                string key = Path.GetFileName(filePath);
                                dictionary.Add(key, description);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Handle built-in scripts
            if (a4MFileType == A4MFileType.FilterScript || a4MFileType == A4MFileType.ModifierScript)
            {
                // Built-in scripts
                try
                {
                    // Built-in scripts are added after the user's own. A built-in script whose
                    // display name is already present is skipped, so a user file with the same
                    // name takes its place in the list.
                    string[] filePaths = Directory.GetFiles(App.ScriptsFolderPath, "*" + extension);
                    foreach (string filePath in filePaths)
                    {
                        string fileNameWithoutExtension = GetA4MFileNameWithoutExtension(filePath);
                        description = fileNameWithoutExtension;
                        // Checking the value, not the key, also prevents a duplicate-key exception
                        // from Add when a built-in file has the same file name as a user file.
                        if (description != "" && !dictionary.ContainsValue(description))
                        {
                            string key = Path.GetFileName(filePath);
                            dictionary.Add(key, description);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (a4MFileType == A4MFileType.CsvFieldsFile ||
                a4MFileType == A4MFileType.FreeformFieldsFile ||
                a4MFileType == A4MFileType.HtmlFieldsFile ||
                a4MFileType == A4MFileType.JsonFieldsFile ||
                a4MFileType == A4MFileType.PdfFieldsFile ||
                a4MFileType == A4MFileType.TextFieldsFile ||
                a4MFileType == A4MFileType.TsvFieldsFile ||
                a4MFileType == A4MFileType.XmlFieldsFile)
            {
                // Built-in fields
                try
                {
                    // Built-in field files follow the same rule as scripts: a user file with the
                    // same display name hides the built-in one.
                    string[] filePaths = Directory.GetFiles(App.TemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, "*" + extension);
                    foreach (string filePath in filePaths)
                    {
                        string fileNameWithoutExtension = GetA4MFileNameWithoutExtension(filePath);
                        description = fileNameWithoutExtension;
                        if (description != "" && !dictionary.ContainsValue(description))
                        {
                            string key = Path.GetFileName(filePath);
                            dictionary.Add(key, description);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (a4MFileType == A4MFileType.StemmingFile)
            {
                // Built-in dictionaries
                try
                {
                    // Built-in stemming files are added only when no entry with the same display
                    // name has already been added.
                    string[] filePaths = Directory.GetFiles(App.DictionariesFolderPath, "*" + extension);
                    foreach (string filePath in filePaths)
                    {
                        string fileNameWithoutExtension = GetA4MFileNameWithoutExtension(filePath);
                        description = fileNameWithoutExtension;
                        if (description != "" && !dictionary.ContainsValue(description))
                        {
                            string key = Path.GetFileName(filePath);
                            dictionary.Add(key, description);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (a4MFileType == A4MFileType.TokenizationFile)
            {
                // Built-in scripts
                try
                {
                    // No duplicate check is made here. The user-folder scan never runs for this
                    // type, so the only entries so far are "(None)" and files from this single
                    // folder.
                    string[] filePaths = Directory.GetFiles(App.TokenizationFolderPath, "*" + extension);
                    foreach (string filePath in filePaths)
                    {
                        description = GetA4MFileNameWithoutExtension(filePath);
                        if (description != "")
                        {
                            string key = Path.GetFileName(filePath);
                            dictionary.Add(key, description);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (a4MFileType == A4MFileType.SearchListFile)
            {
                // Built-in search lists
                try
                {
                    // Search lists are also read from the built-in folder only, without a
                    // duplicate-value check.
                    string[] filePaths = Directory.GetFiles(App.SearchListsFolderPath, "*" + extension);
                    foreach (string filePath in filePaths)
                    {
                        description = GetA4MFileNameWithoutExtension(filePath);
                        if (description != "")
                        {
                            string key = Path.GetFileName(filePath);
                            dictionary.Add(key, description);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Revert to default if there are no files
            if (dictionary.Count == 1)
            {
                // Only the "(None)" entry means no file was found anywhere. For field files, this
                // switches its label from "(Default)" back to "(None)".
                dictionary["(None)"] = defaultKey;
            }
        }

        /// <summary>
        /// Returns the bare file name with the matched extension removed, or "" when no known
        /// extension matches. The provider-specific token suffixes are tested before anything else.
        /// The search-list ".txt" suffix is tested last.
        /// </summary>
        public static string GetA4MFileNameWithoutExtension(string filePath)
        {
            string fileNameWithoutExtension = "";

            if (filePath.EndsWith(GoogleOAuthTokenFileExt))
            {
                // Replace removes every occurrence of the extension text in the name, not only the
                // trailing one.
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(GoogleOAuthTokenFileExt, "");
            }
            else if (filePath.EndsWith(MicrosoftOAuthTokenFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(MicrosoftOAuthTokenFileExt, "");
            }
            else if (filePath.EndsWith(App.ImapIniExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(App.ImapIniExt, "");
            }
            else if (filePath.EndsWith(FilterScriptFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(FilterScriptFileExt, "");
            }
            else if (filePath.EndsWith(ModifierScriptFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(ModifierScriptFileExt, "");
            }
            else if (filePath.EndsWith(CsvFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(CsvFieldsFileExt, "");
            }
            else if (filePath.EndsWith(HtmlFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(HtmlFieldsFileExt, "");
            }
            else if (filePath.EndsWith(JsonFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(JsonFieldsFileExt, "");
            }
            else if (filePath.EndsWith(PdfFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(PdfFieldsFileExt, "");
            }
            else if (filePath.EndsWith(TextFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(TextFieldsFileExt, "");
            }
            else if (filePath.EndsWith(TsvFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(TsvFieldsFileExt, "");
            }
            else if (filePath.EndsWith(XmlFieldsFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(XmlFieldsFileExt, "");
            }
            else if (filePath.EndsWith(StemmingFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(StemmingFileExt, "");
            }
            else if (filePath.EndsWith(TokenizationFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(TokenizationFileExt, "");
            }
            else if (filePath.EndsWith(SearchListFileExt))
            {
                fileNameWithoutExtension = Path.GetFileName(filePath).Replace(SearchListFileExt, "");
            }

            return fileNameWithoutExtension;
        }
        /// <summary>
        /// Infers the type from the name's suffix, in the same order as
        /// GetA4MFileNameWithoutExtension. Stemming, tokenization and search-list names are not
        /// recognised here and return None. A plain ".auth" name also returns None.
        /// </summary>
        public A4MFileType GetA4MFileType(string filePath)
        {
            A4MFileType a4MFileType = A4MFileType.None;

            if (filePath.EndsWith(GoogleOAuthTokenFileExt))
            {
                a4MFileType = A4MFileType.GoogleOAuthToken;
            }
            else if (filePath.EndsWith(MicrosoftOAuthTokenFileExt))
            {
                a4MFileType = A4MFileType.MicrosoftOAuthToken;
            }
            else if (filePath.EndsWith(App.ImapIniExt))
            {
                a4MFileType = A4MFileType.ImapFile;
            }
            else if (filePath.EndsWith(FilterScriptFileExt))
            {
                a4MFileType = A4MFileType.FilterScript;
            }
            else if (filePath.EndsWith(ModifierScriptFileExt))
            {
                a4MFileType = A4MFileType.ModifierScript;
            }
            else if (filePath.EndsWith(CsvFieldsFileExt))
            {
                a4MFileType = A4MFileType.CsvFieldsFile;
            }
            else if (filePath.EndsWith(HtmlFieldsFileExt))
            {
                a4MFileType = A4MFileType.HtmlFieldsFile;
            }
            else if (filePath.EndsWith(JsonFieldsFileExt))
            {
                a4MFileType = A4MFileType.JsonFieldsFile;
            }
            else if (filePath.EndsWith(PdfFieldsFileExt))
            {
                a4MFileType = A4MFileType.PdfFieldsFile;
            }
            else if (filePath.EndsWith(TextFieldsFileExt))
            {
                a4MFileType = A4MFileType.TextFieldsFile;
            }
            else if (filePath.EndsWith(TsvFieldsFileExt))
            {
                a4MFileType = A4MFileType.TsvFieldsFile;
            }
            else if (filePath.EndsWith(XmlFieldsFileExt))
            {
                a4MFileType = A4MFileType.XmlFieldsFile;
            }

            return a4MFileType;
        }

        /// <summary>
        /// Checks whether a file fits a wanted type. Stemming and tokenization also accept a ".txt"
        /// file. Any type not listed, such as None or the generic OAuthToken, gives false.
        /// </summary>
        public bool IsFileCompatibleWithA4MFileType(string filePath, A4MFileType a4MFileType)
        {
            bool success = false;

            switch (a4MFileType)
            {
                case A4MFileType.GoogleOAuthToken:
                    success = filePath.EndsWith(GoogleOAuthTokenFileExt);
                    break;
                case A4MFileType.MicrosoftOAuthToken:
                    success = filePath.EndsWith(MicrosoftOAuthTokenFileExt);
                    break;
                case A4MFileType.ImapFile:
                    success = filePath.EndsWith(App.ImapIniExt);
                    break;
                case A4MFileType.FilterScript:
                    success = filePath.EndsWith(FilterScriptFileExt);
                    break;
                case A4MFileType.ModifierScript:
                    success = filePath.EndsWith(ModifierScriptFileExt);
                    break;
                case A4MFileType.CsvFieldsFile:
                    success = filePath.EndsWith(CsvFieldsFileExt);
                    break;
                case A4MFileType.HtmlFieldsFile:
                    success = filePath.EndsWith(HtmlFieldsFileExt);
                    break;
                case A4MFileType.JsonFieldsFile:
                    success = filePath.EndsWith(JsonFieldsFileExt);
                    break;
                case A4MFileType.PdfFieldsFile:
                    success = filePath.EndsWith(PdfFieldsFileExt);
                    break;
                case A4MFileType.TextFieldsFile:
                    success = filePath.EndsWith(TextFieldsFileExt);
                    break;
                case A4MFileType.TsvFieldsFile:
                    success = filePath.EndsWith(TsvFieldsFileExt);
                    break;
                case A4MFileType.XmlFieldsFile:
                    success = filePath.EndsWith(XmlFieldsFileExt);
                    break;
                case A4MFileType.StemmingFile:
                    success = (filePath.EndsWith(StemmingFileExt) || filePath.EndsWith(".txt"));
                    break;
                case A4MFileType.TokenizationFile:
                    success = (filePath.EndsWith(TokenizationFileExt) || filePath.EndsWith(".txt"));
                    break;
                case A4MFileType.SearchListFile:
                    success = filePath.EndsWith(SearchListFileExt);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Returns the field-file extension for a mail format, or null for any format that has no
        /// field file.
        /// </summary>
        public string GetA4MFieldsFileExt(MailFormat mailFormat)
        {
            string ext = null;
            switch (mailFormat)
            {
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                    ext = CsvFieldsFileExt;
                    break;
                case MailFormat.HTML:
                    ext = HtmlFieldsFileExt;
                    break;
                case MailFormat.JSON:
                    ext = JsonFieldsFileExt;
                    break;
                case MailFormat.PDF:
                    ext = PdfFieldsFileExt;
                    break;
                case MailFormat.PlainText:
                    ext = TextFieldsFileExt;
                    break;
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    ext = TsvFieldsFileExt;
                    break;
                case MailFormat.XML:
                    ext = XmlFieldsFileExt;
                    break;
            }

            return ext;
        }

        // Property change notification
        public Dictionary<string, string> SourceOAuthTokenFileDictionary
        {
            get
            {
                return _sourceOAuthTokenFileDictionary;
            }
            set
            {
                if (_sourceOAuthTokenFileDictionary != value)
                {
                    _sourceOAuthTokenFileDictionary = value;
                    NotifyPropertyChanged(nameof(SourceOAuthTokenFileDictionary));
                }
            }
        }
        public Dictionary<string, string> TargetOAuthTokenFileDictionary
        {
            get
            {
                return _targetOAuthTokenFileDictionary;
            }
            set
            {
                if (_targetOAuthTokenFileDictionary != value)
                {
                    _targetOAuthTokenFileDictionary = value;
                    NotifyPropertyChanged(nameof(TargetOAuthTokenFileDictionary));
                }
            }
        }
        public Dictionary<string, string> SourceImapFileDictionary
        {
            get
            {
                return _sourceImapFileDictionary;
            }
            set
            {
                if (_sourceImapFileDictionary != value)
                {
                    _sourceImapFileDictionary = value;
                    NotifyPropertyChanged(nameof(SourceImapFileDictionary));
                }
            }
        }
        public Dictionary<string, string> TargetImapFileDictionary
        {
            get
            {
                return _targetImapFileDictionary;
            }
            set
            {
                if (_targetImapFileDictionary != value)
                {
                    _targetImapFileDictionary = value;
                    NotifyPropertyChanged(nameof(TargetImapFileDictionary));
                }
            }
        }
        public Dictionary<string, string> FilterScriptDictionary
        {
            get
            {
                return _filterScriptDictionary;
            }
            set
            {
                if (_filterScriptDictionary != value)
                {
                    _filterScriptDictionary = value;
                    NotifyPropertyChanged(nameof(FilterScriptDictionary));
                }
            }
        }
        public Dictionary<string, string> ModifierScriptDictionary
        {
            get
            {
                return _modifierScriptDictionary;
            }
            set
            {
                if (_modifierScriptDictionary != value)
                {
                    _modifierScriptDictionary = value;
                    NotifyPropertyChanged(nameof(ModifierScriptDictionary));
                }
            }
        }
        /// <summary>
        /// Also set directly by UpdateFieldsFileDictionary, which passes through null. Bindings can
        /// briefly see a null value there.
        /// </summary>
        public Dictionary<string, string> FieldsFileDictionary
        {
            get
            {
                return _fieldsFileDictionary;
            }
            set
            {
                if (_fieldsFileDictionary != value)
                {
                    _fieldsFileDictionary = value;
                    NotifyPropertyChanged(nameof(FieldsFileDictionary));
                }
            }
        }
        public Dictionary<string, string> StemmingFileDictionary
        {
            get
            {
                return _stemmingFileDictionary;
            }
            set
            {
                if (_stemmingFileDictionary != value)
                {
                    _stemmingFileDictionary = value;
                    NotifyPropertyChanged(nameof(StemmingFileDictionary));
                }
            }
        }
        public Dictionary<string, string> TokenizationFileDictionary
        {
            get
            {
                return _tokenizationFileDictionary;
            }
            set
            {
                if (_tokenizationFileDictionary != value)
                {
                    _tokenizationFileDictionary = value;
                    NotifyPropertyChanged(nameof(TokenizationFileDictionary));
                }
            }
        }
        public Dictionary<string, string> SearchListFileDictionary
        {
            get
            {
                return _searchListFileDictionary;
            }
            set
            {
                if (_searchListFileDictionary != value)
                {
                    _searchListFileDictionary = value;
                    NotifyPropertyChanged(nameof(SearchListFileDictionary));
                }
            }
        }
        /// <summary>
        /// Keys are file names with their extension, for example "Report.csv.ini".
        /// </summary>
        public bool FieldsFileDictionaryContainsKey(string key)
        {
            return FieldsFileDictionary.ContainsKey(key);
        }
        /// <summary>
        /// Values are display names without the extension, for example "Report". Only the format
        /// most recently loaded into the shared fields dictionary is searched.
        /// </summary>
        public bool FieldsFileDictionaryContainsValue(string value)
        {
            return FieldsFileDictionary.ContainsValue(value);
        }
    }
}
