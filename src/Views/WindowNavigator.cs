/*
 * Opens the media feature pack info dialog modally, with a new view model built around a
 * WindowsVersionChecker.
 */
using System.Windows;
using NorvoVo.ViewModels;
using NorvoVo.Views.Init;
using NorvoVo.Utils;

namespace NorvoVo.Views
{
    public class WindowNavigator
    {
        public virtual void ShowMediaFeaturePackInfoDialog()
        {
            var viewModel = new ViewModels.Init.MediaFeaturePackInfoDialogViewModel(new WindowsVersionChecker());
            // ShowDialog blocks this call until the dialog closes.
            new MediaFeaturePackInfoDialog()
            {
                DataContext = viewModel,
            }.ShowDialog();
        }
    }
}
