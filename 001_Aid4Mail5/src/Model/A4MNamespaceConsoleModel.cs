using System;
using System.IO;
using System.Text;
using System.Threading;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Drives one helper console process that lists the namespaces of an IMAP account; it follows
    /// the same protocol as the folder tree model.
    /// </summary>
    public class A4MNamespaceConsoleModel : A4MConsoleModel
    {
        readonly object _lockRunningFlags = new object();
        A4MConsoleThread _a4MNamespaceConsoleThread;
        public GetNamespaceArgs _getNamespaceArgs = new GetNamespaceArgs();
        bool _gotNamespace;
        bool _gotSetCacheTempRoot;
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();

        public A4MNamespaceConsoleModel()
        {
            _CreateA4MNamespaceConsoleThread();
        }
        /// <summary>
        /// Resets the model for a fresh process: a new reader thread object, no process, and both
        /// flags cleared so Run can start again after an exit.
        /// </summary>
        private void _CreateA4MNamespaceConsoleThread()
        {
            _a4MNamespaceConsoleThread = new A4MConsoleThread(this, ProcessConsoleEvent);
            _processA4MConsole = null;

            lock (_lockRunningFlags)
            {
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = false;
            }
        }
        /// <summary>
        /// Called from the output reader thread; any exception is swallowed so one bad message does
        /// not stop the reader loop.
        /// </summary>
        public void ProcessConsoleEvent(string json, string command, int exitCode = 0)
        {
            try
            {
                switch (command)
                {
                    case A4MCommandValues.CommandInitializing:
                        IsInitialized = true;
                        lock (_lockRunningFlags)
                        {
                            // Running only if the process did not die in between.
                            _isA4MConsoleProcessRunning = !_processA4MConsole.HasExited;
                        }
                        break;
                    case A4MCommandValues.CommandGetNamespace:
                        object getNamespaceArgs = new GetNamespaceArgs();
                        // A reply that fails to parse still ends the wait, and the caller receives
                        // null.
                        _getNamespaceArgs = NetJsonReader.ReadObject(json, ref getNamespaceArgs) ? getNamespaceArgs as GetNamespaceArgs : null;
                        _gotNamespace = true;
                        break;
                    case A4MCommandValues.CommandSetCacheTempRoot:
                        object setCacheTempRootArgs = new SetCacheTempRootArgs();
                        NetJsonReader.ReadObject(json, ref setCacheTempRootArgs);
                        _setCacheTempRootArgs = setCacheTempRootArgs as SetCacheTempRootArgs;
                        _gotSetCacheTempRoot = true;
                        break;
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        lock (_lockRunningFlags)
                        {
                            IsBusy = false;
                            _isA4MConsoleProcessRunning = false;
                            _isA4MConsoleProcessExited = true;
                            ExitCode = exitCode;
                        }
                        // Also releases a GetNamespace caller, since no reply comes after the
                        // exit.
                        _gotNamespace = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Starts the helper if needed and blocks until it reports Initializing or exits; returns
        /// false when the process exited or never started. IMAP needs no Outlook, so the 32-bit
        /// helper is used.
        /// </summary>
        public bool Run()
        {
            if (_isA4MConsoleProcessRunning) return true;
            if (_isA4MConsoleProcessExited)
            {
                _CreateA4MNamespaceConsoleThread();
            }
            if (!_a4MNamespaceConsoleThread.Init(false))
                return false;

            _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));
            _a4MNamespaceConsoleThread.StartThreadError();
            _a4MNamespaceConsoleThread.StartThreadOutput();

            while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
            {
                Thread.Sleep(10);
            }
            return !_isA4MConsoleProcessExited;
        }
        /// <summary>
        /// Sends one namespace request for the IMAP account file and blocks until a reply or the
        /// process exit; returns null when no process is running and throws ExceptionEx with the
        /// exit code when the helper exited with an error.
        /// </summary>
        public GetNamespaceArgs GetNamespace(string imapFile)
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            IsBusy = true;
            _gotNamespace = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandGetNamespace()
            {
                Command = A4MCommandValues.CommandGetNamespace,
                Location = imapFile
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            // No timeout: the wait ends on the reply or the exit notice.
            while (!_gotNamespace)
            {
                Thread.Sleep(10);
            }
            IsBusy = false;
            if (ExitCode != 0)
                throw new ExceptionEx(ExitCode);
            return _getNamespaceArgs;
        }
        /// <summary>
        /// Waits at most about one second (100 polls of 10 ms) and returns null on timeout.
        /// </summary>
        public SetCacheTempRootArgs SetCacheTempRoot(string cacheFolder, string tempFolder)
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            _gotSetCacheTempRoot = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandSetCacheTempRoot()
            {
                Command = A4MCommandValues.CommandSetCacheTempRoot,
                CacheFolder = cacheFolder,
                TempFolder = tempFolder
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            for (int attempts = 0; attempts < 100; attempts++)
            {
                if (_gotSetCacheTempRoot)
                    return _setCacheTempRootArgs;
                Thread.Sleep(10);
            }
            return null;
        }
    }
}
