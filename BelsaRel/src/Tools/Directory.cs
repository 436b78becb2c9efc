namespace BelsaRel.Tools
{
    public static class Directory
    {
        /// <summary>
        /// An empty path (a bare file name's folder) is the working folder, so nothing is made.
        /// </summary>
        public static void CreateIfMissing(string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath) && !System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
