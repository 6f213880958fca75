/*
 * An immutable routed-event payload that carries the selected area and the two scale factors a
 * handler needs.
 */
using System.Windows;

namespace NorvoVo.Views
{
    /// <summary>
    /// 選択された領域（物理ピクセル）と、物理ピクセルからDIPへの変換比率。
    /// </summary>
    public class AreaSelectedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// All four integers are stored exactly as given. The constructor checks neither their
        /// range nor their sign.
        /// </summary>
        public int LeftPhysical { get; }
        public int TopPhysical { get; }
        public int WidthPhysical { get; }
        public int HeightPhysical { get; }
        public double ScaleX { get; }
        public double ScaleY { get; }

        public AreaSelectedRoutedEventArgs(RoutedEvent routedEvent, int leftPhysical, int topPhysical, int widthPhysical, int heightPhysical, double scaleX, double scaleY)
            : base(routedEvent)
        {
            LeftPhysical = leftPhysical;
            TopPhysical = topPhysical;
            WidthPhysical = widthPhysical;
            HeightPhysical = heightPhysical;
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
    }
}
