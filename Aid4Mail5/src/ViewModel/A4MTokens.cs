using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Tokens offered by the Tokens popups of the target folder path and file name templates,
    /// grouped by subject (TwoLevelPopup shows each group as a submenu). The engine replaces each
    /// token by the message's value.
    /// </summary>
    public class A4MTokens
    {
        private static A4MTokens _a4MTokens;

        public static A4MTokens Get()
        {
            if (_a4MTokens == null)
            {
                _a4MTokens = new A4MTokens();
            }
            return _a4MTokens;
        }

        public static Dictionary<string, List<string>> FolderStructureTokens { get; private set; } = new Dictionary<string, List<string>>();
        public static Dictionary<string, List<string>> FileNameTokens { get; private set; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Rebuilds both lists for the licence: the Bates number is offered only when the
        /// licence allows Bates numbering.
        /// </summary>
        public void LoadTokenDictonaries(A4MLicense a4MLicense)
        {
            var date = new List<string> { "{Year}", "{Month}", "{Day}" };

            FolderStructureTokens = new Dictionary<string, List<string>>
            {
                { "Folder", new List<string> { "{FolderPath}", "{FolderName}", "{ParentFolderName}" } },
                { "Date", date },
                { "Account", new List<string> { "{Account}", "{Sender}", "{Recipient}" } },
            };

            var counters = new List<string> { "{Counter}" };
            if (a4MLicense != null && a4MLicense.CanUseBatesNumbering)
                counters.Add("{BatesNumber}");

            FileNameTokens = new Dictionary<string, List<string>>
            {
                { "Message", new List<string> { "{Subject}", "{From}", "{To}", "{MessageId}" } },
                { "Date", new List<string>(date) { "{Hour}", "{Minute}", "{Second}" } },
                { "Counter", counters },
            };
        }
    }
}
