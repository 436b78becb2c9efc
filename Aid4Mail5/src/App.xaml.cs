using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Aid4Mail5
{
    /// <summary>
    /// Application start. Holds the names, paths and flags that the whole front end reads. Installed
    /// files (engines, stock scripts, templates, dictionaries) sit beside the executable; user files
    /// go under the user's Documents folder and settings under the roaming application data folder.
    /// Run from a removable drive (OnUsbKey), everything stays beside the executable.
    /// </summary>
    public partial class App : Application
    {
        public const string Aid4Mail = "Aid4Mail";
        public const string Aid4MailWebsite = "https://www.aid4mail.com";

        public const string CurrentVersionA4MIni = "1.2";
        public const string CurrentVersionGuiIni = "1.0";
        public const string CurrentVersionSessionIni = "1.0";
        public const string CurrentAuthGoogleIni = "1.0";

        public const string A4MKey = "A4M.key";
        public const string A4MKeyFull = "A4MFull.key";
        public const string A4MTmpKey = "A4M.key.tmp";
        public const string A4MTmpKeyFull = "A4MFull.key.tmp";
        public const string A4MDefaultProjectName = "Default Project";
        public const string A4MProjectIniName = "Project.ini";

        public const string FieldsFolderName = "Fields";
        public const string FreeformFolderName = "Freeform";
        public const string MailboxFolderName = "Mailbox";
        public const string DefaultMboxExt = ".mbox";
        public const string ImapIniExt = ".imap.ini";
        public const string ImapAuthExt = ".auth";
        public const string SettingsIniExt = ".ini";
        // Replaces '*' (not allowed in a file name) in the settings path of a duplicated session
        public const string SpecialDuplicateChar = "¤";

        public const int MaxRecentProjects = 10;
        public const string DefaultSessionsWidth = "1*";
        public const string DefaultSettingsWidth = "3*";

        public static readonly string AppExeFolderPath = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        public static readonly bool OnUsbKey = _IsOnRemovableDrive(AppExeFolderPath);

        public static readonly string A4M32ExeName = Path.Combine(AppExeFolderPath, "A4M32.exe");
        public static readonly string A4M64ExeName = Path.Combine(AppExeFolderPath, "A4M64.exe");
        public static readonly string A4MAuthenticatorExeName = Path.Combine(AppExeFolderPath, "A4MAuthenticator.exe");
        public static readonly string A4M5GuiExeName = Environment.ProcessPath ?? Path.Combine(AppExeFolderPath, "Aid4Mail5.exe");

        static readonly string _userRoot = OnUsbKey ? AppExeFolderPath
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Aid4Mail);

        public static readonly string DocumentsFolderPath = OnUsbKey ? AppExeFolderPath : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static readonly string DownloadsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        public static readonly string AppConfigFolderPath = OnUsbKey ? Path.Combine(AppExeFolderPath, "Config")
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Aid4Mail);
        public static readonly string CacheFolderPath = OnUsbKey ? Path.Combine(AppExeFolderPath, "Cache")
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Aid4Mail, "Cache");

        public static readonly string A4MIniPath = Path.Combine(AppConfigFolderPath, "A4M.ini");
        public static readonly string GuiIniPath = Path.Combine(AppConfigFolderPath, "Gui.ini");
        public static readonly string AuthGoogleIniPath = Path.Combine(AppConfigFolderPath, "AuthGoogle.ini");
        public static readonly string OAuthTokensFolderPath = Path.Combine(AppConfigFolderPath, "OAuthTokens");

        public static readonly string ProjectsFolderPath = Path.Combine(_userRoot, "Projects");
        public static readonly string ImapFilesFolderPath = Path.Combine(_userRoot, "IMAP");
        public static readonly string UserScriptsFolderPath = Path.Combine(_userRoot, "Scripts");
        public static readonly string UserTemplatesFolderPath = Path.Combine(_userRoot, "Templates");
        public static readonly string UserDictionariesFolderPath = Path.Combine(_userRoot, "Dictionaries");
        public static readonly string TokenizationFolderPath = Path.Combine(_userRoot, "Tokenization");
        public static readonly string SearchListsFolderPath = Path.Combine(_userRoot, "SearchLists");

        public static readonly string ScriptsFolderPath = Path.Combine(AppExeFolderPath, "Scripts");
        public static readonly string TemplatesFolderPath = Path.Combine(AppExeFolderPath, "Templates");
        public static readonly string DictionariesFolderPath = Path.Combine(AppExeFolderPath, "Dictionaries");

        public static string CurrentProjectsFolderPath { get; set; } = ProjectsFolderPath;

        static readonly string _outlookBitness = _GetOutlookBitness();
        public static readonly bool IsOutlookInstalled = _outlookBitness != null;
        public static readonly bool IsOutlook64Installed = _outlookBitness == "x64";
        public static bool IsGuiSectionExistsIntoA4MIniFile { get; private set; }
        public static bool HasRestarted { get; set; }
        public static bool IsInitialized { get; set; }
        public static bool IsClosed { get; set; }

        public static LocalizedStrings Localized { get; } = new LocalizedStrings();

        /// <summary>
        /// Texts of the user interface by id, from Resources/Strings.resx; null for an unknown id.
        /// </summary>
        public class LocalizedStrings
        {
            readonly ResourceManager _resourceManager = new ResourceManager("Aid4Mail5.Resources.Strings", typeof(App).Assembly);

            public string this[string key] => _resourceManager.GetString(key);
        }

        /// <summary>
        /// Lets the dispatcher process every pending operation, so the screen updates during a long
        /// call on the UI thread.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            foreach (string folder in new[] { AppConfigFolderPath, CacheFolderPath, OAuthTokensFolderPath, ProjectsFolderPath, ImapFilesFolderPath,
                UserScriptsFolderPath, Path.Combine(UserTemplatesFolderPath, FieldsFolderName), Path.Combine(UserTemplatesFolderPath, FreeformFolderName),
                UserDictionariesFolderPath, TokenizationFolderPath, SearchListsFolderPath })
            {
                try { Directory.CreateDirectory(folder); }
                catch (Exception) { }
            }

            // Older versions kept the GUI settings in a [GUI] section of A4M.ini instead of Gui.ini
            IsGuiSectionExistsIntoA4MIniFile = File.Exists(A4MIniPath)
                && File.ReadLines(A4MIniPath).Any(l => l.Trim().Equals("[GUI]", StringComparison.OrdinalIgnoreCase));

            // The main window's start hands the settings to the engine and reads the Google
            // credentials through it, so the query console is started before the window opens
            Model.A4MQueryConsoleModel.Get(false).Run();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            IsClosed = true;
        }

        private static bool _IsOnRemovableDrive(string path)
        {
            try { return new DriveInfo(Path.GetPathRoot(path)).DriveType == DriveType.Removable; }
            catch (Exception) { return false; }
        }

        // "x86" or "x64" for the installed Outlook (Office 2010 and later), null when there is none
        private static string _GetOutlookBitness()
        {
            try
            {
                if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE") == null)
                    return null;
                foreach (string version in new[] { "16.0", "15.0", "14.0" })
                {
                    using RegistryKey key = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Microsoft\Office\{version}\Outlook");
                    if (key?.GetValue("Bitness") is string bitness)
                        return bitness;
                }
                return "x86";
            }
            catch (Exception) { return null; }
        }
    }
}
