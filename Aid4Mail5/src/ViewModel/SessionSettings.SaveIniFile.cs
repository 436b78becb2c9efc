using System;
using System.Windows;


namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Class used to handle changes to the session .ini file from the options dialog window,
    /// whether in the Manage Sessions window or the Folders Mapping window.
    /// </summary>
    public partial class SessionSettings : MVVM.Base_VM
    {
        /// <summary>
        /// Reads properties' values from session's settings ini file
        /// </summary>
        public void ReadFolderListFromSessionIniFile()
        {
            // While loading, setting properties must not mark the session as modified; the flag is
            // re-enabled after the try block even if reading fails.
            CanChange_IsModified_Flag = false;
            try
            {
                IniFileReader iniReader = new IniFileReader(_session.SettingsFilePath);
                iniReader.ReadSettingsIniFile();
                string str_value;

                if (iniReader.Read("Filter", "FolderSearch", out str_value))
                {
                    FolderSearch = str_value;
                    if (FolderSearch == "FolderList")
                    {
                        iniReader.CopyFilterFolderList(ref FilterFolderList);
                    }
                }
                // Tested again outside the first block so a FolderSearch value already held is
                // used when the file has no FolderSearch key.
                if (FolderSearch == "FolderList")
                {
                    if (iniReader.Read("Filter", "FolderList", out str_value))
                    {
                        FolderList = str_value;
                    }
                }
            }
            catch (Exception)
            {}
            CanChange_IsModified_Flag = true;
        }
       
        /// <summary>
        /// Saves session's settings ini file
        /// </summary>
        /// <param name="force">forces an update of the settings file even if it has not been modified</param>
        /// <returns>false if there was a problem writing the ini file, true otherwise</returns>
        public bool SaveSessionIniFile(bool force = false, bool resetFilterFolderList = false)
        {
            bool result= true;
            // Non-short-circuit OR; both operands are plain values, so the result equals ||.
            if (IsModified | force)
            {
                // Clears any earlier error so only a failure from this save is shown against the
                // session.
                _session.RemoveSessionNameErrorDescription();
                try
                {
                    string _sessionPath;
                    // The path written to has every "*" replaced by App.SpecialDuplicateChar, so
                    // it can differ from SettingsFilePath.
                    _sessionPath = _session.SettingsFilePath.Replace("*", App.SpecialDuplicateChar);
                    
                    if (!System.IO.File.Exists(_sessionPath))
                    {
                        string directory = System.IO.Path.GetDirectoryName(_sessionPath);
                        if (!System.IO.Directory.Exists(directory))
                        {
                            System.IO.Directory.CreateDirectory(directory);
                        }
                        // Close releases the handle returned by File.Create before the file is
                        // opened again for reading and writing.
                        System.IO.File.Create(_sessionPath).Close();
                    }

                    
                    IniFileReaderWriter ini_file = new IniFileReaderWriter(_sessionPath);
                    ini_file.ReadSettingsIniFile();
                    // Existing lines are read first so the merge keeps settings this dialog does
                    // not edit.
                    _MergeIniFileLines(ref ini_file); 

                    _InsertFilterFolderList(ref ini_file, resetFilterFolderList);
                    
                    result = ini_file.WriteFile(force);
                    if (result)
                    {
                        // Cleared only after a successful write, so a failed save can be retried.
                        IsModified = false;
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    _session.ShowSessionNameErrorDescription(e.Message);
                }
            }
            return result;
        }
    }
}
