using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// A popup menu of tokens in two levels. Each entry of ItemsSource is a group,
    /// KeyValuePair&lt;string, List&lt;string&gt;&gt; (its name, then its tokens).
    /// Choosing a token stores it in SelectedItem, closes the popup and raises SelectionChanged.
    /// </summary>
    public class TwoLevelPopup : Popup
    {
        public event EventHandler SelectionChanged;

        private readonly Menu _menu = new Menu();
        private IEnumerable _itemsSource;

        public TwoLevelPopup()
        {
            StaysOpen = false;
            // The popup opens where the Tokens link was clicked.
            Placement = PlacementMode.MousePoint;
            // A vertical panel makes the first level a list whose entries open their tokens to the side.
            _menu.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
            Child = new Border { Child = _menu, BorderThickness = new Thickness(1), BorderBrush = SystemColors.ActiveBorderBrush };
        }

        public string SelectedItem { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                _menu.Items.Clear();
                if (value == null)
                    return;

                foreach (object item in value)
                {
                    if (item is KeyValuePair<string, List<string>> group)
                    {
                        var groupItem = new MenuItem { Header = new TextBlock { Text = group.Key } };
                        foreach (string token in group.Value)
                            groupItem.Items.Add(_NewTokenItem(token));
                        _menu.Items.Add(groupItem);
                    }
                }
            }
        }

        MenuItem _NewTokenItem(string token)
        {
            // A TextBlock header shows underscores in tokens as typed instead of as access keys.
            var menuItem = new MenuItem { Header = new TextBlock { Text = token } };
            menuItem.Click += (s, e) =>
            {
                SelectedItem = token;
                IsOpen = false;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            };
            return menuItem;
        }
    }
}
