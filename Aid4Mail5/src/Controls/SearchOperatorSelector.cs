using System;
using System.Windows.Controls;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// Menu of the boolean operators that join a new search entry to the criteria already written.
    /// Its one top item shows the chosen operator and opens the list of operators.
    /// </summary>
    public class SearchOperatorSelector : Menu
    {
        private readonly MenuItem _top = new MenuItem();

        public SearchOperatorSelector()
        {
            foreach (BooleanOperator op in Enum.GetValues(typeof(BooleanOperator)))
            {
                if (op == BooleanOperator.None)
                    continue;
                var item = new MenuItem { Header = op.ToString() };
                item.Click += (s, e) => Operator = op;
                _top.Items.Add(item);
            }
            Items.Add(_top);
            Operator = BooleanOperator.AND;
        }

        private BooleanOperator _operator;
        public BooleanOperator Operator
        {
            get { return _operator; }
            set
            {
                _operator = value;
                _top.Header = value.ToString();
            }
        }

        public void CloseSubmenu()
        {
            _top.IsSubmenuOpen = false;
        }
    }
}
