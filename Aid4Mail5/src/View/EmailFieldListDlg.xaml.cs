/*
 * Lets the user move email field names between two list boxes whose ItemsSource is the view
 * model's own LeftEmailFields and RightEmailFields lists, reorder the right one and save it. Each
 * edit goes through the view model and is followed by Items.Refresh on the affected boxes, which
 * re-reads the bound lists. OK_Click checks the name, copies the right list and passes it to
 * SaveEmailFieldList. DialogResult is set to true only when that save throws nothing.
 */
using System.Collections.Generic;
using System.Windows;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Editor of an email field list: the fields on the left are available, those on the right
    /// are exported, in their order. OK saves the list under its name in the user templates.
    /// </summary>
    public partial class EmailFieldListDlg : Window
    {
        private readonly EmailFieldList_VM _emailFieldList_VM;
        private readonly MainWindow _mainWindow;

        public EmailFieldListDlg(EmailFieldList_VM emailFieldList_VM, MainWindow mainWindow)
        {
            InitializeComponent();
            Owner = _mainWindow = mainWindow;
            DataContext = _emailFieldList_VM = emailFieldList_VM;
            // The boxes are bound to the view model's lists themselves, so each Refresh shows
            // whatever those lists hold at that moment.
            lbxLeft.ItemsSource = emailFieldList_VM.LeftEmailFields;
            lbxRight.ItemsSource = emailFieldList_VM.RightEmailFields;
        }

        /// <summary>
        /// Sorts the available fields in place in the view model's list, then redraws the left box
        /// to show the new order.
        /// </summary>
        public void SortLeftEmailFields()
        {
            _emailFieldList_VM.LeftEmailFields.Sort();
            lbxLeft.Items.Refresh();
        }

        /// <summary>
        /// The lists are filled after construction, so they are shown again once the window is up.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lbxLeft.Items.Refresh();
            lbxRight.Items.Refresh();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The type test also skips the click when nothing is selected, since SelectedItem is
            // then null.
            if (lbxLeft.SelectedItem is string emailField)
            {
                // Both boxes are redrawn after the view model's change, and the added field is
                // selected in the right box, ready for MoveUp or MoveDown.
                _emailFieldList_VM.RightEmailFieldsAdd(emailField);
                lbxLeft.Items.Refresh();
                lbxRight.Items.Refresh();
                lbxRight.SelectedItem = emailField;
            }
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (lbxRight.SelectedItem is string emailField)
            {
                _emailFieldList_VM.RightEmailFieldsRemove(emailField);
                lbxLeft.Items.Refresh();
                lbxRight.Items.Refresh();
            }
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            int index = lbxRight.SelectedIndex;
            // Index 0 is the top and -1 means no selection, so only indices from 1 up can move;
            // e.g. index 2 moves to 1 and the selection follows it to 1.
            if (index > 0)
            {
                _emailFieldList_VM.MoveUp(index);
                lbxRight.Items.Refresh();
                lbxRight.SelectedIndex = index - 1;
            }
        }

        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            int index = lbxRight.SelectedIndex;
            // Checks that the selected field has a neighbour below: with 4 fields, index 2 may
            // move to 3, index 3 may not, and -1 (no selection) is skipped.
            if (index >= 0 && index + 1 < _emailFieldList_VM.RightEmailFieldsCount())
            {
                _emailFieldList_VM.MoveDown(index);
                lbxRight.Items.Refresh();
                lbxRight.SelectedIndex = index + 1;
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            HelpProvider.ShowHelpTopicId(_emailFieldList_VM.HelpTopicId);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The name becomes the file name, so it must be given and valid as one.
            string name = tbxName.Text.Trim();
            // E.g. " a/b " trims to "a/b" and is refused, because '/' is among the invalid file
            // name characters.
            if (name == "" || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                // An empty text is shown if no localized message is found for the key.
                _mainWindow.ShowMessage(App.Localized["msgFillInAllFields"] ?? "", _emailFieldList_VM.Title, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
                tbxName.Focus();
                return;
            }
            // A copy is passed by ref, so whatever SaveEmailFieldList does to its argument leaves
            // the list shown in the right box as it was.
            List<string> selectedEmailFields = new List<string>(_emailFieldList_VM.RightEmailFields);
            try
            {
                _emailFieldList_VM.SaveEmailFieldList(name, tbxDescription.Text, ref selectedEmailFields);
            }
            catch (System.Exception ex)
            {
                // On any exception the error is shown and the dialog stays open with the user's
                // edits, so OK can be clicked again.
                _mainWindow.ShowMessage(ex.Message, _emailFieldList_VM.Title, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                return;
            }
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
