/*
 * Decides once, at construction, which Media Feature Pack download page the info dialog offers.
 */
using NorvoVo.Utils;

namespace NorvoVo.ViewModels.Init
{
    /// <summary>
    /// Media Feature Pack がない環境（Windows N エディション）に、入手先を案内する。
    /// </summary>
    public class MediaFeaturePackInfoDialogViewModel
    {
        private static readonly string DOWNLOAD_URL_WIN7 = "https://www.microsoft.com/download/details.aspx?id=16546";
        private static readonly string DOWNLOAD_URL_WIN8_OR_LATER = "https://support.microsoft.com/help/3145500/media-feature-pack-list-for-windows-n-editions";

        public string DownloadURL { get; }

        public MediaFeaturePackInfoDialogViewModel(WindowsVersionChecker versionChecker)
        {
            // Any version other than 6.1 gets the page for later Windows, including versions older
            // than 6.1.
            DownloadURL = versionChecker.IsWin7() ? DOWNLOAD_URL_WIN7 : DOWNLOAD_URL_WIN8_OR_LATER;
        }
    }
}
