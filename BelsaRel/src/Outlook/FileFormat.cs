/*
 * Names four Outlook file formats: PST, OST, OLM and MSG.
 */
namespace BelsaRel.Outlook
{
    public enum FileFormat
    {
        Pst,
        Ost,
        Olm,
        Msg
    }
}
