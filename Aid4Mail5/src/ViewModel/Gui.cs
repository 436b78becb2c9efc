/*
 * Keeps GUI state that lasts across runs and moves it between the running application and the GUI
 * ini file at App.GuiIniPath. ReadGuiIniFile loads the restart flag, editor format, expander start
 * states, the last-used source and target folder for each mail format, and zoom, and uses fixed
 * defaults for keys it cannot read. SaveGuiIniFile loads the existing file into an
 * IniFileReaderWriter, merges live values into those lines section by section, and writes them
 * back. Values come from and go to the MainWindow_VM, A4MEditor_VM, Aid4MailSettings_VM and
 * MementoSplitterState singletons. The class is reached through Get, and every read or write
 * failure is caught and ignored.
 */
using System;
using System.Windows;

using MVVM;
using Aid4Mail5.Singletons;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Derives from Base_VM, whose NotifyPropertyChanged the expander setters call to update
    /// bindings. Zoom does not raise it; its setter forwards the value to MainWindow_VM instead.
    /// </summary>
    public sealed class Gui : Base_VM
    {
        /// <summary>
        /// A Lazy&lt;T&gt; built from a factory delegate is thread-safe by default, so the factory
        /// runs once and Get returns that same instance on every call. The first call to Get runs
        /// the constructor, which calls MainWindow_VM.Get before anything else.
        /// </summary>
        private readonly static Lazy<Gui> lazy = new Lazy<Gui>(() => new Gui());
        public static Gui Get() => lazy.Value;

        /// <summary>
        /// Start state of the source settings expander. ReadGuiIniFile and InitExpanders set it.
        /// The value saved to the ini file is not taken from this property but from the live
        /// expanderSourceSettings control, read on the UI thread during the merge.
        /// </summary>
        public bool IsSourceSettingsExpandedOnStart
        {
            get => _isSourceSettingsExpandedOnStart;
            set
            {
                // The equality check means repeated assignments of the same value raise no change
                // notification. For example, setting true twice notifies only the first time.
                if (_isSourceSettingsExpandedOnStart != value)
                {
                    _isSourceSettingsExpandedOnStart = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Starts false, so the constructor's InitExpanders call, which sets true, counts as a
        /// change and raises a notification.
        /// </summary>
        private bool _isSourceSettingsExpandedOnStart;

        /// <summary>
        /// Start state of the target settings expander. It uses the same change-only notification
        /// as the source property. When saving, the live expanderTargetSettings control is read
        /// instead of this property.
        /// </summary>
        public bool IsTargetSettingsExpandedOnStart
        {
            get => _isTargetSettingsExpandedOnStart;
            set
            {
                if (_isTargetSettingsExpandedOnStart != value)
                {
                    _isTargetSettingsExpandedOnStart = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Starts false. InitExpanders sets it to true, so construction raises a notification for
        /// it.
        /// </summary>
        private bool _isTargetSettingsExpandedOnStart;

        /// <summary>
        /// Start state of the filter settings expander. It uses the same change-only notification.
        /// When saving, the live expanderFilterSettings control is read instead of this property.
        /// </summary>
        public bool IsFilterSettingsExpandedOnStart
        {
            get => _isFilterSettingsExpandedOnStart;
            set
            {
                if (_isFilterSettingsExpandedOnStart != value)
                {
                    _isFilterSettingsExpandedOnStart = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Starts false, and InitExpanders also sets false. The setter therefore sees no change
        /// during construction and raises no notification for this property.
        /// </summary>
        private bool _isFilterSettingsExpandedOnStart;

        /// <summary>
        /// Cached once in the constructor. The merge uses it to read the main window's geometry and
        /// state and the session settings page's expander controls. The Zoom setter calls
        /// MainWindow_VM.Get itself instead of using this field.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;

        /// <summary>
        /// The main window view model is captured before the defaults are applied. Setting Zoom in
        /// InitZoom forwards to MainWindow_VM.Get().Zoom, so building a Gui also pushes a zoom of
        /// 1.0 to the main window view model. These defaults are replaced once ReadGuiIniFile runs
        /// and finds stored values.
        /// </summary>
        public Gui()
        {
            _mainWindow_VM = MainWindow_VM.Get();

            InitExpanders();
            InitZoom();
        }
        /// <summary>
        /// Defaults are source and target expanded and filter collapsed. ReadGuiIniFile also calls
        /// this when any of the three UI expander keys cannot be read, which replaces all three
        /// with these values.
        /// </summary>
        public void InitExpanders()
        {
            IsSourceSettingsExpandedOnStart = true;
            IsTargetSettingsExpandedOnStart = true;
            IsFilterSettingsExpandedOnStart = false;
        }
        /// <summary>
        /// A zoom of 1.0 is 100 percent, which is the form stored in the file (1.0 * 100 = 100).
        /// Setting Zoom forwards the value to MainWindow_VM. SavZoom is a plain auto-property and
        /// is only stored.
        /// </summary>
        public void InitZoom()
        {
            Zoom = 1.0;
            SavZoom = 1.0;
        }
        /// <summary>
        /// The steps must run as read, then merge, then write. The merge looks up keys in the lines
        /// that were read, so keys already in the file are changed in place. Without the read,
        /// every key would be inserted as new. Exceptions from creating, reading or writing are
        /// swallowed, so the caller gets no sign that a save failed. The merge catches its own
        /// exceptions, so a failure partway through still reaches WriteFile with the edits made up
        /// to that point.
        /// </summary>
        public void SaveGuiIniFile()
        {
            try
            {
                // A new reader-writer is created on every save. Line types set during one save,
                // such as SKIP, apply only to that write, and the next save starts from a fresh
                // read of the file.
                IniFileReaderWriter iniFileReaderWriter = new IniFileReaderWriter(App.GuiIniPath);
                iniFileReaderWriter.ReadGuiIniFile();

                // The merge edits the line list held by this object. WriteFile then works on the
                // same object and so sees every insertion, value change and SKIP marking.
                _MergeGuiIniFileLines(ref iniFileReaderWriter);

                iniFileReaderWriter.WriteFile(false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Merges the current GUI state into the lines already read from the file. The same pattern
        /// is used for every section. The header is looked up by its lowercase section name. If it
        /// is found, the walk stops at the first BLANK or END line, so lastIndex ends on the
        /// section's last line. If it is not found, a blank line and a header are inserted after
        /// the previous section's end, and hasInsertedSection is set. Missing keys are then
        /// inserted at ++lastIndex, directly under that section, and existing keys are changed in
        /// place. This keeps new sections in the fixed order INI, App, Editor, GUI, Splitter, UI,
        /// UI-Source, UI-Target.
        /// </summary>
        private void _MergeGuiIniFileLines(ref IniFileReaderWriter iniFileReaderWriter)
        {
            // These defaults are saved when Application.Current is null, which skips the
            // dispatcher call. They are also kept for any value the lambda had not assigned before
            // it threw. The defaults are 0.0 for each bound, Normal for the state, true for source
            // and false for target and filter. The target default here differs from InitExpanders,
            // which uses true.
            double mainWindow_Left = 0.0;
            double mainWindow_Top = 0.0;
            double mainWindow_Width = 0.0;
            double mainWindow_Height = 0.0;
            WindowState windowState = WindowState.Normal;
            bool isSourceSettingsExpandedOnStart = true;
            bool isTargetSettingsExpandedOnStart = false;
            bool isFilterSettingsExpandedOnStart = false;
            try
            {
                // Dispatcher.Invoke is synchronous and runs the lambda on the UI thread, where WPF
                // window and control properties must be read. The locals therefore hold the
                // captured values before the merge below starts.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    // In Normal state the live Left, Top, Width and Height are stored. In any
                    // other state, such as Maximized or Minimized, the main window's ...AtStart
                    // properties are stored instead. The state itself is saved separately as
                    // WindowState.
                    if (_mainWindow_VM.MainWindow.WindowState == WindowState.Normal)
                    {
                        mainWindow_Left = _mainWindow_VM.MainWindow.Left;
                        mainWindow_Top = _mainWindow_VM.MainWindow.Top;
                        mainWindow_Width = _mainWindow_VM.MainWindow.Width;
                        mainWindow_Height = _mainWindow_VM.MainWindow.Height;
                    }
                    else
                    {
                        mainWindow_Left = _mainWindow_VM.MainWindow.WindowLeftAtStart;
                        mainWindow_Top = _mainWindow_VM.MainWindow.WindowTopAtStart;
                        mainWindow_Width = _mainWindow_VM.MainWindow.WindowWidthAtStart;
                        mainWindow_Height = _mainWindow_VM.MainWindow.WindowHeightAtStart;
                    }
                    windowState = _mainWindow_VM.MainWindow.WindowState;
                    // The three expander states come from the live controls on the
                    // SessionSettingsPage, not from this class's Is...ExpandedOnStart properties.
                    // What the user left open or closed is what gets saved.
                    isSourceSettingsExpandedOnStart = _mainWindow_VM.SessionSettingsPage.expanderSourceSettings.IsExpanded;
                    isTargetSettingsExpandedOnStart = _mainWindow_VM.SessionSettingsPage.expanderTargetSettings.IsExpanded;
                    isFilterSettingsExpandedOnStart = _mainWindow_VM.SessionSettingsPage.expanderFilterSettings.IsExpanded;
                });
            }
            catch (Exception)
            {
            }

            try
            {
                bool hasInsertedSection;
                int iFullKey;

                // lastIndex starts at -1 so that the first ++lastIndex gives 0. Example with an
                // empty line list: a blank line goes to 0, the INI header to 1, FileVersion to 2
                // and the closing blank to 3. lastIndex then holds 3, so a missing App section
                // starts at 4.
                int lastIndex = -1;

                hasInsertedSection = false;

                // Called with a bare section name, FindFullKey gives the index of that section's
                // header line, or a negative value when the section is absent.
                iFullKey = iniFileReaderWriter.FindFullKey("ini");

                if (iFullKey >= 0)
                {
                    // Example: header at 5, keys at 6 and 7, blank at 8. The loop stops at 8 with
                    // lastIndex 7, so the next ++lastIndex inserts a missing key at 8, directly
                    // below key 7. This walk needs a BLANK or END line somewhere after the header
                    // to stop.
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    // The blank line is inserted before the header, so a new section is separated
                    // from whatever precedes it. On an empty line list this puts a blank line at
                    // index 0.
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "INI");
                }

                // Keys are looked up as lowercase "section.key" strings, while InsertLine writes
                // the display name in mixed case, here "FileVersion". Whenever the merge reaches
                // this point, the value is overwritten with App.CurrentVersionGuiIni, whatever
                // version was read.
                iFullKey = iniFileReaderWriter.FindFullKey("ini.fileversion");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "ini.fileversion", "FileVersion", App.CurrentVersionGuiIni);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, App.CurrentVersionGuiIni);
                }

                // hasInsertedSection is true only when this section was created above. The extra
                // blank line then separates the new section from the next one. An existing section
                // already ends at a blank line or at the end of the file.
                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                // The flag is reset at the start of each section, so each closing blank line
                // depends only on whether that section was just created.
                hasInsertedSection = false;

                // If INI ended at lastIndex 3, a missing App section goes in as a blank at 4, the
                // header at 5, HasRestarted at 6 and the closing blank at 7.
                iFullKey = iniFileReaderWriter.FindFullKey("app");

                if (iFullKey >= 0)
                {
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "App");
                }

                iFullKey = iniFileReaderWriter.FindFullKey("app.hasrestarted");
                if (iFullKey < 0)
                {
                    // ReadGuiIniFile restores this flag into App.HasRestarted and uses false when
                    // the key cannot be read.
                    iniFileReaderWriter.InsertLine(++lastIndex, "app.hasrestarted", "HasRestarted", App.HasRestarted);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, App.HasRestarted);
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                hasInsertedSection = false;

                // Editor values are read from A4MEditor_VM at this point on the calling thread,
                // not inside the dispatcher call above.
                iFullKey = iniFileReaderWriter.FindFullKey("editor");

                if (iFullKey >= 0)
                {
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "Editor");
                }

                iFullKey = iniFileReaderWriter.FindFullKey("editor.fontname");
                if (iFullKey < 0)
                {
                    // For a WPF FontFamily, ToString gives its Source string. ReadGuiIniFile
                    // passes that string back to the FontFamily constructor, and uses Consolas
                    // when the key is missing.
                    iniFileReaderWriter.InsertLine(++lastIndex, "editor.fontname", "FontName", A4MEditor_VM.Get().Editor_VM.Format.Family.ToString());
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, A4MEditor_VM.Get().Editor_VM.Format.Family.ToString());
                }

                iFullKey = iniFileReaderWriter.FindFullKey("editor.fontsize");
                if (iFullKey < 0)
                {
                    // Format.Size is written as it is. ReadGuiIniFile reads this key back as an
                    // int and uses 12.0 when that read fails.
                    iniFileReaderWriter.InsertLine(++lastIndex, "editor.fontsize", "FontSize", A4MEditor_VM.Get().Editor_VM.Format.Size);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, A4MEditor_VM.Get().Editor_VM.Format.Size);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("editor.formatwrap");
                if (iFullKey < 0)
                {
                    // Only TextWrapping.Wrap is saved as true. NoWrap and WrapWithOverflow are
                    // both saved as false, and false is read back as NoWrap, so WrapWithOverflow
                    // comes back as NoWrap.
                    iniFileReaderWriter.InsertLine(++lastIndex, "editor.formatwrap", "FormatWrap", A4MEditor_VM.Get().Editor_VM.Format.Wrap == TextWrapping.Wrap);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, A4MEditor_VM.Get().Editor_VM.Format.Wrap == TextWrapping.Wrap);
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                hasInsertedSection = false;

                // The GUI section holds the window values captured on the UI thread and the
                // current zoom. If it is missing, it is created right after the Editor section's
                // last line.
                iFullKey = iniFileReaderWriter.FindFullKey("gui");

                if (iFullKey >= 0)
                {
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "GUI");
                }

                // Each geometry key takes the captured value, either the live bounds or the
                // ...AtStart bounds depending on the window state. If the dispatcher call did not
                // run, it takes 0.0.
                iFullKey = iniFileReaderWriter.FindFullKey("gui.windowleft");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.windowleft", "WindowLeft", mainWindow_Left);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, mainWindow_Left);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("gui.windowtop");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.windowtop", "WindowTop", mainWindow_Top);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, mainWindow_Top);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("gui.windowwidth");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.windowwidth", "WindowWidth", mainWindow_Width);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, mainWindow_Width);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("gui.windowheight");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.windowheight", "WindowHeight", mainWindow_Height);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, mainWindow_Height);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("gui.windowstate");
                if (iFullKey < 0)
                {
                    // The WindowState enum value is passed straight to InsertLine and ModifyValue.
                    // How it is turned into text is up to IniFileReaderWriter.
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.windowstate", "WindowState", windowState);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, windowState);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("gui.zoom");
                if (iFullKey < 0)
                {
                    // Zoom is stored as a whole percentage. Convert.ToInt32 rounds to the nearest
                    // integer, with ties going to the even value, so 1.25 becomes 125 and 1.5
                    // becomes 150. ReadGuiIniFile accepts only 100 to 250 and divides by 100.
                    iniFileReaderWriter.InsertLine(++lastIndex, "gui.zoom", "Zoom", Convert.ToInt32(Zoom * 100));
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, Convert.ToInt32(Zoom * 100));
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                // The project header and its lastprojectpath key are never inserted. Wherever they
                // are found, they are marked LINE_TYPE.SKIP, the same type given to emptied folder
                // keys below. Their values are not changed.
                iFullKey = iniFileReaderWriter.FindFullKey("project");
                if (iFullKey >= 0)
                {
                    iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("project.lastprojectpath");
                if (iFullKey >= 0)
                {
                    iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                hasInsertedSection = false;

                // The Splitter section takes both widths from the MementoSplitterState singleton
                // at save time. A missing section is created after the last line reached so far.
                iFullKey = iniFileReaderWriter.FindFullKey("splitter");

                if (iFullKey >= 0)
                {
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "Splitter");
                }

                iFullKey = iniFileReaderWriter.FindFullKey("splitter.sessionswidth");
                if (iFullKey < 0)
                {
                    // SessionsWidth and SettingsWidth are written as the values
                    // MementoSplitterState holds. Nothing in this class reads them back.
                    iniFileReaderWriter.InsertLine(++lastIndex, "splitter.sessionswidth", "SessionsWidth", MementoSplitterState.Get().SessionsWidth);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, MementoSplitterState.Get().SessionsWidth);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("splitter.settingswidth");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "splitter.settingswidth", "SettingsWidth", MementoSplitterState.Get().SettingsWidth);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, MementoSplitterState.Get().SettingsWidth);
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                hasInsertedSection = false;
                // The UI section stores the three expander states. When keys are missing they are
                // inserted in the order source, filter, target. ReadGuiIniFile reads them by name,
                // so that order has no effect on loading.
                iFullKey = iniFileReaderWriter.FindFullKey("ui");

                if (iFullKey >= 0)
                {
                    while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                    && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                    {
                        lastIndex = iFullKey;
                        iFullKey++;
                    }
                }
                else
                {
                    hasInsertedSection = true;
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    iniFileReaderWriter.InsertSectionLine(++lastIndex, "UI");
                }

                // Each value written here is the live expander state captured on the UI thread, or
                // that local's default when the capture did not happen.
                iFullKey = iniFileReaderWriter.FindFullKey("ui.issourcesettingsexpandedonstart");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "ui.issourcesettingsexpandedonstart", "IsSourceSettingsExpandedOnStart", isSourceSettingsExpandedOnStart);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, isSourceSettingsExpandedOnStart);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("ui.isfiltersettingsexpandedonstart");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "ui.isfiltersettingsexpandedonstart", "IsFilterSettingsExpandedOnStart", isFilterSettingsExpandedOnStart);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, isFilterSettingsExpandedOnStart);
                }

                iFullKey = iniFileReaderWriter.FindFullKey("ui.istargetsettingsexpandedonstart");
                if (iFullKey < 0)
                {
                    iniFileReaderWriter.InsertLine(++lastIndex, "ui.istargetsettingsexpandedonstart", "IsTargetSettingsExpandedOnStart", isTargetSettingsExpandedOnStart);
                }
                else
                {
                    iniFileReaderWriter.ModifyValue(iFullKey, isTargetSettingsExpandedOnStart);
                }

                if (hasInsertedSection)
                {
                    iniFileReaderWriter.InsertBlankLine(++lastIndex);
                }


                // When App.OnUsbKey is true, the UI-Source and UI-Target sections are neither
                // merged nor deleted. Whatever lines were read for them go to WriteFile unchanged.
                if (!App.OnUsbKey)
                {

                    hasInsertedSection = false;

                    // If any of the listed LastSourceMailLocation properties is non-empty, the
                    // UI-Source section is found or created and each format key is merged.
                    // Otherwise the else branch removes the whole section.
                    if (Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_EML != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OST != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_PST != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout != "" ||
                        Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird != "")

                    {
                        // If UI-Source exists, lastIndex moves to its last line. If not, the
                        // section is created directly after the UI section's last line, using the
                        // lastIndex left by the UI block.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source");

                        if (iFullKey >= 0)
                        {
                            while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                            && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                            {
                                lastIndex = iFullKey;
                                iFullKey++;
                            }
                        }
                        else
                        {
                            hasInsertedSection = true;
                            iniFileReaderWriter.InsertBlankLine(++lastIndex);
                            iniFileReaderWriter.InsertSectionLine(++lastIndex, "UI-Source");
                        }

                        // The literal "ui-source.dbx" used for lookup must equal the key built for
                        // insertion from MailFormat.DBX. If the enum member were renamed, the
                        // lookup would stop finding the lines this code writes.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.dbx");
                        if (iFullKey < 0)
                        {
                            // Per-format rule: a key that does not exist yet is inserted only when
                            // its path is non-empty. An existing key takes the current path and is
                            // marked SKIP when it is empty. The key is "ui-source." plus the
                            // lowercased enum name, and the written name is the enum name itself.
                            // For example,
                            // MailFormat.Mbox gives the key "ui-source.mbox" and the name "Mbox".
                            // ReadGuiIniFile reads it back by MailFormat.Mbox.ToString().
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.DBX.ToString().ToLower(), MailFormat.DBX.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX);
                            }
                        }
                        else
                        {
                            // ModifyValue runs before the emptiness check. An emptied path
                            // therefore leaves the line holding an empty value with type SKIP,
                            // rather than keeping its old path.
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // Lookup key "ui-source.diskimage" matches "ui-source." plus
                        // MailFormat.DiskImage lowercased, so insertion and later lookups refer to
                        // the same line.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.diskimage");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.DiskImage.ToString().ToLower(), MailFormat.DiskImage.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // EML also appears in UI-Target. The "ui-source." prefix keeps the source
                        // folder and the target folder as separate lines.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.eml");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_EML != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.EML.ToString().ToLower(), MailFormat.EML.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_EML);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_EML);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_EML == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.emlx");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.EMLX.ToString().ToLower(), MailFormat.EMLX.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // GoogleVault lowercases to "googlevault", which is the literal used for
                        // lookup.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.googlevault");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.GoogleVault.ToString().ToLower(), MailFormat.GoogleVault.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // The lookup literal "ui-source.maildir" matches MailFormat.Maildir
                        // lowercased. The written name keeps the enum's capital M.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.maildir");
                        if(iFullKey < 0)
                        {
                            if(Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Maildir.ToString().ToLower(), MailFormat.Maildir.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir);
                            if(Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // This key does not follow the enum-name rule. It is "ui-source.mapi" plus
                        // "msg", giving "ui-source.mapimsg", and the written name is the literal
                        // "MapiMsg". Its value comes from LastSourceMailLocation_Msg.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.mapimsg");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source.mapi" + MailFormat.Msg.ToString().ToLower(), "MapiMsg", Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // "ui-source.mapi" plus MailFormat.PST lowercased gives
                        // "ui-source.mapipst", written as "MapiPst". ReadGuiIniFile reads it back
                        // under that same name into LastSourceMailLocation_PST.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.mapipst");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_PST != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source.mapi" + MailFormat.PST.ToString().ToLower(), "MapiPst", Aid4MailSettings_VM.Get().LastSourceMailLocation_PST);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_PST);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_PST == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.mbox");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Mbox.ToString().ToLower(), MailFormat.Mbox.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // Mimecast lowercases to "mimecast", the literal used for lookup. The
                        // written name is "Mimecast".
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.mimecast");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Mimecast.ToString().ToLower(), MailFormat.Mimecast.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // The same LastSourceMailLocation_Msg property also feeds the
                        // ui-source.mapimsg key above, so both lines are merged from one value.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.msg");
                        if(iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Msg.ToString().ToLower(), MailFormat.Msg.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg);
                            if(Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // OLM lowercases to "olm", so the built key and the lookup literal agree.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.olm");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.OLM.ToString().ToLower(), MailFormat.OLM.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.ost");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OST != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.OST.ToString().ToLower(), MailFormat.OST.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_OST);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_OST);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OST == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.otherformat");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.OtherFormat.ToString().ToLower(), MailFormat.OtherFormat.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }
                        
                        // Proofpoint lowercases to "proofpoint", which matches the lookup literal.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.proofpoint");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Proofpoint.ToString().ToLower(), MailFormat.Proofpoint.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.ost");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OST != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.OST.ToString().ToLower(), MailFormat.OST.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_OST);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_OST);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OST == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.otherformat");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.OtherFormat.ToString().ToLower(), MailFormat.OtherFormat.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // SeaMonkey is also a target format. Only the section prefix separates
                        // "ui-source.seamonkey" from "ui-target.seamonkey".
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.seamonkey");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.SeaMonkey.ToString().ToLower(), MailFormat.SeaMonkey.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // Takeout lowercases to "takeout", the lookup literal.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.takeout");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Takeout.ToString().ToLower(), MailFormat.Takeout.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // After Thunderbird, lastIndex points at the last line inserted into
                        // UI-Source, or at the section's last line if nothing was inserted.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-source.thunderbird");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-source." + MailFormat.Thunderbird.ToString().ToLower(), MailFormat.Thunderbird.ToString(), Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird);
                            if (Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }
                    }
                    else
                    {
                        // When none of the listed source properties holds a path, the whole
                        // UI-Source section is removed in one step. lastIndex is not changed here.
                        iniFileReaderWriter.DeleteSection("ui-source");
                    }

                    // The flag is true only when UI-Source was created in this save. After a
                    // deletion it stays false from the reset at the top of this block, so no blank
                    // line is added.
                    if (hasInsertedSection)
                    {
                        iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    }



                    // hasInsertedSection is reset so that the trailing blank line below depends only
                    // on whether [UI-Target] was created here.
                    hasInsertedSection = false;

                    // The fourteen properties listed here are the same fourteen that have a key
                    // block below. If any of them is non-empty, UI-Target is found or created and
                    // merged. Otherwise the section is deleted.
                    if (Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_EML != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird != "" ||
                        Aid4MailSettings_VM.Get().LastTargetMailLocation_XML != "")
                        {
                        // If UI-Target exists, lastIndex moves to its last line. If not, it is
                        // created after the last line reached so far, which is the end of
                        // UI-Source or of UI.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target");

                        if (iFullKey >= 0)
                        {
                            while (iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.BLANK
                            && iniFileReaderWriter.Lines[iFullKey].lineType != LINE_TYPE.END)
                            {
                                lastIndex = iFullKey;
                                iFullKey++;
                            }
                        }
                        else
                        {
                            hasInsertedSection = true;
                            iniFileReaderWriter.InsertBlankLine(++lastIndex);
                            iniFileReaderWriter.InsertSectionLine(++lastIndex, "UI-Target");
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.csv");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV != "")
                            {
                                // Same rule as for the source folders: insert when the key is
                                // missing and the path is non-empty, and update the key when it
                                // exists, marked SKIP when the path is empty. Key example: MailFormat.CSV gives
                                // "ui-target.csv", written as "CSV".
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.CSV.ToString().ToLower(), MailFormat.CSV.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // MailFormat.EML gives "ui-target.eml" here and "ui-source.eml" in the
                        // source section. These are two separate lines fed by
                        // LastTargetMailLocation_EML and LastSourceMailLocation_EML.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.eml");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_EML != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.EML.ToString().ToLower(), MailFormat.EML.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_EML);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_EML);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_EML == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // FreeForm lowercases to "freeform", the lookup literal. The written name
                        // is "FreeForm".
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.freeform");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.FreeForm.ToString().ToLower(), MailFormat.FreeForm.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.html");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.HTML.ToString().ToLower(), MailFormat.HTML.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // IMAP lowercases to "imap". This key stores LastTargetMailLocation_IMAP
                        // in the same way as the folder-based formats.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.imap");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.IMAP.ToString().ToLower(), MailFormat.IMAP.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // Unlike the source-side MapiMsg and MapiPst names, the target key follows
                        // the enum rule directly: "ui-target.mapi", written as "MAPI".
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.mapi");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.MAPI.ToString().ToLower(), MailFormat.MAPI.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // Mbox is also a source format. The "ui-target." prefix keeps this line
                        // apart from "ui-source.mbox".
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.mbox");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.Mbox.ToString().ToLower(), MailFormat.Mbox.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.msg");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.Msg.ToString().ToLower(), MailFormat.Msg.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.pdf");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.PDF.ToString().ToLower(), MailFormat.PDF.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // PlainText lowercases to "plaintext", which matches the lookup literal.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.plaintext");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.PlainText.ToString().ToLower(), MailFormat.PlainText.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.seamonkey");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.SeaMonkey.ToString().ToLower(), MailFormat.SeaMonkey.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // TSV lowercases to "tsv", the lookup literal.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.tsv");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.TSV.ToString().ToLower(), MailFormat.TSV.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.thunderbird");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.Thunderbird.ToString().ToLower(), MailFormat.Thunderbird.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }

                        // XML is the last target key. After it, lastIndex points at the section's
                        // final line, ready for the closing blank below.
                        iFullKey = iniFileReaderWriter.FindFullKey("ui-target.xml");
                        if (iFullKey < 0)
                        {
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_XML != "")
                            {
                                iniFileReaderWriter.InsertLine(++lastIndex, "ui-target." + MailFormat.XML.ToString().ToLower(), MailFormat.XML.ToString(), Aid4MailSettings_VM.Get().LastTargetMailLocation_XML);
                            }
                        }
                        else
                        {
                            iniFileReaderWriter.ModifyValue(iFullKey, Aid4MailSettings_VM.Get().LastTargetMailLocation_XML);
                            if (Aid4MailSettings_VM.Get().LastTargetMailLocation_XML == "")
                            {
                                iniFileReaderWriter.ModifyType(iFullKey, LINE_TYPE.SKIP);

                            }
                        }
                    }
                    else
                    {
                        // When none of the fourteen target properties holds a path, the whole
                        // UI-Target section is removed.
                        iniFileReaderWriter.DeleteSection("ui-target");
                    }

                    // The blank line is added only when UI-Target was created in this save. An
                    // existing section already ends at a blank line or at the end of the file.
                    if (hasInsertedSection)
                    {
                        iniFileReaderWriter.InsertBlankLine(++lastIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Loads the saved GUI state through IniFileReader, which is read-only here. Most keys fall
        /// back to a fixed default when Read returns false. Source and target folders are only
        /// assigned when read, and the expanders fall back as a group. An exception ends the method
        /// early: values applied before it stay, and later ones keep whatever they held.
        /// </summary>
        public void ReadGuiIniFile()
        {
            try
            {
                IniFileReader iniFileReader = new IniFileReader(App.GuiIniPath);
                iniFileReader.ReadGuiIniFile();

                string sData;
                bool hasRestarted;
                // Each Read overload returns whether it got a value of the out parameter's type.
                // The else branches apply the defaults.
                if (iniFileReader.Read("App", "hasrestarted", out hasRestarted))
                {
                    App.HasRestarted = hasRestarted;
                }
                else
                {
                    App.HasRestarted = false;
                }

                // A missing or unreadable font name falls back to Consolas.
                if (iniFileReader.Read("Editor", "fontname", out sData))
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Family = new System.Windows.Media.FontFamily(sData);
                }
                else
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Family = new System.Windows.Media.FontFamily("Consolas");
                }

                int iData;
                // The font size is read as an int. If the read fails, 12.0 is used.
                if (iniFileReader.Read("Editor", "fontsize", out iData))
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Size = iData;
                }
                else
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Size = 12.0;
                }

                // After this point hasRestarted is only a scratch bool, reused for the wrap flag
                // and the three expander keys. App.HasRestarted was already set above and is not
                // touched again. A value of true gives Wrap and false gives NoWrap.
                if (iniFileReader.Read("Editor", "formatwrap", out hasRestarted))
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Wrap = hasRestarted ? TextWrapping.Wrap : TextWrapping.NoWrap;
                }
                else
                {
                    A4MEditor_VM.Get().Editor_VM.Format.Wrap = TextWrapping.Wrap;
                }

                // allExpanderKeysRead stays true only if all three expander keys were read. If any
                // one of them is missing or unreadable, InitExpanders resets all three to the
                // defaults. This also discards the ones that were read, so the panels never start
                // in a mix of saved and default states.
                bool allExpanderKeysRead = true;                

                // The names read here match the display names the merge writes in the UI section,
                // for example "IsSourceSettingsExpandedOnStart".
                if (iniFileReader.Read("UI", "IsSourceSettingsExpandedOnStart", out hasRestarted))
                {
                    IsSourceSettingsExpandedOnStart = hasRestarted;
                }
                else
                {
                    allExpanderKeysRead = false;
                }

                if (iniFileReader.Read("UI", "IsTargetSettingsExpandedOnStart", out hasRestarted))
                {
                    IsTargetSettingsExpandedOnStart = hasRestarted;
                }
                else
                {
                    allExpanderKeysRead = false;
                }

                if (iniFileReader.Read("UI", "IsFilterSettingsExpandedOnStart", out hasRestarted))
                {
                    IsFilterSettingsExpandedOnStart = hasRestarted;
                }
                else
                {
                    allExpanderKeysRead = false;
                }
                if(!allExpanderKeysRead)
                {
                    InitExpanders();
                }

                //---
                // Section [UI-Source]
                //---
                if (iniFileReader.Read("UI-Source", MailFormat.DBX.ToString(), out sData))
                {
                    // Each folder property is assigned only when its key is read. A missing key
                    // leaves the property's current value in place rather than clearing it.
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_DBX = sData;
                }

                if (iniFileReader.Read("UI-Source", MailFormat.DiskImage.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_DiskImage = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.EML.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_EML = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.EMLX.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_EMLX = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.GoogleVault.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_GoogleVault = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Maildir.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Maildir = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Msg.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.OtherFormat.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat = sData;
                }
                // PST is read under the literal name "MapiPst", the display name the merge writes
                // for "ui-source.mapipst", not under the enum name.
                if (iniFileReader.Read("UI-Source", "MapiPst", out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_PST = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Mbox.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Mbox = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Mimecast.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Mimecast = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Msg.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Msg = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.OLM.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_OLM = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.OST.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_OST = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.OtherFormat.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_OtherFormat = sData;
                }

                if (iniFileReader.Read("UI-Source", MailFormat.Proofpoint.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Proofpoint = sData;
                }

                if (iniFileReader.Read("UI-Source", MailFormat.SeaMonkey.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_SeaMonkey = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Takeout.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Takeout = sData;
                }
                if (iniFileReader.Read("UI-Source", MailFormat.Thunderbird.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastSourceMailLocation_Thunderbird = sData;
                }

                //---
                // Section [UI-Target]
                //---
                if (iniFileReader.Read("UI-Target", MailFormat.CSV.ToString(), out sData))
                {
                    // As on the source side, each target folder property is set only when its key
                    // is read, and is otherwise left unchanged.
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_CSV = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.EML.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_EML = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.FreeForm.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_FreeForm = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.HTML.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_HTML = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.IMAP.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_IMAP = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.MAPI.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_MAPI = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.Mbox.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_Mbox = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.Msg.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_Msg = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.PDF.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_PDF = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.PlainText.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_PlainText = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.SeaMonkey.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_SeaMonkey = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.TSV.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_TSV = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.Thunderbird.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_Thunderbird = sData;
                }
                if (iniFileReader.Read("UI-Target", MailFormat.XML.ToString(), out sData))
                {
                    Aid4MailSettings_VM.Get().LastTargetMailLocation_XML = sData;
                }

                double dZoom;
                // The stored zoom is a percentage. Values from 100 to 250 inclusive are divided by
                // 100, so 125 gives 1.25. A value such as 80 or 300, or a missing key, gives 1.0.
                // Zoom therefore cannot be restored below 100 percent.
                if (iniFileReader.Read("GUI", "Zoom", out dZoom))
                {
                    if (dZoom >= 100 && dZoom <= 250)
                    {
                        Zoom = dZoom / 100;
                    }
                    else
                    {
                        Zoom = 1.0;
                    }
                }
                else
                {
                    Zoom = 1.0;
                }
                // SavZoom records the zoom as loaded, including the 1.0 fallback. In this class it
                // is set only here and in InitZoom.
                SavZoom = Zoom;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The setter compares doubles exactly and acts only on a change. It forwards the new value
        /// to MainWindow_VM.Get().Zoom rather than raising NotifyPropertyChanged as the expander
        /// properties do.
        /// </summary>
        public double Zoom
        {
            get => _zoom;
            set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    MainWindow_VM.Get().Zoom = _zoom;
                }
            }
        }
        /// <summary>
        /// Starts at 0.0, so the first assignment of 1.0 in InitZoom counts as a change and is
        /// forwarded to MainWindow_VM.
        /// </summary>
        double _zoom;
        /// <summary>
        /// A plain auto-property with no notification and no forwarding. In this class it is
        /// written only by InitZoom and ReadGuiIniFile.
        /// </summary>
        public double SavZoom { get; set; }
    }
}
