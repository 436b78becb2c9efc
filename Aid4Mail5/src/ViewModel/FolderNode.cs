namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// A folder path and its tree item, stacked while a flat folder list is built into a tree.
    /// </summary>
    public class FolderNode
    {
        public string Path { get; }
        public FolderTree_VM FolderTree_VM { get; }

        public FolderNode(string path, FolderTree_VM folderTree_VM)
        {
            Path = path;
            FolderTree_VM = folderTree_VM;
        }
    }
}
