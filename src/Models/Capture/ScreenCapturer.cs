/*
 * Copies a screen rectangle into a caller-supplied bitmap on a thread-pool task and can overlay
 * the mouse cursor on it. CaptureScreenAsync does the copy, then calls DrawCursor with the capture
 * origin so that cursor screen coordinates become bitmap coordinates. DrawCursor copies the
 * current cursor through Win32Api. A monochrome cursor is built by hand from the two halves of its
 * mask, with white made transparent. Any other cursor is drawn with DrawIcon.
 */
using System.Threading.Tasks;
using System.Drawing;
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NorvoVo.Models.Capture
{
    public class ScreenCapturer : IScreenCapturer
    {
        // originalGif.BmpData is read only
        // so receive destination bitmap
        public Task CaptureScreenAsync(CaptureArea area, Bitmap destBitmap, bool drawCursor)
        {
            // The caller must not read or dispose destBitmap until the returned task completes,
            // because the copy happens on another thread.
            return Task.Run(() =>
            {
                using (var graph = Graphics.FromImage(destBitmap))
                {
                    // Only area.X and area.Y are read here; the copied size is always
                    // destBitmap.Size.
                    graph.CopyFromScreen(new Point(area.X, area.Y), new Point(0, 0), destBitmap.Size);
                    if (drawCursor)
                    {
                        DrawCursor(graph, area.X, area.Y);
                    }
                }
            });
        }

        private Graphics DrawCursor(Graphics g, int screenX, int screenY)
        {
            var info = new Win32Api.CURSORINFO();
            info.cbSize = Marshal.SizeOf(typeof(Win32Api.CURSORINFO));
            // The cursor is drawn only when GetCursorInfo succeeds and flags is 1, meaning the
            // cursor is showing.
            if (Win32Api.GetCursorInfo(out info) && info.flags == 1)
            {
                // Working on a copy lets every handle obtained below be released with DestroyIcon
                // at the end.
                var icon = Win32Api.CopyIcon(info.hCursor);
                Win32Api.ICONINFO iconInfo;
                if (icon != IntPtr.Zero && Win32Api.GetIconInfo(icon, out iconInfo))
                {
                    using (Bitmap cursor = System.Drawing.Image.FromHbitmap(iconInfo.hbmMask))
                    {
                        // A mask twice as tall as it is wide marks a monochrome cursor, with the
                        // AND mask in the upper half and the XOR mask in the lower half; for
                        // example, 32x64 becomes a 32x32 image.
                        if (cursor.Height == cursor.Width * 2)
                        {
                            Bitmap sourceBmp = new Bitmap(cursor.Width, cursor.Width);
                            Graphics dg = Graphics.FromHwnd(Win32Api.GetDesktopWindow());
                            IntPtr dgHDC = dg.GetHdc();
                            IntPtr hMemDC = Win32Api.CreateCompatibleDC(dgHDC);
                            IntPtr hHost = Win32Api.SelectObject(hMemDC, cursor.GetHbitmap());
                            using (Graphics cg = Graphics.FromImage(sourceBmp))
                            {
                                IntPtr hdc = cg.GetHdc();
                                //copy lower half of the mask (SRCCOPY)
                                Win32Api.BitBlt(hdc, 0, 0, cursor.Width, cursor.Width, hMemDC, 0, cursor.Width, 0x00CC0020u);
                                //combine upper half of the mask (SRCINVERT)
                                Win32Api.BitBlt(hdc, 0, 0, cursor.Width, cursor.Width, hMemDC, 0, 0, 0x00660046u);
                                cg.ReleaseHdc(hdc);
                            }

                            // Putting the original object back frees the HBITMAP made by
                            // cursor.GetHbitmap so it can be deleted before the DCs are released.
                            Win32Api.DeleteObject(Win32Api.SelectObject(hMemDC, hHost));
                            Win32Api.DeleteDC(hMemDC);
                            dg.ReleaseHdc(dgHDC);
                            sourceBmp.MakeTransparent(Color.White);
                            // The cursor is offset by the capture origin; for example, a cursor at
                            // (500,300) with the area at (400,200) lands at (100,100).
                            g.DrawImage(sourceBmp, new Point(info.ptScreenPos.x - screenX, info.ptScreenPos.y - screenY));
                        }
                        else
                        {
                            Win32Api.DrawIcon(g.GetHdc(), info.ptScreenPos.x - screenX, info.ptScreenPos.y - screenY, info.hCursor);
                            // The HDC must be released before g can be drawn on again or disposed.
                            g.ReleaseHdc();
                        }
                    }
                    // GetIconInfo creates these bitmaps for the caller, so they are deleted here
                    // whichever drawing branch ran.
                    Win32Api.DeleteObject(iconInfo.hbmMask);
                    Win32Api.DeleteObject(iconInfo.hbmColor);
                }
                Win32Api.DestroyIcon(icon);
            }
            return g;
        }
    }
}
