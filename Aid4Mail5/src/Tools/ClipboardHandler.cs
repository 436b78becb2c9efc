using System;
using System.Threading;
using System.Windows;

namespace Aid4Mail5.Tools
{
    /// <summary>
    /// Class for handling Clipboard with retry policy.
    /// </summary>
    class ClipboardHandler
    {
        /// <summary>
        /// Sets text content to clipboard.
        /// </summary>
        /// <param name="text">Text to be set to clipboard.</param>
        /// <returns>null if succeed, otherwise an error message.</returns>
        public static string SetText(string text)
        {
            // Another process can hold the clipboard open, so setting is tried up to 10 times, 100
            // ms apart, about one second in all. Only the last failure's message is returned.
            int RETRY_TIMES = 10;

            string errMessage = null;
            for (int i = 0; i < RETRY_TIMES; ++i)
            {
                try
                {
                    Clipboard.SetDataObject(text);
                    return null;
                }
                catch (Exception ex)
                {
                    if (i == RETRY_TIMES - 1)
                    {
                        errMessage = ex.Message;
                    }
                }

                System.Threading.Thread.Sleep(100);
            }
            return errMessage;
        }
    }
}
