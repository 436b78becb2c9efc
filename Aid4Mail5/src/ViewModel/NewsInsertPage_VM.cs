/*
 * Holds the news entries for a news insert page, error text and state, a zoom value and a
 * Preselect flag. The constructor stores the zoom and the flag, then creates an empty News
 * collection through ResetNews, which AddNews depends on. AddNews wraps each model item in a
 * NewsItem_VM, and an item whose wrapper throws is silently dropped. The error state is exposed as
 * both a Visibility and a bool, and each is set on its own.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Aid4Mail5.Model;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    #region Class NewsInsertPage_VM

    public class NewsInsertPage_VM : Base_VM
    {
        #region Member variables

        private string _newsErrorDescription;
        /// <summary>
        /// Visible is the first value of the Visibility enum, so NewsErrorVisibility reads as
        /// Visible until something assigns it.
        /// </summary>
        private Visibility _newsErrorVisibility;
        private bool _isNewsErrorVisible;
        private double _zoom;

        #endregion

        #region Construction
        public NewsInsertPage_VM(double zoom, bool preselect)
        {
            Zoom = zoom;
            Preselect = preselect;
            // This runs before any AddNews call so that News is not null.
            ResetNews();
        }

        public void AddNews(NewsItem newsItem)
        {
            try
            {
                NewsItem_VM newsItemVM = new NewsItem_VM(newsItem);
                // CanShowItem is not checked here, so items that their license text hides are
                // still added to News.
                News.Add(newsItemVM);
            }
            catch (Exception)
            {
            }
        }

        public ObservableCollection<NewsItem_VM> ResetNews()
        {
            // The old collection is emptied before it is replaced, so any holder of the old
            // instance sees it go empty.
            News?.Clear();
            News = new ObservableCollection<NewsItem_VM>();
            return News;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The flag is only stored; nothing in this class reads it.
        /// </summary>
        public bool Preselect { get; set; }

        public ObservableCollection<NewsItem_VM> News { get; private set; }

        public string NewsErrorDescription
        {
            get => _newsErrorDescription;

            set
            {
                if (_newsErrorDescription != value)
                {
                    _newsErrorDescription = value;
                    NotifyPropertyChanged("NewsErrorDescription");
                }
            }
        }

        public Visibility NewsErrorVisibility
        {
            get => _newsErrorVisibility;
            set
            {
                if (_newsErrorVisibility != value)
                {
                    _newsErrorVisibility = value;
                    NotifyPropertyChanged("NewsErrorVisibility");
                }
            }
        }

        public bool IsNewsErrorVisible
        {
            get => _isNewsErrorVisible;
            set
            {
                if (_isNewsErrorVisible != value)
                {
                    _isNewsErrorVisible = value;
                    NotifyPropertyChanged("IsNewsErrorVisible");
                }
            }
        }

        public double Zoom
        {
            get => _zoom;
            private set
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
