namespace XMusicsLyrics.Dependencies
{
    public enum ToastType
    {
        Short
    }

    /// <summary>
    /// Implemented by the platform project and registered in the DependencyService.
    /// </summary>
    public interface IToastService
    {
        void Show(string message, ToastType type);
    }
}
