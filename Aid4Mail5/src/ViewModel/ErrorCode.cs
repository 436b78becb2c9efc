namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// ErrorCode of the helper engine's replies; 0 means success.
    /// </summary>
    public enum ErrorCode
    {
        Ok = 0
    }
}
