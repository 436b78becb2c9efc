using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Starts the helper process and reads its output on background threads for the namespace
    /// and update-check models; it reads the same way as the folder tree and MAPI threads and
    /// hands each line to the model's ProcessConsoleEvent.
    /// </summary>
    class A4MConsoleThread : BaseThread
    {
        private A4MConsoleModel _a4MConsoleModel;
        private Action<string, string, int> _processConsoleEvent;

        public A4MConsoleThread(A4MConsoleModel a4MConsoleModel, Action<string, string, int> processConsoleEvent)
        {
            _a4MConsoleModel = a4MConsoleModel;
            _processConsoleEvent = processConsoleEvent;
        }
        /// <summary>
        /// Returns false when a process is already attached or the executable cannot be started.
        /// </summary>
        public Boolean Init(bool use64)
        {
            if (_a4MConsoleModel._processA4MConsole != null)
                return false;

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = use64 ? App.A4M64ExeName : App.A4M32ExeName,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                StandardErrorEncoding = System.Text.Encoding.UTF8
            };
            try
            {
                _a4MConsoleModel._processA4MConsole = Process.Start(startInfo);
                _processConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessStarted, 0);
            }
            catch (Win32Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drains standard error so the helper never blocks on a full pipe; the lines are
        /// discarded.
        /// </summary>
        public override void RunThreadError()
        {
            Process process = _a4MConsoleModel._processA4MConsole;
            while (!process.HasExited)
            {
                while (process.StandardError.ReadLine() != null)
                {
                    // Do nothing.
                }
                Thread.Sleep(10);
            }
            while (process.StandardError.ReadLine() != null)
            {
                // Do nothing.
            }
        }
        /// <summary>
        /// Reads standard output in three phases: until Initializing, then command replies until
        /// Finalizing, then remaining lines until exit.
        /// </summary>
        public override void RunThreadOutput()
        {
            try
            {
                string result;
                while (!_a4MConsoleModel._processA4MConsole.HasExited
                    && (result = _a4MConsoleModel._processA4MConsole.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 29
                        && result.Substring(17, 12) == A4MCommandValues.CommandInitializing)
                    {
                        _processConsoleEvent(result, A4MCommandValues.CommandInitializing, 0);
                        break;
                    }
                }
                bool finalizing = false;
                while (!_a4MConsoleModel._processA4MConsole.HasExited
                    && (result = _a4MConsoleModel._processA4MConsole.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else if (!finalizing && result.Length > 27
                            && result.Substring(17, 10) == A4MCommandValues.CommandFinalizing)
                    {
                        finalizing = true;
                        _processConsoleEvent(result, A4MCommandValues.CommandFinalizing, 0);
                    }
                    else
                    {
                        object c = new QueryArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c);
                        _processConsoleEvent(result, ((QueryArgs)c).Command, 0);
                    }
                }
            }
            catch (NullReferenceException)
            {
                // This may happen if A4M console process is killed with task manager.
                _a4MConsoleModel._processA4MConsole = null;
            }

            // Reports the exit with its code so waiting callers are released.
            if (_a4MConsoleModel._processA4MConsole != null
                && _a4MConsoleModel._processA4MConsole.HasExited)
            {
                _processConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, _a4MConsoleModel._processA4MConsole.ExitCode);
            }
        }
    }
}
