/*
 * Shows a localized error alert with one close button through the given dialog service; callers
 * cannot await it.
 */
using Prism.Services;
using XMusicsLyrics.Strings;

namespace XMusicsLyrics.Helpers
{
    class DialogMessenger
    {
        internal static async void DisplayUnexpectedError(IPageDialogService dialogService)
        {
            await dialogService.DisplayAlertAsync(AppResources.Error, AppResources.ErrorContactSupport, AppResources.Close);
        }
    }
}
