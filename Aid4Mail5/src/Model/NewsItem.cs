namespace Aid4Mail5.Model
{
    /// <summary>
    /// One entry of the GetAppNews reply. Type is Blog, Download, Warning or News; Date starts
    /// yyyy/mm/dd; License names the editions or licence types it is meant for.
    /// </summary>
    public class NewsItem
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public string License { get; set; }
        public string Info { get; set; }
        public string LinkText { get; set; }
        public string Link { get; set; }
    }
}
