/*
 * P/Invoke declarations and native struct layouts for reading the cursor, copying its icon and
 * drawing into device contexts. Handles from CopyIcon, GetIconInfo and CreateCompatibleDC belong
 * to the caller, who releases them with DestroyIcon, DeleteObject and DeleteDC.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvoVo.Models.Capture
{
    /// <summary>
    /// カーソル描画に使うuser32/gdi32の宣言。Windowsでのみ動作する。
    /// </summary>
    public static class Win32Api
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CURSORINFO
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of this struct before calling GetCursorInfo, or the
            /// call fails.
            /// </summary>
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public POINT ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            public bool fIcon;
            /// <summary>
            /// Offset of the click point inside the icon; subtract it from ptScreenPos to get the
            /// icon's top-left drawing position.
            /// </summary>
            public int xHotspot;
            public int yHotspot;
            /// <summary>
            /// GetIconInfo creates these bitmaps, so each must be freed with DeleteObject; hbmColor
            /// is zero for monochrome cursors.
            /// </summary>
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorInfo(out CURSORINFO pci);

        [DllImport("user32.dll")]
        public static extern IntPtr CopyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        [DllImport("user32.dll")]
        public static extern bool DrawIcon(IntPtr hDC, int x, int y, IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr ho);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, uint rop);
    }
}
