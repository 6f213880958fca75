/*
 * Abstracts showing an error dialog from just the message text.
 */
namespace NorvoVo.ViewModels.Service
{
    public interface IDialogService
    {
        void ShowErrorDialog(string message);
    }
}
