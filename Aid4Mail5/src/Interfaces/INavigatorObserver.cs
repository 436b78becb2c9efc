namespace Aid4Mail5.Interfaces
{
    /// <summary>
    /// Receives back and forward navigation availability so the display can enable or disable its
    /// controls; each call carries the current state, not a toggle.
    /// </summary>
    public interface INavigatorObserver
    {
        /// <summary>
        /// enables the display controls when available
        /// </summary>
        void EnableBackwardNav(bool isBackwardNavEnabled);

        /// <summary>
        /// enables the display controls when available
        /// </summary>
        void EnableForwardNav(bool isForwardNavEnabled);
    }
}
