/*
 * Backs a message box dialog that has three button slots, a caption, an icon, text, an optional
 * checkbox and a zoom value. The constructor first lets _InitButtons set which slots are visible
 * and their captions for the chosen button set. It then marks one slot as the default and picks
 * DefaultResult for that set. Every property except IsVisible1 to IsVisible3 raises a change
 * notification only when its value really changes.
 */
using System.Windows.Forms;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    #region Class MessageBoxDlg_VM

    public class MessageBoxDlg_VM : Base_VM
    {
        #region Member variables

        private string _caption;
        private System.Drawing.Icon _icon;
        private string _text;
        private bool _isDefault1;
        private bool _isDefault2;
        private bool _isDefault3;
        private string _captionButton1;
        private string _captionButton2;
        private string _captionButton3;
        private bool _isCheckboxVisible;
        private bool _checked;
        private string _checkboxContent;
        private double _zoom;

        public MessageBoxDlgButtons MessageBoxDlgButtons;
        /// <summary>
        /// Nothing in this class assigns Result; it stays at its default until something else sets
        /// it.
        /// </summary>
        public MessageBoxDlgResult Result;
        /// <summary>
        /// The constructor sets this from the button set: OK for OK, Cancel for OKCancel and
        /// YesNoCancel, and None for YesNo and every other set.
        /// </summary>
        public MessageBoxDlgResult DefaultResult;

        #endregion

        #region Construction

        /// <summary>
        /// The default button names a slot, not a visible position. With OKCancel the OK button
        /// sits in slot 2, so Button2 makes OK the default and Button1 points at a hidden slot.
        /// </summary>
        public MessageBoxDlg_VM(double zoom, MessageBoxDlgButtons messageBoxDlgButtons, MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1, bool isCheckboxVisible = false)
        {
            Zoom = zoom;
            _InitButtons(messageBoxDlgButtons);

            // Each listed case leaves exactly one of the three flags true. Any other value matches
            // no case and leaves all three at false.
            switch (messageBoxDefaultButton)
            {
                case MessageBoxDefaultButton.Button1:
                    IsDefault1 = true;
                    IsDefault2 = false;
                    IsDefault3 = false;
                    break;
                case MessageBoxDefaultButton.Button2:
                    IsDefault1 = false;
                    IsDefault2 = true;
                    IsDefault3 = false;
                    break;
                case MessageBoxDefaultButton.Button3:
                    IsDefault1 = false;
                    IsDefault2 = false;
                    IsDefault3 = true;
                    break;
            }

            MessageBoxDlgButtons = messageBoxDlgButtons;

            // AbortRetryIgnore and RetryCancel have no case of their own and fall to the default
            // branch, which gives None.
            switch (messageBoxDlgButtons)
            {
                case MessageBoxDlgButtons.OK:
                    DefaultResult = MessageBoxDlgResult.OK;
                    break;
                case MessageBoxDlgButtons.OKCancel:
                    DefaultResult = MessageBoxDlgResult.Cancel;
                    break;
                case MessageBoxDlgButtons.YesNo:
                    DefaultResult = MessageBoxDlgResult.None;
                    break;
                case MessageBoxDlgButtons.YesNoCancel:
                    DefaultResult = MessageBoxDlgResult.Cancel;
                    break;
                default:
                    DefaultResult = MessageBoxDlgResult.None;
                    break;
            }

            // This only shows or hides the checkbox. CheckboxContent and Checked are set
            // separately and start as null and false.
            IsCheckboxVisible = isCheckboxVisible;
        }

        /// <summary>
        /// Captions are assigned only for the slots a set uses, so the caption of a hidden slot
        /// keeps its earlier value, which is null in a new instance.
        /// </summary>
        private void _InitButtons(MessageBoxDlgButtons messageBoxDlgButtons)
        {
            switch (messageBoxDlgButtons)
            {
                case MessageBoxDlgButtons.OK:
                // The default label is shared with OK, so any button set not listed here shows a
                // single OK button in slot 1.
                default:
                    IsVisible1 = true;
                    IsVisible2 = false;
                    IsVisible3 = false;

                    CaptionButton1 = "OK";
                    break;

                case MessageBoxDlgButtons.OKCancel:
                    // Two-button sets that end in Cancel use slots 2 and 3 and leave slot 1
                    // hidden, so Cancel always sits in slot 3, as it does in YesNoCancel.
                    IsVisible1 = false;
                    IsVisible2 = true;
                    IsVisible3 = true;

                    CaptionButton2 = "OK";
                    CaptionButton3 = "Cancel";
                    break;

                case MessageBoxDlgButtons.AbortRetryIgnore:
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = true;

                    CaptionButton1 = "Abort";
                    CaptionButton2 = "Retry";
                    CaptionButton3 = "Ignore";
                    break;

                case MessageBoxDlgButtons.YesNoCancel:
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = true;

                    CaptionButton1 = "Yes";
                    CaptionButton2 = "No";
                    CaptionButton3 = "Cancel";
                    break;

                case MessageBoxDlgButtons.YesNo:
                    // YesNo instead uses slots 1 and 2 and leaves slot 3 hidden, because it has no
                    // Cancel button.
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = false;

                    CaptionButton1 = "Yes";
                    CaptionButton2 = "No";
                    break;

                case MessageBoxDlgButtons.RetryCancel:
                    IsVisible1 = false;
                    IsVisible2 = true;
                    IsVisible3 = true;

                    CaptionButton2 = "Retry";
                    CaptionButton3 = "Cancel";
                    break;
            }
        }

        #endregion

        #region Properties

        public string Caption
        {
            get => _caption;
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    NotifyPropertyChanged("Caption");
                }
            }
        }

        public System.Drawing.Icon Icon
        {
            get => _icon;
            set
            {
                // For an Icon this is a reference comparison, so assigning a different Icon object
                // always raises the notification.
                if (_icon != value)
                {
                    _icon = value;
                    NotifyPropertyChanged("Icon");
                }
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public bool IsDefault1
        {
            get => _isDefault1;
            set
            {
                if (_isDefault1 != value)
                {
                    _isDefault1 = value;
                    NotifyPropertyChanged("IsDefault1");
                }
            }
        }

        public bool IsDefault2
        {
            get => _isDefault2;
            set
            {
                if (_isDefault2 != value)
                {
                    _isDefault2 = value;
                    NotifyPropertyChanged("IsDefault2");
                }
            }
        }

        public bool IsDefault3
        {
            get => _isDefault3;
            set
            {
                if (_isDefault3 != value)
                {
                    _isDefault3 = value;
                    NotifyPropertyChanged("IsDefault3");
                }
            }
        }

        public string CaptionButton1
        {
            get => _captionButton1;
            set
            {
                if (_captionButton1 != value)
                {
                    _captionButton1 = value;
                    NotifyPropertyChanged("CaptionButton1");
                }
            }
        }

        public string CaptionButton2
        {
            get => _captionButton2;
            set
            {
                if (_captionButton2 != value)
                {
                    _captionButton2 = value;
                    NotifyPropertyChanged("CaptionButton2");
                }
            }
        }

        public string CaptionButton3
        {
            get => _captionButton3;
            set
            {
                if (_captionButton3 != value)
                {
                    _captionButton3 = value;
                    NotifyPropertyChanged("CaptionButton3");
                }
            }
        }

        public bool IsCheckboxVisible
        {
            get => _isCheckboxVisible;
            set
            {
                if (_isCheckboxVisible != value)
                {
                    _isCheckboxVisible = value;
                    NotifyPropertyChanged("IsCheckboxVisible");
                }
            }
        }

        /// <summary>
        /// Holds the state of the checkbox. It starts false, and nothing in this class sets it.
        /// </summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    NotifyPropertyChanged("Checked");
                }
            }
        }

        public string CheckboxContent
        {
            get => _checkboxContent;
            set
            {
                if (_checkboxContent != value)
                {
                    _checkboxContent = value;
                    NotifyPropertyChanged("CheckboxContent");
                    }
            }
        }

        /// <summary>
        /// The three IsVisible properties raise no change notification. The view only sees them
        /// correctly because the constructor sets them before any binding reads them.
        /// </summary>
        public bool IsVisible1 { get; set;}

        public bool IsVisible2 { get; set; }

        public bool IsVisible3 { get; set; }

        /// <summary>
        /// Unlike Zoom in the page view models, this setter is public, so the value passed to the
        /// constructor can be changed later and the change is notified.
        /// </summary>
        public double Zoom
        {
            get => _zoom;
            set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }

        #endregion
    }
    #endregion

}
