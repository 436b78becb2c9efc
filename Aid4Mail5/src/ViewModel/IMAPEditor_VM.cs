/*
 * View model for editing one IMAP account's settings kept in an INI-style file. LoadIMAPFile reads
 * keys from the IMAP_Account section into bindable properties, decrypting the password through
 * A4MQueryConsoleModel unless an ExpiryDate key is present. SaveIMAPFile writes them back to a
 * file named after EmailAddress, encrypting the password again under the same rule. Both build a
 * string from host, user, password, port and security, and the save compares it with the previous
 * one to set IsModified. LoadImapConfig fills address, user, host and port from a lookup rather
 * than a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using MVVM;

namespace Aid4Mail5.ViewModel {
	public class IMAPEditor_VM : Base_VM {
		public class ImapConfigArgs {
			public string EmailAddress = "";
			public string UserName = "";
			public string ServerHost = "";
			public int ServerPort = 0;
			public bool UseSSL = false;
		}


		public string ImapFileNameWithoutExtension { get; set; }
		public string LastImapFilePath { get; set; }

		/// <summary>
		/// _settingsSnapshot is filled only during load or save and then emptied;
		/// _savedSettingsSnapshot keeps the last snapshot. Example: host "h", user "u", empty
		/// password, port "993", security "Auto" give "hu993Auto".
		/// </summary>
		private string _settingsSnapshot = null;
		private string _savedSettingsSnapshot = null;
		private string _connectionSecurity = null;
		private string _securedPassword = null;
		private string _serverHost = null;
		private string _serverPort = null;
		private int _serverTimeout;
		private bool _useLogFile;
		private string _userName = null;
		private string _emailAddress = null;
		private bool _isValidEmailAddress = false;
		private bool _showEmailAddressError = false;
		private bool _areAllFieldsFilled = false;
		/// <summary>
		/// Set in LoadIMAPFile to the file name with its extension and without its folder.
		/// </summary>
		private string _savImapFileName;
		/// <summary>
		/// Set through the field in LoadIMAPFile, bypassing the HasExpiryDate notification; while
		/// true, passwords are read and written as stored, with no decryption or encryption.
		/// </summary>
		private bool _hasExpiryDate = false;
		private string _expiryDate;
		private double _zoom;


		public bool HasExpiryDate {
			get { return _hasExpiryDate; }
			set {
				if (_hasExpiryDate != value) {
					_hasExpiryDate = value;
					NotifyPropertyChanged("HasExpiryDate");
				}
			}
		}

		public Dictionary<SSL, string> SSL_DisplayOptions { get; private set; }
		

		public IMAPEditor_VM(double zoom) {
			Zoom = zoom;
			SSL_DisplayOptions = new Dictionary<SSL, string>() {
				{ SSL.None, "(None)" }, { SSL.Auto, "Auto" }, { SSL.StartTLS, "StartTLS" }, { SSL.SSL_TLS, "SSL/TLS" }, { SSL.OAUTH2, "OAuth2" },
			};
			// Both snapshots start empty, so saving without a load compares against "": with
			// defaults and the other three fields null, the new snapshot is "993Auto" and
			// IsModified becomes true.
			_settingsSnapshot = "";
			_savedSettingsSnapshot = "";
			IsModified = false;
			IsModeEdition = false;
			ConnectionSecurity = "Auto";
			ServerPort = "993";
			ServerTimeout = 90;
			UseLogFile = true;
			EmailAddress = "";
			HasExpiryDate = false;
			_expiryDate = "";
		}


		public void LoadIMAPFile(string ImapFilePath) {    // load settings from Imap settings file
			// Recorded before reading, so it is kept even when the read fails.
			_savImapFileName = Path.GetFileName(ImapFilePath);
			// Any exception ends loading silently; properties already set keep their new values
			// and the saved snapshot is left as before.
			try {
				var ini = new IniFileReader(ImapFilePath);
				ini.ReadFile();

				string value;
				// Read first because its presence decides below whether the password is decrypted.
				if (ini.Read("IMAP_Account", "ExpiryDate", out value)) {
					_hasExpiryDate = true;
					_expiryDate = value;
				}

				if (ini.Read("IMAP_Account", "ServerHost", out value)) { ServerHost = value; }
				if (ini.Read("IMAP_Account", "UserName", out value)) { UserName = value; }
				// A non-empty SecuredPassword wins; if its decryption fails the property keeps its
				// previous value. An empty or missing SecuredPassword falls back to the Password
				// key.
				if (ini.Read("IMAP_Account", "SecuredPassword", out value)) {
					if (value != "") {
						if (_hasExpiryDate) {
							SecuredPassword = value;														// this is already encrypted string
						}
						else {
							var args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value);
							if (args.ErrorCode == (int)ErrorCode.Ok) {
								SecuredPassword = args.Result;
							}
						}
					}
					else if (ini.Read("IMAP_Account", "Password", out value)) {			// encrypted password
						SecuredPassword = DecryptStoredPassword(value);
					}
				}
				else if (ini.Read("IMAP_Account", "Password", out value)) {			// encrypted password
					SecuredPassword = DecryptStoredPassword(value);
				}
				if (ini.Read("IMAP_Account", "ServerPort", out value)) { ServerPort = value; }
				if (ini.Read("IMAP_Account", "ConnectionSecurity", out value)) {
					// The file holds "SSL/TLS" while the property holds "SSL_TLS"; SaveIMAPFile
					// maps it back.
					if (value == "SSL/TLS") {
						ConnectionSecurity = "SSL_TLS";
					}
					else {
						ConnectionSecurity = value;
					}
				}
				if (ini.Read("IMAP_Account", "UseLogFile", out bool b1)) { UseLogFile = b1; }

				// A non-empty LogFile value turns logging on even when UseLogFile was read as
				// false.
				if (ini.Read("IMAP_Account", "LogFile", out value)) {
					if (value != "") {
						UseLogFile = true;
					}
				}

				//
				// old stuff no more used now than expect the user to have the old UI :
				//
				if (ini.Read("IMAP_Account", "InvalidChars", out value)) {
					InvalidChars = value;
				}
				if (ini.Read("IMAP_Account", "LogFile", out value)) {
					LogFile = value;
				}
				if (ini.Read("IMAP_Account", "MaxEmailSize", out int i)) {
					MaxEmailSize = i;
				}
				if (ini.Read("IMAP_Account", "MaxFolderLength", out i)) {
					MaxFolderLength = i;
				}
				if (ini.Read("IMAP_Account", "MaxPathLength", out i)) {
					MaxPathLength = i;
				}
				// The Password key is also kept raw in Password so a save writes it back
				// unchanged.
				if (ini.Read("IMAP_Account", "Password", out value)) {
					Password = value;
				}
				// A timeout in the file replaces the constructor default of 90.
				if (ini.Read("IMAP_Account", "ServerTimeout", out i)) {
					ServerTimeout = i;
				}
				if (ini.Read("IMAP_Account", "UseProxy", out value)) {
					UseProxy = value;
				}
				if (ini.Read("IMAP_Account", "EmailAddress", out value)) {
					EmailAddress = value;
				}
				// With no EmailAddress key, the address is the file name minus the IMAP settings
				// extension. A shorter name throws, which ends loading.
				if (EmailAddress == "") {
					var s = Path.GetFileName(ImapFilePath);
					EmailAddress = s.Substring(0, s.Length - App.ImapIniExt.Length);
				}
				//
				// end of note
				//

				// for IsModified ...
				_settingsSnapshot += (ServerHost == null ? "" : ServerHost);
				_settingsSnapshot += (UserName == null ? "" : UserName);
				_settingsSnapshot += (SecuredPassword == null ? "" : SecuredPassword);
				_settingsSnapshot += (ServerPort == null ? "" : ServerPort);
				_settingsSnapshot += (ConnectionSecurity == null ? "" : ConnectionSecurity);
				// Loading only sets the baseline; IsModified is left as it was.
				_savedSettingsSnapshot = _settingsSnapshot;
				_settingsSnapshot = "";
			}
			catch {
			}
		}

		/// <summary>
		/// Returns the input unchanged when an expiry date is present or it is empty; if decryption
		/// fails, the raw stored text is returned instead.
		/// </summary>
		private string DecryptStoredPassword(string value) {
			if (_hasExpiryDate || value == "") {
				return value;
			}
			var decArgs = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, value);
			return decArgs.ErrorCode == (int)ErrorCode.Ok ? decArgs.Result : value;
		}

		/// <summary>
		/// Fields change only for a non-null result with an Ok code; the integer port becomes a
		/// string. App.DoEvents runs in every case.
		/// </summary>
		public void LoadImapConfig(string emailAddress) {
			var args = A4MQueryConsoleModel.Get(false).GetImapConfig(emailAddress);
			if (args != null && args.ErrorCode == (int)ErrorCode.Ok) {
				EmailAddress = args.EmailAddress;
				UserName = args.UserName;
				ServerHost = args.ServerHost;
				ServerPort = args.ServerPort.ToString();
			}
			App.DoEvents();
		}

		/// <summary>
		/// Writes to App.ImapFilesFolderPath\EmailAddress + App.ImapIniExt. An empty password keeps
		/// the current SecuredPassword. A failure is shown, leaves IsModified false and returns false.
		/// </summary>
		public bool SaveIMAPFile(string password = "") {    // save settings in imap settings file named after the email address
			IsModified = false;
			try {
                // EmailAddress is used verbatim as the file name, so a changed address writes a
                // new file.
                LastImapFilePath = App.ImapFilesFolderPath + "\\" + EmailAddress + App.ImapIniExt;
				var ini = new IniFileWriter(LastImapFilePath);
                if (password != "") {
					SecuredPassword = password;  // kept readable in memory, as after loading
				}

				ini.AddSectionWithoutNewLine("IMAP_Account");

				string connectionSecurity = ConnectionSecurity == "SSL_TLS" ? "SSL/TLS" : ConnectionSecurity;
				ini.AddLine("ConnectionSecurity", connectionSecurity);

				string storedPassword = SecuredPassword;
				// Only a non-empty password without an expiry date is encrypted; a failed
				// encryption throws, which the catch reports and turns into a false return.
				if (!_hasExpiryDate && !string.IsNullOrEmpty(storedPassword)) {
					var encArgs = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, storedPassword);
					if (encArgs.ErrorCode != (int)ErrorCode.Ok) {
						throw new InvalidOperationException("Password encryption failed.");
					}
					storedPassword = encArgs.Result;
				}
				ini.AddLine("SecuredPassword", storedPassword);  // encrypted password

				// Written only when loading found the key, so files with an expiry date keep it.
				if (_hasExpiryDate) {
					ini.AddLine("ExpiryDate", _expiryDate);
				}
				ini.AddLine("ServerHost", ServerHost);
				ini.AddLine("ServerPort", ServerPort);
				ini.AddLine("UseLogFile", UseLogFile);
				ini.AddLine("UserName", UserName);
				//
				// old stuff no more used now than expect the user to have the old UI :
				//
				if (InvalidChars == "")
					ini.AddKey("InvalidChars");
				else
					ini.AddLine("InvalidChars", InvalidChars);

				if (LogFile == "")
					ini.AddKey("LogFile");
				else
					ini.AddLine("LogFile", LogFile);

				if (Password == "")
					ini.AddKey("Password");
				else
					ini.AddLine("Password", Password);

				if (MaxEmailSize == 0)
					ini.AddKey("MaxEmailSize");
				else
					ini.AddLine("MaxEmailSize", MaxEmailSize);

				if (MaxFolderLength == 0)
					ini.AddKey("MaxFolderLength");
				else
					ini.AddLine("MaxFolderLength", MaxFolderLength);

				if (MaxPathLength == 0)
					ini.AddKey("MaxPathLength");
				else
					ini.AddLine("MaxPathLength", MaxPathLength);

				if (ServerTimeout == 0)
					ini.AddKey("ServerTimeout");
				else
					ini.AddLine("ServerTimeout", ServerTimeout);

				ini.AddLine("UseProxy", UseProxy);
				ini.AddLine("EmailAddress", EmailAddress);
				//
				// end of note
				//
				if (ini.WriteFile() != 0)
					throw new IOException();

				// for IsModified ...
				_settingsSnapshot += (ServerHost == null ? "" : ServerHost);
				_settingsSnapshot += (UserName == null ? "" : UserName);
				// Like the loaded snapshot, it takes SecuredPassword: the typed password or the kept one.
				_settingsSnapshot += (SecuredPassword == null ? "" : SecuredPassword);
				_settingsSnapshot += (ServerPort == null ? "" : ServerPort);
				_settingsSnapshot += (ConnectionSecurity == null ? "" : ConnectionSecurity);
				// True when this save changed a tracked field: loaded "hu993Auto" and port changed
				// to "143" gives "hu143Auto", so IsModified becomes true.
				IsModified = _settingsSnapshot != _savedSettingsSnapshot;
				_savedSettingsSnapshot = _settingsSnapshot;
				_settingsSnapshot = "";
				return true;
			}
			catch (Exception ex) {
				// Errors from writing, encryption or path building all end here, shown in the main
				// window's message box.
				MainWindow_VM.Get().MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
				return false;
			}
		}

		public string ConnectionSecurity {
			get => _connectionSecurity;
			set {
				if (_connectionSecurity != value) {
					_connectionSecurity = value;
					NotifyPropertyChanged("ConnectionSecurity");
				}
			}
		}

		public int ServerTimeout {
			get => _serverTimeout;
			set {
				if (_serverTimeout != value) {
					_serverTimeout = value;
					NotifyPropertyChanged("ServerTimeout");
				}
			}
		}
		/// <summary>
		/// Holds the readable password in memory; encryption happens only when writing the file.
		/// </summary>
		public string SecuredPassword {
			get => _securedPassword;
			set {
				if (_securedPassword != value) {
					_securedPassword = value;
					NotifyPropertyChanged("SecuredPassword");
				}
			}
		}
		public string ServerHost {
			get => _serverHost;
			set {
				if (_serverHost != value) {
					// The equality check uses the untrimmed value, so setting " h" when "h" is
					// stored raises a notification even though the stored text is the same.
					_serverHost = value.Trim();
					NotifyPropertyChanged("ServerHost");
				}
			}
		}
		public string ServerPort {
			get => _serverPort;
			set {
				if (_serverPort != value) {
					_serverPort = value.Trim();
					NotifyPropertyChanged("ServerPort");
				}
			}
		}
		public bool UseLogFile {
			get => _useLogFile;
			set {
				if (_useLogFile != value) {
					_useLogFile = value;
					NotifyPropertyChanged("UseLogFile");
				}
			}
		}
		public string UserName {
			get => _userName;
			set {
				if (_userName != value) {
					_userName = value.Trim();
					NotifyPropertyChanged("UserName");
				}
			}
		}
		public string EmailAddress {
			get => _emailAddress;
			set {
				if (_emailAddress != value) {
					// Not trimmed, unlike host, user and port, though it names the saved file.
					_emailAddress = value;
					NotifyPropertyChanged("EmailAddress");
				}
			}
		}
		public bool IsValidEmailAddress {
			get => _isValidEmailAddress;
			set {
				if (_isValidEmailAddress != value) {
					_isValidEmailAddress = value;
					NotifyPropertyChanged("IsValidEmailAddress");
				}
			}
		}
		public bool ShowEmailAddressError {
			get => _showEmailAddressError;
			set {
				if (_showEmailAddressError != value) {
					_showEmailAddressError = value;
					NotifyPropertyChanged("ShowEmailAddressError");
				}
			}
		}
		public bool AreAllFieldsFilled {
			get => _areAllFieldsFilled;
			set {
				if (_areAllFieldsFilled != value) {
					_areAllFieldsFilled = value;
					NotifyPropertyChanged("AreAllFieldsFilled");
				}
			}
		}

		public double Zoom {
			get => _zoom;
			set {
				if (_zoom != value) {
					_zoom = value;
					NotifyPropertyChanged("Zoom");
				}
			}
		}


		//======================== Note ==================================
		// we don't edit anymore the following properties, even if they are used.


		public string InvalidChars { get; set; }
		public string LogFile { get; set; }

		public int MaxEmailSize { get; set; } = 0;  // MB

		public int MaxFolderLength { get; set; } = 0;  // used for IMAP only
		public int MaxPathLength { get; set; } = 0;  // used for IMAP only
		public string Password { get; set; }    // encrypted password, old style kept for compatibility

		public int Namespace { get; set; }  // used for IMAP only
		public string UseProxy { get; set; }   // for IMAP only


		/// <summary>
		/// Plain property with no change notification; SaveIMAPFile sets it from the snapshot
		/// comparison.
		/// </summary>
		public bool IsModified { get; set; }
		public bool IsModeEdition { get; set; }


		public string IMAPFileToDelete { get; set; }
	}
}
