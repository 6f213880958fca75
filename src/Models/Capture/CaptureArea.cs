/*
 * Immutable screen rectangle for capture together with its Scale; all values are set once in the
 * constructor and only exposed through getters.
 */
namespace NorvoVo.Models.Capture
{
    /// <summary>
    /// 撮影する領域。座標と大きさは物理ピクセル。
    /// </summary>
    public class CaptureArea
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
        public Scale Scale { get; }

        public CaptureArea(int x, int y, int width, int height, Scale scale)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Scale = scale;
        }
    }
}
