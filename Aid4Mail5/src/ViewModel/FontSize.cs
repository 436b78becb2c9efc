/*
 * Font sizes named by underscore-prefixed numbers; values start at 0, so _6 is 0 and _20 is 14.
 */
namespace Aid4Mail5.ViewModel
{
    public enum FontSize
    {
        _6,
        _7,
        _8,
        _9,
        _10,
        _11,
        _12,
        _13,
        _14,
        _15,
        _16,
        _17,
        _18,
        _19,
        _20
    }
}
