/*
 * Checks the recorder-control placement in its three cases against the primary screen. It also
 * checks that ScreenCapturer copies real screen pixels, by showing a borderless red topmost window
 * and sampling two corners of the captured bitmap.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NorvoVo.Models;
using NorvoVo.Models.Capture;
using Xunit;

namespace NorvoVo.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void RecorderControlGoesUnderAboveOrInsideTheArea()
        {
            var calculator = new RecorderControlPositionCalculator();
            // The areas lie on the primary screen, so Screen.FromRectangle in the calculator
            // returns these same bounds.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            var size = new Size(100, 30);

            var under = calculator.Calculate(new Rectangle(screen.X + 10, screen.Y + 10, 200, 100), size);
            // Below: the right edge is 10 + 200 = 210, so left is 110, and top is the area's
            // bottom at 110.
            Assert.Equal(new Rectangle(screen.X + 110, screen.Y + 110, 100, 30), under.Rect);
            Assert.False(under.InsideDragRegion);

            var above = calculator.Calculate(new Rectangle(screen.X + 10, screen.Bottom - 100, 200, 90), size);
            // Above: the area ends 10 px short of the screen bottom, too little for 30, so top is
            // (bottom − 100) − 30.
            Assert.Equal(new Rectangle(screen.X + 110, screen.Bottom - 130, 100, 30), above.Rect);
            Assert.False(above.InsideDragRegion);

            var inside = calculator.Calculate(new Rectangle(screen.X, screen.Y + 20, 200, screen.Height - 40), size);
            // Inside: the 20 px on each side are less than 30, so the control sits inside, at the
            // area's bottom (screen bottom − 20) minus 30.
            Assert.Equal(new Rectangle(screen.X + 100, screen.Bottom - 50, 100, 30), inside.Rect);
            Assert.True(inside.InsideDragRegion);
        }

        [Fact]
        public void CaptureCopiesTheScreenAreaIntoTheBitmap()
        {
            using (var form = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Location = new Point(40, 50),
                Size = new Size(120, 100),
                BackColor = Color.Red,
                TopMost = true,
            })
            {
                form.Show();
                // Pumps messages for about half a second so the form is painted before the
                // capture.
                for (int i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                using (var bitmap = new Bitmap(40, 30))
                {
                    // The form belongs to this thread: wait here rather than resume elsewhere.
                    new ScreenCapturer().CaptureScreenAsync(new CaptureArea(60, 70, 40, 30, new Scale(1, 1)), bitmap, false).Wait();
                    // The area from (60,70) sized 40×30 lies inside the form's 40–160 by 50–150,
                    // so both sampled corners must be red.
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(39, 29).ToArgb());
                }
            }
        }
    }
}
