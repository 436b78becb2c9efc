namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Used with a ComboBox to distinguish between a Folder and Item filter
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Folder is 0 and Item follows as 1, matching the ComboBox index order.
        /// </summary>
        Folder = 0,
        Item 
    }
}
