/*
 * Shows error messages as a modal WPF message box titled NorvoVo, with an OK button and an error
 * icon.
 */
using System.Windows;
using NorvoVo.ViewModels.Service;

namespace NorvoVo.Views.Service
{
    public class DialogService : IDialogService
    {
        public void ShowErrorDialog(string message)
        {
            MessageBox.Show(
                message, "NorvoVo",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
