namespace Aid4Mail5.Model
{
    /// <summary>
    /// Command names of the helper console protocol. Initializing and Finalizing are read at
    /// offset 17 of a notification line ({"Notification":"Initializing"}), Ready at offset 2 of a
    /// status line ({"Ready":...}); the others are the "Command" of requests and replies, or the
    /// reader thread's own process notices.
    /// </summary>
    public static class A4MCommandValues
    {
        public const string CommandInitializing = "Initializing";
        public const string CommandFinalizing = "Finalizing";
        public const string CommandReady = "Ready";
        public const string CommandA4MConsoleProcessStarted = "A4MConsoleProcessStarted";
        public const string CommandA4MConsoleProcessExited = "A4MConsoleProcessExited";
        public const string CommandGetFolderTree = "GetFolderTree";
        public const string CommandSetCacheTempRoot = "SetCacheTempRoot";
        public const string CommandGetMapiProfiles = "GetMapiProfiles";
        public const string CommandGetMapiStores = "GetMapiStores";
        public const string CommandGetNamespace = "GetNamespace";
        public const string CommandCheckAppUpdate = "CheckAppUpdate";
        public const string CommandQuit = "Quit";
    }
}
