/*
 * Holds the license state that the UI binds to. This covers the current edition and its trial,
 * light, beta and debug flags decoded from a license result code, the edition named in an earlier
 * key file, and feature switches read from a JSON configuration string. LoadLicenseInfo unpacks
 * the bit fields of the result code and passes the concurrency and reopen choices to the settings
 * singleton, while ReadPreviousKeyFile fills the previous-edition flags on its own. Configuration
 * takes two calls in order: LoadConfigDictionary flattens the JSON into ConfigDictionary, then
 * LoadSettingsFromConfigInfo looks up availability entries there and copies them into the
 * settings, project and token singletons. Edition and trial setters refresh the main window title
 * through the view model passed to the constructor, so that reference must be set before any of
 * them changes a value.
 */
using MVVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Aid4Mail5.ViewModel
{
	public class A4MLicense : Base_VM
	{
		/// <summary>
		/// Owner view model: the edition and trial setters call its UpdateMainWindowTitle, and the
		/// load methods read its Project and FreshInstall.
		/// </summary>
		private MainWindow_VM _mainWindow_VM;
		/// <summary>
		/// Previous-edition flags, changed only through their properties; ReadPreviousKeyFile
		/// clears all of them and then sets at most one.
		/// </summary>
		private bool _isEnterprisePreviousEdition;
		private bool _isInvestigatorPreviousEdition;
		private bool _isInvestigatorLightPreviousEdition;
		private bool _isConverterPreviousEdition;
		private bool _isConverterLightPreviousEdition;
		/// <summary>
		/// Current-license flags, set by LoadLicenseInfo from the packed result code.
		/// </summary>
		private bool _isEnterpriseEdition;
		private bool _isInvestigatorEdition;
		private bool _isInvestigatorLightEdition;
		private bool _isConverterEdition;
		private bool _isConverterLightEdition;
		private bool _isLightEdition;
		private bool _isTrialVersion;
		/// <summary>
		/// Feature switches filled by LoadSettingsFromConfigInfo; as bool fields they start false,
		/// so a feature stays off until its configuration entry reads exactly "true".
		/// </summary>
		private bool _canShowSourceDelegateSection;
		private bool _canShowTargetDelegateSection;
		private bool _canShowTargetFolderStructureTemplate;
		private bool _canUseTokenization;
		private bool _canUseBatesNumbering;
		private bool _canUsePdfFormat;
		private bool _canShowTargetFileNameTemplate;
		private bool _canShowFolderSearchQuery;
		private bool _canShowNativeFilterSection;
		private bool _canShowIncludeHiddenFoldersOption;
		private bool _acceptConcurrentSessions;

		public const string Sep = ".";     // The JSON path segment separator.

		/// <summary>
		/// Edition named in the earlier key file; None when no file was read or its name matched no
		/// case. HasPreviousFullEdition tests this.
		/// </summary>
		public Edition PreviousFullEdition { get; private set; }

		/// <summary>
		/// Filled by LoadConfigDictionary. Each key is the nested JSON key names run together with
		/// no separator, which is why lookups strip Sep from dotted paths.
		/// </summary>
		public Dictionary<string, string> ConfigDictionary { get; private set; }
		/// <summary>
		/// Target folder path formats that the configuration marks available, each mapped to its
		/// localized label; LoadSettingsFromConfigInfo rebuilds it as a new instance.
		/// </summary>
		public Dictionary<TargetFolderPathFormat, string> TargetFolderPathFormatDictionary { get; private set; }


		public A4MLicense(MainWindow_VM mainWindow_VM)
		{
			// Stored before any property setter runs, because edition setters call back into it
			// whenever they change a value.
			_mainWindow_VM = mainWindow_VM;

			Edition = Edition.None;
			IsEnterpriseEdition = false;
			_isInvestigatorEdition = false;
			_isInvestigatorLightEdition = false;
			_isConverterEdition = false;
			_isConverterLightEdition = false;
			IsUnlimitedEdition = false;

			PreviousFullEdition = Edition.None;

			_isEnterprisePreviousEdition = false;
			_isInvestigatorPreviousEdition = false;
			_isInvestigatorLightPreviousEdition = false;
			_isConverterPreviousEdition = false;

			IsTrialVersion = false;
			_isLightEdition = false;
			IsBetaVersion = false;
			IsDebugVersion = false;

			AcceptConcurrentSessions = false;
			ActivationCode = "";
			Password = "";
			DateStart = null;
			DateEnd = null;
			Licensee = "";

			TargetFolderPathFormatDictionary = new Dictionary<TargetFolderPathFormat, string>();
			ConfigDictionary = new Dictionary<string, string>();

			CanShowSourceDelegateSection = false;
			CanShowTargetDelegateSection = false;
			CanShowSourceNamespaceSection = false;
			CanShowTargetNamespaceSection = false;
		}

		/// <summary>
		/// Clears each previous-edition flag through its property, so bindings see each change, and
		/// resets PreviousFullEdition, which raises no notification.
		/// </summary>
		public void ResetPreviousEdition()
		{
			IsEnterprisePreviousEdition = false;
			IsInvestigatorPreviousEdition = false;
			IsInvestigatorLightPreviousEdition = false;
			IsConverterPreviousEdition = false;
			IsConverterLightPreviousEdition = false;
			PreviousFullEdition = Edition.None;
		}

		/// <summary>
		/// Reads the key file in the app config folder and replaces the previous-edition state with
		/// the edition its Edition entry names. Any exception from reading is swallowed and leaves
		/// the state as it was.
		/// </summary>
		public void ReadPreviousKeyFile()
		{
			try
			{
				// Use A4M key
				KeyFileReader keyFileReader = new KeyFileReader(App.AppConfigFolderPath + System.IO.Path.DirectorySeparatorChar + App.A4MKeyFull);
				keyFileReader.ReadFile();

				try
				{
					string editionName;
					if (keyFileReader.Read("Edition", out editionName))
					{
						// Reset happens only once an Edition entry exists, so a file without one
						// keeps the earlier state; an unrecognized name ends with every flag
						// cleared and PreviousFullEdition set to None.
						ResetPreviousEdition();

						switch (editionName)
						{
							case "Aid4Mail Enterprise":
								IsEnterprisePreviousEdition = true;
								PreviousFullEdition = Edition.Enterprise;
								break;

							case "Aid4Mail Investigator":
								IsInvestigatorPreviousEdition = true;
								PreviousFullEdition = Edition.Investigator;
								break;

							case "Aid4Mail Investigator Light":
								IsInvestigatorLightPreviousEdition = true;
								PreviousFullEdition = Edition.InvestigatorLight;
								break;

							case "Aid4Mail Converter":
								IsConverterPreviousEdition = true;
								PreviousFullEdition = Edition.Converter;
								break;

							case "Aid4Mail Converter Light":
								IsConverterLightPreviousEdition = true;
								PreviousFullEdition = Edition.ConverterLight;
								break;

							default:
								break;
						}
					}
				}
				catch (Exception exc)
				{
				}
			}
			catch (Exception exc)
			{
			}
		}

		/// <summary>
		/// Like the other notifying properties here, raises PropertyChanged only when the value
		/// actually changes. LoadLicenseInfo sets it to the opposite of IsConverterEdition.
		/// </summary>
		public bool AcceptConcurrentSessions
		{
			get { return _acceptConcurrentSessions; }
			set
			{
				if (_acceptConcurrentSessions != value)
				{
					_acceptConcurrentSessions = value;
					NotifyPropertyChanged("AcceptConcurrentSessions");
				}
			}
		}

		public bool CanUseTokenization
		{
			get { return _canUseTokenization; }
			set
			{
				if (_canUseTokenization != value)
				{
					_canUseTokenization = value;
					NotifyPropertyChanged("CanUseTokenization");
				}
			}
		}

		public bool CanUseBatesNumbering
		{
			get { return _canUseBatesNumbering; }
			set
			{
				if (_canUseBatesNumbering != value)
				{
					_canUseBatesNumbering = value;
					NotifyPropertyChanged("CanUseBatesNumbering");
				}
			}
		}

		public bool CanUsePdfFormat
		{
			get { return _canUsePdfFormat; }
			set
			{
				if (_canUsePdfFormat != value)
				{
					_canUsePdfFormat = value;
					NotifyPropertyChanged("CanUsePdfFormat");
				}
			}
		}

		/// <summary>
		/// This setter stores the value without raising PropertyChanged, as do the target delegate,
		/// folder search, native filter and hidden folders setters below.
		/// </summary>
		public bool CanShowSourceDelegateSection
		{
			get { return _canShowSourceDelegateSection; }
			set
			{
				if (_canShowSourceDelegateSection != value)
				{
					_canShowSourceDelegateSection = value;
				}
			}
		}

		/// <summary>
		/// Set only by LoadSettingsFromConfigInfo, without change notification.
		/// </summary>
		public bool CanShowSourceNamespaceSection { get; private set; }

		public bool CanShowTargetDelegateSection
		{
			get { return _canShowTargetDelegateSection; }
			set
			{
				if (_canShowTargetDelegateSection != value)
				{
					_canShowTargetDelegateSection = value;
				}
			}
		}

		public bool CanShowTargetNamespaceSection { get; private set; }

		public bool CanShowTargetFolderStructureTemplate
		{
			get { return _canShowTargetFolderStructureTemplate; }
			set
			{
				if (_canShowTargetFolderStructureTemplate != value)
				{
					_canShowTargetFolderStructureTemplate = value;
					NotifyPropertyChanged("CanShowTargetFolderStructureTemplate");
				}
			}
		}

		public bool CanShowTargetFileNameTemplate
		{
			get { return _canShowTargetFileNameTemplate; }
			set
			{
				if (_canShowTargetFileNameTemplate != value)
				{
					_canShowTargetFileNameTemplate = value;
					NotifyPropertyChanged("CanShowTargetFileNameTemplate");
				}
			}
		}

		public bool CanShowFolderSearchQuery
		{
			get { return _canShowFolderSearchQuery; }
			set
			{
				if (_canShowFolderSearchQuery != value)
				{
					_canShowFolderSearchQuery = value;
				}
			}
		}

		public bool CanShowNativeFilterSection
		{
			get { return _canShowNativeFilterSection; }
			set
			{
				if (_canShowNativeFilterSection != value)
				{
					_canShowNativeFilterSection = value;
				}
			}
		}

		public bool CanShowIncludeHiddenFoldersOption
		{
			get { return _canShowIncludeHiddenFoldersOption; }
			set
			{
				if (_canShowIncludeHiddenFoldersOption != value)
				{
					_canShowIncludeHiddenFoldersOption = value;
				}
			}
		}

		/// <summary>
		/// Holds bits 8 to 15 of the license result code cast to Edition, so the light bit (8) and
		/// the unlimited bit (9) are part of the value.
		/// </summary>
		public Edition Edition { get; private set; }

		public bool IsConverterPreviousEdition {
			get { return _isConverterPreviousEdition; }
			private set
			{
				if (_isConverterPreviousEdition != value)
				{
					_isConverterPreviousEdition = value;
					NotifyPropertyChanged("IsConverterPreviousEdition");
				}
			}
		}

		public bool IsConverterLightPreviousEdition
		{
			get { return _isConverterLightPreviousEdition; }
			private set
			{
				if (_isConverterLightPreviousEdition != value)
				{
					_isConverterLightPreviousEdition = value;
					NotifyPropertyChanged("IsConverterLightPreviousEdition");
				}
			}
		}

		public bool IsInvestigatorPreviousEdition
		{
			get { return _isInvestigatorPreviousEdition; }
			private set
			{
				if (_isInvestigatorPreviousEdition != value)
				{
					_isInvestigatorPreviousEdition = value;
					NotifyPropertyChanged("IsInvestigatorPreviousEdition");
				}
			}
		}

		public bool IsInvestigatorLightPreviousEdition
		{
			get { return _isInvestigatorLightPreviousEdition; }
			private set
			{
				if (_isInvestigatorLightPreviousEdition != value)
				{
					_isInvestigatorLightPreviousEdition = value;
					NotifyPropertyChanged("IsInvestigatorLightPreviousEdition");
				}
			}
		}

		public bool IsEnterprisePreviousEdition
		{
			get { return _isEnterprisePreviousEdition; }
			private set
			{
				if (_isEnterprisePreviousEdition != value)
				{
					_isEnterprisePreviousEdition = value;
					NotifyPropertyChanged("IsEnterprisePreviousEdition");
				}
			}
		}

		/// <summary>
		/// A change also raises IsLightEdition and refreshes the main window title, so
		/// _mainWindow_VM must be set by then.
		/// </summary>
		public bool IsConverterEdition
		{
			get { return _isConverterEdition; }
			private set
			{
				if (_isConverterEdition != value)
				{
					_isConverterEdition = value;
					NotifyPropertyChanged("IsConverterEdition");
					NotifyPropertyChanged("IsLightEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		public bool IsConverterLightEdition
		{
			get { return _isConverterLightEdition; }
			private set
			{
				if (_isConverterLightEdition != value)
				{
					_isConverterLightEdition = value;
					NotifyPropertyChanged("IsConverterLightEdition");
					NotifyPropertyChanged("IsLightEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		public bool IsInvestigatorEdition
		{
			get { return _isInvestigatorEdition; }
			private set
			{
				if (_isInvestigatorEdition != value)
				{
					_isInvestigatorEdition = value;
					NotifyPropertyChanged("IsInvestigatorEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		public bool IsInvestigatorLightEdition
		{
			get { return _isInvestigatorLightEdition; }
			private set
			{
				if (_isInvestigatorLightEdition != value)
				{
					_isInvestigatorLightEdition = value;
					NotifyPropertyChanged("IsInvestigatorLightEdition");
					NotifyPropertyChanged("IsLightEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}
	
		public bool IsEnterpriseEdition
		{
			get { return _isEnterpriseEdition; }
			private set
			{
				if (_isEnterpriseEdition != value)
				{
					_isEnterpriseEdition = value;
					NotifyPropertyChanged("IsEnterpriseEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		public bool IsTrialVersion
		{
			get { return _isTrialVersion; }
			private set
			{
				if (_isTrialVersion != value)
				{
					_isTrialVersion = value;
					NotifyPropertyChanged("IsTrialVersion");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		/// <summary>
		/// Computed on each read: true only when neither the light bit nor the trial bit of the
		/// result code was set. No setter raises a change for it.
		/// </summary>
		public bool IsFullVersion
		{
			get { return !IsLightEdition && !IsTrialVersion; }
		}

		/// <summary>
		/// These trial combinations are computed on each read and raise no change notification of
		/// their own.
		/// </summary>
		public bool IsEnterpriseTrialEdition
		{
			get { return IsEnterpriseEdition && IsTrialVersion; }
		}

		public bool IsInvestigatorTrialEdition
		{
			get { return IsInvestigatorEdition && IsTrialVersion; }
		}

		public bool IsConverterTrialEdition
		{
			get { return IsConverterEdition && IsTrialVersion; }
		}

		public bool IsUnlimitedEdition { get; private set; }

		/// <summary>
		/// Set from bit 8 of the result code. A change also raises IsInvestigatorEdition and
		/// IsConverterEdition and refreshes the title.
		/// </summary>
		public bool IsLightEdition
		{
			get { return _isLightEdition; }
			private set
			{
				if (_isLightEdition != value)
				{
					_isLightEdition = value;
					NotifyPropertyChanged("IsInvestigatorEdition");
					NotifyPropertyChanged("IsConverterEdition");
					NotifyPropertyChanged("IsLightEdition");
					_mainWindow_VM.UpdateMainWindowTitle();
				}
			}
		}

		public bool IsBetaVersion { get; private set; }
		public bool IsDebugVersion { get; private set; }
		public bool HasPreviousFullEdition
		{
			get { return PreviousFullEdition != Edition.None; }
		}

		public string Licensee { get; private set;   }
		public string ActivationCode { get; private set; }
		public string Password { get; private set; }
		/// <summary>
		/// Both dates are kept as text. DateStart stays null after construction, because
		/// LoadLicenseInfo takes only DateEnd from LicenseArgs.
		/// </summary>
		public string DateStart { get; private set; }
		public string DateEnd { get; private set; }
		/// <summary>
		/// Returns the enum member name as is, e.g. InvestigatorLight. If Edition holds a value
		/// that matches no member, ToString gives its number.
		/// </summary>
		public string EditionContractedName
		{
			get
			{
				return Edition.ToString();
			}
		}
		public string EditionName
		{
			get
			{
				string editionName = Edition.ToString();

				// Inserts a space before each capital letter and trims the leading space:
				// InvestigatorLight becomes "Investigator Light" and None stays "None".
				string result = System.Text.RegularExpressions.Regex.Replace(editionName, "([A-Z])", " $1").Trim();

				return result;
			}
		}

		/// <summary>
		/// Flattens a JSON string into ConfigDictionary with a single character scan instead of a
		/// parser, joining the key names on the path to each value without separators. For example,
		/// {"Result":{"a":"true"}} yields the entry Resulta = true. The dictionary is cleared
		/// first, so each call replaces all entries, and Add throws ArgumentException if the same
		/// flattened key occurs twice.
		/// </summary>
		public void LoadConfigDictionary(string jsonConfigInfo)
		{
			ConfigDictionary.Clear();

			// keyOfLine accumulates the current key path, and stackOfKeys saves that path at each
			// opening bracket so it can be restored later.
			string keyOfLine = "";
			string value = "";
			// isInKey is true between the quotes of a key; isInValue runs from a colon to the
			// first value character or quote; isEndOfLine runs from there to the comma or closing
			// bracket that stores the pair.
			bool isInKey = false;
			bool isInValue = false;
			bool isEndOfLine = false;

			Stack<string> stackOfKeys = new Stack<string>();

			for (int i = 0, l = jsonConfigInfo.Length; i < l; ++i)
			{
				char c = jsonConfigInfo[i];
				// A quote closes a key, turns a pending value into a quoted value, or opens a new
				// key when no value is waiting to be stored. The closing quote of a value matches
				// none of these and is dropped.
				if (c == '"')
				{
					if (isInKey)
						isInKey = false;
					else if (isInValue)
					{
						isInValue = false;
						isEndOfLine = true;
					}
					else if (isEndOfLine == false)
						isInKey = true;
				}
				else if (c == ':')     // Value start
				{
					if (isInKey == false)
						isInValue = true;
				}
				else if (c == ',' || c == ']' || c == '}')
				{
					// A pending value is stored under the full key path, and the key restarts from
					// the path saved for the enclosing object, so the next sibling key is appended
					// to that path. With no pending value, the character closes a container and
					// the saved path is popped.
					if (isEndOfLine)
					{
						ConfigDictionary.Add(keyOfLine, value);
						keyOfLine = stackOfKeys.Count > 0 ? stackOfKeys.Peek() : "";
						value = "";
						isEndOfLine = false;
					}
					else
					{
						if (stackOfKeys.Count > 0)
							keyOfLine = stackOfKeys.Pop();
					}
				}
				else if (c == '[' || c == '{')
				{
					// An opening bracket right after a colon means the value is an object or
					// array, so the pending value is cancelled and the current path is saved for
					// the nested keys.
					if (isInValue)
						isInValue = false;

					stackOfKeys.Push(keyOfLine);
				}
				else     // Key value
				{
					// Any other character right after a colon starts an unquoted value such as
					// true or 12. Because whitespace after a colon also lands here, ": true" is
					// stored as " true" and no longer equals "true".
					if (isInValue)
					{
						isInValue = false;
						isEndOfLine = true;
					}

					if (isInKey)
						keyOfLine += c.ToString();
					else if (isEndOfLine)
						value += c.ToString();
				}
			}
		}

		/// <summary>
		/// Must run after LoadConfigDictionary. Builds each key by removing Sep from a dotted path,
		/// so "Result.sections.App.settings.BatesNumber.available" becomes
		/// "ResultsectionsAppsettingsBatesNumberavailable", and treats only the exact string "true"
		/// as available.
		/// </summary>
		public void LoadSettingsFromConfigInfo()
		{
			try
			{
				// All lookups in this block share one try: the first missing key throws
				// KeyNotFoundException and skips the rest, so the settings not reached keep their
				// prior values.
				Aid4MailSettings_VM.Get().ShowUseStrictAccountOrigin = (this.ConfigDictionary["Result.sections.Modify.settings.UseStrictAccountOrigin.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowFilterDuplicates = (this.ConfigDictionary["Result.sections.Filter.settings.Duplicates.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowFilterMaxSearchSize = (this.ConfigDictionary["Result.sections.Filter.settings.MaxSearchSize.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowFilterMinImageSize = (this.ConfigDictionary["Result.sections.Filter.settings.MinImageSize.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowSmartCaseDetection = (this.ConfigDictionary["Result.sections.Filter.settings.SmartCaseDetection.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowPreserveSourcePst = (this.ConfigDictionary["Result.sections.Source.settings.PreserveSourcePst.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowProcessOnlyEmails = (this.ConfigDictionary["Result.sections.Filter.settings.ProcessOnlyEmails.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().CanUseFolderMapping = (this.ConfigDictionary["Result.sections.Modify.settings.UseFolderMapping.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().CanCreateBackupOnFailure = (this.ConfigDictionary["Result.sections.App.settings.CreateBackupOnFailure.available".Replace(Sep, "")] == "true");
				// Shown when scripting is available in either the Filter section or the Modify
				// section.
				Aid4MailSettings_VM.Get().ShowPythonSection = (this.ConfigDictionary["Result.sections.Filter.settings.Script.available".Replace(Sep, "")] == "true") || (this.ConfigDictionary["Result.sections.Modify.settings.Script.available".Replace(Sep, "")] == "true");
				Aid4MailSettings_VM.Get().ShowGoogleApiCredentialsSection = (this.ConfigDictionary["Result.sections.Source.settings.Format.values.Gmail.available".Replace(Sep, "")] == "true");
			}
			catch (Exception exc)                           // Exception is expected to occur during startup when configInfo is not available
			{
			}

			// Each format below gets its own try, so a missing entry drops only that format; a
			// null localized label becomes an empty string.
			TargetFolderPathFormatDictionary.Clear();
			TargetFolderPathFormatDictionary = null;
			TargetFolderPathFormatDictionary = new Dictionary<TargetFolderPathFormat, string>();
			try
			{
				if (ConfigDictionary["Result.sections.Modify.settings.TargetFolderPathFormat.values.MirrorSource.available".Replace(Sep, "")] == "true")
				{
					TargetFolderPathFormatDictionary.Add(TargetFolderPathFormat.MirrorSource, App.Localized["lblTargetFolderPathFormatMirrorSource"] ?? "");
				}
			}
			catch (Exception exc)
			{
				// Normal if the information not exists
			}
			try
			{
				if (ConfigDictionary["Result.sections.Modify.settings.TargetFolderPathFormat.values.Flat.available".Replace(Sep, "")] == "true")
				{
					TargetFolderPathFormatDictionary.Add(TargetFolderPathFormat.Flat, App.Localized["lblTargetFolderPathFormatFlat"] ?? "");
				}
			}
			catch (Exception exc)
			{
				// Normal if the information not exists
			}
			try
			{
				if (ConfigDictionary["Result.sections.Modify.settings.TargetFolderPathFormat.values.FirstLevel.available".Replace(Sep, "")] == "true")
				{
					TargetFolderPathFormatDictionary.Add(TargetFolderPathFormat.FirstLevel, App.Localized["lblTargetFolderPathFormatFirstLevel"] ?? "");
				}
			}
			catch (Exception exc)
			{
				// Normal if the information not exists
			}
			try
			{
				if (ConfigDictionary["Result.sections.Modify.settings.TargetFolderPathFormat.values.XFolder.available".Replace(Sep, "")] == "true")
				{
					TargetFolderPathFormatDictionary.Add(TargetFolderPathFormat.XFolder, App.Localized["lblTargetFolderPathFormatXFolder"] ?? "");
				}
			}
			catch (Exception exc)
			{
				// Normal if the information not exists
			}
			try
			{
				if (ConfigDictionary["Result.sections.Modify.settings.TargetFolderPathFormat.values.Template.available".Replace(Sep, "")] == "true")
				{
					TargetFolderPathFormatDictionary.Add(TargetFolderPathFormat.Template, App.Localized["lblTargetFolderPathFormatTemplate"] ?? "");
				}
			}
			catch (Exception exc)
			{
				// Normal if the information not exists
			}

			// Raised once the new dictionary is complete. The project then refreshes the target
			// folder and file name settings of its sessions.
			NotifyPropertyChanged("TargetFolderPathFormatDictionary");

			_mainWindow_VM.Project.UpdateTargetFolderPathFormatInSessions();
			_mainWindow_VM.Project.UpdateTargetFileNameFormatDictionaryInSessions();
			_mainWindow_VM.Project.UpdateTargetFileNameFormatInSessions();

			// Second shared try: a missing key stops the remaining capability lookups, and the
			// flags not reached keep their values from before this call.
			try
			{
				CanUseTokenization = (this.ConfigDictionary["Result.sections.Filter.settings.Tokenization.available".Replace(Sep, "")] == "true");
				CanUseBatesNumbering = (this.ConfigDictionary["Result.sections.App.settings.BatesNumber.available".Replace(Sep, "")] == "true");
				CanUsePdfFormat = (this.ConfigDictionary["Result.sections.Target.settings.Format.values.PDF.available".Replace(Sep, "")] == "true");
				CanShowSourceDelegateSection = (this.ConfigDictionary["Result.sections.Source.settings.UserEmailAddress.available".Replace(Sep, "")] == "true");
				CanShowTargetDelegateSection = (this.ConfigDictionary["Result.sections.Target.settings.UserEmailAddress.available".Replace(Sep, "")] == "true");
				CanShowTargetFolderStructureTemplate = (this.ConfigDictionary["Result.sections.Modify.settings.Target.FolderPathFormat.values.Template.available".Replace(Sep, "")] == "true");
				CanShowTargetFileNameTemplate = (this.ConfigDictionary["Result.sections.Modify.settings.Target.FileNameFormat.values.Template.available".Replace(Sep, "")] == "true");
				CanShowSourceNamespaceSection = (this.ConfigDictionary["Result.sections.Source.settings.Namespace.available".Replace(Sep, "")] == "true");
				CanShowTargetNamespaceSection = (this.ConfigDictionary["Result.sections.Target.settings.Namespace.available".Replace(Sep, "")] == "true");
				CanShowIncludeHiddenFoldersOption = (this.ConfigDictionary["Result.sections.Filter.settings.IncludeHiddenFolders.available".Replace(Sep, "")] == "true");
				CanShowFolderSearchQuery = (this.ConfigDictionary["Result.sections.Filter.settings.FolderSearch.values.FolderScript.available".Replace(Sep, "")] == "true");
				CanShowNativeFilterSection = (this.ConfigDictionary["Result.sections.Filter.settings.FolderSearch.values.NativeScript.available".Replace(Sep, "")] == "true");
			}
			catch (Exception exc)
			{
			}

			// Copied outside the try, so the settings and project singletons receive the three
			// flags even after a failed lookup, in that case with the values still held here.
			Aid4MailSettings_VM.Get().CanUseTokenization = CanUseTokenization;
			Aid4MailSettings_VM.Get().CanUseBatesNumbering = CanUseBatesNumbering;
			Aid4MailSettings_VM.Get().CanUsePdfFormat = CanUsePdfFormat;

			ProjectSettings_VM.Get().CanUseTokenization = CanUseTokenization;
			ProjectSettings_VM.Get().CanUseBatesNumbering = CanUseBatesNumbering;
			ProjectSettings_VM.Get().CanUsePdfFormat = CanUsePdfFormat;
			// Forensic info is shown for Enterprise, for Investigator, or for a Converter license
			// without the light bit.
			ProjectSettings_VM.Get().ShowProjectSettingsForensicInfo = (IsEnterpriseEdition || IsInvestigatorEdition || (IsConverterEdition && !IsLightEdition));

			// Runs last, so the token dictionaries are loaded after all the license and capability
			// flags above have been updated.
			A4MTokens.Get().LoadTokenDictonaries(this);
		}

		/// <summary>
		/// Decodes licenseArgs.Result, a packed bit field, into the edition properties. A null
		/// argument leaves everything unchanged, and a null DateEnd keeps the previous date.
		/// </summary>
		public void LoadLicenseInfo(Aid4Mail5.Model.LicenseArgs licenseArgs)
		{
			if (licenseArgs != null)
			{
				ActivationCode = licenseArgs.ActivationCode;
				Licensee = licenseArgs.Licensee;
				if (licenseArgs.DateEnd != null)
				{
					DateEnd = licenseArgs.DateEnd;
				}

				int result = licenseArgs.Result;

				// Bit layout: bits 8 to 15 form the Edition, bit 4 is trial, bit 5 beta, bit 6
				// debug, bit 8 light, bit 9 unlimited, and bits 12 to 14 select the product line.
				// For 0x4210, Edition becomes (Edition)0x4200, IsTrialVersion and
				// IsUnlimitedEdition become true, and (0x4210 >> 12) & 7 = 4 sets
				// IsEnterpriseEdition.
				Edition = (Edition)(result & 0xFF00);
				IsTrialVersion = (result & (1 << 4)) != 0;
				IsBetaVersion = (result & (1 << 5)) != 0;
				IsDebugVersion = (result & (1 << 6)) != 0;
				IsLightEdition = (result & (1 << 8)) != 0;
				IsUnlimitedEdition = (result & (1 << 9)) != 0;
				result = result >> 12;
				result &= 0x7;

				// Converter, Investigator and Enterprise come from the product value (1, 3 and 4),
				// while the light variants are compared with the whole Edition set above. Each
				// flag that changes refreshes the title, so one call may refresh it several times.
				IsConverterEdition = (result == 1);
				IsConverterLightEdition = Edition == Edition.ConverterLight;
				IsInvestigatorEdition = (result == 3);
				IsInvestigatorLightEdition = Edition == Edition.InvestigatorLight;
				IsEnterpriseEdition = (result == 4);


				// Assigned after IsConverterEdition because it is derived from it: false only when
				// the product value is 1.
				AcceptConcurrentSessions = !IsConverterEdition;
				Aid4MailSettings_VM.Get().AcceptConcurrentSessions = AcceptConcurrentSessions;

				// On a fresh install the reopen setting is left alone; otherwise it follows
				// IsConverterEdition.
				if (_mainWindow_VM.FreshInstall == false)
				{
					Aid4MailSettings_VM.Get().ReopenLastProjectOnStartup = IsConverterEdition;
				}
			}
		}
	}
}
