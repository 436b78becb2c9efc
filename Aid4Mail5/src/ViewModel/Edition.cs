/*
 * Product editions with fixed hex codes; each Light member equals its base edition's code plus
 * 0x100.
 */
using System;

namespace Aid4Mail5.ViewModel
{
    public enum Edition
    {
        None = 0x0000, 

        Converter = 0x1000,
        ConverterLight = 0x1100,

        Investigator = 0x3000,
        InvestigatorLight = 0x3100,

        Enterprise = 0x4000,

        ImapCollector = 0x5000,
        MailCollector = 0x6000
    }
}
