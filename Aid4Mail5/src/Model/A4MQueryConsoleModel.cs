/*
 * Runs a separate console process as a request/reply service and turns its JSON replies into typed
 * results for the rest of the program. A single shared instance, obtained through Get, owns a
 * thread wrapper that starts the process, and Run then blocks until the console reports it is
 * initializing or exits. Each request method sends one JSON line to the process's standard input,
 * clears a per-command flag and polls every 10 ms until ProcessConsoleEvent stores the matching
 * reply in a shared args field and sets that flag. Process start and exit are relayed through two
 * private events to static handlers that update the running, exited, busy and exit-code state
 * under a lock. Run must succeed before any request, since every request method returns null or
 * false while the running flag is clear.
 */
namespace Aid4Mail5.Model
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Aid4Mail5.Tools.Json;

    /// <summary>
    /// Only one instance exists at a time, since the constructor is private and Get hands out the
    /// static instance; all request state lives in fields shared by every caller of that instance.
    /// </summary>
    internal class A4MQueryConsoleModel
    {
        /// <summary>
        /// Shared instance handed out by Get. Kill and Quit set it back to null so the next Get
        /// builds a new one, and the static event handlers act on whatever it currently holds
        /// rather than on the event sender.
        /// </summary>
        private static A4MQueryConsoleModel _a4MQueryConsoleModel = null;
        /// <summary>
        /// Process handle used by Kill, the Running handler and Run's input writer.
        /// _CreateA4MQueryConsoleThread clears it, and Run reads its StandardInput right after the
        /// thread wrapper's Init succeeds, so it has to be assigned by then.
        /// </summary>
        public Process _processA4MQueryConsole;
        /// <summary>
        /// Static lock taken when the running and exited flags are reset or updated by the event
        /// handlers.
        /// </summary>
        private readonly static object _lockRunningFlags = new object();

        #region Properties and events

        /// <summary>
        /// Exit code copied from the exit event by A4MQueryConsoleModel_Exited; it stays 0 until
        /// the console exits.
        /// </summary>
        public int ExitCode => _exitCode;

        public int Pid { get; set; }
        /// <summary>
        /// Set to true on the console's Initializing message; nothing in this class sets it back to
        /// false after construction.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Raised by most request methods for the length of their wait, cleared when the wait ends,
        /// and also cleared by the Exited handler.
        /// </summary>
        public bool IsBusy { get; private set; }
        /// <summary>
        /// Set when the console reports that it exited. GetLicense clears it before sending and
        /// stops waiting once it is set; no other request reads it.
        /// </summary>
        private bool _failedRequest = false;
        /// <summary>
        /// Each flag from here on pairs with one request: the request method clears it before
        /// sending, ProcessConsoleEvent sets it after storing the reply, and the method polls it.
        /// </summary>
        private bool _gotLicense = false;
        private bool _gotSessionUID = false;
        private bool _gotSharedPassword = false;
        /// <summary>
        /// Raw JSON of the GetConfigInfo reply, returned unparsed to the caller.
        /// </summary>
        public string _configInfoJson;
        private bool _gotConfigInfo = false;
        private bool _gotOutlookInfo = false;
        private bool _gotHardwareSigArgs = false;
        private bool _gotProxy = false;
        private bool _gotAppNews = false;
        private bool _gotStringEncryptDecrypt = false;
        /// <summary>
        /// Besides signalling a reply, this flag and _gotOutlookSetup act as cache markers:
        /// GetConfigPath and GetOutlookSetup skip the console once they are true.
        /// </summary>
        private bool _gotConfigPath = false;
        private bool _gotDateRangeScript = false;
        private bool _gotEmailFieldList = false;
        private bool _gotExitCodeMessage = false;
        private bool _gotWindowsInfo = false;
        private bool _gotOutlookSetup = false;
        private bool _gotImapConfig = false;
        private bool _gotStorePath = false;
        private bool _gotSetCacheTempRoot = false;
        private bool _gotFileEncoding = false;
        /// <summary>
        /// These three flags carry no payload; the console's reply only signals completion.
        /// </summary>
        private bool _clearCache = false;
        private bool _clearTempResources = false;
        private bool _importedStemmingFile = false;
        private bool _gotFilterScript = false;

        /// <summary>
        /// Running becomes true only through the Running handler after the Initializing message,
        /// and exited only through the Exited handler. Run, Quit and every request method branch on
        /// these two.
        /// </summary>
        private bool _isA4MConsoleProcessRunning = false;
        private bool _isA4MConsoleProcessExited = false;

        /// <summary>
        /// Private events subscribed only in Get, to the static handlers below; ProcessConsoleEvent
        /// raises them.
        /// </summary>
        private event EventHandler A4MConsoleProcessRunning;
        private event EventHandler A4MConsoleProcessExited;

        /// <summary>
        /// Wrapper that starts the console and its reading threads; Run replaces it with a fresh
        /// one when the previous process has exited.
        /// </summary>
        private A4MQueryConsoleThread _a4MQueryConsoleThread;
        /// <summary>
        /// UTF-8 writer over the process's standard input, created by Run; every command goes
        /// through WriteLineIntoUTF8StandardInput and this writer.
        /// </summary>
        private System.IO.StreamWriter _UTF8StandardInput;

        protected int _exitCode = 0;
        #endregion

        #region ReceiveObjects
        /// <summary>
        /// Reply objects, one per kind of answer. Each starts as an empty instance so a read before
        /// the first reply is non-null. ProcessConsoleEvent replaces the field with a newly
        /// deserialized object on every reply, so a caller holding an older reference keeps the
        /// older values.
        /// </summary>
        public LicenseArgs _licenseArgs = new LicenseArgs();
        public SessionUIDArgs _sessionUIDArgs = new SessionUIDArgs();
        public SharedPasswordArgs _sharedPasswordArgs = new SharedPasswordArgs();
        private GetOutlookInfoArgs _getOutlookInfoArgs = new GetOutlookInfoArgs();
        public HardwareSigArgs _hardwareSigArgs = new HardwareSigArgs();
        public ProxyArgs _proxyArgs = new ProxyArgs();
        public GetAppNewsArgs _getAppNewsArgs = new GetAppNewsArgs();
        public StringEncryptDecryptArgs _stringEncryptDecryptArgs = new StringEncryptDecryptArgs();
        public GetConfigPathArgs _getConfigPathArgs = new GetConfigPathArgs();
        public GetDateRangeScriptArgs _getDateRangeScriptArgs = new GetDateRangeScriptArgs();
        public GetEmailFieldListArgs _getEmailFieldListArgs = new GetEmailFieldListArgs();
        /// <summary>
        /// Filled by GetExitCodeMessage replies, which use the generic string args type.
        /// </summary>
        public StandardStringArgs _getExitCodeMessageArgs = new StandardStringArgs();
        public GetWindowsInfoArgs _getWindowsInfoArgs = new GetWindowsInfoArgs();
        public GetOutlookSetupArgs _getOutlookSetupArgs = new GetOutlookSetupArgs();
        public GetImapConfigArgs _getImapConfigArgs = new GetImapConfigArgs();
        public GetStorePathArgs _getStorePathArgs = new GetStorePathArgs();
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();
        public GetFileEncodingArgs _getFileEncodingArgs = new GetFileEncodingArgs();
        public FilterScriptArgs _filterScriptArgs = new FilterScriptArgs();
        #endregion

        /// <summary>
        /// Creates the shared instance on the first call and wires its events to the static
        /// handlers. Later calls return the same instance and ignore force64Console. Once the app
        /// is closed no new instance is made, so Get returns null if Kill or Quit cleared the
        /// previous one.
        /// </summary>
        public static A4MQueryConsoleModel Get(bool force64Console = false)
        {
            if (_a4MQueryConsoleModel == null)
            {
                if (!App.IsClosed)
                {
                    _a4MQueryConsoleModel = new A4MQueryConsoleModel(force64Console);
                    _a4MQueryConsoleModel.A4MConsoleProcessRunning += A4MQueryConsoleModel_Running;
                    _a4MQueryConsoleModel.A4MConsoleProcessExited += A4MQueryConsoleModel_Exited;
                }
            }
            return _a4MQueryConsoleModel;
        }

        /// <summary>
        /// Builds the thread wrapper but does not start the process; that waits for Run.
        /// </summary>
        private A4MQueryConsoleModel(bool force64Console = false)
        {
            _CreateA4MQueryConsoleThread(force64Console);
            this.IsInitialized = false;
            this.IsBusy = false;
        }

        /// <summary>
        /// Kills the console process and drops the shared instance. If the Kill call throws, for
        /// example because the handle is null, the exception is swallowed, and since the reset
        /// comes after that call the instance is kept.
        /// </summary>
        public void Kill()
        {
            try
            {
                _processA4MQueryConsole.Kill();
                _a4MQueryConsoleModel = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a new thread wrapper bound to this model and resets the process state. The flag
        /// reset is done under the lock that the event handlers also take when they write these
        /// flags.
        /// </summary>
        private void _CreateA4MQueryConsoleThread(bool force64Console = false)
        {
            _a4MQueryConsoleThread = new A4MQueryConsoleThread(this, force64Console);
            _processA4MQueryConsole = null;
            lock (_lockRunningFlags)
            {
                _isA4MConsoleProcessRunning = false;
                _isA4MConsoleProcessExited = false;
            }
        }

        /// <summary>
        /// Handler for the running event, raised on the Initializing message.
        /// </summary>
        private static void A4MQueryConsoleModel_Running(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                // HasExited is checked under the lock. If the process ended between the
                // Initializing message and this check, running stays false and Run keeps waiting
                // for the exit handler to set the exited flag.
                _a4MQueryConsoleModel._isA4MConsoleProcessRunning = !_a4MQueryConsoleModel._processA4MQueryConsole.HasExited;
            }
        }
        /// <summary>
        /// Handler for the exit event: resets busy and running, marks the model exited and copies
        /// the exit code. The null check covers an exit reported after Kill or Quit has cleared the
        /// shared instance.
        /// </summary>
        private static void A4MQueryConsoleModel_Exited(object sender, EventArgs e)
        {
            lock (_lockRunningFlags)
            {
                if (_a4MQueryConsoleModel != null)
                {
                    _a4MQueryConsoleModel.IsBusy = false;
                    _a4MQueryConsoleModel._isA4MConsoleProcessRunning = false;
                    _a4MQueryConsoleModel._isA4MConsoleProcessExited = true;
                    // The cast relies on the args being an EventThreadBase, which is what the only
                    // raiser, in ProcessConsoleEvent, passes.
                    _a4MQueryConsoleModel._exitCode = (e as EventThreadBase).ExitCode;
                }
            }
        }

        /// <summary>
        /// Dispatches one console message by its command name. A reply payload is read into a new
        /// args object passed by ref to NetJsonReader.ReadObject, cast back, stored, and only then
        /// flagged, so a waiting request reads the stored object after its flag is seen. Unknown
        /// commands are ignored. Any exception is swallowed; if reading the JSON throws, the flag
        /// stays unset and the waiting request keeps polling.
        /// </summary>
        public void ProcessConsoleEvent(string json, string command, int exitCode = 0)
        {
            try
            {
                switch (command)
                {
                    // The console's first message. It marks the model initialized and raises the
                    // running event, which sets the running flag that releases Run's wait.
                    case "Initializing":
                        IsInitialized = true;
                        A4MConsoleProcessRunning?.Invoke(this, new EventArgs());
                        break;
                    case "ClearCache":
                        _clearCache = true;
                        break;
                    case "ClearTempResources":
                        _clearTempResources = true;
                        break;
                    case "CheckFilterScript":
                        {
                            object args = new FilterScriptArgs();
                            // ReadObject takes its target by ref as object, so each case declares
                            // args as object. The as cast turns an object of any other type into
                            // null, which is then stored.
                            NetJsonReader.ReadObject(json, ref args);
                            _filterScriptArgs = args as FilterScriptArgs;
                            _gotFilterScript = true;
                        }
                        break;
                    // The three proxy commands share one object and flag, so a reply to one proxy
                    // request also ends the wait of another.
                    case "CheckProxy":
                    case "GetProxy":
                    case "SetProxy":
                        {
                            object args = new ProxyArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _proxyArgs = args as ProxyArgs;
                            _gotProxy = true;
                        }
                        break;
                    case "GetAppNews":
                        {
                            object args = new GetAppNewsArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getAppNewsArgs = args as GetAppNewsArgs;
                            _gotAppNews = true;
                        }
                        break;
                    // Kept as raw JSON; no args type is built for this reply.
                    case "GetConfigInfo":
                        _configInfoJson = json;
                        _gotConfigInfo = true;
                        break;
                    case "GetConfigPath":
                        {
                            object args = new GetConfigPathArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getConfigPathArgs = args as GetConfigPathArgs;
                            _gotConfigPath = true;
                        }
                        break;
                    case "GetDateRangeScript":
                        {
                            object args = new GetDateRangeScriptArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getDateRangeScriptArgs = args as GetDateRangeScriptArgs;
                            _gotDateRangeScript = true;
                        }
                        break;
                    case "GetEmailFieldList":
                        {
                            object args = new GetEmailFieldListArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getEmailFieldListArgs = args as GetEmailFieldListArgs;
                            _gotEmailFieldList = true;
                        }
                        break;
                    case "GetExitCodeMessage":
                        {
                            object args = new StandardStringArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getExitCodeMessageArgs = args as StandardStringArgs;
                            _gotExitCodeMessage = true;
                        }
                        break;
                    case "GetFileEncoding":
                        {
                            object args = new GetFileEncodingArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getFileEncodingArgs = args as GetFileEncodingArgs;
                            _gotFileEncoding = true;
                        }
                        break;
                    case "GetHardwareSig":
                        {
                            object args = new HardwareSigArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _hardwareSigArgs = args as HardwareSigArgs;
                            _gotHardwareSigArgs = true;
                        }
                        break;
                    case "GetImapConfig":
                        {
                            object args = new GetImapConfigArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getImapConfigArgs = args as GetImapConfigArgs;
                            _gotImapConfig = true;
                        }
                        break;
                    case "GetOutlookInfo":
                        {
                            object args = new GetOutlookInfoArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getOutlookInfoArgs = args as GetOutlookInfoArgs;
                            _gotOutlookInfo = true;
                        }
                        break;
                    // Completion only; any payload is ignored.
                    case "ImportStemmingFile":
                        _importedStemmingFile = true;
                        break;
                    // Replies to GetLicense, SetLicense and ImportKey all land in _licenseArgs and
                    // set _gotLicense.
                    case "GetLicense":
                    case "SetLicense":
                    case "ImportKey":
                        {
                            object args = new LicenseArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _licenseArgs = args as LicenseArgs;
                            _gotLicense = true;
                        }
                        break;
                    case "GetOutlookSetup":
                        {
                            object args = new GetOutlookSetupArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getOutlookSetupArgs = args as GetOutlookSetupArgs;
                            _gotOutlookSetup = true;
                        }
                        break;
                    case "GetSessionUID":
                        {
                            object args = new SessionUIDArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _sessionUIDArgs = args as SessionUIDArgs;
                            _gotSessionUID = true;
                        }
                        break;
                    case "GetSharedPassword":
                        {
                            object args = new SharedPasswordArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _sharedPasswordArgs = args as SharedPasswordArgs;
                            _gotSharedPassword = true;
                        }
                        break;
                    case "GetStorePath":
                        {
                            object args = new GetStorePathArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getStorePathArgs = args as GetStorePathArgs;
                            _gotStorePath = true;
                        }
                        break;
                    case "GetWindowsInfo":
                        {
                            object args = new GetWindowsInfoArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _getWindowsInfoArgs = args as GetWindowsInfoArgs;
                            _gotWindowsInfo = true;
                        }
                        break;
                    case "SetCacheTempRoot":
                        {
                            object args = new SetCacheTempRootArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _setCacheTempRootArgs = args as SetCacheTempRootArgs;
                            _gotSetCacheTempRoot = true;
                        }
                        break;
                    // Encrypt and decrypt share one result object; the direction is chosen when
                    // the command is sent.
                    case "StringEncrypt":
                    case "StringDecrypt":
                        {
                            object args = new StringEncryptDecryptArgs();
                            NetJsonReader.ReadObject(json, ref args);
                            _stringEncryptDecryptArgs = args as StringEncryptDecryptArgs;
                            _gotStringEncryptDecrypt = true;
                        }
                        break;
                    // Reported when the process ends. It fails any pending GetLicense and raises
                    // the exit event with the exit code passed in, so the static handler marks the
                    // model exited.
                    case "A4MConsoleProcessExited":
                        var e = new EventThreadBase()
                        {
                            ExitCode = exitCode
                        };
                        _failedRequest = true;
                        A4MConsoleProcessExited?.Invoke(this, e);
                        break;
                    // Acknowledged without action; the running state waits for Initializing
                    // instead.
                    case "A4MConsoleProcessStarted":
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        #region Process controal

        /// <summary>
        /// Starts the console if needed and blocks until it reports Initializing or exits. Returns
        /// true at once if it is already running. The result is true only when the wrapper's Init
        /// started the process and no exit was seen during the wait.
        /// </summary>
        public bool Run()
        {
            if (_isA4MConsoleProcessRunning)
                return true;

            // An exited process is not reused. A fresh wrapper also resets both flags so the wait
            // below starts clean, and it is built with force64Console at its default of false
            // rather than the value given to Get.
            if (_isA4MConsoleProcessExited)
            {
                _CreateA4MQueryConsoleThread();
            }

            bool processIsStarted = false;
            if (processIsStarted = _a4MQueryConsoleThread.Init())
            {

                // Wraps the raw input stream in UTF-8 without a byte order mark, so no BOM bytes
                // precede the first command line.
                _UTF8StandardInput = new System.IO.StreamWriter(_a4MQueryConsoleModel._processA4MQueryConsole.StandardInput.BaseStream, new System.Text.UTF8Encoding(false));
                // Both readers start before the wait, because the running flag below is only set
                // once an Initializing message has passed through ProcessConsoleEvent.
                _a4MQueryConsoleThread.StartThreadError();
                _a4MQueryConsoleThread.StartThreadOutput();

                // Polls every 10 ms with no time limit; the loop ends only when the Running or
                // Exited handler changes a flag.
                while ((!_isA4MConsoleProcessRunning) && !_isA4MConsoleProcessExited)
                {
                    System.Threading.Thread.Sleep(10);
                }

            }
            // A process that started but exited during the wait counts as a failure.
            return !_isA4MConsoleProcessExited && processIsStarted;
        }

        /// <summary>
        /// Asks the console to exit, waits for it, and then drops the shared instance. If the
        /// process has already exited it returns at once and keeps the instance. If the process was
        /// never running, it only clears the instance.
        /// </summary>
        public void Quit()
        {
            if (_isA4MConsoleProcessExited)
                return;
            if (_isA4MConsoleProcessRunning)
            {
                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "Quit"
                });
                _a4MQueryConsoleModel?.WriteLineIntoUTF8StandardInput(command.BuildJson());
                // The running flag is cleared by the Exited handler, so this waits for the exit
                // message. It also stops if another path cleared the shared instance meanwhile.
                while (_a4MQueryConsoleModel != null && _isA4MConsoleProcessRunning)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            // The instance is cleared even when no Quit was sent, so the next Get starts over.
            _a4MQueryConsoleModel = null;
        }
        #endregion

        #region Api
        /// <summary>
        /// Shows the common request shape: it requires the running flag, marks the model busy,
        /// sends one JSON line and polls every 10 ms until ProcessConsoleEvent sets the reply flag.
        /// This request has no attempt limit.
        /// </summary>
        public GetOutlookInfoArgs GetOutlookInfo()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                // The flag is cleared before sending, so a true value left from an earlier reply
                // cannot end this wait at once.
                _gotOutlookInfo = false;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetOutlookInfo"
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotOutlookInfo)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _getOutlookInfoArgs;
            }
            return null;
        }
        /// <summary>
        /// Sends the cache name and location and returns true once the console acknowledges, or
        /// false when the console is not running. The acknowledgement carries no data, so true
        /// means the request completed, not what it did.
        /// </summary>
        public bool ClearCache(string cache, string location)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _clearCache = false;

                var command = new NetJsonWriter(new A4MCommandClearCache()
                {
                    Command = "ClearCache",
                    Cache = cache,
                    Location = location
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_clearCache)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Follows the same acknowledgement-only pattern as ClearCache, with no parameters.
        /// </summary>
        public bool ClearTempResources()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _clearTempResources = false;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "ClearTempResources"
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_clearTempResources)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Asks the console to import from sourceLocation. Returns true once the reply flag is set
        /// and false if the console is not running.
        /// </summary>
        public bool ImportStemmingFile(string sourceLocation)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _importedStemmingFile = false;

                var command = new NetJsonWriter(new A4MCommandImportStemmingFile()
                {
                    Command = "ImportStemmingFile",
                    Source = sourceLocation
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_importedStemmingFile)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Waits for the license reply while pumping UI messages through App.DoEvents. It also
        /// stops when the console exits, which sets _failedRequest, or when the app closes. Returns
        /// null after an exit; otherwise it returns _licenseArgs, which after an app-close break
        /// may still hold an earlier reply.
        /// </summary>
        public LicenseArgs GetLicense()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotLicense = false;
                // Cleared here so that an exit seen before this request does not end its wait
                // immediately.
                _failedRequest = false;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetLicense"
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotLicense && !_failedRequest)
                {
                    System.Threading.Thread.Sleep(10);
                    App.DoEvents();
                    if (App.IsClosed)
                        break;
                }

                IsBusy = false;
                return !_failedRequest ? _licenseArgs : null;
            }
            return null;
        }
        /// <summary>
        /// Like GetLicense, it pumps UI messages and breaks when the app closes. It does not watch
        /// for process exit, and it returns _sessionUIDArgs whether or not a new reply arrived.
        /// </summary>
        public SessionUIDArgs GetSessionUID()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotSessionUID = false;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetSessionUID"
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotSessionUID)
                {
                    System.Threading.Thread.Sleep(10);
                    App.DoEvents();
                    if (App.IsClosed)
                        break;
                }

                IsBusy = false;
                return _sessionUIDArgs;
            }
            return null;
        }
        /// <summary>
        /// Waits without a limit for the shared-password reply and returns the stored object.
        /// </summary>
        public SharedPasswordArgs GetSharedPassword()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotSharedPassword = false;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetSharedPassword"
                });
                command.BuildJson();
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotSharedPassword)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _sharedPasswordArgs;
            }
            return null;
        }
        /// <summary>
        /// Sends the license string and returns the reply as raw JSON for the caller to parse.
        /// </summary>
        public string GetConfigInfo(string license)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotConfigInfo = false;

                var command = new NetJsonWriter(new A4MCommandGetConfigInfo()
                {
                    Command = "GetConfigInfo",
                    License = license
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotConfigInfo)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _configInfoJson;
            }
            return null;
        }
        /// <summary>
        /// Sends the activation details and waits up to 500 attempts. Each pass increments attempts
        /// before checking the limit and then sleeps 10 ms. A missing reply therefore ends after
        /// 499 sleeps, about 5 s, with attempts at 500 and a null result.
        /// </summary>
        public LicenseArgs SetLicense(string activationCode = "", string activationPassword = "", string passwordEmail = "")
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotLicense = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandSetLicense()
                {
                    Command = "SetLicense",
                    ActivationCode = activationCode,
                    ActivationPassword = activationPassword,
                    PasswordEmail = passwordEmail
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotLicense)
                {
                    attempts++;
                    // Example: a reply arriving during the third sleep is seen on the fourth check
                    // with attempts at 3, so the test 3 < 500 returns the args.
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _licenseArgs : null;
            }
            return null;
        }
        /// <summary>
        /// Reads the settings for proxyType, waits without a limit, and shares _proxyArgs with
        /// SetProxy and CheckProxy.
        /// </summary>
        public ProxyArgs GetProxy(string proxyType)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotProxy = false;

                var command = new NetJsonWriter(new A4MCommandGetProxy()
                {
                    Command = "GetProxy",
                    ProxyType = proxyType
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotProxy)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _proxyArgs;
            }
            return null;
        }

        /// <summary>
        /// Sends the full proxy settings and returns the console's reply, or null after 500
        /// attempts, about 5 s. The port is nullable and defaults to 0.
        /// </summary>
        public ProxyArgs SetProxy(string proxyType = "", bool enabled = false, bool useRegistry = true, string server = "", int? port = 0, string protocol = "", string userName = "", string password = "")
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotProxy = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandProxy()
                {
                    Command = "SetProxy",
                    ProxyType = proxyType,
                    Enabled = enabled,
                    UseRegistry = useRegistry,
                    Server = server,
                    Port = port,
                    Protocol = protocol,
                    UserName = userName,
                    Password = password
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotProxy)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _proxyArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Sends the same settings as SetProxy under the CheckProxy command. Unlike SetProxy, it
        /// pumps UI messages with App.DoEvents on each pass, so the window keeps responding while
        /// the check runs.
        /// </summary>
        public ProxyArgs CheckProxy(string proxyType = "", bool enabled = false, bool useRegistry = true, string server = "", int? port = 0, string protocol = "", string userName = "", string password = "")
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotProxy = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandProxy()
                {
                    Command = "CheckProxy",
                    ProxyType = proxyType,
                    Enabled = enabled,
                    UseRegistry = useRegistry,
                    Server = server,
                    Port = port,
                    Protocol = protocol,
                    UserName = userName,
                    Password = password
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotProxy)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    App.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _proxyArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Sends the GUI executable's file version and waits up to 300 attempts, about 3 s, while
        /// pumping UI messages. It returns _getAppNewsArgs even after a timeout, so the caller then
        /// gets the empty initial object or the last news received.
        /// </summary>
        public GetAppNewsArgs GetAppNews()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotAppNews = false;

                int attempts = 0;
                int maxAttempts = 300;

                // FileVersionInfo reads the version resource of App.A4M5GuiExeName; FileVersion is
                // null when that file has no version information.
                var command = new NetJsonWriter(new A4MCommandGetAppNews()
                {
                    Command = "GetAppNews",
                    GuiVersion = FileVersionInfo.GetVersionInfo(App.A4M5GuiExeName).FileVersion
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotAppNews)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    App.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _getAppNewsArgs;
            }
            return null;
        }

        /// <summary>
        /// Imports a key from source. The reply arrives through the same license flag and object as
        /// GetLicense, with a 500-attempt limit and null on timeout.
        /// </summary>
        public LicenseArgs ImportKey(string source)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotLicense = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandImportKey()
                {
                    Command = "ImportKey",
                    Source = source
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotLicense)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _licenseArgs : null;
            }
            return null;
        }

        /// <summary>
        /// encrypt selects StringEncrypt or StringDecrypt, and both replies fill
        /// _stringEncryptDecryptArgs. Returns null after about 5 s without a reply.
        /// </summary>
        public StringEncryptDecryptArgs StringEncryptDecrypt(bool encrypt, string value, string password = "")
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotStringEncryptDecrypt = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandStringEncryptDecrypt()
                {
                    Command = encrypt ? "StringEncrypt" : "StringDecrypt",
                    Password = password,
                    Value = value
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotStringEncryptDecrypt)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _stringEncryptDecryptArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Looks up the settings for emailAddress and waits without a limit.
        /// </summary>
        public GetImapConfigArgs GetImapConfig(string emailAddress)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotImapConfig = false;

                var command = new NetJsonWriter(new A4MCommandGetImapConfig()
                {
                    Command = "GetImapConfig",
                    EmailAddress = emailAddress
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotImapConfig)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _getImapConfigArgs;
            }
            return null;
        }

        /// <summary>
        /// Sends filterType and filterString as a CheckFilterScript command and returns the
        /// console's answer in _filterScriptArgs; it waits without a limit.
        /// </summary>
        public FilterScriptArgs ValidateFilter(string filterType, string filterString)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotFilterScript = false;

                var command = new NetJsonWriter(new A4MCommandCheckFilterScript()
                {
                    Command = "CheckFilterScript",
                    Type = filterType,
                    Query = filterString
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotFilterScript)
                {
                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return _filterScriptArgs;
            }
            return null;
        }

        /// <summary>
        /// Queries the console only until one reply has been stored. After that _gotConfigPath
        /// stays true and the stored args are returned without a round trip. A null result leaves
        /// the flag false, so the next call tries again.
        /// </summary>
        public GetConfigPathArgs GetConfigPath()
        {
            if (!_gotConfigPath)
                return _getConfigPath();
            return _getConfigPathArgs;
        }

        /// <summary>
        /// Only GetConfigPath calls this, and only when the flag is already false; it then follows
        /// the 500-attempt pattern.
        /// </summary>
        private GetConfigPathArgs _getConfigPath()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotConfigPath = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetConfigPath"
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotConfigPath)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getConfigPathArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Asks the console for a date-range script for sourceFormat, passing dateFrom and dateTo
        /// as the given strings; returns null after 500 attempts.
        /// </summary>
        public GetDateRangeScriptArgs GetDateRangeScript(string sourceFormat, string dateFrom, string dateTo)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotDateRangeScript = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MGetDateRangeScript()
                {
                    Command = "GetDateRangeScript",
                    DateFrom = dateFrom,
                    DateTo = dateTo,
                    SourceFormat = sourceFormat
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotDateRangeScript)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getDateRangeScriptArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Requests the field list for format, writing through this instance's writer directly
        /// rather than through the shared instance; returns null after 500 attempts.
        /// </summary>
        public GetEmailFieldListArgs GetEmailFieldList(string format)
        {
            if (_isA4MConsoleProcessRunning)
            {
                _gotEmailFieldList = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new GetEmailFieldList()
                {
                    Command = "GetEmailFieldList",
                    Format = format,
                });

                WriteLineIntoUTF8StandardInput(command.BuildJson());

                while (!_gotEmailFieldList)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getEmailFieldListArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Asks the console for the text of exitCode. The reply is read as StandardStringArgs, and
        /// the method returns null after 500 attempts.
        /// </summary>
        public StandardStringArgs GetExitCodeMessage(int exitCode)
        {
            if (_isA4MConsoleProcessRunning)
            {
                _gotExitCodeMessage = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new GetExitCodeMessage()
                {
                    Command = "GetExitCodeMessage",
                    ExitCode = exitCode
                });

                WriteLineIntoUTF8StandardInput(command.BuildJson());

                while (!_gotExitCodeMessage)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getExitCodeMessageArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Returns the Windows information reply, or null after 500 attempts without one.
        /// </summary>
        public GetWindowsInfoArgs GetWindowsInfo()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotWindowsInfo = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetWindowsInfo"
                });
                string json = command.BuildJson();
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(json);


                while (!_gotWindowsInfo)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getWindowsInfoArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Cached the same way as GetConfigPath: the console is asked until a reply is stored, and
        /// the stored args are reused after that.
        /// </summary>
        public GetOutlookSetupArgs GetOutlookSetup()
        {
            if (!_gotOutlookSetup)
                return _getOutlookSetup();
            return _getOutlookSetupArgs;
        }

        private GetOutlookSetupArgs _getOutlookSetup()
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotOutlookSetup = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommand()
                {
                    Command = "GetOutlookSetup"
                });
                string json = command.BuildJson();
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(json);


                while (!_gotOutlookSetup)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getOutlookSetupArgs : null;
            }
            return null;
        }

        public GetStorePathArgs GetStorePath(string format, string location)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotStorePath = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandGetStorePath()
                {
                    Command = "GetStorePath",
                    Format = format,
                    Location = location
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotStorePath)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getStorePathArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Returns null without contacting the console when both folders are null or empty, unless
        /// force is set, so an empty pair can still be sent on purpose. Waits only 100 attempts,
        /// about 1 s, before returning null.
        /// </summary>
        public SetCacheTempRootArgs SetCacheTempRoot(string cacheFolder, string tempFolder, bool force = false)
        {
            if (!force && string.IsNullOrEmpty(cacheFolder) && string.IsNullOrEmpty(tempFolder))
                return null;

            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotSetCacheTempRoot = false;

                int attempts = 0;
                int maxAttempts = 100;

                var command = new NetJsonWriter(new A4MCommandSetCacheTempRoot()
                {
                    Command = "SetCacheTempRoot",
                    CacheFolder = cacheFolder,
                    TempFolder = tempFolder
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotSetCacheTempRoot)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _setCacheTempRootArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Sends type and drive and returns the signature reply, or null after 500 attempts.
        /// </summary>
        public HardwareSigArgs GetHardwareSig(string type, string drive)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotHardwareSigArgs = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandGetHardwareSig()
                {
                    Command = "GetHardwareSig",
                    Type = type,
                    Drive = drive
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotHardwareSigArgs)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                }

                IsBusy = false;
                return attempts < maxAttempts ? _hardwareSigArgs : null;
            }
            return null;
        }

        /// <summary>
        /// Pumps UI messages and stops when the app closes as well as after 500 attempts. A break
        /// on app close leaves attempts below 500, so it returns _getFileEncodingArgs, which may
        /// still hold the reply for an earlier file.
        /// </summary>
        public GetFileEncodingArgs GetFileEncoding(string fileName)
        {
            if (_isA4MConsoleProcessRunning)
            {
                IsBusy = true;
                _gotFileEncoding = false;

                int attempts = 0;
                int maxAttempts = 500;

                var command = new NetJsonWriter(new A4MCommandGetFileEncoding()
                {
                    Command = "GetFileEncoding",
                    FileName = fileName
                });
                _a4MQueryConsoleModel.WriteLineIntoUTF8StandardInput(command.BuildJson());


                while (!_gotFileEncoding)
                {
                    attempts++;
                    if (attempts == maxAttempts)
                        break;

                    System.Threading.Thread.Sleep(10);
                    App.DoEvents();
                    if (App.IsClosed)
                        break;
                }

                IsBusy = false;
                return attempts < maxAttempts ? _getFileEncodingArgs : null;
            }
            return null;
        }

        #endregion
        /// <summary>
        /// Writes one command per line and flushes at once, so the line leaves the writer's buffer
        /// before the caller starts polling for the reply. Exceptions are swallowed: if Run has not
        /// yet created the writer, the call throws NullReferenceException and nothing is sent.
        /// </summary>
        public void WriteLineIntoUTF8StandardInput(string s)
        {
            try
            {
                _UTF8StandardInput.WriteLine(s);
                _UTF8StandardInput.Flush();
            }
            catch (Exception)
            {
            }
        }
    }
}
