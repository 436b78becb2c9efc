/*
 * Keeps the Google OAuth2 client settings held by Aid4MailSettings_VM in step with the ini file at
 * App.AuthGoogleIniPath, through one shared instance obtained from Get. ReadAuthGoogleIniFile
 * loads the file, decrypts ClientID and ClientSecret with the shared password from
 * A4MQueryConsoleModel, and copies all four values into the settings. SaveAuthGoogleIniFile goes
 * the other way. It reads the current file and lets _MergeAuthGoogleIniFileLines update or insert
 * the INI and OAuth sections, then writes the file back. When all four values are blank it deletes
 * the file instead. In both directions the OAuth values are read or written only after the shared
 * password has been obtained without error.
 */
using Aid4Mail5.Model;

using System;
using System.Windows;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// GUI側だけのオプションを表示している設定画面のViewModelのAvalon版。
    /// </summary>
    public sealed class OAuth : MVVM.Base_VM
    {
        /// <summary>
        /// Singleton実現のためこのクラスのインスタンス初期化オブジェクト。
        /// </summary>
        private static readonly Lazy<OAuth> lazy = new Lazy<OAuth>(() => new OAuth());

        /// <summary>
        /// 【SharedInfoSet】
        /// OAuthクラスのインスタンスを返す。
        /// </summary>
        /// <returns>このクラスのインスタンス</returns>
        public static OAuth Get()
        {
            // The Lazy wrapper creates the instance on the first call only and returns that same
            // object on every later call.
            return lazy.Value;
        }

        /// <summary>
        /// Is_Modifiedフラグを変更可能か。
        /// </summary>
        public bool CanChange_IsModified_Flag
        {
            get
            {
                return _canChange_IsModified_Flag;
            }
            set
            {
                if (_canChange_IsModified_Flag != value)
                {
                    _canChange_IsModified_Flag = value;
                }
            }
        }
        private bool _canChange_IsModified_Flag;

        /// <summary>
        /// このインスタンスの変更フラグ。
        /// </summary>
        public bool IsModified
        {
            get
            {
                return this._isModified;
            }
            set
            {
                // A new value is taken only while CanChange_IsModified_Flag is true and
                // App.IsInitialized is true; otherwise the assignment is silently dropped and the
                // old flag stays.
                if (this._isModified != value && CanChange_IsModified_Flag && App.IsInitialized == true)
                {
                    this._isModified = value;
                }
            }
        }
        private bool _isModified = false;

        public OAuth()
        {
        }

        /// <summary>
        /// GoogleOAuth2認証付与機能情報ファイル保存仲介処理。プロパティ中の値を保存する。
        /// </summary>
        public void SaveAuthGoogleIniFile()
        {
            // Any failure while reading, merging, writing or deleting is shown to the user in a
            // message box. The caller gets no signal that the save did not happen.
            try
            {
                // The file is kept when at least one of the four values has non-whitespace text;
                // only when all four are null, empty or whitespace does the else branch remove an
                // existing file.
                if (string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientID) == false
                 || string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientSecret) == false
                 || string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().RedirectUrl) == false
                 || string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().UserAgent) == false)
                {
                    IniFileReaderWriter ao_iniFile = new IniFileReaderWriter(App.AuthGoogleIniPath);
                    // Reading the existing file first lets the merge keep the lines it does not
                    // manage and change only its own keys.
                    ao_iniFile.ReadAuthGoogleIniFile();
                    // The merge swallows its own exceptions, so WriteFile still runs if the merge
                    // stopped partway, saving whatever lines had been changed up to then.
                    _MergeAuthGoogleIniFileLines(ref ao_iniFile);
                    ao_iniFile.WriteFile(false);
                }
                else if (System.IO.File.Exists(App.AuthGoogleIniPath))
                {
                    System.IO.File.Delete(App.AuthGoogleIniPath);
                }
            }
            catch (Exception ex)
            {
                MainWindow_VM.Get().MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
            }
        }

        /// <summary>
        /// GoogleOAuth2認証付与機能情報ファイルをConsole側で利用する形にマージする。
        /// </summary>
        /// <param name="iniFileReaderWriter">入力ファイル内容管理器</param>
        private void _MergeAuthGoogleIniFileLines(ref IniFileReaderWriter iniFileReaderWriter)
        {
            try
            {
                bool hasInsertedSection;
                int foundIndex;
                int insertIndex = -1;

                hasInsertedSection = false;
                if ((foundIndex = iniFileReaderWriter.FindFullKey("ini", 0)) >= 0)
                {
                    // The walk starts at the found line and stops at the first BLANK or END line,
                    // leaving insertIndex on the last line of the section so new keys are appended
                    // at its end.
                    while (iniFileReaderWriter.Lines[foundIndex].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[foundIndex].lineType != LINE_TYPE.END)
                    {
                        insertIndex = foundIndex++;
                    }
                }
                else
                {
                    // With no INI section, insertIndex moves from -1 to 0 and then 1: a blank line
                    // goes at the top of the file and the "INI" section line directly under it.
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++insertIndex);
                    iniFileReaderWriter.InsertSectionLine(++insertIndex, "INI");
                }
                // Each lookup is repeated after inserts because every insert shifts the indexes of
                // all later lines.
                if ((foundIndex = iniFileReaderWriter.FindFullKey("ini.fileversion", 0)) < 0)
                {
                    iniFileReaderWriter.InsertLine(++insertIndex, "ini.fileversion", "FileVersion", App.CurrentAuthGoogleIni);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(foundIndex, App.CurrentAuthGoogleIni, true);
                }
                // Worked example for a file with neither section: blank 0, INI 1, FileVersion 2,
                // blank 3; the OAuth part then continues from insertIndex 3 with blank 4, OAuth 5,
                // the four keys at 6 to 9 and blank 10.
                if (hasInsertedSection == true)
                {
                    iniFileReaderWriter.InsertBlankLine(++insertIndex);
                }

                // If the shared password cannot be obtained, the OAuth section is left as it was
                // and only the FileVersion change is saved.
                SharedPasswordArgs ao_sharedPasswordArgs = A4MQueryConsoleModel.Get(false).GetSharedPassword();
                if (ao_sharedPasswordArgs.ErrorCode == (int)ErrorCode.Ok)
                {
                    hasInsertedSection = false;
                    // insertIndex carries over from the INI part, so a missing OAuth section is
                    // created directly after the last line of the INI section, not at the end of
                    // the file.
                    if ((foundIndex = iniFileReaderWriter.FindFullKey("oauth", 0)) >= 0)
                    {
                        while (iniFileReaderWriter.Lines[foundIndex].lineType != LINE_TYPE.BLANK && iniFileReaderWriter.Lines[foundIndex].lineType != LINE_TYPE.END)
                        {
                            insertIndex = foundIndex++;
                        }
                    }
                    else
                    {
                        hasInsertedSection = true;
                        iniFileReaderWriter.InsertBlankLine(++insertIndex);
                        iniFileReaderWriter.InsertSectionLine(++insertIndex, "OAuth");
                    }

                    // ClientID and ClientSecret are stored encrypted with the shared password; if
                    // encryption reports an error, that key is neither inserted nor changed, so
                    // any older value stays in the file.
                    StringEncryptDecryptArgs ao_strEncryptDecryptArg = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, Aid4MailSettings_VM.Get().ClientID, ao_sharedPasswordArgs.Result);
                    if (ao_strEncryptDecryptArg.ErrorCode == (int)ErrorCode.Ok)
                    {
                        if ((foundIndex = iniFileReaderWriter.FindFullKey("oauth.clientid", 0)) < 0)
                        {
                            iniFileReaderWriter.InsertLine(++insertIndex, "oauth.clientid", "ClientID", ao_strEncryptDecryptArg.Result);
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(foundIndex, ao_strEncryptDecryptArg.Result, true);
                        }
                    }

                    ao_strEncryptDecryptArg = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, Aid4MailSettings_VM.Get().ClientSecret, ao_sharedPasswordArgs.Result);
                    if (ao_strEncryptDecryptArg.ErrorCode == (int)ErrorCode.Ok)
                    {
                        if ((foundIndex = iniFileReaderWriter.FindFullKey("oauth.clientsecret", 0)) < 0)
                        {
                            iniFileReaderWriter.InsertLine(++insertIndex, "oauth.clientsecret", "ClientSecret", ao_strEncryptDecryptArg.Result);
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(foundIndex, ao_strEncryptDecryptArg.Result, true);
                        }
                    }

                    // RedirectUrl and UserAgent are written as plain text and, unlike the two
                    // encrypted keys, are always inserted or updated once the shared password is
                    // available; new keys follow insertIndex in the fixed order ClientID,
                    // ClientSecret, RedirectUrl, UserAgent.
                    if ((foundIndex = iniFileReaderWriter.FindFullKey("oauth.redirecturl", 0)) < 0)
                    {
                        iniFileReaderWriter.InsertLine(++insertIndex, "oauth.redirecturl", "RedirectUrl", Aid4MailSettings_VM.Get().RedirectUrl);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyValue(foundIndex, Aid4MailSettings_VM.Get().RedirectUrl, true);
                    }

                    if ((foundIndex = iniFileReaderWriter.FindFullKey("oauth.useragent", 0)) < 0)
                    {
                        iniFileReaderWriter.InsertLine(++insertIndex, "oauth.useragent", "UserAgent", Aid4MailSettings_VM.Get().UserAgent);
                    }
                    else
                    {
                        iniFileReaderWriter.ModifyValue(foundIndex, Aid4MailSettings_VM.Get().UserAgent, true);
                    }

                    // A blank line after a newly created section separates it from what follows;
                    // an existing section already ends at its own BLANK or END line.
                    if (hasInsertedSection == true)
                    {
                        iniFileReaderWriter.InsertBlankLine(++insertIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GoogleOAuth2認証付与機能情報ファイル読み込み仲介処理。このクラスのインスタンス変数の値を更新する。
        /// </summary>
        public void ReadAuthGoogleIniFile()
        {
            try
            {
                // Any exception thrown while reading or decrypting is swallowed, so settings
                // copied before the failure keep their new values and the rest keep their old
                // ones.
                IniFileReader ao_iniFile = new IniFileReader(App.AuthGoogleIniPath);
                ao_iniFile.ReadAuthGoogleIniFile();

                // Without the shared password none of the four settings is touched, not even the
                // plain-text RedirectUrl and UserAgent.
                SharedPasswordArgs ao_sharedPasswordArgs = A4MQueryConsoleModel.Get(false).GetSharedPassword();
                if (ao_sharedPasswordArgs.ErrorCode == (int)ErrorCode.Ok)
                {
                    // A key missing from the file leaves the matching setting unchanged rather
                    // than clearing it.
                    if (ao_iniFile.Read("OAuth", "ClientID", out string as_value))
                    {
                        StringEncryptDecryptArgs ao_strEncryptDecryptArg = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, as_value, ao_sharedPasswordArgs.Result);
                        if (ao_strEncryptDecryptArg.ErrorCode == (int)ErrorCode.Ok)
                        {
                            Aid4MailSettings_VM.Get().ClientID = ao_strEncryptDecryptArg.Result;
                        }
                        else
                        {
                            // When decryption reports an error, the stored text is copied as is.
                            Aid4MailSettings_VM.Get().ClientID = as_value;
                        }
                    }
                    if (ao_iniFile.Read("OAuth", "ClientSecret", out as_value))
                    {
                        StringEncryptDecryptArgs ao_strEncryptDecryptArg = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, as_value, ao_sharedPasswordArgs.Result);
                        if (ao_strEncryptDecryptArg.ErrorCode == (int)ErrorCode.Ok)
                        {
                            Aid4MailSettings_VM.Get().ClientSecret = ao_strEncryptDecryptArg.Result;
                        }
                        else
                        {
                            Aid4MailSettings_VM.Get().ClientSecret = as_value;
                        }
                    }
                    if (ao_iniFile.Read("OAuth", "RedirectUrl", out as_value))
                    {
                        Aid4MailSettings_VM.Get().RedirectUrl = as_value;
                    }
                    if (ao_iniFile.Read("OAuth", "UserAgent", out as_value))
                    {
                        Aid4MailSettings_VM.Get().UserAgent = as_value;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }   // End of class
}
