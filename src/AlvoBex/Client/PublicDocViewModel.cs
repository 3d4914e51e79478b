namespace AlvoBex.Client
{
    /// <summary>
    /// ATJaltetro.DownloadPublicDoc places Filepath into the public download address.
    /// </summary>
    public class PublicDocViewModel
    {
        public string Filepath { get; set; }
        public string Mimetype { get; set; }
        public string FileName { get; set; }
        public bool ShowTableOfContent { get; set; }
    }
}
