/*
 * IMAP folder attributes as combinable bits; Marked | NoSelect gives 0x5.
 */
using System;

namespace Aid4Mail5.ViewModel
{
    [Flags]
    public enum IMAPFolder
    {
        None = 0x000,
        Marked = 0x001,
        Unmarked = 0x2,
        NoSelect = 0x4,
    }
}
