/*
 * Runs a line-based command protocol over standard input and output. A background thread reads
 * each command line, parses it and dispatches on its object and command words, answering with
 * tagged response lines and logging both directions. App commands are handled here, while file,
 * folder and item commands and options go to subclass methods. A client process monitor ends the
 * whole process when the client process terminates. The mutex name stored by App SetMutex is read
 * back as the decryption key by App SetLicense, so SetMutex must come first for that key to apply.
 */
using System.Threading;

namespace BelsaRel.BridgeApp
{
    public abstract class Cli
    {
        private Thread ProcessingThread { get; set; }

        protected CommandLine CommandLine { get; set; }
        protected Api Api { get; set; }
        protected Tools.Log Log { get; private set; }
        protected Tools.ClientProcessMonitor ClientProcessMonitor { get; private set; }

        protected abstract void CreateCommandLine();
        protected abstract void ExecuteFileCommand();
        protected abstract void ExecuteFolderCommand();
        protected abstract void ExecuteItemCommand();
        protected abstract void SetOption(string optionName, string optionValue);

        /// <summary>
        /// CommandLine and Api must be set, and the log must exist, before the thread starts,
        /// because the loop reads Api.IsExiting and CommandLine at once and logs each line.
        /// </summary>
        public void Run()
        {
            CreateCommandLine();
            CreateLog();
            CreateProcessingThread();
            ProcessingThread.Start();
            CreateClientProcessMonitor();
            ClientProcessMonitor.Start();
        }

        /// <summary>
        /// Trims the line and logs it with the C: prefix as a client-sent line.
        /// </summary>
        protected string ReadLine()
        {
            string text = System.Console.ReadLine().Trim();
            Log.AddEntry("C: " + text);
            return text;
        }

        protected System.Collections.Generic.List<string> ReadLines(int lineCount)
        {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            for (int lineNumber = 0; lineNumber < lineCount; lineNumber++)
            { 
                lines.Add(this.ReadLine());
            }
            return lines;
        }

        /// <summary>
        /// Only the byte count is logged, not the bytes.
        /// </summary>
        protected byte[] ReadBytes(int byteCount)
        {
            Log.AddEntry("C: [Reading " + byteCount + " bytes]");
            return BelsaRel.Tools.Console.ReadBytes(byteCount);
        }

        protected void WriteLine()
        {
            this.WriteLine(null);
        }

        protected void WriteLine(string? text)
        {
            Log.AddEntry("S: " + text);
            System.Console.WriteLine(text);
        }

        protected void WriteStream(System.IO.MemoryStream stream)
        {
            Log.AddEntry("S: [Writing " + stream.Length + " bytes]");
            BelsaRel.Tools.Console.WriteStream(stream);
        }

        protected void Respond(Response response)
        {
            this.Respond(response, null);
        }

        protected void Respond(Response response, int value)
        {
            this.Respond(response, value.ToString());
        }

        protected void Respond(Response response, long value)
        {
            this.Respond(response, value.ToString());
        }

        /// <summary>
        /// Ready lines carry no ID, and an empty message gives "+ READY". Other responses are the
        /// ID, the upper-cased enum name and the message, so ID A1, Bad and message x give "A1 BAD
        /// x". The log adds a line of five dashes after these to mark the end of a command.
        /// </summary>
        protected void Respond(Response response, string message)
        {
            string responseLine = "";
            if (response == Response.Ready)
            {
                responseLine = "+ ";
                responseLine += string.IsNullOrEmpty(message) ? "READY" : message;
            }
            else
            {
                responseLine = string.IsNullOrEmpty(this.CommandLine.ID) ? "" : this.CommandLine.ID + " ";
                responseLine += response.ToString().ToUpper();
                responseLine += string.IsNullOrEmpty(message) ? "" : " " + message;
            }
            Log.AddEntry("S: " + responseLine + (response == Response.Ready ? "" : "\n-----"));

            System.Console.WriteLine(responseLine);
        }

        protected void ValidateParameterCount(int numberAllowed)
        {
            this.ValidateParameterCount(numberAllowed, numberAllowed);
        }

        /// <summary>
        /// ParameterCount is at most 2. For 0 to 1 on an App LogClientCommunication line with two
        /// parameters, the message reads "The App LogClientCommunication command requires 0 to 1
        /// parameters", with object and command as the client typed them.
        /// </summary>
        protected void ValidateParameterCount(int minimumAllowed, int maximumAllowed)
        {
            int parameterCount = this.CommandLine.ParameterCount;
            if (parameterCount < minimumAllowed || parameterCount > maximumAllowed)
            {
                string message = "The " + this.CommandLine.Object + " " + this.CommandLine.Command + " command requires ";
                if (minimumAllowed == maximumAllowed)
                {
                    message += "exactly " + minimumAllowed + " parameter(s)";
                }
                else
                {
                    message += minimumAllowed + " to " + maximumAllowed + " parameters";
                }
                throw new System.ArgumentException(message);
            }
        }

        /// <summary>
        /// Setting IsExiting ends the processing loop once this call returns; OK is sent before the
        /// monitor is stopped.
        /// </summary>
        protected virtual void App_Exit()
        {
            this.ValidateParameterCount(0);
            this.Api.Exit();
            this.Respond(Response.OK);
            this.ClientProcessMonitor.Stop();
        }

        /// <summary>
        /// Blank and comment lines get no response at all, and the object word is matched
        /// case-insensitively.
        /// </summary>
        private void ExecuteCommandLine()
        {
            if (!this.CommandLine.IsRead)
            {
                throw new System.InvalidOperationException("The command line has not been read");
            }
            if (this.CommandLine.IsBlank || this.CommandLine.IsComment)
            {
                return;
            }

            string objectName = this.CommandLine.Object.ToLower();
            switch (objectName)
            {
                case "app": this.ExecuteAppCommand(); break;
                case "file": this.ExecuteFileCommand(); break;
                case "folder": this.ExecuteFolderCommand(); break;
                case "item": this.ExecuteItemCommand(); break;
                default: throw new System.ArgumentException(this.CommandLine.Object + " is not a valid command-line object");
            }
        }

        private void ExecuteAppCommand()
        {
            string commandName = this.CommandLine.Command.ToLower();
            switch (commandName)
            {
                // mutexname and setmutex are two names for the same command.
                case "mutexname":
                case "setmutex": this.App_SetMutex(); break;
                case "setlicense": this.App_SetLicense(); break;
                case "setoptions": this.App_SetOptions(); break;
                case "logclientcommunication": this.App_LogClientCommunication(); break;
                case "exit": this.App_Exit(); break;
                default: throw new System.ArgumentException(this.CommandLine.Command + " is not a valid App command");
            }
        }

        private void App_SetMutex()
        {
            this.ValidateParameterCount(1);
            // App_SetLicense reads this name back as its decryption key.
            this.ClientProcessMonitor.ClientProcess.MutexName = this.CommandLine.FirstParameter;
            this.Respond(Response.OK);
        }

        private void App_SetLicense()
        {
            this.ValidateParameterCount(1);
            // The single parameter is the length in bytes of the encoded license that follows.
            int byteCount = Tools.Conversion.ToPositiveInteger(this.CommandLine.FirstParameter);

            // Ready tells the client to send the raw bytes now.
            this.Respond(Response.Ready);
            // Reads through Tools.Console directly rather than ReadBytes, so the log records
            // neither the byte count nor the license text.
            byte[] keyBytes = BelsaRel.Tools.Console.ReadBytes(byteCount);
            // ASCII decoding turns each byte above 127 into '?'.
            string license = System.Text.Encoding.ASCII.GetString(keyBytes);

            string decryptionKey = this.ClientProcessMonitor.ClientProcess.MutexName;

            this.Api.SetLicenseKey(license, decryptionKey);
            this.Respond(Response.OK);
        }

        private void App_SetOptions()
        {
            this.ValidateParameterCount(1);
            // The parameter is the number of option lines that follow the Ready response, and each
            // is read through ReadLine, so each is logged.
            int lineCount = BelsaRel.Tools.Conversion.ToPositiveInteger(this.CommandLine.FirstParameter);

            this.Respond(Response.Ready);
            BelsaRel.Tools.String.ProcessMultiple(this.ReadLines(lineCount), this.SetOption);
            this.Respond(Response.OK);
        }

        private void App_LogClientCommunication()
        {
            this.ValidateParameterCount(0, 1);

            // With no parameter logging is turned on; with one, the parameter is converted to a
            // bool that turns it on or off.
            if (this.CommandLine.ParameterCount == 0)
            {
                this.Log.TurnOn();
            }
            else
            {
                bool turnedOn = BelsaRel.Tools.Conversion.ToBool(this.CommandLine.FirstParameter);
                this.Log.TurnOn(turnedOn);
            }

            this.Respond(Response.OK);
        }

        private void CreateProcessingThread()
        {
            this.ProcessingThread = new Thread(this.ProcessCommandLine);
            // A background thread does not keep the process alive on its own.
            this.ProcessingThread.IsBackground = true;
        }

        private void CreateLog()
        {
            this.Log = new Tools.Log();
            this.Log.Legend = "Legend:" +
                              "\n- Lines beginning with \"C:\" are commands received from Aid4Mail." +
                              "\n- Lines beginning with \"S:\" are responses from the Bridge app.";
        }

        private void CreateClientProcessMonitor()
        {
            this.ClientProcessMonitor = new BelsaRel.Tools.ClientProcessMonitor();
            this.ClientProcessMonitor.ClientProcessTerminated += ClientProcessMonitor_ClientProcessTerminated;
        }

        /// <summary>
        /// Exit code 0 ends the process, including the background processing thread.
        /// </summary>
        private void ClientProcessMonitor_ClientProcessTerminated(object sender, System.EventArgs e)
        {
            this.ClientProcessMonitor.Stop();

            System.Environment.Exit(0);
        }

        /// <summary>
        /// Any exception from reading, parsing or running a command is reported as a BAD line with
        /// the exception message, and the loop goes on to the next line until Api.IsExiting is
        /// true, as after App Exit. The raw line is logged before parsing, so unparsable lines
        /// still appear.
        /// </summary>
        private void ProcessCommandLine()
        {
            while (!this.Api.IsExiting)
            {
                try
                {
                    this.CommandLine.Read();
                    Log.AddEntry("C: " + this.CommandLine.Content);
                    this.CommandLine.Parse();
                    this.ExecuteCommandLine();
                }
                catch (System.Exception ex)
                {
                    this.Respond(Response.Bad, ex.Message);
                }
            }
        }

        /// <summary>
        /// Takes one name=value line. Lines starting with ? are skipped and blank lines throw. A
        /// line must split into exactly two parts on '=', so a value containing '=' is rejected.
        /// Both sides are trimmed, and a value wrapped in double quotes loses all leading and
        /// trailing quotes, so Mode = "a b" gives name Mode and value a b.
        /// </summary>
        private void SetOption(string option)
        {
            if (string.IsNullOrWhiteSpace(option))
            {
                throw new System.ArgumentException("Option is missing");
            }
            if (option.StartsWith("?"))
            {
                return;
            }
            string[] splitOption = option.Split('=');
            if (splitOption.Length != 2)
            {
                throw new System.ArgumentException("Option must contain exactly one equals ('=') character");
            }

            string optionName = splitOption[0].Trim();
            string optionValue = splitOption[1].Trim();
            if (optionValue.StartsWith("\"") && optionValue.EndsWith("\""))
            {
                optionValue = optionValue.Trim('"');
            }
            this.SetOption(optionName, optionValue);
        }
    }
}
