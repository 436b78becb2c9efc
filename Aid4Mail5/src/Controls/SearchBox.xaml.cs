using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// Assistant for a search criteria box. It holds no text of its own: Target is the TextBox
    /// with the criteria. Opened, it shows an entry field and an operator; accepting the entry
    /// appends it to the criteria, joined by the operator when criteria are already there.
    /// RequestValidationReset is raised whenever the criteria change, RequestValidation when the
    /// open assistant closes, its criteria complete.
    /// </summary>
    public partial class SearchBox : UserControl
    {
        public event EventHandler RequestValidation;
        public event EventHandler RequestValidationReset;

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(TextBox), typeof(SearchBox));

        public SearchBox()
        {
            InitializeComponent();
            Focusable = true;
        }

        public TextBox Target
        {
            get { return (TextBox)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public void Open()
        {
            Assistant.PlacementTarget = Target;
            Assistant.IsOpen = true;
            tbxEntry.Focus();
        }

        public void Close(bool focus)
        {
            // Only closing an open assistant completes an edit worth validating.
            bool wasOpen = Assistant.IsOpen;
            SearchOperatorSelector.CloseSubmenu();
            Assistant.IsOpen = false;
            if (wasOpen)
                RequestValidation?.Invoke(this, EventArgs.Empty);
            if (focus)
                Target?.Focus();
        }

        public void Reset()
        {
            tbxEntry.Text = "";
            SearchOperatorSelector.Operator = BooleanOperator.AND;
        }

        public void AcceptEntry()
        {
            string entry = tbxEntry.Text.Trim();
            if (entry == "" || Target == null)
                return;

            string criteria = Target.Text.Trim();
            if (criteria != "")
                criteria += " " + SearchOperatorSelector.Operator + " " + entry;
            else
                // A first entry has nothing to join; only NOT still applies to it.
                criteria = SearchOperatorSelector.Operator == BooleanOperator.NOT ? "NOT " + entry : entry;

            _SetCriteria(criteria);
            tbxEntry.Text = "";
            RequestValidationReset?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            if (Target != null)
                _SetCriteria("");
            tbxEntry.Text = "";
            RequestValidationReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The criteria box may update its source only on losing focus, so the new text is pushed
        /// at once for the validation that follows.
        /// </summary>
        void _SetCriteria(string criteria)
        {
            Target.Text = criteria;
            Target.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        /// <summary>
        /// Focus given to the box itself goes on to the field being edited.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                if (Assistant.IsOpen)
                    tbxEntry.Focus();
                else
                    Target?.Focus();
            }
        }

        private void TbxEntry_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                AcceptEntry();
                e.Handled = true;
            }
        }
    }
}
