using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Shared state of the helper consoles that a model owns one process of (folder tree, MAPI
    /// profiles and stores, IMAP namespaces, update check).
    /// </summary>
    public class A4MConsoleModel
    {
        /// <summary>
        /// Set by the thread's Init when the process starts; cleared when the model is reset.
        /// </summary>
        public Process _processA4MConsole;
        protected bool _isA4MConsoleProcessRunning = false;
        protected bool _isA4MConsoleProcessExited = false;
        protected StreamWriter _UTF8StandardInput;

        public bool IsBusy { get; protected set; }
        public bool IsInitialized { get; protected set; }
        public int ExitCode { get; protected set; }

        /// <summary>
        /// Writes one request line and flushes it. Errors (no writer yet, closed pipe) are
        /// swallowed; the caller then waits for a reply that does not come.
        /// </summary>
        public void WriteLineIntoUTF8StandardInput(string s)
        {
            try
            {
                _UTF8StandardInput.WriteLine(s);
                _UTF8StandardInput.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks a running helper to quit. Unless noWait is set, blocks until the reader thread
        /// reports the exit; nothing is sent once the helper has exited.
        /// </summary>
        public void Quit(bool noWait = false)
        {
            if (_isA4MConsoleProcessExited)
                return;
            if (_isA4MConsoleProcessRunning)
            {
                NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommand()
                {
                    Command = A4MCommandValues.CommandQuit
                });
                WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

                while (!noWait && _isA4MConsoleProcessRunning)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Ends the helper at once; does nothing if it has gone or never started.
        /// </summary>
        public void Kill()
        {
            try
            {
                _processA4MConsole.Kill();
            }
            catch (Exception)
            {
            }
        }
    }
}
