/*
 * Answers, for each MailFormat value, which locations, file-naming rules and UI options apply, and
 * maps each format to a display label, a console format name and a file-dialog filter. Every
 * member is static and the class keeps no state; only AcceptsExtendedDuplicatePatternForFiles also
 * reads live keyboard input. Many predicates take a source flag that narrows the answer for the
 * target side. Several take hasOutlookOption, which moves Msg and PST onto their Mapi variants,
 * the same switch IsMapiFormat and ConvertMailFormatToConsoleMailFormat apply. Related lists
 * overlap, so changing one predicate may need matching changes in its partners.
 */
using Aid4Mail5.Model;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Each method tests the enum value against a fixed list, so any format missing from a list,
    /// including None and any value added to the enum later, gets false from the positive
    /// predicates. HasSizeInfo is the exception, because it negates its list.
    /// </summary>
    class MailFormatHelper
    {
        /// <summary>
        /// True when a location can be given for the format, with source defaulting to true.
        /// MapiPst, OLM, OST and PST qualify only on the source side, so
        /// AcceptsLocation(MailFormat.PST, false) is false while AcceptsLocation(MailFormat.PST) is
        /// true. IMAP and MAPI accept a location but never need one, because NeedsLocation leaves
        /// them out. Gmail, Microsoft365, AOL, Yahoo, JSON and None return false on both sides.
        /// </summary>
        public static bool AcceptsLocation(MailFormat mailFormat, bool source = true)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.IMAP ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MAPI ||
                    mailFormat == MailFormat.MapiMsg ||
                    (mailFormat == MailFormat.MapiPst && source) ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.Msg ||
                    (mailFormat == MailFormat.OLM && source) ||
                    (mailFormat == MailFormat.OST && source) ||
                    mailFormat == MailFormat.OtherFormat ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.Proofpoint ||
                    (mailFormat == MailFormat.PST && source) ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// Target-side local check with no source flag, in which MapiPst, OLM, OST and PST are
        /// accepted unconditionally and IMAP and MAPI are left out. Its list currently matches
        /// HasLocalLocation exactly, but the two are separate lists, so an edit to one does not
        /// carry over to the other.
        /// </summary>
        public static bool AcceptsLocalTargetLocation(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.OtherFormat ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.Proofpoint ||
                    mailFormat == MailFormat.PST ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// Stricter than AcceptsLocation. DiskImage and OtherFormat need a location only as a
        /// source, although AcceptsLocation takes one for them on both sides, so on the target side
        /// a location is optional for them. IMAP and MAPI never need one. With source false,
        /// MapiPst, OLM, OST and PST drop out as well, matching AcceptsLocation for those four.
        /// </summary>
        public static bool NeedsLocation(MailFormat mailFormat, bool source = true)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.DBX ||
                    (mailFormat == MailFormat.DiskImage && source) ||
                    mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MapiMsg ||
                    (mailFormat == MailFormat.MapiPst && source) ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.Msg ||
                    (mailFormat == MailFormat.OLM && source) ||
                    (mailFormat == MailFormat.OST && source) ||
                    (mailFormat == MailFormat.OtherFormat && source) ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.Proofpoint ||
                    (mailFormat == MailFormat.PST && source) ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// Only Gmail and Microsoft365 need a token file. AOL and Yahoo, which GetImapMailSubFormat
        /// can return, get false here.
        /// </summary>
        public static bool NeedsOAuthTokenFile(MailFormat mailFormat)
        {
            return mailFormat == MailFormat.Gmail || mailFormat == MailFormat.Microsoft365;
        }

        /// <summary>
        /// True for IMAP alone. An account that GetImapMailSubFormat maps to AOL, Gmail or Yahoo
        /// therefore no longer reports needing this file.
        /// </summary>
        public static bool NeedsImapFile(MailFormat mailFormat)
        {
            return mailFormat == MailFormat.IMAP;
        }

        /// <summary>
        /// Covers the tabular and document outputs, and is the only predicate in the class that
        /// includes JSON. JSON appears in no location predicate.
        /// </summary>
        public static bool NeedsFieldsFileName(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.JSON ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// Only MAPI has a mail store. MapiMsg and MapiPst, although IsMapiFormat counts them,
        /// return false.
        /// </summary>
        public static bool HasMailStore(MailFormat mailFormat)
        {
            return mailFormat == MailFormat.MAPI;
        }

        /// <summary>
        /// Starts from a fixed default name and replaces it with the enum's own name for the five
        /// online or IMAP-based formats. Every file-based format keeps the default.
        /// </summary>
        public static string FormatDateRangeScript(MailFormat mailFormat)
        {
            var result = "Aid4Mail";

            switch (mailFormat)
            {
                case MailFormat.AOL:
                case MailFormat.Gmail:
                case MailFormat.IMAP:
                case MailFormat.Microsoft365:
                case MailFormat.Yahoo:
                    // Enum.ToString yields the member name, so MailFormat.Microsoft365 produces
                    // "Microsoft365" with no space, unlike the label from GetMailShortFormat.
                    result = mailFormat.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Guesses a more specific provider format from an account address and falls back to IMAP.
        /// The account must not be null, because ToLower would throw a NullReferenceException.
        /// </summary>
        public static MailFormat GetImapMailSubFormat(string account)
        {
            var result = MailFormat.IMAP;

            account = account.ToLower();

            if (account.Contains("@aol."))
            {
                result = MailFormat.AOL;
            }
            else if (account.Contains("@gmail."))
            {
                result = MailFormat.Gmail;
            }
            else if (account.Contains("@yahoo."))
            {
                result = MailFormat.Yahoo;
            }

            return result;
        }

        /// <summary>
        /// Its list is exactly the union of AcceptsDuplicatePatternForFiles and
        /// AcceptsDuplicatePatternForSubfolders. GoogleVault, Mimecast, Proofpoint and Takeout are
        /// in both of those, and PST is in none of the three, so adding a format to either sub-list
        /// needs the same addition here to stay aligned.
        /// </summary>
        public static bool AcceptsDuplicatePattern(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.OtherFormat ||
                    mailFormat == MailFormat.Proofpoint ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird);
        }

        /// <summary>
        /// Covers the container-style inputs, where duplicates are matched per file. MapiPst is
        /// listed and PST is not, so the Outlook option changes the result for a PST source.
        /// </summary>
        public static bool AcceptsDuplicatePatternForFiles(MailFormat mailFormat)
        {
            return (
                mailFormat == MailFormat.GoogleVault ||
                mailFormat == MailFormat.MapiPst ||
                mailFormat == MailFormat.Mimecast ||
                mailFormat == MailFormat.OLM ||
                mailFormat == MailFormat.OST ||
                mailFormat == MailFormat.Proofpoint ||
                mailFormat == MailFormat.Takeout
                );
        }

        /// <summary>
        /// Depends on the live keyboard, so it is true only for Mbox and only while the left Ctrl
        /// key is held at the moment of the call. The right Ctrl key does not count. The same
        /// format can give different answers on successive calls, and the System.Windows.Input
        /// keyboard query ties the call to the WPF input system.
        /// </summary>
        public static bool AcceptsExtendedDuplicatePatternForFiles(MailFormat mailFormat)
        {
            return (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) &&
                    mailFormat == MailFormat.Mbox);
        }

        /// <summary>
        /// Covers formats stored as folders of items. MapiPst, OLM and OST are absent, so those get
        /// duplicate patterns only through the per-file list.
        /// </summary>
        public static bool AcceptsDuplicatePatternForSubfolders(MailFormat mailFormat)
        {
            return mailFormat == MailFormat.DBX ||
                   mailFormat == MailFormat.DiskImage ||
                   mailFormat == MailFormat.EML ||
                   mailFormat == MailFormat.EMLX ||
                   mailFormat == MailFormat.GoogleVault ||
                   mailFormat == MailFormat.Maildir ||
                   mailFormat == MailFormat.MapiMsg ||
                   mailFormat == MailFormat.Mbox ||
                   mailFormat == MailFormat.Mimecast ||
                   mailFormat == MailFormat.Msg ||
                   mailFormat == MailFormat.OtherFormat ||
                   mailFormat == MailFormat.Proofpoint ||
                   mailFormat == MailFormat.SeaMonkey ||
                   mailFormat == MailFormat.Takeout ||
                   mailFormat == MailFormat.Thunderbird;
        }

        /// <summary>
        /// On the source side only EMLX and Maildir are limited to a path. On the target side the
        /// list grows to the per-message formats EML, EMLX, MapiMsg and Msg, plus HTML, XML and
        /// Maildir.
        /// </summary>
        public static bool AcceptsOnlyPathName(MailFormat mailFormat, bool source)
        {
            if (source)
            {
                return mailFormat == MailFormat.EMLX || mailFormat == MailFormat.Maildir;
            }
            return (mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// The source list includes CSV, TSV, EML, MapiMsg and Msg, which the target list drops. Of
        /// those, EML, MapiMsg and Msg move to AcceptsOnlyPathName on the target side. CSV and TSV
        /// fall into neither path predicate as targets, while CsvExcel and TsvExcel stay here.
        /// </summary>
        public static bool AcceptsPathOrFileName(MailFormat mailFormat, bool source)
        {
            if (source)
            {
                return (mailFormat == MailFormat.CSV ||
                        mailFormat == MailFormat.CsvExcel ||
                        mailFormat == MailFormat.DBX ||
                        mailFormat == MailFormat.EML ||
                        mailFormat == MailFormat.FreeForm ||
                        mailFormat == MailFormat.GoogleVault ||
                        mailFormat == MailFormat.Mbox ||
                        mailFormat == MailFormat.Mimecast ||
                        mailFormat == MailFormat.MapiMsg ||
                        mailFormat == MailFormat.Msg ||
                        mailFormat == MailFormat.OtherFormat ||
                        mailFormat == MailFormat.PDF ||
                        mailFormat == MailFormat.PlainText ||
                        mailFormat == MailFormat.Proofpoint ||
                        mailFormat == MailFormat.SeaMonkey ||
                        mailFormat == MailFormat.Takeout ||
                        mailFormat == MailFormat.Thunderbird ||
                        mailFormat == MailFormat.TSV ||
                        mailFormat == MailFormat.TsvExcel);
            }
            return (mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.OtherFormat ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.Proofpoint ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird ||
                    mailFormat == MailFormat.TsvExcel);
        }

        /// <summary>
        /// Has no source flag, so it answers the same on both sides. MapiPst is absent here,
        /// although RequiresSingleFile includes it.
        /// </summary>
        public static bool AcceptsOnlyFileName(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Lists the same four tabular formats as AcceptsExcelOption. These formats are limited to
        /// one output file, whereas AcceptsExportToASingleFileOption covers formats for which a
        /// single file is only an option.
        /// </summary>
        public static bool AcceptsExportOnlyToASingleFile(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel);
        }

        /// <summary>
        /// True for the one-file-per-message formats. Both the plain and the Mapi variants of MSG
        /// are included.
        /// </summary>
        public static bool AcceptsMatchSource(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.Msg);
        }

        /// <summary>
        /// AcceptsOnlyFileName plus MapiPst, so a MapiPst location is a single file even though it
        /// is not restricted to a file name alone.
        /// </summary>
        public static bool RequiresSingleFile(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// MAPI, MapiMsg and MapiPst always count. Msg and PST count only when hasOutlookOption is
        /// set, matching the renaming in ConvertMailFormatToConsoleMailFormat. Msg with the option
        /// gives true, and Msg without it gives false.
        /// </summary>
        public static bool IsMapiFormat(MailFormat mailFormat, bool hasOutlookOption)
        {
            return (mailFormat == MailFormat.MAPI ||
                     mailFormat == MailFormat.MapiMsg ||
                     mailFormat == MailFormat.MapiPst ||
                     ((mailFormat == MailFormat.Msg || mailFormat == MailFormat.PST) && hasOutlookOption));
        }

        /// <summary>
        /// Groups both MSG variants regardless of the Outlook option, unlike IsMapiFormat.
        /// </summary>
        public static bool IsMsgFormat(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.Msg);
        }

        /// <summary>
        /// Groups both PST variants regardless of the Outlook option. OST and OLM are not included.
        /// </summary>
        public static bool IsPstFormat(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Negated list. Everything not named returns true, including None, AOL, Yahoo and JSON.
        /// Store-based formats and the online services report no size information.
        /// </summary>
        public static bool HasSizeInfo(MailFormat mailFormat)
        {
            return !(mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.Gmail ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.IMAP ||
                    mailFormat == MailFormat.MAPI ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.Microsoft365 ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.PST ||
                    mailFormat == MailFormat.Takeout);
        }

        /// <summary>
        /// MapiPst and PST also appear in HasLogicalLocation, so both predicates are true for them.
        /// IMAP and MAPI are absent here.
        /// </summary>
        public static bool HasLocalLocation(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.DiskImage ||
                    mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.GoogleVault ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.Maildir ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.Mimecast ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.OtherFormat ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.Proofpoint ||
                    mailFormat == MailFormat.PST ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Takeout ||
                    mailFormat == MailFormat.Thunderbird ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// Names locations that live inside a mail service or store. Microsoft365, AOL and Yahoo
        /// are not included, although Gmail is.
        /// </summary>
        public static bool HasLogicalLocation(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.Gmail ||
                    mailFormat == MailFormat.IMAP ||
                    mailFormat == MailFormat.MAPI  ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Container formats that hold a whole mailbox. DiskImage is not included, although
        /// AcceptsOnlyFileName and RequiresSingleFile both list it.
        /// </summary>
        public static bool AcceptsFileStore(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.OLM ||
                    mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Only Microsoft365 takes a delegate address.
        /// </summary>
        public static bool AcceptsDelegateAddress(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.Microsoft365);
        }

        /// <summary>
        /// True only for DBX, SeaMonkey and Thunderbird.
        /// </summary>
        public static bool AcceptsMailLocationFinder(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.DBX ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Thunderbird);
        }

        /// <summary>
        /// True only for FreeForm and PlainText.
        /// </summary>
        public static bool AcceptsTargetFolderOption(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.PlainText);
        }

        /// <summary>
        /// Formats whose existing output can receive more mail. Both PST variants are listed, but
        /// OST and OLM are not.
        /// </summary>
        public static bool CanAppendMail(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.PST ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Thunderbird);
        }

        /// <summary>
        /// HTML is the only format that can produce an index.
        /// </summary>
        public static bool CanCreateIndex(MailFormat mailFormat)
        {
            return mailFormat == MailFormat.HTML;
        }

        /// <summary>
        /// Mbox, SeaMonkey and Thunderbird are not in CreatesMultipleFiles. PDF and PlainText are
        /// in both that list and this one.
        /// </summary>
        public static bool AcceptsExportToASingleFileOption(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.Mbox ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.SeaMonkey ||
                    mailFormat == MailFormat.Thunderbird);
        }

        /// <summary>
        /// Per-message output formats. XML and HTML create multiple files here, although neither is
        /// offered the single-file option.
        /// </summary>
        public static bool CreatesMultipleFiles(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.EML ||
                    mailFormat == MailFormat.EMLX ||
                    mailFormat == MailFormat.FreeForm ||
                    mailFormat == MailFormat.HTML ||
                    mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.PDF ||
                    mailFormat == MailFormat.PlainText ||
                    mailFormat == MailFormat.XML);
        }

        /// <summary>
        /// The services take a native query, and PST does too but only without the Outlook option.
        /// For PST this predicate and AcceptsNativeFilterSection are exact complements: option off
        /// gives the query, and option on gives the filter section.
        /// </summary>
        public static bool AcceptsNativeSearchQuery(MailFormat mailFormat, bool hasOutlookOption)
        {
            return (mailFormat == MailFormat.Gmail || 
                    mailFormat == MailFormat.IMAP || 
                    mailFormat == MailFormat.Microsoft365 ||
                    (mailFormat == MailFormat.PST && !hasOutlookOption));
        }

        /// <summary>
        /// Gmail, IMAP and Microsoft365 are true here and in AcceptsNativeSearchQuery. MAPI and
        /// MapiPst are true only here.
        /// </summary>
        public static bool AcceptsNativeFilterSection(MailFormat mailFormat, bool hasOutlookOption)
        {
            return (mailFormat == MailFormat.Gmail ||
                    mailFormat == MailFormat.IMAP ||
                    mailFormat == MailFormat.MAPI ||
                    mailFormat == MailFormat.MapiPst || 
                    mailFormat == MailFormat.Microsoft365 ||
                    (mailFormat == MailFormat.PST && hasOutlookOption));
        }

        /// <summary>
        /// These are exactly the four formats whose handling the hasOutlookOption argument changes
        /// elsewhere in this class, namely Msg and PST plus their Mapi variants.
        /// </summary>
        public static bool AcceptsUseOutlookOption(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.MapiMsg ||
                    mailFormat == MailFormat.Msg ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Same four formats as AcceptsExportOnlyToASingleFile, so the Excel option is only offered
        /// where output is a single file.
        /// </summary>
        public static bool AcceptsExcelOption(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.CSV ||
                    mailFormat == MailFormat.CsvExcel ||
                    mailFormat == MailFormat.TSV ||
                    mailFormat == MailFormat.TsvExcel);
        }

        /// <summary>
        /// Includes OST but not OLM, and covers both PST variants regardless of the Outlook option.
        /// </summary>
        public static bool AcceptsIncludeHiddenFoldersOption(MailFormat mailFormat)
        {
            return (mailFormat == MailFormat.OST ||
                    mailFormat == MailFormat.MAPI ||
                    mailFormat == MailFormat.MapiPst ||
                    mailFormat == MailFormat.PST);
        }

        /// <summary>
        /// Gives a human-readable label. Any format without a case, such as AOL, Yahoo or JSON,
        /// keeps "Unknown".
        /// </summary>
        public static string GetMailShortFormat(MailFormat mailFormat)
        {
            string result = "Unknown";

            switch (mailFormat)
            {
                case MailFormat.CSV:
                    result = "CSV";
                    break;
                case MailFormat.CsvExcel:
                    result = "CSV for Excel";
                    break;
                case MailFormat.DBX:
                    result = "DBX";
                    break;
                case MailFormat.EML:
                    result = "EML";
                    break;
                case MailFormat.EMLX:
                    result = "Apple Mail";
                    break;
                case MailFormat.DiskImage:
                    result = "Disk image";
                    break;
                case MailFormat.FreeForm:
                    result = "Free form";
                    break;
                case MailFormat.Gmail:
                    result = "Gmail";
                    break;
                case MailFormat.GoogleVault:
                    result = "Google Vault";
                    break;
                case MailFormat.HTML:
                    result = "HTML";
                    break;
                case MailFormat.IMAP:
                    result = "IMAP";
                    break;
                case MailFormat.Maildir:
                    result = "Maildir";
                    break;
                case MailFormat.MAPI:
                    result = "MAPI";
                    break;
                // Both MSG variants share one label, as do the two PST cases below, so a label
                // cannot be mapped back to a single enum value.
                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    result = "MSG";
                    break;
                case MailFormat.MapiPst:
                case MailFormat.PST:
                    result = "PST";
                    break;
                case MailFormat.Mbox:
                    result = "Mbox";
                    break;
                case MailFormat.Mimecast:
                    result = "Mimecast";
                    break;
                case MailFormat.OLM:
                    result = "OLM";
                    break;
                case MailFormat.OST:
                    result = "OST";
                    break;
                case MailFormat.OtherFormat:
                    result = "Other";
                    break;
                case MailFormat.Microsoft365:
                    result = "Microsoft 365";
                    break;
                case MailFormat.PDF:
                    result = "PDF";
                    break;
                case MailFormat.PlainText:
                    result = "Plain text";
                    break;
                case MailFormat.Proofpoint:
                    result = "Proofpoint";
                    break;
                case MailFormat.SeaMonkey:
                    result = "SeaMonkey";
                    break;
                case MailFormat.Takeout:
                    result = "Google Takeout";
                    break;
                case MailFormat.TSV:
                    result = "TSV";
                    break;
                case MailFormat.TsvExcel:
                    result = "TSV for Excel";
                    break;
                case MailFormat.Thunderbird:
                    result = "Thunderbird";
                    break;
                case MailFormat.XML:
                    result = "XML";
                    break;
                case MailFormat.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Produces the format name expected on the console side, which is the enum member name
        /// except for the Outlook remapping. PST with the option becomes "MapiPst", PST without it
        /// becomes "PST", and every other format, including None, falls to its ToString name.
        /// </summary>
        public static string ConvertMailFormatToConsoleMailFormat(MailFormat mailFormat, bool hasOutlookOption)
        {
            // This empty value is never returned, because the switch has a default branch that
            // assigns result on every path.
            string result = "";

            switch (mailFormat)
            {
                case MailFormat.Msg:
                    result = hasOutlookOption ? "MapiMsg" : mailFormat.ToString();
                    break;
                case MailFormat.PST:
                    result = hasOutlookOption ? "MapiPst" : mailFormat.ToString();
                    break;
                default:
                    result = mailFormat.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds a file-dialog filter made of description and pattern pairs separated by '|'. The
        /// default branch always assigns, so the result is never null.
        /// </summary>
        public static string GetDialogFilter(MailFormat mailFormat)
        {
            string filter = null;

            switch (mailFormat)
            {
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                    filter = "CSV File (*.csv) | *.csv";
                    break;
                case MailFormat.DBX:
                    filter = "DBX File (*.dbx) | *.dbx";
                    break;
                case MailFormat.EML:
                    filter = "EML File (*.eml) | *.eml";
                    break;
                case MailFormat.EMLX:
                    filter = "Apple Mail (*.emlx) | *.emlx";
                    break;
                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    filter = "MSG File (*.msg) | *.msg";
                    break;
                case MailFormat.MapiPst:
                case MailFormat.PST:
                    filter = "PST File (*.pst) | *.pst";
                    break;
                case MailFormat.Mbox:
                    // Mbox files carry no fixed extension here, so the filter falls back to all
                    // files.
                    filter = "All Files (*.*) | *.*";
                    break;
                case MailFormat.Mimecast:
                case MailFormat.Proofpoint:
                    filter = "ZIP File (*.zip) | *.zip";
                    break;
                case MailFormat.OLM:
                    filter = "OLM File (*.olm) | *.olm";
                    break;
                case MailFormat.OST:
                    filter = "OST File (*.ost) | *.ost";
                    break;
                case MailFormat.PDF:
                    filter = "PDF File (*.pdf) | *.pdf";
                    break;
                case MailFormat.PlainText:
                    // Two filter entries: text files are offered first, and all files second.
                    filter = "Text Files (*.txt) | *.txt|All Files (*.*) | *.*";
                    break;
                case MailFormat.DiskImage:
                case MailFormat.OtherFormat:
                case MailFormat.SeaMonkey:
                case MailFormat.Takeout:
                case MailFormat.Thunderbird:
                    filter = "All Files (*.*) | *.*";
                    break;
                case MailFormat.GoogleVault:
                    // One entry combines several patterns with ';', so the dialog shows Vault
                    // export CSV and XML files and zip archives together, with an all-files entry
                    // as the second choice.
                    filter = "Google Vault (*.csv;*.xml;*.zip) | *-results-count.csv;*-result-counts.csv;*-metadata.csv;*-metadata.xml;*.zip|All Files (*.*) | *.*";
                    break;
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    filter = "TSV File (*.tsv) | *.tsv";
                    break;
                case MailFormat.None:
                // The default covers every format without its own case, including HTML, XML,
                // FreeForm, JSON and the online services, so they all get the all-files filter.
                default:
                    filter = "All Files (*.*) | *.*";
                    break;
            }

            return filter;
        }
    }
}
