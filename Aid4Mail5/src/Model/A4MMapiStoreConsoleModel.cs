/*
 * Runs a separate console process that lists the MAPI stores of a profile and accepts cache and
 * temp folder settings, with one JSON line per message. Run launches the process through
 * A4MMapiStoreConsoleThread and waits until the process reports Initializing or exits.
 * GetMapiStores and SetCacheTempRoot each send one command and poll, with a cap, a flag that
 * ProcessConsoleEvent sets when the output thread delivers the reply. ProcessConsoleEvent also
 * raises the private running and exited events that maintain the process flags. An exited process
 * is replaced by a new one on the next Run.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    public class A4MMapiStoreConsoleModel : A4MConsoleModel
    {
        /// <summary>
        /// Held by the reset and the two handlers while they update the running and exited flags.
        /// </summary>
        readonly object _lockRunningFlags = new object();
        A4MMapiStoreConsoleThread _a4MMapiStoreConsoleThread;
        /// <summary>
        /// Latest store reply; set to null when its JSON cannot be read.
        /// </summary>
        public GetMapiStoresArgs _getMapiStoresArgs = new GetMapiStoresArgs();
        private event EventHandler A4MConsoleProcessRunning;
        private event EventHandler A4MConsoleProcessExited;
        /// <summary>
        /// Cleared by GetMapiStores before sending; set by a store reply or by the exit report.
        /// </summary>
        bool _gotMapiStores;
        bool _gotSetCacheTempRoot;
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();

        public A4MMapiStoreConsoleModel()
        {
            // Resets the process reference and flags; Run calls it again after an exit.
            _CreateA4MMapiStoreConsoleThread();

            // IsInitialized stays false until the Initializing line is handled.
            IsInitialized = false;

            A4MConsoleProcessRunning += A4MMapiStoreConsoleModel_Running;
            A4MConsoleProcessExited += A4MMapiStoreConsoleModel_Exited;
        }
        private void _CreateA4MMapiStoreConsoleThread()
        {
            _a4MMapiStoreConsoleThread = new A4MMapiStoreConsoleThread(this);

            // Init only starts a process while this reference is null.
            _processA4MConsole = null;

            lock (_lockRunningFlags)
            {
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = false;
            }
        }
        private void A4MMapiStoreConsoleModel_Running(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                // Marked running only if the process is still alive when Initializing arrives.
                _isA4MConsoleProcessRunning = !_processA4MConsole.HasExited;
            }
        }
        private void A4MMapiStoreConsoleModel_Exited(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                IsBusy = false;
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = true;

                // ExitCode is what GetMapiStores checks after its wait.
                ExitCode = (e as EventThreadBase).ExitCode;
            }
        }

        /// <summary>
        /// The output thread passes each raw line with the command it read from it; exitCode
        /// matters only in the exit case.
        /// </summary>
        public void ProcessConsoleEvent(string json, string command, int exitCode = 0)
        {
            // Swallowing exceptions keeps the output thread reading after a bad line or a failing
            // handler.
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
                    case A4MCommandValues.CommandGetMapiStores:
                        object getMapiStoresArgs = new GetMapiStoresArgs();
                        // If the JSON cannot be read, null is stored, and GetMapiStores returns it
                        // when ExitCode is 0.
                        if (NetJsonReader.ReadObject(json, ref getMapiStoresArgs))
                        {
                            _getMapiStoresArgs = getMapiStoresArgs as GetMapiStoresArgs;
                        }
                        else
                        {
                            _getMapiStoresArgs = null;
                        }
                        _gotMapiStores = true;
                        break;
                    case A4MCommandValues.CommandSetCacheTempRoot:
                        object setCacheTempRootArgs = new SetCacheTempRootArgs();
                        // This ignores ReadObject's result and stores the cast object either way.
                        NetJsonReader.ReadObject(json, ref setCacheTempRootArgs);
                        _setCacheTempRootArgs = setCacheTempRootArgs as SetCacheTempRootArgs;
                        _gotSetCacheTempRoot = true;
                        break;
                    // exitCode is 0 when the thread lost the process reference.
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        EventThreadBase eventThreadBase = new EventThreadBase()
                        {
                            ExitCode = exitCode
                        };
                        A4MConsoleProcessExited?.Invoke(this, eventThreadBase);
                        // Releases a GetMapiStores caller waiting on a reply that will never come;
                        // set last so it sees ExitCode.
                        _gotMapiStores = true;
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
            // A running process is reused.
            if (_isA4MConsoleProcessRunning) return true;
            if (_isA4MConsoleProcessExited)
            {
                // After an exit, a new helper is built and the process reference cleared, so Init
                // starts a new process.
                _CreateA4MMapiStoreConsoleThread();
            }
            // False when a process reference is still held or Process.Start throws a
            // Win32Exception.
            if (_a4MMapiStoreConsoleThread.Init(use64))
            {
                // The writer emits no byte-order mark before the first command.
                _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));

                _a4MMapiStoreConsoleThread.StartThreadError();
                _a4MMapiStoreConsoleThread.StartThreadOutput();

                // Checks every 10 ms, with no limit, until the running or exited flag is set.
                while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
                {
                    Thread.Sleep(10);
                }
            }
            else
            {
                return false;
            }
            // A process that exited during startup makes this false.
            return !_isA4MConsoleProcessExited;
        }
        public GetMapiStoresArgs GetMapiStores(string MapiProfile)
        {
            // Without a running process nothing is sent and null is returned.
            if (_isA4MConsoleProcessRunning)
            {
                _gotMapiStores = false;

                int attempts = 0;
                // 6000 tries at 10 ms each allow about 60 seconds for the reply.
                int attemptsMax = 6000;

                A4MCommandGetMapiStores c = new A4MCommandGetMapiStores()
                {
                    Command = A4MCommandValues.CommandGetMapiStores,
                    Profile = MapiProfile
                };
                NetJsonWriter netJsonWriter = new NetJsonWriter(c);
                WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

                // Either the reply or the exit report ends the wait before the cap.
                while (!_gotMapiStores && attempts < attemptsMax)
                {
                    attempts++;
                    Thread.Sleep(10);
                }
                // On timeout null is returned without checking ExitCode; a late reply still
                // updates the stored stores.
                if (attempts == attemptsMax)
                {
                    // Failure in GetMapiStores.
                    return null;
                }
                // A nonzero code from the exit handler is thrown as ExceptionEx; otherwise the
                // stored reply is returned.
                if (ExitCode == 0)
                {
                    return _getMapiStoresArgs;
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
                // The cache-root reply gets 100 tries of 10 ms, about one second.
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
                // Reaching the cap returns null even if a reply arrives afterwards.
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
