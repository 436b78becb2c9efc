/*
 * Runs the store console executable with redirected standard streams and turns its output lines
 * into calls on A4MMapiStoreConsoleModel.ProcessConsoleEvent. Init starts the process and puts it
 * on the model, where both classes use it. RunThreadError keeps standard error drained.
 * RunThreadOutput waits for the Initializing line, then dispatches replies until Finalizing, then
 * dispatches the remaining lines as license messages. However reading ends, the exit report is
 * sent last, which marks the model exited and ends any wait on a store reply.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Starts the store helper and reads its output on background threads for
    /// A4MMapiStoreConsoleModel.
    /// </summary>
    class A4MMapiStoreConsoleThread : BaseThread
    {
        /// <summary>
        /// Both classes share the process through this reference.
        /// </summary>
        private A4MMapiStoreConsoleModel _a4MMapiStoreConsoleModel;

        public A4MMapiStoreConsoleThread(A4MMapiStoreConsoleModel a4MQueryConsoleModel)
        {
            _a4MMapiStoreConsoleModel = a4MQueryConsoleModel;
        }
        /// <summary>
        /// Returns true only when this call started a new process.
        /// </summary>
        public Boolean Init(bool use64)
        {
            Boolean output = true;

            // If A4M console process is not running yet.
            if (_a4MMapiStoreConsoleModel._processA4MConsole == null)
            {
                // Start console process with redirected standard input, output and error.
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
                    _a4MMapiStoreConsoleModel._processA4MConsole = Process.Start(startInfo);
                    // The model's case for this command does nothing.
                    _a4MMapiStoreConsoleModel.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessStarted);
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

        public override void RunThreadError()
        {
            // ReadLine blocks until a line or end of stream; discarded lines keep the error pipe
            // from filling and stalling the process.
            while (!_a4MMapiStoreConsoleModel._processA4MConsole.HasExited)
            {
                while (_a4MMapiStoreConsoleModel._processA4MConsole.StandardError.ReadLine() != null)
                {
                    // Do nothing.
                }
                Thread.Sleep(10);
            }
            // After exit, drains the remaining error output until ReadLine returns null.
            do
            {
                // Do nothing.
            } while (_a4MMapiStoreConsoleModel._processA4MConsole.StandardError.ReadLine() != null);
        }
        public override void RunThreadOutput()
        {
            try
            {
                string result;
                // HasExited is tested before every read, so output still buffered after exit is
                // not dispatched.
                while (!_a4MMapiStoreConsoleModel._processA4MConsole.HasExited
                    && (result = _a4MMapiStoreConsoleModel._processA4MConsole.StandardOutput.ReadLine()) != null)
                {
                    // The length test keeps Substring(17, 12) in range; lines before the
                    // Initializing marker are thrown away.
                    if (result.Length > 29
                        && result.Substring(17, 12) == A4MCommandValues.CommandInitializing)
                    {
                        _a4MMapiStoreConsoleModel.ProcessConsoleEvent(result, A4MCommandValues.CommandInitializing);
                        break;
                    }
                }
                while (!_a4MMapiStoreConsoleModel._processA4MConsole.HasExited
                    && (result = _a4MMapiStoreConsoleModel._processA4MConsole.StandardOutput.ReadLine()) != null)
                {
                    // Ready lines are ignored; each length test keeps the following Substring
                    // inside the line.
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else if (result.Length > 27
                            && result.Substring(17, 10) == A4MCommandValues.CommandFinalizing)
                    {
                        _a4MMapiStoreConsoleModel.ProcessConsoleEvent(result, A4MCommandValues.CommandFinalizing);
                        break;
                    }
                    else
                    {
                        // QueryArgs is used only to extract Command; the model parses the full
                        // line into GetMapiStoresArgs or SetCacheTempRootArgs itself.
                        object c2 = new QueryArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c2);
                        var c = c2 as QueryArgs;
                        _a4MMapiStoreConsoleModel.ProcessConsoleEvent(result, c.Command);
                        Thread.Sleep(10);
                    }
                };
                while (!_a4MMapiStoreConsoleModel._processA4MConsole.HasExited
                    && (result = _a4MMapiStoreConsoleModel._processA4MConsole.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else
                    {
                        // After Finalizing, Command is read through LicenseArgs instead.
                        object c3 = new LicenseArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c3);
                        var c = c3 as LicenseArgs;
                        _a4MMapiStoreConsoleModel.ProcessConsoleEvent(result, c.Command);
                    }
                };
            }
            catch (NullReferenceException)
            {
                // This may happen if A4M console process is killed with task manager.
                _a4MMapiStoreConsoleModel._processA4MConsole = null;
            }

            // Captured once so that the wait and the exit code come from the same process object.
            Process exitedProcess = _a4MMapiStoreConsoleModel._processA4MConsole;
            if (exitedProcess != null)
            {
                // ExitCode is valid only after the process has ended.
                exitedProcess.WaitForExit();
                _a4MMapiStoreConsoleModel.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, exitedProcess.ExitCode);
            }
            else
            {
                // With the reference lost, code 0 is reported, so a waiting GetMapiStores returns
                // its stored reply rather than throwing.
                _a4MMapiStoreConsoleModel.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited);
            }
        }
    }
}
