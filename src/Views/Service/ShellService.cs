/*
 * Implements IShellService with Windows shell actions: opening URLs, showing tray balloon
 * notifications, setting clipboard text and starting an executable beside the running assembly.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using NorvoVo.ViewModels.Service;

namespace NorvoVo.Views.Service
{
    public class ShellService : IShellService
    {
        public void OpenURLInBrowser(string url)
        {
            Process.Start(url);
        }

        public void SendBalloonMessage(string title, string content)
        {
            // A new tray icon is created for each message and must be visible for its balloon to
            // show.
            var notifyIcon = new NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Visible = true,
            };
            // Disposing on close removes the temporary icon from the tray.
            notifyIcon.BalloonTipClosed += (s, e) => notifyIcon.Dispose();
            notifyIcon.ShowBalloonTip(5000, title, content, ToolTipIcon.None);
        }

        public Task SetClipboardText(string text)
        {
            // WPF Clipboard needs an STA thread; the call is synchronous, so a completed task is
            // returned.
            System.Windows.Clipboard.SetText(text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Velretra for Windows はNorvoVoと同じフォルダにインストールされる。
        /// </summary>
        public void LaunchVelretraWin()
        {
            Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Velretra.exe"));
        }
    }
}
