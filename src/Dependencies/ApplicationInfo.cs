namespace XMusicsLyrics.Dependencies
{
    /// <summary>
    /// What the platform tells of the installed application.
    /// </summary>
    public class ApplicationInfo
    {
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public string Publisher { get; set; }
        public string DeveloperEmail { get; set; }
        public string StoreUrl { get; set; }
    }
}
