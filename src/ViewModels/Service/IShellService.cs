/*
 * Abstracts shell actions: browser URLs, balloon messages, clipboard text and LaunchVelretraWin.
 */
using System.Threading.Tasks;

namespace NorvoVo.ViewModels.Service
{
    public interface IShellService
    {
        void OpenURLInBrowser(string url);
        void SendBalloonMessage(string title, string content);
        /// <summary>
        /// Only the clipboard call returns a Task, so it can finish asynchronously.
        /// </summary>
        Task SetClipboardText(string text);
        void LaunchVelretraWin();
    }
}
