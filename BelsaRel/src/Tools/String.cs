using System;
using System.Collections.Generic;

namespace BelsaRel.Tools
{
    public static class String
    {
        public delegate void ProcessingMethod(string text);

        /// <summary>
        /// Splits a string into smaller strings using the space character as a separator. Items with doubler quote marks around them are treated as one
        /// </summary>
        /// <param name="text">The string to be split</param>
        /// <returns>A list of strings</returns>
        public static List<string> Tokenize(string text)
        {
            // Null input returns null rather than an empty list; blank input returns an empty
            // list.
            List<string> tokens = (text == null) ? null : new List<string>();
            string textRemaining = text?.Trim();
            while (textRemaining != null && textRemaining.Length > 0)
            {
                string rawToken = GetFirstRawToken(textRemaining);
                // Split always yields a non-empty first piece after Trim, but this guard ends the
                // loop if it ever does not.
                if (string.IsNullOrEmpty(rawToken)) textRemaining = null;
                else
                {
                    textRemaining = textRemaining.Remove(0, rawToken.Length).TrimStart();
                    string token = RemoveEnclosingDoubleQuotes(rawToken);
                    // A pair of quotes with nothing inside ("") gives an empty token, which is
                    // dropped.
                    if (token != "")
                    {
                        tokens.Add(token);
                    }
                }
            }
            return tokens;
        }
        /// <summary>
        /// True if the text is in double quote marks
        /// </summary>
        public static bool IsInDoubleQuotes(string text)
        {
            // Length above one stops a lone quote counting as both opening and closing.
            return text != null && text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"';
        }
        /// <summary>
        /// Executes a specified processing method for each item in specified collection
        /// </summary>
        public static void ProcessMultiple(List<string> texts, ProcessingMethod processingMethod)
        {
            // Every text is processed even after failures; all messages are joined with "; " into
            // one ArgumentException at the end.
            bool success = true;
            string exceptionMessages = "";
            foreach (string text in texts)
            {
                try
                {
                    processingMethod.Invoke(text);
                }
                catch (Exception ex)
                {
                    success = false;
                    exceptionMessages += (exceptionMessages == "" ? "" : "; ") + ex.Message;
                }
            }
            if (!success) throw new ArgumentException(exceptionMessages);
        }
        /// <summary>
        /// Returns the first token (item seperated by space), preseving the spaces within the first item if it has double quote marks around it
        /// </summary> 
        private static string GetFirstRawToken(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text[0] == '"')
            {
                int indexOfClosingDoubleQuote = IndexOfClosingDoubleQuote(text);
                // With no closing quote the token is just the first space-separated word, quote
                // included.
                if (indexOfClosingDoubleQuote < 0) return text.Split()[0];
                int length = indexOfClosingDoubleQuote + 1;
                return text.Substring(0, length);
            }
            else return text.Split()[0];
        }
        /// <summary>
        /// Finds the index of the closing double quote mark. Returns -1 if not found
        /// </summary>
        private static int IndexOfClosingDoubleQuote(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                bool closingQuoteMarkNotFound;
                int totalItemsToIgnore = 0;
                do
                {
                    closingQuoteMarkNotFound = false;
                    int thisIndex = text.IndexOf('"', totalItemsToIgnore == 0 ? 1 : 0);
                    if (thisIndex >= 0)
                    {
                        // A quote counts as closing only when it ends the text or is followed by
                        // whitespace, so quotes inside a word are kept. The opening quote at index
                        // 0 is never searched, e.g. "a b" c gives index 4.
                        if (thisIndex == text.Length - 1 || char.IsWhiteSpace(text[thisIndex + 1]))
                        {
                            return totalItemsToIgnore + thisIndex; // found it
                        }
                        int numberToIgnore = thisIndex + 1;
                        text = text.Substring(numberToIgnore); // ignore this double quote
                        // Running offset converts the index in the shortened text back to an index
                        // in the original.
                        totalItemsToIgnore += numberToIgnore; // keep track of total items ignored
                        closingQuoteMarkNotFound = true; // keep looking
                    }
                }
                while (closingQuoteMarkNotFound);
            }
            return -1; // not found
        }
        /// <summary>
        /// Removes double quote marks from the beginning and end of the token (if there are any)
        /// </summary> 
        private static string RemoveEnclosingDoubleQuotes(string text)
        {
            if (IsInDoubleQuotes(text)) return text.Substring(1, text.Length - 2);
            return text;
        }
    }
}
