/*
 * Font choices; values 0 to 7 follow declared order, Arial first.
 */
namespace Aid4Mail5.ViewModel
{
    public enum FontName
    {
        Arial,
        Calibri,
        CourierNew,
        Georgia,
        Tahoma,
        TimesNewRoman,
        Trebuchet,
        Verdana
    }
}
