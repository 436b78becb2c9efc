using Aid4Mail5.Controls;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// Available comparison operators used by queries. The names are also used to generate XML entries.
    /// </summary>
    public enum ComparisonOperator
    {
        //should equal to zero as this is how the XML dataTrigger is generating the actual tag
        None,
        /// <summary>
        /// GreaterThan is pinned to 1 so None stays 0; inserting a member before it would shift
        /// every later value and the names written to XML tags.
        /// </summary>
        GreaterThan = 1,
        LessThan,
        EqualTo,
        NotEqualTo,
        AtLeast,
        AtMost,
    }
}
