/*
 * Display modes; Default is 0, so an unset value reads as Default.
 */
namespace Aid4Mail5.ViewModel
{
    public enum DisplayMode
    {
        Default, 
        Outlines, 
        Thumbnails, 
        FullScreen
    }
}
