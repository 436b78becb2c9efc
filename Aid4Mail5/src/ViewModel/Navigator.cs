/*
 * Keeps a back/forward history of visited pages, each paired with its session, in a single shared
 * Navigator instance returned by Get. _currentPageStatesIndex points at the shown entry and is -1
 * when the history is empty. Add drops forward entries before appending, Previous and Next move
 * the index, and RemoveSession prunes a closed session's entries. After each change, the
 * registered INavigatorObserver is told whether back and forward are available.
 */
using Aid4Mail5.Interfaces;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Aid4Mail5.ViewModel
{
    public struct PageState
    {
        public Page page;
        public Session session;

        /// <summary>
        /// Two states match when both pages are null or both are Equal. Sessions are checked only
        /// when the other state has one, in which case this state's session must exist and have the
        /// same DisplayIndex. Sessions are compared by DisplayIndex, not by reference.
        /// </summary>
        public override bool Equals(object o)
        {
            PageState other = (PageState)o;
            bool equals = true;
            if (page == null && other.page != null || page != null && other.page == null)
                equals = false;
            else if (page == null && other.page == null)
            {
                if (other.session != null)
                    equals = session != null && session.DisplayIndex == other.session.DisplayIndex;
            }
            else
            {
                if (other.session != null)
                    equals = page.Equals(other.page) && session != null && session.DisplayIndex == other.session.DisplayIndex;
                else
                    equals = page.Equals(other.page);
            }
            return equals;
        }

        public static bool operator ==(PageState p1, PageState p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator !=(PageState p1, PageState p2)
        {
            return !p1.Equals(p2);
        }

        /// <summary>
        /// ToString is not overridden, so it returns the type name and every PageState shares one
        /// hash code. This stays consistent with the custom Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }

    public class Navigator
    {
        private List<PageState> _PageStates = new List<PageState>();
        private int _currentPageStatesIndex;
        private INavigatorObserver _navigatorObserver;
        /// <summary>
        /// When false, the next Add records nothing and resets this field to true, so it suppresses
        /// exactly one Add.
        /// </summary>
        private bool _canChangePageStates = true;
        
        private static Navigator _instance = null;
        private Navigator() 
        {
            _currentPageStatesIndex = -1;
            _navigatorObserver = null;
            AllowAddingPage = false;
        }
        /// <summary>
        /// Creates the instance on the first call and returns the same one on every later call.
        /// </summary>
        public static Navigator Get()
        {
            if (_instance == null)
            {
                _instance = new Navigator();
            }

            return _instance;
        }

        public bool AllowAddingPage { get; set; }

        public int getCurrentPageStatesIndex()
        {
            return _currentPageStatesIndex;
        }

        public void SetNavigatorObserver(INavigatorObserver navigatorObserver)
        {
            _navigatorObserver = navigatorObserver;
        }

        public void CanChangePageStates(bool canChangePageStates)
        {
            _canChangePageStates = canChangePageStates;
        }

        /// <summary>
        /// Ignores a null page, and also an entry equal to the current one, so repeated navigation
        /// to the same page adds nothing. Adding after moving back discards forward history: with
        /// [A, B, C] at index 0, adding D removes B and C, giving [A, D] at index 1.
        /// </summary>
        public void Add(Page page, Session session)
        {
            if (page == null) return;
            PageState newPageState;
            newPageState.page = page;
            newPageState.session = session;

            if (_canChangePageStates)
            {
                if (_PageStates.Count == 0 || _PageStates[_currentPageStatesIndex] != newPageState)
                {
                    if (_currentPageStatesIndex < _PageStates.Count - 1)
                    {
                        _PageStates.RemoveRange(_currentPageStatesIndex + 1, _PageStates.Count - 1 - _currentPageStatesIndex);
                    }
                    _PageStates.Add(newPageState);
                    _currentPageStatesIndex++;
                }
            }
            else
            {
                _canChangePageStates = true;
            }

            _SetNavigationButtonsEnabled();
        }

        /// <summary>
        /// Example with [A(s1), B(s2), A(s1)] at index 2: removing s2 leaves [A, A] and clamps the
        /// index to 1. The duplicate pass then collapses this to [A] and clamps the index to 0.
        /// </summary>
        public void RemoveSession(Session session)
        {
            // Remove all PageStates after the current PageState
            if (_currentPageStatesIndex < _PageStates.Count - 1)
            {
                _PageStates.RemoveRange(_currentPageStatesIndex + 1, _PageStates.Count - 1 - _currentPageStatesIndex);
            }

            for (int i = _PageStates.Count - 1; i >= 0; i--)
            {
                if (_PageStates[i].session == session)
                {
                    _PageStates.RemoveAt(i);
                    if (_currentPageStatesIndex >= _PageStates.Count)
                        _currentPageStatesIndex = _PageStates.Count - 1;
                }
            }

            // Removing entries can leave two equal states side by side. This pass keeps only the
            // first of each run, using PageState equality.
            int j = 0;
            while (j < _PageStates.Count - 1)
            {
                if (_PageStates[j] == _PageStates[j + 1])
                {
                    _PageStates.RemoveAt(j + 1);
                    if (_currentPageStatesIndex >= _PageStates.Count)
                        _currentPageStatesIndex = _PageStates.Count - 1;
                }
                else 
                {
                    j++;
                }
            }
            _SetNavigationButtonsEnabled();
        }

        public void Clear()
        {
            _PageStates.Clear();
            _currentPageStatesIndex = -1;
            _SetNavigationButtonsEnabled();
        }

        /// <summary>
        /// When already on the first entry, stays there and returns that entry again.
        /// </summary>
        public PageState Previous()
        {
            if (_currentPageStatesIndex > 0)
            {
                _currentPageStatesIndex--;
            }
            _SetNavigationButtonsEnabled();
            return _PageStates[_currentPageStatesIndex];
        }

        /// <summary>
        /// When already on the last entry, stays there and returns that entry again.
        /// </summary>
        public PageState Next()
        {
            if (_currentPageStatesIndex < _PageStates.Count - 1)
            {
                _currentPageStatesIndex++;
            }
            _SetNavigationButtonsEnabled();
            return _PageStates[_currentPageStatesIndex];
        }

        /// <summary>
        /// Back is enabled when there is an earlier entry, and forward when there is a later one.
        /// Nothing is sent until SetNavigatorObserver has been called.
        /// </summary>
        private void _SetNavigationButtonsEnabled()
        {
            if (_navigatorObserver != null)
            {
                _navigatorObserver.EnableBackwardNav(_currentPageStatesIndex > 0);
                _navigatorObserver.EnableForwardNav(_currentPageStatesIndex < _PageStates.Count - 1);
            }
        }

        public bool IsEmpty()
        {
            return _PageStates.Count <= 0;
        }
    }
}
