/*
 * Runs one helper console process and turns its output into calls of the supplied callback. Init
 * starts A4M64 or A4M32 with redirected UTF-8 standard streams and reports the start. The two
 * thread bodies then run alongside the process: one drains standard error so that pipe never
 * fills, the other reads standard output in three phases. Those phases are waiting for
 * Initializing, dispatching replies by their Command until Finalizing, then dispatching the
 * remaining lines as license replies.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Starts the helper process and reads its output on background threads, the same way as the
    /// folder tree and MAPI threads, handing each line to the model's ProcessConsoleEvent. It
    /// serves the namespace and update-check models; A4MQueryConsoleThread points it at the query
    /// model's own process field.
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
        /// The model's helper process, set by Init.
        /// </summary>
        protected virtual Process ConsoleProcess
        {
            get { return _a4MConsoleModel._processA4MConsole; }
            set { _a4MConsoleModel._processA4MConsole = value; }
        }

        public Boolean Init(bool use64)
        {
            // An already set process means this model's helper is running or was started before;
            // returning false keeps a second one from starting until the field is cleared.
            if (ConsoleProcess != null)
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
                // Process.Start throws Win32Exception when the executable cannot be started, e.g.
                // a missing A4M64.exe; Init then returns false and no started notice is sent.
                ConsoleProcess = Process.Start(startInfo);
                _processConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessStarted, 0);
            }
            catch (Win32Exception)
            {
                return false;
            }
            return true;
        }

        public override void RunThreadError()
        {
            Process process = ConsoleProcess;
            // Error lines are read until the stream ends, then the exit is rechecked; the final
            // loop empties whatever is left after exit.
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
        public override void RunThreadOutput()
        {
            try
            {
                string result;
                while (!ConsoleProcess.HasExited
                    && (result = ConsoleProcess.StandardOutput.ReadLine()) != null)
                {
                    // In {"Notification":"Initializing"} the name starts at offset 17 and is 12
                    // characters long; requiring a length above 29 keeps Substring from throwing
                    // on short lines, and every line before this one is skipped.
                    if (result.Length > 29
                        && result.Substring(17, 12) == A4MCommandValues.CommandInitializing)
                    {
                        _processConsoleEvent(result, A4MCommandValues.CommandInitializing, 0);
                        break;
                    }
                }
                while (!ConsoleProcess.HasExited
                    && (result = ConsoleProcess.StandardOutput.ReadLine()) != null)
                {
                    // A status line {"Ready":...} has Ready at offset 2; such lines are dropped in
                    // both later phases.
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else if (result.Length > 27
                            && result.Substring(17, 10) == A4MCommandValues.CommandFinalizing)
                    {
                        // Finalizing also sits at offset 17, is 10 characters long, and needs a
                        // line longer than 27; it is reported and ends the reply phase.
                        _processConsoleEvent(result, A4MCommandValues.CommandFinalizing, 0);
                        break;
                    }
                    else
                    {
                        // Each other line is parsed as QueryArgs only to read its Command; the raw
                        // line goes to the callback with that name so the receiver can parse the
                        // full reply.
                        object c = new QueryArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c);
                        _processConsoleEvent(result, ((QueryArgs)c).Command, 0);
                        Thread.Sleep(10);
                    }
                }
                while (!ConsoleProcess.HasExited
                    && (result = ConsoleProcess.StandardOutput.ReadLine()) != null)
                {
                    if (result.Length > 7
                        && result.Substring(2, 5) == A4MCommandValues.CommandReady)
                    {
                        // Ignore when A4M console process is ready.
                    }
                    else
                    {
                        // After Finalizing, the remaining lines are parsed as LicenseArgs to get
                        // their Command.
                        object c = new LicenseArgs();
                        Tools.Json.NetJsonReader.ReadObject(result, ref c);
                        _processConsoleEvent(result, ((LicenseArgs)c).Command, 0);
                    }
                }
            }
            catch (NullReferenceException)
            {
                // This may happen if A4M console process is killed with task manager.
                ConsoleProcess = null;
            }

            // Reports exit, with the exit code while the process is still known, so waiting
            // callers are released.
            Process exitedProcess = ConsoleProcess;
            if (exitedProcess != null)
            {
                // Waiting for exit makes ExitCode readable, since reading it on a running process
                // throws.
                exitedProcess.WaitForExit();
                _processConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, exitedProcess.ExitCode);
            }
            else
            {
                // When the catch has cleared the process field, the exit is still reported, with
                // code 0, so waiting callers are released.
                _processConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, 0);
            }
        }
    }
}
