namespace Aid4Mail5
{
    // The one App member the linked INI files read (App.xaml.cs needs WPF).
    public static class App
    {
        public const int MaxRecentProjects = 10;
    }
}
