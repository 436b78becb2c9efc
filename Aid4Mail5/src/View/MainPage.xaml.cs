/*
 * Code-behind for the page that lists a project's sessions beside a settings area, letting the
 * user reorder sessions by drag and drop, run commands from toolbar buttons or a context menu,
 * switch settings tabs, change zoom and resize the two panes. Almost every handler forwards to the
 * shared MainWindow_VM, which owns the session list, the selected session and the settings page,
 * so this class mostly decides when and in what order those calls happen. Several handlers first
 * push pending edits from the settings page (UpdateBoundSources or SaveAllFields) before the
 * selection or view changes, so typed values reach the session they belong to. Width-dependent
 * flags and the settings pane's MaxWidth are recomputed whenever a splitter, column width or zoom
 * change rearranges the layout.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Main Page
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Shared view model, set once in the constructor; every handler reads and writes session
        /// state through it.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;

        /// <summary>
        /// Create the main page with the specified view model.
        /// </summary>
        /// <param name="mainWindow_VM">View model for this page.</param>
        public MainPage(MainWindow_VM mainWindow_VM)
        {
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;
            // XAML bindings on this page resolve against the view model.
            DataContext = _mainWindow_VM;

            // Register a handler when the width of the grid changes
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ColumnDefinition.WidthProperty, typeof(ItemsControl));
            // Width changes of the first grid column (the session list pane) trigger
            // _SessionListWidthChanged, so the width-based visibility flags follow splitter moves
            // as well as window resizes.
            dpd.AddValueChanged(gridMainPage.ColumnDefinitions[0], _SessionListWidthChanged);

            // The list shows the project's Sessions collection directly, so an index in
            // SessionListBox.Items equals the index in Sessions; SessionListBox_Drop relies on
            // this when it reads indices from one and edits the other.
            SessionListBox.ItemsSource = _mainWindow_VM.Project.Sessions;

            // Iniitialize ListBox's selected item with selected session
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// Start the drag mode on left mouse pressed.
        /// </summary>
        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ensure selected destination is up to date
            _mainWindow_VM.SessionSettingsPage?.UpdateBoundSources();

            // Cancel toggle selected state if control pressed
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // With left Ctrl held, the click is swallowed so the ListBox does not toggle the
                // item's selection off, and no drag starts.
                e.Handled = true;
                return;
            }

            // Start the drag and drop action
            if (sender is ListBoxItem listBoxItem)
            {
                try
                {
                    // DoDragDrop does not return until the drag ends; while a session is running
                    // the drag is offered with DragDropEffects.None, so no move is allowed, but
                    // the press still ends with the item selected.
                    if (listBoxItem != null) DragDrop.DoDragDrop(
                        listBoxItem,
                        listBoxItem.DataContext,
                        (_mainWindow_VM.HasSessionRunning ? DragDropEffects.None : DragDropEffects.Move)
                        );
                    // Re-selects the pressed item after the drag returns, whether or not a drop
                    // happened.
                    listBoxItem.IsSelected = true;
                }
                catch (Exception ex)
                {
                    // Only the exception whose message starts with this text is ignored, since a
                    // second press during an active drag has nothing to start; every other
                    // exception is rethrown unchanged.
                    if (ex.Message.StartsWith("A drag operation is already in progress"))
                    {
                        // Already in a drag, do nothing
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Ctrl is checked again because it may have been pressed while the blocking drag was
            // in progress.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cancel toggle selected state on right mouse pressed.
        /// </summary>
        private void ListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ensure selected destination is up to date
            _mainWindow_VM.SessionSettingsPage?.UpdateBoundSources();

            // Same Ctrl rule as for the left button, so a Ctrl+right-click does not change the
            // list selection.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handle dragover event on session items.
        /// </summary>
        private void ListBoxItem_DragOver(object sender, DragEventArgs e)
        {
            // GetData yields null when the drag carries no Session, and the cast also yields null
            // for other payloads.
            Session draggedSession = e.Data.GetData(typeof(Session)) as Session;
            // ContainerFromItem returns null when no item container exists for the session, for
            // example when it is scrolled out of a virtualized list; the null check then skips the
            // highlight.
            ListBoxItem draggedItem = SessionListBox.ItemContainerGenerator.ContainerFromItem(draggedSession) as ListBoxItem;
            if (draggedItem != null)
            {
                // Keeps the dragged session highlighted while it passes over other items.
                draggedItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Update session order once drop occurs.
        /// </summary>
        private void SessionListBox_Drop(object sender, DragEventArgs e)
        {
            Session draggedSession = e.Data.GetData(typeof(Session)) as Session;
            // The handler is attached to list items, so sender is the item receiving the drop and
            // its DataContext is the target session.
            Session targetSession = ((ListBoxItem)sender).DataContext as Session;

            if (draggedSession == null)
            {
                return;
            }

            // Both indices come from the displayed Items, which are the Sessions collection itself
            // (see the constructor).
            int removedIdx = SessionListBox.Items.IndexOf(draggedSession);
            int targetIdx = SessionListBox.Items.IndexOf(targetSession);

            // Dropping a session onto itself changes nothing: no renumbering, selection change or
            // save.
            if (removedIdx != targetIdx)
            {
                if (removedIdx < targetIdx)
                {
                    // Moving down: the session is inserted after the target first, so removing the
                    // old copy shifts nothing before it. Example with A,B,C,D, dragging A (0) onto
                    // C (2): insert at 3 gives A,B,C,A,D, remove at 0 gives B,C,A,D, so A ends up
                    // after C.
                    _mainWindow_VM.Project.Sessions.Insert(targetIdx + 1, draggedSession);
                    _mainWindow_VM.Project.Sessions.RemoveAt(removedIdx);
                }
                else
                {
                    // Moving up: inserting at targetIdx pushes the original one place down, so it
                    // is removed at removedIdx + 1. Example with A,B,C,D, dragging D (3) onto B
                    // (1): insert at 1 gives A,D,B,C,D, remove at 4 gives A,D,B,C, so D ends up
                    // before B.
                    int remIdx = removedIdx + 1;
                    if (_mainWindow_VM.Project.Sessions.Count + 1 > remIdx)
                    {
                        _mainWindow_VM.Project.Sessions.Insert(targetIdx, draggedSession);
                        _mainWindow_VM.Project.Sessions.RemoveAt(remIdx);
                    }
                }
                // The sessions are numbered and saved in their new order, and the dragged one stays
                // selected.
                _mainWindow_VM.Project.Renumber();
                // The index is looked up again after the move because it differs from both
                // removedIdx and targetIdx.
                _mainWindow_VM.SelectSession(_mainWindow_VM.Project.Sessions.IndexOf(draggedSession));
                _mainWindow_VM.Project.SaveProjectIniFile(true);
            }
        }

        /// <summary>
        /// Handle "Add new session" command.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The remaining command handlers forward straight to the view model; the ones for
            // pause and stop commands also turn failures into a message box.
            _mainWindow_VM.NewSession();
        }

        /// <summary>
        /// Handle "Save session" command.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saves only the selected session's own file; the two flags are passed as-is to
            // SaveSessionIniFile.
            _mainWindow_VM.SelectedSession.SaveSessionIniFile(true, false);
        }

        /// <summary>
        /// Handle "Duplicate selected session" command.
        /// </summary>
        private void Duplicate_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.DuplicateSession();
        }

        /// <summary>
        /// Handle "Delete selected session" command.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Passes the type name of the element that raised the click (for example a menu item
            // or a button) so DeleteSelectedSession can tell where the request came from.
            _mainWindow_VM.DeleteSelectedSession(e.Source.GetType().ToString());
        }

        /// <summary>
        /// Handle "Reset selected session" command.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.ResetSelectedSession();
        }

        /// <summary>
        /// Handle "Select session" command.
        /// </summary>
        private void SelectSession_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectSession();
        }

        /// <summary>
        /// Handle "Move selected session up" command.
        /// </summary>
        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.MoveSelectedSessionUp();
        }

        /// <summary>
        /// Handle "Move selected session down" command.
        /// </summary>
        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.MoveSelectedSessionDown();
        }

        /// <summary>
        /// Handle "Move selected session to top" command.
        /// </summary>
        private void MoveToTop_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.MoveSelectedSessionToTop();
        }

        /// <summary>
        /// Handle "Move selected session to bottom" command.
        /// </summary>
        private void MoveToBottom_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.MoveSelectedSessionToBottom();
        }

        /// <summary>
        /// Handle "Run or resume selected session" command.
        /// </summary>
        private void Run_Click(object sender, RoutedEventArgs e)
        {
            // Applies the source location text box content before running, so a typed path that
            // has not been committed yet is used for the run; this line requires
            // SessionSettingsPage to exist.
            _mainWindow_VM.SessionSettingsPage.ChangeSourceMailLocation(_mainWindow_VM.SessionSettingsPage.tbxSourceMailLocation.Text, false);
            // Both the "Run" and "Resume" context menu entries reach this handler; resuming is
            // left to RunSelectedSession.
            _mainWindow_VM.RunSelectedSession();
        }

        /// <summary>
        /// Handle "Pause selected session" command.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.PauseSelectedSession();
            }
            catch (Exception ex)
            {
                // Errors from pausing are shown to the user with an OK button and do not propagate
                // out of the click handler; the next five handlers follow the same pattern.
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle "Stop selected session" command.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.StopSelectedSession();
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle "Force stop selected session" command.
        /// </summary>
        private void ForceStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.ForceStopSelectedSession();
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle "Run all sessions" command.
        /// </summary>
        private void RunAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.RunAllSessions();
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }
        
        /// <summary>
        /// Handle "Pause all sessions" command.
        /// </summary>
        private void PauseAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.PauseAllSessions();
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle "Resume all paused sessions" command.
        /// </summary>
        private void ResumeAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mainWindow_VM.ResumeAllSessions();
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle "Stop all sessions" command.
        /// </summary>
        private void StopAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops every session in orderly mode, unlike ForceStop_Click, which acts only on
                // the selected session.
                _mainWindow_VM.StopAllSessions(StopMode.Orderly);
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK);
            }
        }

        /// <summary>
        /// Handle Session settings button click event.
        /// </summary>
        private void SessionSettings_Click(object sender, RoutedEventArgs e)
        {
            // Pending application and project settings are applied before the session settings tab
            // is shown again.
            _mainWindow_VM.ApplyAppAndProjectSettings();
            _mainWindow_VM.OpenLastSessionSettingsTab();
        }

        /// <summary>
        /// Handle Project settings button click event.
        /// </summary>
        private void ProjectSettings_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.ProjectSettings_Click();
        }

        /// <summary>
        /// Handle "Open options" command.
        /// </summary>
        private void Options_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.Options_Click();
        }

        /// <summary>
        /// Handle "Select previous session" command.
        /// </summary>
        private void PreviousSession_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectPreviousSession();
        }

        /// <summary>
        /// Handle "Select next session" command.
        /// </summary>
        private void NextSession_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectNextSession();
        }

        /// <summary>
        /// Handle "Previous" navigation click event.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Settings are applied before navigating so edits on the page being left are kept;
            // Navigator.Get() supplies the previous state that the view model then loads.
            _mainWindow_VM.ApplyAppAndProjectSettings();
            _mainWindow_VM.LoadMainSubPageState(Navigator.Get().Previous());
        }
        
        /// <summary>
        /// Handle "Next" navigation click event.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.ApplyAppAndProjectSettings();
            // Same order as btnPrevious_Click, moving forward through Navigator's states instead.
            _mainWindow_VM.LoadMainSubPageState(Navigator.Get().Next());
        }

        /// <summary>
        /// Initialize ListBox's selected item with selected session
        /// </summary>
        public void SetListBoxSelectedIndex()
        {
            // Copies the view model's selected index into the list; an index with no matching item
            // leaves SelectedItem null and skips the focus step.
            SessionListBox.SelectedIndex = _mainWindow_VM.SelectedSessionIndex;

            if (SessionListBox.SelectedItem != null)
            {
                // The container can be null if it has not been generated yet, which is why the
                // cast result is checked before calling Focus.
                ListBoxItem item = (ListBoxItem)SessionListBox.ItemContainerGenerator.ContainerFromItem(SessionListBox.SelectedItem);
                if (item != null)
                {
                    // Focusing the item container, not only selecting it, lets keyboard navigation
                    // continue from the selected session.
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// Handle show/hide session list command.
        /// </summary>
        private void btnSwitchSessionListVisibility_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SwitchSessionListVisibility();
        }

        /// <summary>
        /// Handle session Settings button click event.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.LoadSessionSettingsPage();
        }

        /// <summary>
        /// Handle session progress button click event.
        /// </summary>
        private void btnProgress_Click(object sender, RoutedEventArgs e)
        {
            // Pending settings edits are pushed before the progress view replaces the settings
            // view; the progress log and error log handlers do the same.
            _mainWindow_VM.SessionSettingsPage?.UpdateBoundSources();
            _mainWindow_VM.LoadSessionProgressPage();
        }

        /// <summary>
        /// Handle session progress log button click event.
        /// </summary>
        private void btnProgressLog_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SessionSettingsPage?.UpdateBoundSources();
            _mainWindow_VM.LoadSessionProgressLogPage();
        }

        /// <summary>
        /// Handle session error log button click event.
        /// </summary>
        private void btnErrorLog_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SessionSettingsPage?.UpdateBoundSources();
            _mainWindow_VM.LoadSessionErrorLogPage();
        }

        /// <summary>
        /// Handle click on "close" button next to the settings tabs.
        /// </summary>
        private void CloseSettings_Click(object sender, RoutedEventArgs e)
        {
            // Settings are applied first; the page then returns to the last session settings tab
            // when a project is open, or to the home page when none is.
            _mainWindow_VM.ApplyAppAndProjectSettings();

            if (_mainWindow_VM.HasProjectOpened)
            {
                _mainWindow_VM.OpenLastSessionSettingsTab();
            }
            else
            {
                _mainWindow_VM.LoadHomePage();
            }
        }

        /// <summary>
        /// Update application title bar text and GUI elements.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // When the page loads, the start menu is swapped for the standard menu and the
            // selected session is scrolled into view; the width flags are computed last, once the
            // layout exists.
            _mainWindow_VM.UpdateMainWindowTitle();
            _mainWindow_VM.ShowStartMenu = false;
            _mainWindow_VM.ShowStandardMenu = true;
            _mainWindow_VM.EnsureSelectedSessionVisible();
            UpdateElementsVisibilityWhenUIRearranged();
        }

        /// <summary>
        /// Stores the vertical scroll offset of the settings page's folder tree in the selected
        /// session when a list item loses focus. It requires SessionSettingsPage to exist; if no
        /// ScrollViewer is found in gridFolderTree, the stored offset is left as it was.
        /// </summary>
        private void ListBoxItem_LostFocus(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = VisualTreeUtilities.GetVisualChild<ScrollViewer>(_mainWindow_VM.SessionSettingsPage.gridFolderTree);
            if (scrollViewer != null)
            {
                _mainWindow_VM.SelectedSession.ScrollViewerVerticalOffset = scrollViewer.VerticalOffset;
            }
        }

        /// <summary>
        /// When focus moves into the session list while the settings page is shown, all settings
        /// fields are saved first, so edits are kept before another session is selected. The two
        /// handlers below apply the same rule to the stack panel and the left toolbar.
        /// </summary>
        private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.IsSessionSettingsPageSelected)
            {
                _mainWindow_VM.SessionSettingsPage.SaveAllFields();
            }
        }

        private void StackPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.IsSessionSettingsPageSelected)
            {
                _mainWindow_VM.SessionSettingsPage.SaveAllFields();
            }
        }

        private void BrdLeftToolBar_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.IsSessionSettingsPageSelected)
            {
                _mainWindow_VM.SessionSettingsPage.SaveAllFields();
            }
        }

        /// <summary>
        /// Callback registered in the constructor for changes to the first column's width.
        /// </summary>
        private void _SessionListWidthChanged(object sender, EventArgs e)
        {
            UpdateElementsVisibilityWhenUIRearranged();
        }

        /// <summary>
        /// Update some UI elements visibility when UI is being rearranged.
        /// </summary>
        public void UpdateElementsVisibilityWhenUIRearranged()
        {
            // Horizontal statistics are shown only while the settings area is wider than 500
            // units; at 500 or less they are hidden.
            _mainWindow_VM.ShowHorizontalStatView = mainPageSettings.ActualWidth > 500 ? true : false;
            // The session status column is shown only while the left dock panel is wider than 220
            // units; it reads the panel through the view model's MainPage reference.
            _mainWindow_VM.ShowStatusSessionColumn = _mainWindow_VM.MainPage.DkpLeftSide.ActualWidth > 220 ? true : false;
        }

        /// <summary>
        /// Update the settings page tabs UI decorations.
        /// </summary>
        public void UpdateSettingsPageTabs(SettingsPageTabs settingsPageTabs)
        {
            // Reset all tabs
            btnSettings.BorderBrush = new SolidColorBrush(Colors.White);
            // Every tab is reset to a white border first, so at most one tab carries the highlight
            // afterwards.
            btnProgress.BorderBrush = new SolidColorBrush(Colors.White);
            btnProgressLog.BorderBrush = new SolidColorBrush(Colors.White);
            btnErrorLog.BorderBrush = new SolidColorBrush(Colors.White);

            // Set the selected tab
            Color selectedBorderColor = Color.FromRgb((byte)15, (byte)116, (byte)189);
            // The selected tab gets a fixed highlight colour; an enum value not listed here leaves
            // all four tabs white.
            switch (settingsPageTabs)
            {
                case SettingsPageTabs.Settings:
                    btnSettings.BorderBrush = new SolidColorBrush(selectedBorderColor);
                    break;

                case SettingsPageTabs.Progress:
                    btnProgress.BorderBrush = new SolidColorBrush(selectedBorderColor);
                    break;
                
                case SettingsPageTabs.ProgressLog:
                    btnProgressLog.BorderBrush = new SolidColorBrush(selectedBorderColor);
                    break;
                
                case SettingsPageTabs.ErrorLog:
                    btnErrorLog.BorderBrush = new SolidColorBrush(selectedBorderColor);
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a new context menu each time one is about to open, so its entries match the
        /// session's current state. Marking the event handled stops the default menu from opening,
        /// and the new menu is then opened directly.
        /// </summary>
        private void ListBoxItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement element = e.Source as FrameworkElement;

            if (element.ContextMenu != null)
            {
                e.Handled = true;
                element.ContextMenu = BuildListBoxItemContextMenu();
                ApplyContextMenuProperties(element.ContextMenu);
                element.ContextMenu.IsOpen = true;
                return;
            }
            else
            {
                e.Handled = true;
                element.ContextMenu = BuildListBoxItemContextMenu();
                ApplyContextMenuProperties(element.ContextMenu);
                element.ContextMenu.IsOpen = true;
                return;
            }
        }

        /// <summary>
        /// Build the context menu of SessionListBox item.
        /// </summary>
        /// <returns>The context menu for the selected session.</returns>
        private ContextMenu BuildListBoxItemContextMenu()
        {
            // Called here without using its result.
            _mainWindow_VM.Project.HasSessionActive();

            // The menu always acts on SelectedSession, the session the left or right press has
            // just selected.
            ContextMenu contextMenu = new ContextMenu();

            // Force stop if the session is stopping
            if (_mainWindow_VM.SelectedSession.IsStopping)
            {
                MenuItem menuItem_ForceStop = new MenuItem()
                {
                    Header = "Force stop",
                    Name = "menuItem_ForceStop"
                };
                menuItem_ForceStop.Click += new RoutedEventHandler(ForceStop_Click);
                contextMenu.Items.Add(menuItem_ForceStop);
                return contextMenu;
            }

            // Save if the selected session is unsaved
            if (_mainWindow_VM.SelectedSession.IsUnsaved)
            {
                MenuItem menuItem_Save = new MenuItem()
                {
                    Header = "Save",
                    Name = "menuItem_Save"
                };
                menuItem_Save.Click += new RoutedEventHandler(Save_Click);
                contextMenu.Items.Add(menuItem_Save);
                Separator separator = new Separator();
                contextMenu.Items.Add(separator);
            }

            // Add run option
            MenuItem menuItem_Run = new MenuItem()
            {
                Header = "Run",
                Name = "menuItem_Run"
            };
            menuItem_Run.Click += new RoutedEventHandler(Run_Click);
            contextMenu.Items.Add(menuItem_Run);

            // Add resume option
            MenuItem menuItem_Resume = new MenuItem()
            {
                Header = "Resume",
                Name = "menuItem_Resume"
            };
            menuItem_Resume.Click += new RoutedEventHandler(Run_Click);
            contextMenu.Items.Add(menuItem_Resume);

            // Add pause option
            MenuItem menuItem_Pause = new MenuItem()
            {
                Header = "Pause",
                Name = "menuItem_Pause"
            };
            menuItem_Pause.Click += new RoutedEventHandler(Pause_Click);
            contextMenu.Items.Add(menuItem_Pause);

            // Add Stop option
            MenuItem menuItem_Stop = new MenuItem()
            {
                Header = "Stop",
                Name = "menuItem_Stop"
            };
            menuItem_Stop.Click += new RoutedEventHandler(Stop_Click);
            contextMenu.Items.Add(menuItem_Stop);

            // Add separator
            Separator separator1 = new Separator();
            contextMenu.Items.Add(separator1);

            // Add "Duplicate" option
            MenuItem menuItem_Duplicate = new MenuItem()
            {
                Header = "Duplicate",
                Name = "menuItem_Duplicate"
            };
            menuItem_Duplicate.Click += new RoutedEventHandler(Duplicate_Click);
            contextMenu.Items.Add(menuItem_Duplicate);

            // Add "Delete" option
            MenuItem menuItem_Delete = new MenuItem()
            {
                Header = "Delete",
                Name = "menuItem_Delete"
            };
            menuItem_Delete.Click += new RoutedEventHandler(Delete_Click);
            contextMenu.Items.Add(menuItem_Delete);

            // Add "Reset" option
            MenuItem menuItem_Reset = new MenuItem()
            {
                Header = "Reset",
                Name = "menuItem_Reset"
            };
            menuItem_Reset.Click += new RoutedEventHandler(Reset_Click);
            contextMenu.Items.Add(menuItem_Reset);

            // Add Separator
            Separator separator3 = new Separator();
            contextMenu.Items.Add(separator3);

            // Add "Move" option
            MenuItem menuItem_Move = new MenuItem()
            {
                Header = App.Localized["mnuSessionMove"] ?? "",
                Name = "menuItem_Move"
            };

            // Add "Move Up" option
            MenuItem menuItem_MoveUp = new MenuItem()
            {
                Header = App.Localized["mnuSessionMoveUp"] ?? "",
                Name = "menuItem_MoveUp"
            };
            menuItem_MoveUp.Click += new RoutedEventHandler(MoveUp_Click);
            menuItem_Move.Items.Add(menuItem_MoveUp);

            // Add "Move Down" option
            MenuItem menuItem_MoveDown = new MenuItem()
            {
                Header = App.Localized["mnuSessionMoveDown"] ?? "",
                Name = "menuItem_MoveDown"
            };
            menuItem_MoveDown.Click += new RoutedEventHandler(MoveDown_Click);
            menuItem_Move.Items.Add(menuItem_MoveDown);

            // Add "Move to Top" option
            MenuItem menuItem_MoveToTop = new MenuItem()
            {
                Header = App.Localized["mnuSessionMoveToTop"] ?? "",
                Name = "menuItem_MoveToTop"
            };
            menuItem_MoveToTop.Click += new RoutedEventHandler(MoveToTop_Click);
            menuItem_Move.Items.Add(menuItem_MoveToTop);

            // Add "Move to Bottom" option
            MenuItem menuItem_MoveToBottom = new MenuItem()
            {
                Header = App.Localized["mnuSessionMoveToBottom"] ?? "",
                Name = "menuItem_MoveToBottom"
            };
            menuItem_MoveToBottom.Click += new RoutedEventHandler(MoveToBottom_Click);
            menuItem_Move.Items.Add(menuItem_MoveToBottom);

            // The Move submenu is added last, so it is the bottom entry of the menu.
            contextMenu.Items.Add(menuItem_Move);

            return contextMenu;
        }

        /// <summary>
        /// Update MenuItem's Enabled or Visibility properties.
        /// </summary>
        private void ApplyContextMenuProperties(ContextMenu contextMenu)
        {
            // Session flags such as HasSessionActive and HasConsoleRunning are refreshed before
            // they are read below.
            _mainWindow_VM.UpdateMainSessionFlags();

            // Only top-level items are visited: separators are not MenuItems and are skipped, the
            // Move submenu's children keep their defaults, and "Save" and "Force stop" match no
            // name and keep theirs.
            foreach (var item in contextMenu.Items)
            {
                MenuItem menuItem = null;
                try
                {
                    menuItem = item as MenuItem;
                }
                catch (Exception)
                {
                }

                if (menuItem != null)
                {
                    if (menuItem.Name == "menuItem_Run")
                    {
                        // Run is hidden while the session is running; for a running, paused
                        // session Run is hidden, Resume is visible and Pause is hidden.
                        menuItem.Visibility = _mainWindow_VM.SelectedSession.IsRunning ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else if (menuItem.Name == "menuItem_Resume")
                    {
                        menuItem.Visibility = _mainWindow_VM.SelectedSession.IsPaused ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (menuItem.Name == "menuItem_Pause")
                    {
                        menuItem.Visibility = _mainWindow_VM.SelectedSession.IsRunning && !_mainWindow_VM.SelectedSession.IsPaused ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (menuItem.Name == "menuItem_Stop")
                    {
                        // Stop is enabled for a running session, or for a waiting one only while
                        // no session is active.
                        menuItem.IsEnabled = (_mainWindow_VM.SelectedSession.IsRunning || (_mainWindow_VM.SelectedSession.IsWaiting && !_mainWindow_VM.HasSessionActive));
                    }
                    else if (menuItem.Name == "menuItem_Duplicate")
                    {
                        menuItem.IsEnabled = true;
                    }
                    else if (menuItem.Name == "menuItem_Delete")
                    {
                        // Delete needs at least two sessions and no console run in progress, so
                        // the last remaining session cannot be deleted from this menu.
                        menuItem.IsEnabled = _mainWindow_VM.HasTwoOrMoreSessions && !_mainWindow_VM.HasConsoleRunning;
                    }
                    else if (menuItem.Name == "menuItem_Reset")
                    {
                        // Reset is allowed only for a session that is idle (not running, paused or
                        // waiting) and not already in its default state.
                        menuItem.IsEnabled = !_mainWindow_VM.SelectedSession.IsRunning && !_mainWindow_VM.SelectedSession.IsPaused && !_mainWindow_VM.SelectedSession.IsDefaultState &&
                            !_mainWindow_VM.SelectedSession.IsWaiting;
                    }
                }
            }
        }

        /// <summary>
        /// Constrain the main page settings width.
        /// </summary>
        public void CreateMainPageSettingsMaxWidthConstraint()
        {
            // If the window is wider than the left button bar, the separator and the current
            // MaxWidth together, the limit is released. Otherwise MaxWidth is fixed at the pane's
            // current width, so the settings area cannot grow past its present size.
            if (_mainWindow_VM.MainWindow.ActualWidth > StpLeftButtonBar.ActualWidth + gridPageSeparator.ActualWidth + mainPageSettings.MaxWidth)
            {
                ReleaseMainPageSettingsMaxWidthConstraint();
            }
            else
            {
                mainPageSettings.MaxWidth = mainPageSettings.ActualWidth;
            }
        }

        /// <summary>
        /// Release the main page settings width constraint.
        /// </summary>
        public void ReleaseMainPageSettingsMaxWidthConstraint()
        {
            // The virtual screen width serves as a MaxWidth large enough to impose no practical
            // limit.
            mainPageSettings.MaxWidth = SystemParameters.VirtualScreenWidth;
        }

        /// <summary>
        /// Moving the splitter with the mouse releases the width limit, so the user can widen the
        /// settings area freely.
        /// </summary>
        private void GspMainPage_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ReleaseMainPageSettingsMaxWidthConstraint();
        }

        /// <summary>
        /// Releasing the splitter's mouse capture also releases the limit, covering drags that end
        /// without a further DragDelta.
        /// </summary>
        private void GspMainPage_LostMouseCapture(object sender, MouseEventArgs e)
        {
            ReleaseMainPageSettingsMaxWidthConstraint();
        }

        /// <summary>
        /// Left and Right arrow keys move the focused splitter, so they release the limit too;
        /// other keys leave it in place.
        /// </summary>
        private void GspMainPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                ReleaseMainPageSettingsMaxWidthConstraint();
            }
        }

        /// <summary>
        /// Apply zoom value.
        /// </summary>
        public void ApplyZoom(double zoom)
        {
            // Setting SelectedIndex raises CmbZoom_SelectionChanged when the index actually
            // changes, which writes the zoom back from the chosen entry.
            cmbZoom.SelectedIndex = _ConvertZoomToIndex(zoom);
        }

        /// <summary>
        /// Maps a zoom factor to a combo entry in steps of 0.1 starting at 1.1: anything below 1.1
        /// (including values under 1.0) gives 0, and 1.5 or more gives 5. For example, 1.25 falls
        /// in [1.2, 1.3) and gives 2. The six indices must match the order of cmbZoom's entries.
        /// </summary>
        private int _ConvertZoomToIndex(double zoom)
        {
            int idx = 0;

            if (zoom < 1.1)
            {
                idx = 0;
            }
            else if (zoom >= 1.1 && zoom < 1.2)
            {
                idx = 1;
            }
            else if (zoom >= 1.2 && zoom < 1.3)
            {
                idx = 2;
            }
            else if (zoom >= 1.3 && zoom < 1.4)
            {
                idx = 3;
            }
            else if (zoom >= 1.4 && zoom < 1.5)
            {
                idx = 4;
            }
            else if (zoom >= 1.5)
            {
                idx = 5;
            }

            return idx;
        }

        /// <summary>
        /// Turns the chosen entry's text into a zoom factor, refreshes the zoom menu state, then
        /// releases the width limit and recomputes the width-based flags. Without a selection, only
        /// the layout steps run.
        /// </summary>
        private void CmbZoom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
            {
                string selectedItem = cmbZoom.SelectedItem.ToString();
                // The last character of the entry text is dropped and the rest is read as a
                // percentage: a text like "120%" becomes 120, then 1.2. Any text that does not fit
                // this form makes double.Parse throw.
                Gui.Get().Zoom = double.Parse(selectedItem.Substring(0, selectedItem.Length - 1)) / 100.0;
                // Zoom is written through Gui.Get(), but the menu state is computed from the view
                // model's Zoom value.
                _EnableZoomMenuItems(_mainWindow_VM.Zoom);
            }

            // The width check runs last, after the limit is released and App.DoEvents returns,
            // because it reads ActualWidth values that the zoom change and the release affect.
            ReleaseMainPageSettingsMaxWidthConstraint();
            App.DoEvents();
            UpdateElementsVisibilityWhenUIRearranged();
        }

        /// <summary>
        /// When the combo box loads, it selects the entry matching the view model's current zoom.
        /// </summary>
        private void CmbZoom_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyZoom(_mainWindow_VM.Zoom);
        }

        /// <summary>
        /// Both zoom commands start enabled. Below 1.1 (the smallest step) zoom out is turned off,
        /// and at 1.5 or more (the largest step) zoom in is turned off; for example 1.0 disables
        /// zoom out and 1.5 disables zoom in.
        /// </summary>
        private void _EnableZoomMenuItems(double zoom)
        {
            _mainWindow_VM.IsZoomOutEnabled = true;
            _mainWindow_VM.IsZoomInEnabled = true;
            if (zoom < 1.1)
            {
                _mainWindow_VM.IsZoomOutEnabled = false;
                return;
            }
            if (zoom >= 1.5)
            {
                _mainWindow_VM.IsZoomInEnabled = false;
                return;
            }
        }
    }
}
