/*
 * Turns one model news entry into display values. It sets type flags, cleans up the text fields,
 * formats the date and decides from the license text whether the item may be shown. In every text
 * field, each "//" is replaced by a single "/". The license decision reads the current license
 * through MainWindow_VM.Get(), so the main window view model must already exist when an item is
 * built.
 */
using System.Windows.Media;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    #region Class NewsItem_VM

    public class NewsItem_VM : Base_VM
    {
        #region Member variables

        private SolidColorBrush _bgNewsItem;
        private string _title;
        private string _date;
        private string _license;
        private string _info;
        private string _link;
        private string _linkText;
        private bool _canShowItem;

        #endregion

        #region Construction

        /// <summary>
        /// Backing fields are written directly here rather than through the properties. A null
        /// newsItem throws as soon as Type is read.
        /// </summary>
        public NewsItem_VM(Model.NewsItem newsItem)
        {
            var type = newsItem.Type;
            // These are exact, case-sensitive comparisons. At most one flag is true, and a type
            // that matches none of them leaves all four false.
            IsBlog = type == "Blog";
            IsDownload = type == "Download";
            IsWarning = type == "Warning";
            IsNews = type == "News";

            if (newsItem.Title != null)
            {
                _title = newsItem.Title.Replace("//", "/");
            }

            if (newsItem.Date != null)
            {
                _date = newsItem.Date.Replace("//", "/");
                // The date must hold the year at positions 0 to 3, the month at 5 and 6 and the
                // day at 8 and 9. A string shorter than 10 characters makes Substring throw
                // outside the try, so the constructor fails.
                var year = _date.Substring(0, 4);
                var month = _date.Substring(5, 2);
                var day = _date.Substring(8, 2);
                try
                {
                    var newDate = new System.DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                    // ToShortDateString formats the date in the current culture's short date
                    // pattern.
                    _date = newDate.ToShortDateString();

                }
                catch (System.Exception)
                {
                }
                // If the parts did not form a valid date, the catch keeps the raw text, and the
                // prefix is still added.
                _date = "Published: " + _date;
            }

            // Items are visible by default, and only the license text below can hide them.
            CanShowItem = true;

            if (newsItem.License != null)
            {
                _license = newsItem.License.Replace("//", "/");
                // If the license names any of the three editions but not the current edition name,
                // the item is hidden. Because the next test is an else-if, an item that names the
                // current edition skips the type test entirely. A license with none of the listed
                // words stays visible.
                if (!string.IsNullOrEmpty(_license))
                {
                    // If news item is for another Edition don't show it
                    if ((_license.Contains("Converter") || _license.Contains("Investigator") || _license.Contains("Enterprise")) && !_license.Contains(MainWindow_VM.Get().A4MLicense.EditionName))
                    {
                        CanShowItem = false;
                    }
                    // If news item is for another type don't show it
                    else if (_license.Contains("Light") || _license.Contains("Trial") || _license.Contains("Full") || _license.Contains("Debug"))
                    {
                        // The item starts hidden, and each type word it names can turn it back on.
                        // The !CanShowItem guards mean any one match is enough. For example,
                        // "Trial Full" on a full license fails the Trial test, passes the Full
                        // test and is shown.
                        CanShowItem = false;

                        if (_license.Contains("Light"))
                        {
                            CanShowItem = MainWindow_VM.Get().A4MLicense.IsLightEdition;
                        }

                        if (!CanShowItem && _license.Contains("Trial"))
                        {
                            CanShowItem = MainWindow_VM.Get().A4MLicense.IsTrialVersion;
                        }

                        if (!CanShowItem && _license.Contains("Full"))
                        {
                            CanShowItem = MainWindow_VM.Get().A4MLicense.IsFullVersion;
                        }

                        if (!CanShowItem && _license.Contains("Debug"))
                        {
                            CanShowItem = MainWindow_VM.Get().A4MLicense.IsDebugVersion;
                        }
                    }
                }
            }

            if (newsItem.Info != null)
            {
                _info = newsItem.Info.Replace("//", "/");
            }

            if (newsItem.LinkText != null)
            {
                _linkText = newsItem.LinkText.Replace("//", "/");
            }

            if (newsItem.Link != null)
            {
                _link = newsItem.Link.Replace("//", "/");
                // LinkText is handled before Link, so an explicit link text takes priority and the
                // cleaned link is used only when none was given.
                if (_linkText == null)
                {
                    _linkText = _link;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public SolidColorBrush BgNewsItem
        {
            get => _bgNewsItem;
            set
            {
                if (_bgNewsItem != value)
                {
                    _bgNewsItem = value;
                    NotifyPropertyChanged("BgNewsItem");
                }
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public string Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }

        public string Info
        {
            get => _info;
            set
            {
                if (_info != value)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }

        public string Link
        {
            get => _link;
            set
            {
                if (_link != value)
                {
                    _link = value;
                    NotifyPropertyChanged("Link");
                }
            }
        }

        public string LinkText
        {
            get => _linkText;
            set
            {
                if (_linkText != value)
                {
                    _linkText = value;
                    NotifyPropertyChanged("LinkText");
                }
            }
        }

        public bool CanShowItem
        {
            get => _canShowItem;

            set
            {
                if (_canShowItem != value)
                {
                    _canShowItem = value;
                    NotifyPropertyChanged("CanShowItem");
                }
            }
        }

        /// <summary>
        /// These flags are set once in the constructor and raise no change notification.
        /// </summary>
        public bool IsBlog { get; set; }
        public bool IsDownload { get; set; }
        public bool IsWarning { get; set; }
        public bool IsNews { get; set; }

        #endregion
    }
    #endregion

}
