/*
 * Shared string constants: placeholder display values for none and default, path tokens for the
 * project path and session name, a left-to-right mark, and a 40-character zero string.
 */
using System.Windows;

namespace Aid4Mail5.ViewModel
{
    public static class GL
    {
        public const string KEY_NONE = "(None)";
        public const string VALUE_NONE = "(None)";
        public const string VALUE_DEFAULT = "(Default)";

        public const string TOKEN_PROJECT_PATH = "<ProjectPath>";
        public const string TOKEN_SESSION_NAME = "<SessionName>";

        /// <summary>
        /// U+200E is built through ToString at run time, so it must be static readonly; it cannot
        /// be a const.
        /// </summary>
        public static readonly string LEFT_TO_RIGHT = '\u200E'.ToString();

        public const string DUMMY_40 = "0000000000000000000000000000000000000000";
    }
}
