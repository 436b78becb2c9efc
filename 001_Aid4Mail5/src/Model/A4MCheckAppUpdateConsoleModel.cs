using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Drives the helper console process that asks whether a newer version is out. One instance
    /// serves the automatic and the menu checks; Quit ends its process and the next Run starts
    /// another.
    /// </summary>
    public class A4MCheckAppUpdateConsoleModel : A4MConsoleModel
    {
        private static A4MCheckAppUpdateConsoleModel _a4MCheckAppUpdateConsoleModel = null;
        readonly object _lockRunningFlags = new object();
        A4MConsoleThread _a4MCheckAppUpdateConsoleThread;
        public CheckAppUpdateArgs _checkAppUpdateArgs = new CheckAppUpdateArgs();
        bool _gotCheckAppUpdate;

        public static A4MCheckAppUpdateConsoleModel Get()
        {
            if (_a4MCheckAppUpdateConsoleModel == null)
                _a4MCheckAppUpdateConsoleModel = new A4MCheckAppUpdateConsoleModel();
            return _a4MCheckAppUpdateConsoleModel;
        }

        private A4MCheckAppUpdateConsoleModel()
        {
            _CreateA4MCheckAppUpdateConsoleThread();
        }
        private void _CreateA4MCheckAppUpdateConsoleThread()
        {
            _a4MCheckAppUpdateConsoleThread = new A4MConsoleThread(this, ProcessConsoleEvent);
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
                            _isA4MConsoleProcessRunning = !_processA4MConsole.HasExited;
                        }
                        break;
                    case A4MCommandValues.CommandCheckAppUpdate:
                        object checkAppUpdateArgs = new CheckAppUpdateArgs();
                        NetJsonReader.ReadObject(json, ref checkAppUpdateArgs);
                        _checkAppUpdateArgs = checkAppUpdateArgs as CheckAppUpdateArgs;
                        _gotCheckAppUpdate = true;
                        break;
                    case A4MCommandValues.CommandA4MConsoleProcessExited:
                        lock (_lockRunningFlags)
                        {
                            IsBusy = false;
                            _isA4MConsoleProcessRunning = false;
                            _isA4MConsoleProcessExited = true;
                            ExitCode = exitCode;
                        }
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
        /// false when the process exited or never started.
        /// </summary>
        public bool Run()
        {
            if (_isA4MConsoleProcessRunning) return true;
            if (_isA4MConsoleProcessExited)
            {
                _CreateA4MCheckAppUpdateConsoleThread();
            }
            if (!_a4MCheckAppUpdateConsoleThread.Init(false))
                return false;

            _UTF8StandardInput = new StreamWriter(_processA4MConsole.StandardInput.BaseStream, new UTF8Encoding(false));
            _a4MCheckAppUpdateConsoleThread.StartThreadError();
            _a4MCheckAppUpdateConsoleThread.StartThreadOutput();

            while (!_isA4MConsoleProcessRunning && !_isA4MConsoleProcessExited)
            {
                Thread.Sleep(10);
            }
            return !_isA4MConsoleProcessExited;
        }
        /// <summary>
        /// Sends this build's version and waits about 5 s (500 polls of 10 ms) for the answer,
        /// pumping UI messages meanwhile; returns null on timeout, on exit or when no process is
        /// running. IsBusy stays set during the wait, so a check that starts meanwhile is skipped.
        /// </summary>
        public CheckAppUpdateArgs CheckAppUpdate()
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            IsBusy = true;
            _gotCheckAppUpdate = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandCheckAppUpdate()
            {
                Command = A4MCommandValues.CommandCheckAppUpdate,
                GuiVersion = FileVersionInfo.GetVersionInfo(App.A4M5GuiExeName).FileVersion
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            for (int attempts = 0; attempts < 500 && !_isA4MConsoleProcessExited; attempts++)
            {
                if (_gotCheckAppUpdate)
                {
                    IsBusy = false;
                    return _checkAppUpdateArgs;
                }
                App.DoEvents();
                Thread.Sleep(10);
            }
            IsBusy = false;
            return null;
        }
    }
}
