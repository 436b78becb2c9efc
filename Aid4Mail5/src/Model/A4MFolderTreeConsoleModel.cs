/*
 * Starts a separate console process and exchanges one JSON line per message with it to fetch a
 * folder tree or set cache and temp folders. Run starts the process through
 * A4MFolderTreeConsoleThread and waits until the process reports Initializing or exits.
 * GetFolderTree and SetCacheTempRoot then each write a command to standard input and poll a flag.
 * The output thread sets that flag through ProcessConsoleEvent, which stores every reply and,
 * through the two private events, keeps the running and exited flags. After an exit, the next Run
 * discards the old helper and process and starts over.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    public class A4MFolderTreeConsoleModel : A4MConsoleModel
    {
        /// <summary>
        /// Taken by the reset and by the two event handlers when they change the running and exited
        /// flags.
        /// </summary>
        readonly object _lockRunningFlags = new object();
        A4MFolderTreeConsoleThread _a4MFolderTreeConsoleThread;
        /// <summary>
        /// Holds the last folder-tree reply; it is set to null when a reply's JSON cannot be read.
        /// </summary>
        public GetFolderTreeArgs _getFolderTreeArgs = new GetFolderTreeArgs();
        private event EventHandler A4MConsoleProcessRunning;
        private event EventHandler A4MConsoleProcessExited;
        /// <summary>
        /// GetFolderTree clears this before sending; ProcessConsoleEvent sets it on a reply or when
        /// the process exits.
        /// </summary>
        bool _gotFolderTree;
        bool _gotSetCacheTempRoot;
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();

        public A4MFolderTreeConsoleModel()
        {
            // Builds the helper and clears the process reference and flags; Run calls the same
            // method again after an exit.
            _CreateA4MFolderTreeConsoleThread();

            A4MConsoleProcessRunning += A4MFolderTreeConsoleModel_Running;
            A4MConsoleProcessExited += A4MFolderTreeConsoleModel_Exited;
        }
        private void _CreateA4MFolderTreeConsoleThread()
        {
            _a4MFolderTreeConsoleThread = new A4MFolderTreeConsoleThread(this);

            // Init starts a process only while this reference is null, so clearing it is what
            // allows a restart.
            _processA4MConsole = null;

            lock (_lockRunningFlags)
            {
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = false;
            }
        }
        private void A4MFolderTreeConsoleModel_Running(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                // The result equals !HasExited: a process already gone when Initializing is
                // handled is not marked running, and Run's wait then ends on the exited flag
                // instead.
                _isA4MConsoleProcessRunning = true;

                if (_processA4MConsole.HasExited)
                {
                    _isA4MConsoleProcessRunning = false;
                }
            }
        }

        private void A4MFolderTreeConsoleModel_Exited(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                IsBusy = false;
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = true;
                // The exit case of ProcessConsoleEvent passes the code in an EventThreadBase;
                // GetFolderTree reads ExitCode after its wait.
                ExitCode = (e as EventThreadBase).ExitCode;
            }
        }
        /// <summary>
        /// The output thread calls this with each raw line and the command read from it, and Init
        /// calls it once after starting the process; exitCode is used only by the exit case.
        /// </summary>
        public void ProcessConsoleEvent(String json, string command, int exitCode = 0)
        {
            // Any exception from parsing or from a handler is swallowed, so the caller's read loop
            // keeps going.
            try
            {
                switch (command)
                {
                    case "Initializing":
                        // If initializing event has been raised, then console is ready for input.
                        IsInitialized = true;

                        // Raise also A4MConsoleProcessRunning event if it hasn't been raised yet.
                        A4MConsoleProcessRunning?.Invoke(this, new EventArgs());
                        break;
                    case A4MCommandValues.CommandGetFolderTree:
                        object getFolderTreeArgs = new GetFolderTreeArgs();
                        // On a failed read the stored reply becomes null, and GetFolderTree
                        // returns that null when ExitCode is 0.
                        if (NetJsonReader.ReadObject(json, ref getFolderTreeArgs))
                        {
                            _getFolderTreeArgs = getFolderTreeArgs as GetFolderTreeArgs;
                        }
                        else
                        {
                            _getFolderTreeArgs = null;
                        }
                        _gotFolderTree = true;
                        // Only folder-tree replies clear IsBusy; cache-root replies leave it
                        // unchanged.
                        IsBusy = false;
                        break;
                    case A4MCommandValues.CommandSetCacheTempRoot:
                        object setCacheTempRootArgs = new SetCacheTempRootArgs();
                        // The return value of ReadObject is not checked here, so the object is
                        // stored whether or not the JSON was read.
                        NetJsonReader.ReadObject(json, ref setCacheTempRootArgs);
                        _setCacheTempRootArgs = setCacheTempRootArgs as SetCacheTempRootArgs;
                        _gotSetCacheTempRoot = true;
                        break;
                    // When the thread has lost the process reference, exitCode arrives as 0, so a
                    // waiting GetFolderTree returns instead of throwing.
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        EventThreadBase eventThreadBase = new EventThreadBase()
                        {
                            ExitCode = exitCode
                        };
                        A4MConsoleProcessExited?.Invoke(this, eventThreadBase);
                        // Also releases a GetFolderTree caller blocked waiting for a reply, since
                        // no reply will come after the process exits; set last so it sees ExitCode.
                        _gotFolderTree = true;
                        break;
                    // Init sends this right after Process.Start; nothing is recorded.
                    case A4MCommandValues.CommandA4MConsoleProcessStarted:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        public bool Run(bool use64)
        {
            if (_isA4MConsoleProcessRunning) return true;
            // After an exit, a new helper is built and the old process reference is dropped so
            // Init will launch again.
            if (_isA4MConsoleProcessExited)
            {
                _CreateA4MFolderTreeConsoleThread();
            }
            // Init gives false if a process reference is still held or Process.Start throws a
            // Win32Exception; Run then returns false without waiting.
            if (_a4MFolderTreeConsoleThread.Init(use64))
            {
                // UTF8Encoding(false) writes no byte-order mark, so the first command is not
                // prefixed with one.
                _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));

                _a4MFolderTreeConsoleThread.StartThreadError();
                _a4MFolderTreeConsoleThread.StartThreadOutput();

                // Polls every 10 ms with no time limit until Initializing marks the process
                // running or the exit report marks it exited.
                while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
                {
                    Thread.Sleep(10);
                }
            }
            else
            {
                return false;
            }
            // Gives false when the process exited during startup.
            return !_isA4MConsoleProcessExited;
        }
        public GetFolderTreeArgs GetFolderTree(
            string projectFolder,
            string sessionName,
            string format,
            string location,
            string criteria,
            string position,
            bool includeEmptyFolders,
            bool includeHiddenFolders,
            bool preserveSourcePst,
            bool mapiOpenRemoteStore,
            bool processOnlyEmails,
            bool includeItemCount)
        {
            // Without a running process nothing is sent and null is returned, so Run must have
            // succeeded first.
            if (_isA4MConsoleProcessRunning)
            {
                // If the flag were left set by an earlier reply, the wait below would end at once.
                _gotFolderTree = false;
                A4MGetFolderTree c = new A4MGetFolderTree()
                {
                    Command = A4MCommandValues.CommandGetFolderTree,
                    ProjectFolder = projectFolder,
                    SessionName = sessionName,
                    Format = format,
                    Location = location,
                    Criteria = criteria,
                    Position = position,
                    IncludeEmptyFolders = includeEmptyFolders,
                    IncludeHiddenFolders = includeHiddenFolders,
                    PreserveSourcePst = preserveSourcePst,
                    MapiOpenRemoteStore = mapiOpenRemoteStore,
                    ProcessOnlyEmails = processOnlyEmails,
                    IncludeItemCount = includeItemCount
                };
                NetJsonWriter netJsonWriter = new NetJsonWriter(c);
                WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

                // There is no timeout; only a reply or the exit report ends this wait.
                while (!_gotFolderTree)
                {
                    Thread.Sleep(10);
                }
                // A nonzero exit code set by the exit handler is thrown as ExceptionEx; otherwise
                // the stored reply is returned.
                if (ExitCode == 0)
                {
                    return _getFolderTreeArgs;
                }
                else
                {
                    throw new ExceptionEx(ExitCode);
                }
            }
            return null;
        }
        public SetCacheTempRootArgs SetCacheTempRoot(string cacheFolder, string tempFolder)
        {
            if (_isA4MConsoleProcessRunning)
            {
                _gotSetCacheTempRoot = false;

                int attempts = 0;
                // Allows 100 sleeps of 10 ms, roughly one second, before giving up.
                int attemptsMax = 100;

                A4MCommandSetCacheTempRoot c = new A4MCommandSetCacheTempRoot()
                {
                    Command = A4MCommandValues.CommandSetCacheTempRoot,
                    CacheFolder = cacheFolder,
                    TempFolder = tempFolder
                };
                NetJsonWriter netJsonWriter = new NetJsonWriter(c);
                WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

                while (!_gotSetCacheTempRoot && attempts < attemptsMax)
                {
                    attempts++;
                    Thread.Sleep(10);
                }
                // If the cap is reached, the method returns null; a reply that arrives later still
                // updates the stored args and flag.
                if (attempts == attemptsMax)
                {
                    // Failure in SetCacheTempRoot.
                    return null;
                }
                else
                {
                    return _setCacheTempRootArgs;
                }
            }
            return null;
        }
    }
}
