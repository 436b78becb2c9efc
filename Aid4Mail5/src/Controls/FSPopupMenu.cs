using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// A button that drops down a menu of the strings in Items. Choosing one stores it in
    /// SelectedItem and raises SelectionChanged. The items are written in XAML as the content,
    /// e.g. &lt;sys:String&gt;Import&lt;/sys:String&gt;.
    /// </summary>
    [ContentProperty("Items")]
    public class FSPopupMenu : Button
    {
        public event EventHandler SelectionChanged;

        public FSPopupMenu()
        {
            Content = "…";
        }

        public List<string> Items { get; } = new List<string>();

        public string SelectedItem { get; private set; }

        protected override void OnClick()
        {
            base.OnClick();

            var menu = new ContextMenu { PlacementTarget = this, Placement = PlacementMode.Bottom };
            foreach (string item in Items)
            {
                var menuItem = new MenuItem { Header = item };
                menuItem.Click += (s, e) =>
                {
                    SelectedItem = item;
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                };
                menu.Items.Add(menuItem);
            }
            menu.IsOpen = true;
        }
    }
}
