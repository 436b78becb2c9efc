/*
 * Request payloads for the helper console process. The base class carries the command name, and
 * each derived class adds the fields that one request needs. A caller fills an instance, sets
 * Command to a name such as those in A4MCommandValues, and NetJsonWriter turns it into the single
 * line written to the helper's standard input. For example, Quit sends a bare A4MCommand and the
 * update check sends A4MCommandCheckAppUpdate.
 */
using System.Text.Json.Serialization;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Requests to the helper console, each written by NetJsonWriter as one JSON line. A request
    /// with no data beyond its name uses A4MCommand itself.
    /// </summary>
    public class A4MCommand
    {
        /// <summary>
        /// An order below the default of zero puts Command ahead of every derived property, so each
        /// serialized request starts with its name, e.g.
        /// {"Command":"CheckAppUpdate","GuiVersion":...}.
        /// </summary>
        [JsonPropertyOrder(-1)]
        public string Command { get; set; }
    }

    public class A4MCommandClearCache : A4MCommand
    {
        public string Cache { get; set; }
        public string Location { get; set; }
    }

    public class A4MCommandImportStemmingFile : A4MCommand
    {
        public string Source { get; set; }
    }

    public class A4MCommandImportKey : A4MCommand
    {
        public string Source { get; set; }
    }

    public class A4MCommandGetConfigInfo : A4MCommand
    {
        public string License { get; set; }
    }

    public class A4MCommandSetLicense : A4MCommand
    {
        public string ActivationCode { get; set; }
        public string ActivationPassword { get; set; }
        public string PasswordEmail { get; set; }
    }

    public class A4MCommandGetProxy : A4MCommand
    {
        public string ProxyType { get; set; }
    }

    /// <summary>
    /// SetProxy and CheckProxy.
    /// </summary>
    public class A4MCommandProxy : A4MCommand
    {
        public string ProxyType { get; set; }
        public bool Enabled { get; set; }
        public bool UseRegistry { get; set; }
        public string Server { get; set; }
        /// <summary>
        /// Nullable, so null marks a request with no port given, which stays distinct from an
        /// explicit port 0.
        /// </summary>
        public int? Port { get; set; }
        public string Protocol { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class A4MCommandGetAppNews : A4MCommand
    {
        public string GuiVersion { get; set; }
    }

    public class A4MCommandCheckAppUpdate : A4MCommand
    {
        /// <summary>
        /// The update check fills this with the FileVersion of the running GUI executable, read
        /// from App.A4M5GuiExeName.
        /// </summary>
        public string GuiVersion { get; set; }
    }

    /// <summary>
    /// StringEncrypt and StringDecrypt.
    /// </summary>
    public class A4MCommandStringEncryptDecrypt : A4MCommand
    {
        /// <summary>
        /// One shape serves both StringEncrypt and StringDecrypt; the Command set on the instance
        /// decides which conversion the helper applies to Value.
        /// </summary>
        public string Password { get; set; }
        public string Value { get; set; }
    }

    public class A4MCommandGetImapConfig : A4MCommand
    {
        public string EmailAddress { get; set; }
    }

    public class A4MCommandCheckFilterScript : A4MCommand
    {
        public string Type { get; set; }
        public string Query { get; set; }
    }

    public class A4MGetDateRangeScript : A4MCommand
    {
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string SourceFormat { get; set; }
    }

    public class GetEmailFieldList : A4MCommand
    {
        public string Format { get; set; }
    }

    public class GetExitCodeMessage : A4MCommand
    {
        public int ExitCode { get; set; }
    }

    public class A4MCommandGetStorePath : A4MCommand
    {
        public string Format { get; set; }
        public string Location { get; set; }
    }

    public class A4MCommandSetCacheTempRoot : A4MCommand
    {
        public string CacheFolder { get; set; }
        public string TempFolder { get; set; }
    }

    public class A4MCommandGetHardwareSig : A4MCommand
    {
        public string Type { get; set; }
        public string Drive { get; set; }
    }

    public class A4MCommandGetFileEncoding : A4MCommand
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// Criteria carries the delegate address, IMAP namespace, MAPI store or PST password;
    /// Position is "source" or "target".
    /// </summary>
    public class A4MGetFolderTree : A4MCommand
    {
        public string ProjectFolder { get; set; }
        public string SessionName { get; set; }
        public string Format { get; set; }
        public string Location { get; set; }
        public string Criteria { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// These flags default to false, so a request built without setting them leaves each of
        /// these options off.
        /// </summary>
        public bool IncludeEmptyFolders { get; set; }
        public bool IncludeHiddenFolders { get; set; }
        public bool PreserveSourcePst { get; set; }
        public bool MapiOpenRemoteStore { get; set; }
        public bool ProcessOnlyEmails { get; set; }
        public bool IncludeItemCount { get; set; }
    }

    public class A4MCommandGetMapiStores : A4MCommand
    {
        public string Profile { get; set; }
    }

    /// <summary>
    /// Location is the IMAP account file.
    /// </summary>
    public class A4MCommandGetNamespace : A4MCommand
    {
        public string Location { get; set; }
    }
}
