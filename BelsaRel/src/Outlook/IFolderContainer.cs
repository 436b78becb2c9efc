namespace BelsaRel.Outlook
{
    /// <summary>
    /// Marks what can hold folders: a folder, or a file holding root folders.
    /// </summary>
    public interface IFolderContainer
    {
    }
}
