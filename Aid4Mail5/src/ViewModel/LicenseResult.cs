namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Values of LicenseArgs.Result, the licence bits decoded by A4MLicense.LoadLicenseInfo.
    /// </summary>
    public static class LicenseResult
    {
        // No edition and no flag: the engine found no valid licence
        public const int INVALID = 0;
    }
}
