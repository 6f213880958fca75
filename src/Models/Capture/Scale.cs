/*
 * Immutable pair of horizontal and vertical ratios, set once in the constructor; the two axes may
 * differ.
 */
namespace NorvoVo.Models.Capture
{
    /// <summary>
    /// 物理ピクセルからDIPへの変換比率。
    /// </summary>
    public class Scale
    {
        public double ScaleX { get; }
        public double ScaleY { get; }

        public Scale(double scaleX, double scaleY)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
    }
}
