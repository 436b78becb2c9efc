/*
 * Turns a file-existence check into an exception: FileNotFoundException when the path is missing,
 * IOException when it is present, which keeps OpenFile's Create mode from overwriting a PST.
 */
namespace BelsaRel.Tools
{
    public static class File
    {
        public static void ThrowIfDoesNotExist(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                throw new System.IO.FileNotFoundException("The file does not exist: " + filePath, filePath);
            }
        }
        public static void ThrowIfExists(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                throw new System.IO.IOException("The file already exists: " + filePath);
            }
        }
    }
}
