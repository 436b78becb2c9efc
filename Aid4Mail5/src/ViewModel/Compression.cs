/*
 * Compression levels; declared order makes None 0, Maximum 1, Normal 2.
 */
namespace Aid4Mail5.ViewModel
{
    public enum Compression
    {
        None,
        Maximum,
        Normal
    }
}
