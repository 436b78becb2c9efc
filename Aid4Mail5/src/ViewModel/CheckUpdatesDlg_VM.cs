/*
 * View model for a dialog that offers a program update, holding caption, icon, message text,
 * update version, download and what's-new links, up to three buttons and an optional checkbox,
 * plus a zoom factor. The constructor sets the zoom, then derives button visibility, captions and
 * defaults from the requested button set, then sets checkbox visibility. Each notifying property
 * raises its change event only when the new value differs from the stored one, so assigning the
 * same value twice raises nothing. IsDefault and IsVisible properties raise no change event, so
 * only values set before a binding reads them reach the view.
 */
using System.Windows;

namespace Aid4Mail5.ViewModel
{
    public class CheckUpdatesDlg_VM : MVVM.Base_VM
    {
        /// <summary>
        /// Plain public field rather than a notifying property, so assigning it updates no binding.
        /// </summary>
        public MessageBoxDlgResult Result;

        string _caption;
        System.Drawing.Icon _icon;
        string _text;
        string _updateVersion;
        string _downloadLink;
        string _whatsNewLink;
        string _captionButton1;
        string _captionButton2;
        string _captionButton3;
        bool _isCheckboxVisible;
        bool _checked;
        string _checkboxContent;
        double _zoom;

        /// <summary>
        /// Button flags are set inside the constructor, ahead of any binding, which matters because
        /// those flags never notify; the checkbox stays hidden unless the caller passes true.
        /// </summary>
        public CheckUpdatesDlg_VM(double zoom, MessageBoxDlgButtons messageBoxDlgButtons, bool isCheckboxVisible = false)
        {
            Zoom = zoom;
            _InitButtons(messageBoxDlgButtons);
            IsCheckboxVisible = isCheckboxVisible;
        }

        /// <summary>
        /// Maps a button set onto three fixed slots. The two-button sets OKCancel and RetryCancel
        /// use slots 2 and 3 and hide slot 1, while YesNo uses slots 1 and 2. OK and any unlisted
        /// value fall to the default branch: slot 1 alone, captioned "OK". Flags and captions a
        /// branch does not assign keep their previous values, which on a new instance are false and
        /// null. Only OK, OKCancel and YesNo mark a default button; the other sets mark none.
        /// </summary>
        void _InitButtons(MessageBoxDlgButtons messageBoxDlgButtons)
        {
            switch (messageBoxDlgButtons)
            {
                case MessageBoxDlgButtons.OK:
                default:
                    IsVisible1 = true;
                    IsVisible2 = false;
                    IsVisible3 = false;
                    CaptionButton1 = "OK";
                    IsDefault1 = true;
                    break;
                case MessageBoxDlgButtons.OKCancel:
                    IsVisible1 = false;
                    IsVisible2 = true;
                    IsVisible3 = true;
                    CaptionButton2 = "OK";
                    CaptionButton3 = "Cancel";
                    IsDefault2 = true;
                    IsDefault3 = false;
                    break;
                case MessageBoxDlgButtons.AbortRetryIgnore:
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = true;
                    CaptionButton1 = "Abort";
                    CaptionButton2 = "Retry";
                    CaptionButton3 = "Ignore";
                    IsDefault1 = false;
                    IsDefault2 = false;
                    IsDefault3 = false;
                    break;
                case MessageBoxDlgButtons.YesNoCancel:
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = true;
                    CaptionButton1 = "Yes";
                    CaptionButton2 = "No";
                    CaptionButton3 = "Cancel";
                    IsDefault1 = false;
                    IsDefault2 = false;
                    IsDefault3 = false;
                    break;
                case MessageBoxDlgButtons.YesNo:
                    IsVisible1 = true;
                    IsVisible2 = true;
                    IsVisible3 = false;
                    CaptionButton1 = "Yes";
                    CaptionButton2 = "No";
                    IsDefault1 = true;
                    IsDefault2 = false;
                    break;
                case MessageBoxDlgButtons.RetryCancel:
                    IsVisible1 = false;
                    IsVisible2 = true;
                    IsVisible3 = true;
                    CaptionButton2 = "Retry";
                    CaptionButton3 = "Cancel";
                    IsDefault2 = false;
                    IsDefault3 = false;
                    break;
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value; NotifyPropertyChanged("Caption");
                }
            }
        }

        public System.Drawing.Icon Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value; NotifyPropertyChanged("Icon");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value; NotifyPropertyChanged("Text");
                }
            }
        }

        public string UpdateVersion
        {
            get { return _updateVersion; }
            set
            {
                if (_updateVersion != value)
                {
                    _updateVersion = value; NotifyPropertyChanged("UpdateVersion");
                }
            }
        }

        public string DownloadLink
        {
            get { return _downloadLink; }
            set
            {
                if (_downloadLink != value)
                {
                    _downloadLink = value; NotifyPropertyChanged("DownloadLink");
                }
            }
        }

        public string WhatsNewLink
        {
            get { return _whatsNewLink; }
            set
            {
                if (_whatsNewLink != value)
                {
                    _whatsNewLink = value; NotifyPropertyChanged("WhatsNewLink");
                }
            }
        }

        public string CaptionButton1
        {
            get { return _captionButton1; }
            set
            {
                if (_captionButton1 != value)
                {
                    _captionButton1 = value; NotifyPropertyChanged("CaptionButton1");
                }
            }
        }

        public string CaptionButton2
        {
            get { return _captionButton2; }
            set
            {
                if (_captionButton2 != value)
                {
                    _captionButton2 = value; NotifyPropertyChanged("CaptionButton2");
                }
            }
        }

        public string CaptionButton3
        {
            get { return _captionButton3; }
            set
            {
                if (_captionButton3 != value)
                {
                    _captionButton3 = value; NotifyPropertyChanged("CaptionButton3");
                }
            }
        }

        public bool IsCheckboxVisible
        {
            get { return _isCheckboxVisible; }
            set
            {
                if (_isCheckboxVisible != value)
                {
                    _isCheckboxVisible = value; NotifyPropertyChanged("IsCheckboxVisible");
                }
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value; NotifyPropertyChanged("Checked");
                }
            }
        }

        public string CheckboxContent
        {
            get { return _checkboxContent; }
            set
            {
                if (_checkboxContent != value)
                {
                    _checkboxContent = value; NotifyPropertyChanged("CheckboxContent");
                }
            }
        }

        /// <summary>
        /// Auto-properties with no change event, unlike the properties above.
        /// </summary>
        public bool IsDefault1 { get; set; }
        public bool IsDefault2 { get; set; }
        public bool IsDefault3 { get; set; }

        public bool IsVisible1 { get; set; }
        public bool IsVisible2 { get; set; }
        public bool IsVisible3 { get; set; }

        /// <summary>
        /// Compared with exact double equality, so any difference at all, however small, raises a
        /// change event.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (_zoom != value)
                {
                    _zoom = value; NotifyPropertyChanged("Zoom");
                }
            }
        }
    }
}
