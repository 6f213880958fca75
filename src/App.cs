/*
 * Starts the WPF application. It builds one CaptureWindow whose view model gets the real capture,
 * dialog, shell, navigation, version and clock services, plus a GIF folder under the user's
 * Pictures folder. It then runs the message loop until that window closes.
 */
using System;
using System.IO;
using System.Windows;
using NorvoVo.Models.Capture;
using NorvoVo.Utils;
using NorvoVo.ViewModels;
using NorvoVo.Views;
using NorvoVo.Views.Service;
using Velretra.NorvoVo.Model.Misc;

namespace NorvoVo
{
    public static class App
    {
        [STAThread]
        public static void Main()
        {
            // 先にApplicationを作り、ウィンドウを閉じたらアプリが終わるようにする。
            var application = new Application();
            // The folder is only named here; SaveGif creates it the first time a GIF is saved.
            string gifFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "NorvoVo");
            var window = new CaptureWindow
            {
                DataContext = new CaptureSessionViewModel(new ScreenCapturer(), new DialogService(), new ShellService(),
                    new WindowNavigator(), new WindowsVersionChecker(), new TimeProvider(), gifFolder),
            };
            application.Run(window);
        }
    }
}
