namespace XMusicsLyrics.Dependencies
{
    /// <summary>
    /// Implemented by the platform project and registered in the DependencyService.
    /// </summary>
    public interface IApplicationInfoService
    {
        ApplicationInfo GetApplicationInfo();
    }
}
