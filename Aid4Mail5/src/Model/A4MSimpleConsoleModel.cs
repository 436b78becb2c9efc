using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Base of the consoles whose output A4MConsoleThread reads (IMAP namespaces, update check):
    /// starts the 32-bit helper, tracks its running and exited flags, and hands every other
    /// reply to OnReply.
    /// </summary>
    public abstract class A4MSimpleConsoleModel : A4MConsoleModel
    {
        readonly object _lockRunningFlags = new object();
        A4MConsoleThread _a4MConsoleThread;

        protected A4MSimpleConsoleModel()
        {
            _CreateA4MConsoleThread();
        }
        /// <summary>
        /// Resets the model for a fresh process: a new reader thread object, no process, and both
        /// flags cleared so Run can start again after an exit.
        /// </summary>
        private void _CreateA4MConsoleThread()
        {
            _a4MConsoleThread = new A4MConsoleThread(this, ProcessConsoleEvent);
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
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        lock (_lockRunningFlags)
                        {
                            IsBusy = false;
                            _isA4MConsoleProcessRunning = false;
                            _isA4MConsoleProcessExited = true;
                            ExitCode = exitCode;
                        }
                        OnExited();
                        break;
                    default:
                        OnReply(json, command);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A reply line of the helper, by its command name; lines of no interest are ignored.
        /// </summary>
        protected abstract void OnReply(string json, string command);

        /// <summary>
        /// Called once the exit is recorded, to release callers that wait for a reply.
        /// </summary>
        protected virtual void OnExited()
        {
        }

        /// <summary>
        /// Starts the helper if needed and blocks until it reports Initializing or exits; returns
        /// false when the process exited or never started. These requests need no Outlook, so the
        /// 32-bit helper is used.
        /// </summary>
        public bool Run()
        {
            if (_isA4MConsoleProcessRunning) return true;
            if (_isA4MConsoleProcessExited)
            {
                _CreateA4MConsoleThread();
            }
            if (!_a4MConsoleThread.Init(false))
                return false;

            _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));
            _a4MConsoleThread.StartThreadError();
            _a4MConsoleThread.StartThreadOutput();

            while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
            {
                Thread.Sleep(10);
            }
            return !_isA4MConsoleProcessExited;
        }
    }
}
