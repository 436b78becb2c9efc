/*
 * Declares the shared value types of the view model. Most are plain enums for project-open errors,
 * settings tabs, size limits, page layout, connection security, message-box choices, mail formats,
 * file and folder naming, session state, size units and line kinds. ProgressData is a struct that
 * carries one snapshot of session counters. Only MessageBoxDefaultButton sets explicit values. In
 * every other enum, each member's number is its position counting from zero, and default(T) is the
 * first member.
 */
using System;

namespace Aid4Mail5.ViewModel
{
    public enum OpenProjectError
    {
        None,
        ProjectFileNotFound,
        InvalidProject
    }
    public enum SettingsPageTabs
    {
        Settings,
        Progress,
        ProgressLog,
        ErrorLog
    }
    /// <summary>
    /// Size labels start with an underscore because an identifier cannot begin with a digit. Values
    /// run NoLimit = 0, BasedOnRegistry = 1, _250M = 2, and so on up to _500G = 12, so inserting a
    /// member shifts the number of every member after it.
    /// </summary>
    public enum LimitPstFileSize
    {
        NoLimit,
        BasedOnRegistry,
        _250M,
        _500M,
        _1G,
        _2G,
        _5G,
        _10G,
        _20G,
        _50G,
        _100G,
        _250G,
        _500G
    }
    public enum StopMode
    {
        Orderly,
        Fast,
        Immediate
    }
    /// <summary>
    /// NoLimit comes last here (value 5), while in LimitPstFileSize it is 0. An ordinal test such
    /// as value &gt; _32M therefore also matches NoLimit.
    /// </summary>
    public enum MaxSearchSize
    {
        _64K,
        _1M,
        _10M,
        _32M,
        _64M,
        NoLimit
    }
    /// <summary>
    /// The values are _0K = 0 through _256K = 7, with NoLimit last at 8, so the same ordinal
    /// caution applies as in MaxSearchSize.
    /// </summary>
    public enum MinImageSize
    {
        _0K,
        _2K,
        _4K,
        _8K,
        _32K,
        _64K,
        _128K,
        _256K,
        NoLimit
    }
    public enum PaperSize
    {
        A4,
		Folio,
        Legal,
        Letter
    }
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    public enum PageMargins
    {
        None,
        Normal,
        Narrow,
        Moderate,
        Wide
    }

    public enum PdfFileStandard
    {
        Full,
        PDF_A,
        PDF_X
    }

    public enum ProxyType
    {
        HTTP,
        IMAP
    }
    public enum SSL
    {
        None,
        Auto,
        StartTLS,
        SSL_TLS,
        OAUTH2
    }
    /// <summary>
    /// These values equal the Win32 MB_DEFBUTTON1 to MB_DEFBUTTON3 flags (0, 0x100, 0x200), so they
    /// can be OR-ed into a MessageBox style word.
    /// </summary>
    public enum MessageBoxDefaultButton
    {
        Button1 = 0x0,
        Button2 = 0x100,
        Button3 = 0x200
    }
    public enum MessageBoxDlgButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
    public enum MessageBoxDlgResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }
    /// <summary>
    /// Because this is a struct, assignment copies every field. In default(ProgressData) the
    /// numbers are 0, the strings are null and SessionStatus is NotReady, its zero member.
    /// SecondsRemaining is held as text while ElapsedTime is an int.
    /// </summary>
    public struct ProgressData
    {
        public int TotalItems;
        public long SourceSize;
        public int PercentProcessed;
        public long BytesProcessed;
        public string ItemName;
        public double ItemsPerSecond;
        public int ItemsProcessed;
        public int ItemsCompleted;
        public int ItemsSkipped;
        public int ItemsFailed;
        public string FolderName;
        public long FolderSize;
        public int FolderItems;
        public int FolderProcessed;
        public int FolderPercent;
        public long FolderBytesProcessed;
        public int FoldersProcessed;
        public int FoldersCompleted;
        public int FoldersFailed;
        public int FoldersSkipped;
        public int FoldersSkippedFilter;
        public int FoldersSkippedIncremental;
        public int FoldersSkippedInvalid;
        public int FoldersSkippedUnprocessed;
        public int ItemsSkippedFilter;
        public int ItemsSkippedIncremental;
        public int ItemsSkippedInvalid;
        public int ItemsSkippedUnprocessed;
        public int SkippedUnprocessed;
        public int ErrorSource;
        public int ErrorTarget;
        public int ErrorOther;
        public int ElapsedTime;
        public string SecondsRemaining;
        public double BytesPerSecond;
        public string MailStoreName;
        public SessionStatus SessionStatus;
    }
    /// <summary>
    /// None = 0 makes default(MailFormat) None. Counting on from there, Yahoo is 37 and HEADER_1 to
    /// HEADER_5 take 38 to 42.
    /// </summary>
    public enum MailFormat
    {
		None,
        Aid4Mail,
        AOL,
		CSV,
		CsvExcel,
        DBX,
        DiskImage,
        EML,
		EMLX,
		FreeForm,
        Gmail,
		GoogleVault,
        HTML,
        IMAP,
        JSON,
		Maildir,
		MAPI,
		MapiMsg,
		MapiPst,
        Mbox,
        Microsoft365,
		Mimecast,
        Msg,
        OLM,
        OST,
        OtherFormat,
        Outlook365,
        PDF,
        PlainText,
		Proofpoint,
        PST,
		SeaMonkey,
        Takeout,
        Thunderbird,
        TSV,
        TsvExcel,
        XML,
        Yahoo,
        HEADER_1,
        HEADER_2,
        HEADER_3,
        HEADER_4,
        HEADER_5
    }
    public enum TokenizationMode
    {
        On,
        Off
    }
    public enum TargetFileNameFormat
    {
        MatchSource,
        MD5,
        SHA1,
        FNV1a,
        NativeUID,
        TargetFolder,
        Template
    }
    public enum TargetFolderPathFormat
    {
        Flat,
        FirstLevel,
        MirrorSource,
        SingleFile,
        Template,
        XFolder
    }
    /// <summary>
    /// There are fifteen members, valued 0 (NotReady) to 14 (Unsaved), so a new status placed
    /// before Unsaved renumbers it.
    /// </summary>
    public enum SessionStatus
    {
        NotReady, Error, Ready,
        Waiting, Initializing, Processing, Paused, Stopping, Stopped, Successful, FailedAtStart, Failed, CompletedWithIssues, Aborted, Unsaved
    }
    /// <summary>
    /// Each member's ordinal is the power index of its unit: Byte 0, KB 1, MB 2, and so on to YB 8.
    /// </summary>
    public enum SizeUnit
    {
        Byte,
        KB,
        MB,
        GB,
        TB,
        PB,
        EB,
        ZB,
        YB
    }
    /// <summary>
    /// NONE = 0, so an unset LINE_TYPE reads as NONE rather than UNDEFINED.
    /// </summary>
    public enum LINE_TYPE
    {
        NONE,
        BLANK,
        COMMENT,
        END,
        KEY,
        PAIR,
        SECTION,
        SKIP,
        UNDEFINED,
        VALUE
    }
}
