using System.Collections.Generic;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Replies of the helper console, each filled from one JSON line by NetJsonReader. Every reply
    /// carries its request's Command; ErrorCode 0 means success, otherwise ErrorMsg tells why.
    /// </summary>
    public class QueryArgs
    {
        public string Command { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// A reply whose Result is one string.
    /// </summary>
    public class StandardStringArgs : QueryArgs
    {
        public string Result { get; set; }
    }

    public class SessionUIDArgs : StandardStringArgs { }
    public class SharedPasswordArgs : StandardStringArgs { }
    public class StringEncryptDecryptArgs : StandardStringArgs { }
    public class GetDateRangeScriptArgs : StandardStringArgs { }
    public class HardwareSigArgs : StandardStringArgs { }
    public class GetStorePathArgs : StandardStringArgs { }

    /// <summary>
    /// GetLicense, SetLicense and ImportKey. Result holds the licence bits read by
    /// A4MLicense.LoadLicenseInfo.
    /// </summary>
    public class LicenseArgs : QueryArgs
    {
        public int Result { get; set; }
        public string ActivationCode { get; set; }
        public string Licensee { get; set; }
        public string DateEnd { get; set; }
    }

    public class GetImapConfigArgs : QueryArgs
    {
        public string EmailAddress { get; set; }
        public string UserName { get; set; }
        public string ServerHost { get; set; }
        public int ServerPort { get; set; }
    }

    /// <summary>
    /// GetProxy, SetProxy and CheckProxy; GetProxy fills Result.
    /// </summary>
    public class ProxyArgs : QueryArgs
    {
        public A4MCommandProxy Result { get; set; }
    }

    public class GetEmailFieldListArgs : QueryArgs
    {
        public FieldList Result { get; set; }
        public class FieldList
        {
            public List<string> Fields { get; set; }
        }
    }

    /// <summary>
    /// Folders come parents first; Name is the tab-separated folder path, and the entry named
    /// "[ROOT]" carries the size of the store itself.
    /// </summary>
    public class GetFolderTreeArgs : QueryArgs
    {
        public FolderTree Result { get; set; }
        public class FolderTree
        {
            public List<Folder> Folders { get; set; }
        }
        public class Folder
        {
            public string Name { get; set; }
            public int Size { get; set; }
            public int Flags { get; set; }
        }
    }

    public class GetMapiProfilesArgs : QueryArgs
    {
        public ProfileList Result { get; set; }
        public class ProfileList
        {
            public List<string> Profiles { get; set; }
        }
    }

    public class GetMapiStoresArgs : QueryArgs
    {
        public StoreList Result { get; set; }
        public class StoreList
        {
            public List<string> Stores { get; set; }
        }
    }

    public class GetNamespaceArgs : QueryArgs
    {
        public NamespaceList Result { get; set; }
        public class NamespaceList
        {
            public List<string> Namespaces { get; set; }
        }
    }

    /// <summary>
    /// DownloadType is update, upgrade, slipstream, same or unknown; the links are relative to
    /// the product website.
    /// </summary>
    public class CheckAppUpdateArgs : QueryArgs
    {
        public AppUpdate Result { get; set; }
        public class AppUpdate
        {
            public string DownloadType { get; set; }
            public int? VersionLatest { get; set; }
            public string VersionLatestName { get; set; }
            public string DownloadLink { get; set; }
            public string WhatsNewLink { get; set; }
        }
    }

    public class GetAppNewsArgs : QueryArgs
    {
        public List<NewsItem> Result { get; set; }
    }
    public class GetConfigPathArgs : QueryArgs { }
    public class GetOutlookInfoArgs : QueryArgs
    {
        public OutlookInfo Result { get; set; }
        public class OutlookInfo
        {
            public string Location { get; set; }
            public string Version { get; set; }
            public string Bitness { get; set; }
            public string PstMaxSize { get; set; }
        }
    }
    public class GetWindowsInfoArgs : QueryArgs { }
    public class GetOutlookSetupArgs : QueryArgs { }
    public class SetCacheTempRootArgs : QueryArgs { }
    public class GetFileEncodingArgs : QueryArgs { }
    public class FilterScriptArgs : QueryArgs { }
}
