/*
 * Closing modes; an unset value defaults to Quit, the zero member.
 */
namespace Aid4Mail5.ViewModel
{
    public enum ClosingMode
    {
        Quit,
        BackgroundQuit,
        Kill
    }
}
