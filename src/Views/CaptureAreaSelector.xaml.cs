/*
 * Lets the user drag out a rectangle on a canvas, drawing a frame and a size label as they drag.
 * On release it either reports the area in physical screen pixels, with DPI scale factors, through
 * a bubbling routed event, or resets and raises a cancel event. `_state` goes from Ready to
 * Dragging on left-button press, then to Dragged if the size passes the limits, or back to Ready
 * if it does not. Sizes come from mapping the stored DIP points through PointToScreen, and are
 * rounded down to even values while IsMp4Mode is true. Whether the Windows 7 limits or the later
 * ones apply depends on the version checker.
 */
using NorvoVo.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NorvoVo.Views
{
    /// <summary>
    /// CaptureAreaSelector.xaml の相互作用ロジック
    /// </summary>
    public partial class CaptureAreaSelector : UserControl
    {
        /// <summary>
        /// Handler signature for AreaSelected, whose arguments carry the physical left, top, width,
        /// height and the two scale factors.
        /// </summary>
        public delegate void AreaSelectedRoutedEventHandler(object sender, AreaSelectedRoutedEventArgs e);

        public event AreaSelectedRoutedEventHandler AreaSelected
        {
            add { AddHandler(AreaSelectedEvent, value); }
            remove { RemoveHandler(AreaSelectedEvent, value); }
        }

        public event RoutedEventHandler AreaSelectCanceled
        {
            add { AddHandler(AreaSelectCanceledEvent, value); }
            remove { RemoveHandler(AreaSelectCanceledEvent, value); }
        }

        public event RoutedEventHandler DragStarted
        {
            add { AddHandler(DragStartedEvent, value); }
            remove { RemoveHandler(DragStartedEvent, value); }
        }
        /// <summary>
        /// Size limits in physical pixels. After Windows 7 the minimum is 48x48 and only the total
        /// pixel count is capped. On Windows 7 the minimum is 64x64 and each side is capped at
        /// 2000.
        /// </summary>
        private static readonly int MIN_CAPTURE_WIDTH_WIN8_OR_LATER = 48;
        private static readonly int MIN_CAPTURE_HEIGHT_WIN8_OR_LATER = 48;
        private static readonly int MIN_CAPTURE_WIDTH_WIN7 = 64;
        private static readonly int MIN_CAPTURE_HEIGHT_WIN7 = 64;
        /// <summary>
        /// 5760 * 5760 = 33,177,600 pixels, which exactly equals 7680 * 4320, so such an area still
        /// passes.
        /// </summary>
        private static readonly int MAX_CAPTURE_PIXELS_WIN8_OR_LATER = 5760 * 5760;
        private static readonly int MAX_CAPTURE_WIDTH_WIN7 = 2000;
        private static readonly int MAX_CAPTURE_HEIGHT_WIN7 = 2000;
        /// <summary>
        /// All three events bubble, so any ancestor element can handle them without a direct
        /// reference to this control.
        /// </summary>
        public static readonly RoutedEvent AreaSelectedEvent = EventManager.RegisterRoutedEvent("AreaSelected", RoutingStrategy.Bubble, typeof(AreaSelectedRoutedEventHandler), typeof(CaptureAreaSelector));
        public static readonly RoutedEvent AreaSelectCanceledEvent = EventManager.RegisterRoutedEvent("AreaSelectCanceled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CaptureAreaSelector));
        public static readonly RoutedEvent DragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CaptureAreaSelector));

        /// <summary>
        /// Defaults to true, so widths and heights are made even unless a binding or caller turns
        /// it off.
        /// </summary>
        public static readonly DependencyProperty IsMp4ModeProperty =
               DependencyProperty.Register(
                  "IsMp4Mode",
                  typeof(bool),
                  typeof(CaptureAreaSelector),
                  new PropertyMetadata(true));
        public bool IsMp4Mode
        {
            get
            {
                return (bool)GetValue(IsMp4ModeProperty);
            }
            set
            {
                SetValue(IsMp4ModeProperty, value);
            }
        }


        /// <summary>
        /// Guards the mouse handlers so a press, move or release only acts in the matching stage of
        /// the drag.
        /// </summary>
        private StateEnum _state;
        private WindowsVersionChecker _versionChecker;
        /// <summary>
        /// Both points are in DIP relative to this control, and both are set to the press point
        /// when a drag starts.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;

        private int CaptureWidthPhysical
        {
            get
            {
                // PointToScreen yields device pixels, so the width reflects the current DPI; a 100
                // DIP drag at 150% scaling gives 150.
                Point beginPointPhysical = PointToScreen(_beginPoint);
                Point endPointPhysical = PointToScreen(_endPoint);
                int width = (int)Math.Abs(beginPointPhysical.X - endPointPhysical.X);
                // Integer halving drops odd values by one, e.g. 101 becomes 100, while 100 stays
                // 100.
                if (IsMp4Mode)
                {
                    // Mp4保存可能であるなら、奇数Width撮影は不可。枠の見た目も合わせるため。
                    return width / 2 * 2;
                }
                return width;
            }
        }
        private int CaptureHeightPhysical
        {
            get
            {
                Point beginPointPhysical = PointToScreen(_beginPoint);
                Point endPointPhysical = PointToScreen(_endPoint);
                int height = (int)Math.Abs(beginPointPhysical.Y - endPointPhysical.Y);
                if (IsMp4Mode)
                {
                    // Mp4保存可能であるなら、奇数Height撮影は不可。枠の見た目も合わせるため。
                    return height / 2 * 2;
                }
                
                return height;
            }
        }

        public CaptureAreaSelector()
        {
            InitializeComponent();
            _versionChecker = new WindowsVersionChecker();
            // Starts in Ready with both points at the origin.
            Reset();
        }

        private void Reset()
        {
            _state = StateEnum.Ready;
            _beginPoint = new Point();
            _endPoint = new Point();
            MainCanvas.Cursor = Cursors.Cross;
        }

        private void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragged is left only by Reset, which in this code runs only in the constructor and
            // on cancel, so after a successful selection further presses are ignored.
            if (_state != StateEnum.Ready)
                return;

            var pos = e.GetPosition(this);
            _beginPoint = pos;
            _endPoint = pos;

            // The frame is shifted up and left by the summed bottom thicknesses of the three
            // borders, so the inner capture box begins at the pressed point. The same value is
            // used for both axes.
            Canvas.SetLeft(OutskirtBorder, pos.X - (GrayBorder.BorderThickness.Bottom + WhiteBorder.BorderThickness.Bottom + OutskirtBorder.BorderThickness.Bottom));
            Canvas.SetTop(OutskirtBorder, pos.Y - (GrayBorder.BorderThickness.Bottom + WhiteBorder.BorderThickness.Bottom + OutskirtBorder.BorderThickness.Bottom));
            // A 1x1 box makes the frame visible right away, before any move event arrives.
            CaptureBox.Width = 1;
            CaptureBox.Height = 1;
            ((UIElement)sender).CaptureMouse();
            _state = StateEnum.Dragging;

            RaiseEvent(new RoutedEventArgs(DragStartedEvent));
        }

        private void MainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without the left button held, or outside a drag, leave the frame unchanged.
            if (e.LeftButton != MouseButtonState.Pressed || _state != StateEnum.Dragging)
                return;


            Point pos = e.GetPosition(this);
            _endPoint = pos;
            // Taking the min and max of each axis lets the drag go in any direction and still give
            // a non-negative width and height.
            Point leftTop = new Point(Math.Min(_beginPoint.X, _endPoint.X), Math.Min(_beginPoint.Y, _endPoint.Y));
            Point rightBottom = new Point(Math.Max(_beginPoint.X, _endPoint.X), Math.Max(_beginPoint.Y, _endPoint.Y));

            Canvas.SetLeft(OutskirtBorder, leftTop.X - (GrayBorder.BorderThickness.Bottom + WhiteBorder.BorderThickness.Bottom + OutskirtBorder.BorderThickness.Bottom));
            Canvas.SetTop(OutskirtBorder, leftTop.Y - (GrayBorder.BorderThickness.Bottom + WhiteBorder.BorderThickness.Bottom + OutskirtBorder.BorderThickness.Bottom));
            CaptureBox.Width = rightBottom.X - leftTop.X;
            CaptureBox.Height = rightBottom.Y - leftTop.Y;
            // The label follows the bottom-right corner of the selection.
            Canvas.SetLeft(CaptureSizeLabel, rightBottom.X);
            Canvas.SetTop(CaptureSizeLabel, rightBottom.Y);
            // A valid size shows the physical width and height on two lines. Any other size shows
            // the localized text for the Exit key instead, because releasing at that size cancels.
            CaptureSizeLabel.Content =
                IsCapturableSize()
                ? CaptureWidthPhysical + "\n" + CaptureHeightPhysical
                : Multilingual.Search(Multilingual.Key.Exit);
        }

        private void MainCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a matching press, or after a finished selection, is ignored.
            if (_state != StateEnum.Dragging)
                return;

            ((UIElement)sender).ReleaseMouseCapture();

            // On a valid size the overlay is frozen: the cursor returns to an arrow, the label and
            // box are hidden, and the background and frame brush turn transparent.
            if (IsCapturableSize())
            {
                _state = StateEnum.Dragged;
                MainCanvas.Cursor = Cursors.Arrow;
                CaptureSizeLabel.Visibility = Visibility.Collapsed;
                MainCanvas.Background = Brushes.Transparent;
                OutskirtBorder.BorderBrush = Brushes.Transparent;
                OutskirtBorder.Opacity = 0.5;
                CaptureBox.Visibility = Visibility.Hidden;

                Point leftTop = new Point(Math.Min(_beginPoint.X, _endPoint.X), Math.Min(_beginPoint.Y, _endPoint.Y));
                // Only the top-left corner is needed here, and it is converted to physical screen
                // pixels and truncated to int when the event is raised.
                Point leftTopPhysical = PointToScreen(leftTop);

                // Defaults of 1 stand if the presentation source or its transform cannot be read;
                // any exception there is swallowed.
                double scaleX = 1;
                double scaleY = 1;
                try
                {
                    var source = PresentationSource.FromVisual(this);
                    // TransformFromDevice holds device-to-DIP factors, so at 150% scaling M11 is
                    // about 0.667.
                    scaleX = source.CompositionTarget.TransformFromDevice.M11;
                    scaleY = source.CompositionTarget.TransformFromDevice.M22;
                }
                catch (Exception)
                {
                    // 取得できない場合は無視する
                }

                // Width and height are read again through the properties, so the even rounding in
                // Mp4 mode applies here too; the left and top are not rounded.
                RaiseEvent(new AreaSelectedRoutedEventArgs(AreaSelectedEvent, (int)leftTopPhysical.X, (int)leftTopPhysical.Y, CaptureWidthPhysical, CaptureHeightPhysical, scaleX, scaleY));
            }
            else
            {
                // A size too small or too large returns to Ready, so the user can drag again.
                Reset();
                RaiseEvent(new RoutedEventArgs(AreaSelectCanceledEvent));
            }
        }

        /// <summary>
        /// 撮影が可能な大きさか。
        /// </summary>
        private bool IsCapturableSize()
        {
            // Both checks must pass; each reads the physical width and height again.
            return IsLargerThanMinSize() && IsSmallerThanMaxSize();
        }

        private bool IsLargerThanMinSize()
        {
            if (_versionChecker.IsWin7())
            {
                return CaptureWidthPhysical >= MIN_CAPTURE_WIDTH_WIN7 && CaptureHeightPhysical >= MIN_CAPTURE_HEIGHT_WIN7;
            }
            // Windows 8 or later needs at least 48 pixels on each side.
            return CaptureWidthPhysical >= MIN_CAPTURE_WIDTH_WIN8_OR_LATER && CaptureHeightPhysical >= MIN_CAPTURE_HEIGHT_WIN8_OR_LATER;
        }

        private bool IsSmallerThanMaxSize()
        {
            if (_versionChecker.IsWin7())
            {
                return CaptureWidthPhysical <= MAX_CAPTURE_WIDTH_WIN7 && CaptureHeightPhysical <= MAX_CAPTURE_HEIGHT_WIN7;
            }
            // Only the product is limited here, so a very long, thin area passes as long as its
            // total pixel count stays within the cap.
            return CaptureWidthPhysical * CaptureHeightPhysical <= MAX_CAPTURE_PIXELS_WIN8_OR_LATER;
        }

        /// <summary>
        /// Ready waits for a press, Dragging follows the mouse, and Dragged ends interaction until
        /// Reset.
        /// </summary>
        enum StateEnum { Ready, Dragging, Dragged }
    }
}
