namespace Aid4Mail5
{
    // Test stand-in for Aid4Mail5.App: the App members the linked files read (App.xaml.cs needs WPF).
    public static class App
    {
        public const int MaxRecentProjects = 10;
        // Read by the linked console models; no helper process is started in the tests.
        public static bool IsClosed { get; set; }
        public static void DoEvents() { }
        public static readonly string A4M5GuiExeName = "", A4M32ExeName = "", A4M64ExeName = "";
    }
}
