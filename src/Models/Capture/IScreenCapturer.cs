/*
 * Asynchronously copies a CaptureArea into a caller-supplied Bitmap, optionally drawing the
 * cursor.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace NorvoVo.Models.Capture
{
    public interface IScreenCapturer
    {
        Task CaptureScreenAsync(CaptureArea area, Bitmap destBitmap, bool drawCursor);
    }
}
