/*
 * Drives a separate console process that lists MAPI profiles and accepts cache and temp folder
 * settings, using one JSON line per message. Run starts the process through
 * A4MMapiProfileConsoleThread and blocks until the process reports Initializing or exits.
 * GetMapiProfiles and SetCacheTempRoot write a command to standard input and poll a flag that
 * ProcessConsoleEvent sets when the output thread hands it the reply. The same method raises the
 * private running and exited events that keep the process flags. An exit makes the next Run
 * rebuild the helper and launch a new process.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    public class A4MMapiProfileConsoleModel : A4MConsoleModel
    {
        /// <summary>
        /// Serializes changes to the running and exited flags made by the reset and the event
        /// handlers.
        /// </summary>
        readonly object _lockRunningFlags = new object();
        A4MMapiProfileConsoleThread _a4MMapiProfileConsoleThread;
        /// <summary>
        /// Last profile reply, or null after a reply whose JSON could not be read.
        /// </summary>
        public GetMapiProfilesArgs _getMapiProfilesArgs = new GetMapiProfilesArgs();
        private event EventHandler A4MConsoleProcessRunning;
        private event EventHandler A4MConsoleProcessExited;
        /// <summary>
        /// GetMapiProfiles waits on this; it is set by a profile reply or by the exit report.
        /// </summary>
        bool _gotMapiProfiles;
        bool _gotSetCacheTempRoot;
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();

        public A4MMapiProfileConsoleModel()
        {
            // The same reset runs again from Run after the process exits.
            _CreateA4MMapiProfileConsoleThread();

            A4MConsoleProcessRunning += A4MMapiProfileConsoleModel_Running;
            A4MConsoleProcessExited += A4MMapiProfileConsoleModel_Exited;
        }
        private void _CreateA4MMapiProfileConsoleThread()
        {
            _a4MMapiProfileConsoleThread = new A4MMapiProfileConsoleThread(this);

            // Init launches only while this is null.
            _processA4MConsole = null;

            lock (_lockRunningFlags)
            {
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = false;
            }
        }
        private void A4MMapiProfileConsoleModel_Running(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                // Marks the process running only if it has not already exited when Initializing is
                // handled.
                _isA4MConsoleProcessRunning = !_processA4MConsole.HasExited;
            }
        }
        private void A4MMapiProfileConsoleModel_Exited(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                IsBusy = false;
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = true;
                EventThreadBase eventThreadBase = e as EventThreadBase;
                // The exit case of ProcessConsoleEvent builds this EventThreadBase, so the cast
                // finds the exit code it carries.
                ExitCode = eventThreadBase.ExitCode;
            }
        }
        /// <summary>
        /// exitCode is used only by the exit case; json is the raw output line for the reply cases.
        /// </summary>
        public void ProcessConsoleEvent(String json, string command, int exitCode = 0)
        {
            // Exceptions are swallowed so that a bad line or a failing handler does not stop the
            // output thread.
            try
            {
                switch (command)
                {
                    case "Initializing":
                        // If initializing event has been raised, then console is ready for input.
                        IsInitialized = true;

                        // Raise also A4MConsoleProcessRunning event if it hasn't been raised yet.
                        if (A4MConsoleProcessRunning != null)
                        {
                            A4MConsoleProcessRunning(this, new EventArgs());

                        }
                        break;
                    case A4MCommandValues.CommandGetMapiProfiles:
                        object getMapiProfilesArgs = new GetMapiProfilesArgs();
                        // If the JSON cannot be read, null is stored and GetMapiProfiles returns
                        // it when ExitCode is 0.
                        if (NetJsonReader.ReadObject(json, ref getMapiProfilesArgs))
                        {
                            _getMapiProfilesArgs = getMapiProfilesArgs as GetMapiProfilesArgs;
                        }
                        else
                        {
                            _getMapiProfilesArgs = null;
                        }
                        // Unlike the folder-tree model, this reply does not clear IsBusy.
                        _gotMapiProfiles = true;
                        break;
                    case A4MCommandValues.CommandSetCacheTempRoot:
                        object setCacheTempRootArgs = new SetCacheTempRootArgs();
                        // The result of ReadObject is ignored; whatever the cast yields is stored.
                        NetJsonReader.ReadObject(json, ref setCacheTempRootArgs);
                        _setCacheTempRootArgs = setCacheTempRootArgs as SetCacheTempRootArgs;
                        _gotSetCacheTempRoot = true;
                        break;
                    // A lost process reference arrives here with exitCode 0.
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        EventThreadBase eventThreadBase = new EventThreadBase()
                        {
                            ExitCode = exitCode
                        };
                        if (A4MConsoleProcessExited != null)
                        {
                            A4MConsoleProcessExited(this, eventThreadBase);

                        }
                        // Releases a blocked GetMapiProfiles caller, since no reply will follow an
                        // exit; set last so it sees ExitCode.
                        _gotMapiProfiles = true;
                        break;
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
            // A running process is reused as is.
            if (_isA4MConsoleProcessRunning) return true;
            if (_isA4MConsoleProcessExited)
            {
                // After an exit, the helper is rebuilt and the process reference cleared, so Init
                // can start again.
                _CreateA4MMapiProfileConsoleThread();
            }
            // False means a process reference is still held or Process.Start threw a
            // Win32Exception.
            if (_a4MMapiProfileConsoleThread.Init(use64))
            {
                // No byte-order mark is written, so the first command line starts with its JSON.
                _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));

                _a4MMapiProfileConsoleThread.StartThreadError();
                _a4MMapiProfileConsoleThread.StartThreadOutput();

                // Waits in 10 ms steps, without limit, for the running or exited flag.
                while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
                {
                    Thread.Sleep(10);
                }
            }
            else
            {
                return false;
            }
            // A process that exited during startup yields false.
            return !_isA4MConsoleProcessExited;
        }
        public GetMapiProfilesArgs GetMapiProfiles()
        {
            // Returns null without sending anything if the process is not marked running.
            if (_isA4MConsoleProcessRunning)
            {
                // Cleared before writing; a value left over from an earlier reply would end the
                // wait immediately.
                _gotMapiProfiles = false;
                A4MCommand c = new A4MCommand()
                {
                    Command = A4MCommandValues.CommandGetMapiProfiles,
                };
                NetJsonWriter netJsonWriter = new NetJsonWriter(c);
                WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

                // This wait has no timeout; only a reply or the exit report ends it.
                while (!_gotMapiProfiles)
                {
                    Thread.Sleep(10);
                }
                // A nonzero exit code is thrown as ExceptionEx; a reply or a zero exit returns the
                // stored profiles.
                if (ExitCode == 0)
                {
                    return _getMapiProfilesArgs;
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
                // 100 tries at 10 ms each, about one second.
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
                // On timeout the method returns null, though a late reply still updates the stored
                // args.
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
