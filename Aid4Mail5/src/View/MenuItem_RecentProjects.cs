using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Fills a menu item with the recent projects listed in the [RecentProjects] section of an ini
    /// file, one path per line, newest first. The list is read again each time the submenu opens,
    /// so it follows every save of the ini. Clicking an entry raises MenuItemClick with its path.
    /// </summary>
    public class MenuItem_RecentProjects
    {
        public event EventHandler<string> MenuItemClick;

        private readonly MenuItem _menuItem;
        private readonly string _iniPath;

        public MenuItem_RecentProjects(MenuItem menuItem, string iniPath)
        {
            _menuItem = menuItem;
            _iniPath = iniPath;
            // A placeholder keeps the submenu arrow, so the first opening can fill the list.
            _menuItem.Items.Add(new MenuItem { IsEnabled = false });
            _menuItem.SubmenuOpened += (s, e) => { if (e.OriginalSource == _menuItem) _FillMenu(); };
        }

        /// <summary>
        /// Full paths of the recent projects. On a USB key they are stored relative to the
        /// projects folder (see _MergeAppIniFileLines), so relative entries are resolved there.
        /// </summary>
        public List<string> RecentProjectPaths
        {
            get
            {
                var paths = new List<string>();
                try
                {
                    var iniFileReader = new IniFileReader(_iniPath);
                    iniFileReader.ReadSectionFullLines("RecentProjects", App.MaxRecentProjects);
                    foreach (string line in iniFileReader.Lines)
                        paths.Add(Path.GetFullPath(Path.Combine(App.ProjectsFolderPath, line)));
                }
                catch (Exception)
                {
                    // No ini yet, or an unreadable one: no recent projects.
                }
                return paths;
            }
        }

        void _FillMenu()
        {
            _menuItem.Items.Clear();
            List<string> paths = RecentProjectPaths;
            for (int i = 0; i < paths.Count; i++)
            {
                string path = paths[i];
                // A TextBlock header keeps underscores in the path as typed.
                var item = new MenuItem { Header = new TextBlock { Text = (i + 1) + "  " + path } };
                item.Click += (s, e) => MenuItemClick?.Invoke(this, path);
                _menuItem.Items.Add(item);
            }
            if (paths.Count == 0)
                _menuItem.Items.Add(new MenuItem { Header = "(empty)", IsEnabled = false });
        }
    }
}
