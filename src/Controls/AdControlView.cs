using Xamarin.Forms;

namespace XMusicsLyrics.Controls
{
    /// <summary>
    /// The ad banner's place in the layouts. The ad service is not part of this build, so the
    /// view stays empty.
    /// </summary>
    public class AdControlView : View
    {
    }
}
