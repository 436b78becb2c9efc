using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Starts the helper process and reads its output on background threads for
    /// A4MQueryConsoleModel.
    /// </summary>
    class A4MQueryConsoleThread : BaseThread
    {
        private A4MQueryConsoleModel _a4MQueryConsoleModel;
        private bool _force64Console;

        public A4MQueryConsoleThread(A4MQueryConsoleModel a4MQueryConsoleModel, bool force64Console)
        {
            _a4MQueryConsoleModel = a4MQueryConsoleModel;
            _force64Console = force64Console;
        }
        /// <summary>
        /// Returns false when a process is already attached or the executable cannot be started.
        /// </summary>
        public Boolean Init()
        {
            Boolean output = true;

            // If A4M console process is not running yet.
            if (_a4MQueryConsoleModel._processA4MQueryConsole == null)
            {
                // Start console process with redirected standard input, output and error.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    FileName = _force64Console ? App.A4M64ExeName : App.A4M32ExeName,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    StandardOutputEncoding = System.Text.Encoding.UTF8,
                    StandardErrorEncoding = System.Text.Encoding.UTF8
                };

                try
                {
                    _a4MQueryConsoleModel._processA4MQueryConsole = Process.Start(startInfo);
                    _a4MQueryConsoleModel.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessStarted);
                }
                catch (Win32Exception)
                {
                    output = false;
                }
            }
            else
            {
                output = false;
            }

            return output;
        }

        /// <summary>
        /// Drains standard error so the helper never blocks on a full pipe; the lines are
        /// discarded.
        /// </summary>
        public override void RunThreadError()
        {
            while (!_a4MQueryConsoleModel._processA4MQueryConsole.HasExited)
            {
                while (_a4MQueryConsoleModel._processA4MQueryConsole.StandardError.ReadLine() != null)
                {
                    // Do nothing.
                }
                Thread.Sleep(10);
            }
            // Reads whatever is left in the pipe once the process has exited.
            do
            {
                // Do nothing.
            } while (_a4MQueryConsoleModel._processA4MQueryConsole.StandardError.ReadLine() != null);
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
                while (!_a4MQueryConsoleModel._processA4MQueryConsole.HasExited
                    && (result = _a4MQueryConsoleModel._processA4MQueryConsole.StandardOutput.ReadLine()) != null)
                {
                    // Lines are matched by fixed offsets; the command name is expected at
                    // character 17, and the length test keeps Substring in range.
                    if (result.Length > 29
                        && result.Substring(17, 12) == A4MCommandValues.CommandInitializing)
                    {
                        _a4MQueryConsoleModel.ProcessConsoleEvent(result, A4MCommandValues.CommandInitializing);
                        break;
                    }
                }
                while (!_a4MQueryConsoleModel._processA4MQueryConsole.HasExited
                    && (result = _a4MQueryConsoleModel._processA4MQueryConsole.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else if (result.Length > 27
                            && result.Substring(17, 10) == A4MCommandValues.CommandFinalizing)
                    {
                        _a4MQueryConsoleModel.ProcessConsoleEvent(result, A4MCommandValues.CommandFinalizing);
                        break;
                    }
                    else
                    {
                        // Parses only the Command field to route the line; ProcessConsoleEvent
                        // parses the full reply again.
                        object c2 = new QueryArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c2);
                        var c = c2 as QueryArgs;
                        _a4MQueryConsoleModel.ProcessConsoleEvent(result, c.Command);
                        Thread.Sleep(10);
                    }
                };
                while (!_a4MQueryConsoleModel._processA4MQueryConsole.HasExited
                    && (result = _a4MQueryConsoleModel._processA4MQueryConsole.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else
                    {
                        object c3 = new LicenseArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c3);
                        var c = c3 as LicenseArgs;
                        _a4MQueryConsoleModel.ProcessConsoleEvent(result, c.Command);
                    }
                };
            }
            catch (NullReferenceException)
            {
                // This may happen if A4M console process is killed with task manager.
                _a4MQueryConsoleModel._processA4MQueryConsole = null;
            }

            // Reports exit only when the process is still known, passing its exit code so waiting
            // callers are released.
            if (_a4MQueryConsoleModel._processA4MQueryConsole != null
                && _a4MQueryConsoleModel._processA4MQueryConsole.HasExited)
            {
                _a4MQueryConsoleModel.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, _a4MQueryConsoleModel._processA4MQueryConsole.ExitCode);
            }
        }
    }
}
