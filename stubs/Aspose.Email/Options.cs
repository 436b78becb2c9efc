// Stand-in for Aspose.Email: the load and save option tokens used with MapiMessage.
namespace Aspose.Email
{
    /// <summary>Loading a MapiMessage from a stream reads EML.</summary>
    public class EmlLoadOptions
    {
    }

    /// <summary>Saving a MapiMessage to a stream writes EML; DefaultEml is the only format.</summary>
    public class SaveOptions
    {
        private SaveOptions()
        {
        }

        public static SaveOptions DefaultEml { get; } = new SaveOptions();
    }
}
