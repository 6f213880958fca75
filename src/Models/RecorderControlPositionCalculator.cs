/*
 * Works out where the recorder control goes next to a capture rectangle, measured against the
 * bounds of the screen that contains that rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorvoVo.Models
{
    /// <summary>
    /// レコーダーコントロールを撮影領域の外（下、なければ上）に置く。どちらにも余地がなければ領域の右下の内側に置く。
    /// </summary>
    public class RecorderControlPositionCalculator
    {
        public class CalculateResult
        {
            public Rectangle Rect { get; }
            /// <summary>
            /// True only in the fallback case, where the control overlaps the capture area itself.
            /// </summary>
            public bool InsideDragRegion { get; }

            public CalculateResult(Rectangle rect, bool insideDragRegion)
            {
                Rect = rect;
                InsideDragRegion = insideDragRegion;
            }
        }

        public CalculateResult Calculate(Rectangle area, Size controlSize)
        {
            Rectangle screen = Screen.FromRectangle(area).Bounds;
            // In every case the control's right edge lines up with the area's right edge.
            int left = area.Right - controlSize.Width;
            // Example: an area at (10,10) sized 200×100 with a 100×30 control, on a screen
            // starting at 0, gives (110,110), just below the area.
            if (area.Bottom + controlSize.Height <= screen.Bottom)
            {
                return new CalculateResult(new Rectangle(new Point(left, area.Bottom), controlSize), false);
            }
            if (area.Top - controlSize.Height >= screen.Top)
            {
                return new CalculateResult(new Rectangle(new Point(left, area.Top - controlSize.Height), controlSize), false);
            }
            return new CalculateResult(new Rectangle(new Point(left, area.Bottom - controlSize.Height), controlSize), true);
        }
    }
}
