namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Allows selecting MessageId or Raw header when generating hash value e.g. during deduplication
    /// </summary>
    public enum EmailHashValue
    {
        /// <summary>
        /// MessageId is 0, so a default value hashes by message ID rather than by raw header.
        /// </summary>
        MessageId = 0,
        RawHeader = 1
    }
}
