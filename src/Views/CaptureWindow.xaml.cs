/*
 * A window that spans every monitor hosts the area selector, the recorder control and the saving
 * progress bar, and forwards their events to the CaptureSessionViewModel held in DataContext. On
 * Loaded it subscribes to the view model's close request, registers itself as the control placer,
 * reads the DPI transforms, and sizes itself to the bounds of all screens. On ContentRendered,
 * which WPF raises after Loaded, it initializes the view model. Positions from the view model are
 * physical pixels, so they are converted to DIP and offset by the window's Left and Top before
 * being set on the canvas.
 */
using NorvoVo.Models;
using NorvoVo.Models.Capture;
using NorvoVo.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NorvoVo.Views
{
    /// <summary>
    /// CaptureWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CaptureWindow : Window, CaptureSessionViewModel.IControlPlacer
    {
        /// <summary>
        /// Every factor starts at 1, so the conversions leave values unchanged if the DPI transform
        /// cannot be read.
        /// </summary>
        private double _deviceToDipScaleX = 1;
        private double _deviceToDipScaleY = 1;
        private double _dipToDeviceScaleX = 1;
        private double _dipToDeviceScaleY = 1;

        public CaptureWindow()
        {
            InitializeComponent();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            var captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // Runs after Loaded has set ControlPlacer and the close subscription, so the view
            // model can use them during initialization.
            captureSessionViewModel.Initialize();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // ViewModelから呼び出せるようにする。
            captureSessionViewModel.ClosingRequest += (s2, e2) => this.Close();
            captureSessionViewModel.ControlPlacer = this;

            // 物理 - DIP の変換比率を取得する。
            try
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                // These factors are read from the window's own presentation source and applied to
                // every screen's bounds.
                _deviceToDipScaleX = source.CompositionTarget.TransformFromDevice.M11;
                _deviceToDipScaleY = source.CompositionTarget.TransformFromDevice.M22;
                _dipToDeviceScaleX = source.CompositionTarget.TransformToDevice.M11;
                _dipToDeviceScaleY = source.CompositionTarget.TransformToDevice.M22;
            }
            catch (Exception)
            {
                // 取得できない場合は無視する
            }

            // Virtual Screenに合わせて座標や大きさを調整する。DPIを考慮するためDIPに変換してから指定する必要がある。WPFではDIPで指定する必要がある。
            Left = DeviceToDipX(System.Windows.Forms.Screen.AllScreens.Select(screen => screen.Bounds.X).Min());
            Top = DeviceToDipY(System.Windows.Forms.Screen.AllScreens.Select(screen => screen.Bounds.Y).Min());
            // Width and Height are the far edges in DIP minus the origin, so they cover the union
            // of all screen rectangles.
            Width = DeviceToDipX(System.Windows.Forms.Screen.AllScreens.Select(screen => screen.Bounds.Right).Max()) - Left;
            Height = DeviceToDipY(System.Windows.Forms.Screen.AllScreens.Select(screen => screen.Bounds.Bottom).Max()) - Top;
        }



        private void CaptureAreaSelector_DragStarted(object sender, RoutedEventArgs e)
        {
            
        }

        private void CaptureAreaSelector_AreaSelected(object sender, AreaSelectedRoutedEventArgs e)
        {
            // The selector already reports physical pixels, so they pass into CaptureArea
            // unchanged, along with its device-to-DIP scale.
            CaptureArea area = new CaptureArea(e.LeftPhysical, e.TopPhysical, e.WidthPhysical, e.HeightPhysical, new Scale(e.ScaleX, e.ScaleY));
            
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            captureSessionViewModel.StartCapture(area);
        }

        private async void CaptureAreaSelector_AreaSelectCanceled(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // Canceling the selection hands shutdown to the view model, which may close the window
            // through ClosingRequest.
            await captureSessionViewModel.CancelCapture();
        }


        private void RecorderControl_OnPause(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // Pause and resume call the view model synchronously.
            captureSessionViewModel.PauseRecording();
        }

        private void RecorderControl_OnResume(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            captureSessionViewModel.ResumeRecording();
        }

        private async void RecorderControl_OnFinishRecording(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // Finishing and canceling a recording are awaited, so this handler returns to the UI
            // thread while the view model saves or discards.
            await captureSessionViewModel.FinishRecording();
        }

        private async void RecorderControl_OnCancel(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            await captureSessionViewModel.CancelRecording();
        }

        private async void ContextMenuCaptureImage_Click(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // The context menu switches the session to still-image capture.
            await captureSessionViewModel.ChangeToCaptureImageMode();
        }

        private async void ContextMenuExit_Click(object sender, RoutedEventArgs e)
        {
            CaptureSessionViewModel captureSessionViewModel = (CaptureSessionViewModel)DataContext;
            // Exit from the context menu runs the same cancel path as a canceled selection.
            await captureSessionViewModel.CancelCapture();
        }


        /// <summary>
        /// デバイス単位（物理ピクセル）を、Windowsの単位に変換する。
        /// </summary>
        private double DeviceToDipX(int devicePixelX)
        {
            // Multiplies by the device-to-DIP factor; at factor 0.8, 1920 pixels become 1536 DIP.
            return _deviceToDipScaleX * devicePixelX;
        }

        private double DeviceToDipY(int devicePixelY)
        {
            return _deviceToDipScaleY * devicePixelY;
        }


        /// <summary>
        /// Windows単位（DIP）を、物理ピクセルの単位に変換する。
        /// </summary>
        private int DipToDeviceX(double dipX)
        {
            // The cast truncates toward zero, so 100.9 device pixels become 100.
            return (int)(_dipToDeviceScaleX * dipX);
        }

        private int DipToDeviceY(double dipY)
        {
            return (int)(_dipToDeviceScaleY * dipY);
        }



        /// <summary>
        /// レコーダーコントロールの位置決めを行う。
        /// </summary>
        public void PlaceRecorderControl(CaptureArea area)
        {
            // 画面分割の数に応じて、領域の大きさが変わるため、大きさは変動する。固定値を使うと大きさが合わなくなるので、Actualを利用する必要があることに気づいた。
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(new System.Drawing.Point(area.X, area.Y), new System.Drawing.Size(area.Width, area.Height));
            // A 2 DIP margin on each side is added to the control's actual size before converting
            // to device pixels, so the calculator works entirely in the area's physical units.
            int recorderControlMargin = 2;
            System.Drawing.Size recorderControlSize = new System.Drawing.Size(DipToDeviceX(RecorderControl.ActualWidth + recorderControlMargin * 2), DipToDeviceY(RecorderControl.ActualHeight + recorderControlMargin * 2));
            RecorderControlPositionCalculator recorderControlPositionCalculator = new RecorderControlPositionCalculator();
            // The result gives the control's rectangle in physical pixels and whether it lies
            // inside the dragged area.
            RecorderControlPositionCalculator.CalculateResult rectAndInsideDragRegion = recorderControlPositionCalculator.Calculate(rect, recorderControlSize);
            System.Drawing.Rectangle calculatedRect = rectAndInsideDragRegion.Rect;

            // Canvas coordinates are relative to the window, whose Left and Top can be negative on
            // multi-monitor setups, so the window origin is subtracted after converting to DIP.
            System.Windows.Controls.Canvas.SetLeft(this.RecorderControl, DeviceToDipX(calculatedRect.X) - Left);
            System.Windows.Controls.Canvas.SetTop(this.RecorderControl, DeviceToDipY(calculatedRect.Y) - Top);

            // ドラッグ領域の内側に置かれる場合は、Opacityを数値を下げる。
            if (rectAndInsideDragRegion.InsideDragRegion)
            {
                // Once lowered here, the opacity is never restored in this class.
                this.RecorderControl.Opacity = 0.5;
            }
            this.RecorderControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// プログレスバーの位置決めを行う。
        /// </summary>
        public void PlaceProgressBar(CaptureArea area)
        {
            // Centers the bar on the area; integer halving means an area with X = 100 and Width =
            // 301 gives a center of 250 pixels before conversion to DIP.
            double left = DeviceToDipX(area.X + area.Width / 2) - SavingProgressBar.ActualWidth / 2 - Left;
            double top = DeviceToDipY(area.Y + area.Height / 2) - SavingProgressBar.ActualHeight / 2 - Top;
            Canvas.SetLeft(SavingProgressBar, left);
            Canvas.SetTop(SavingProgressBar, top);
            SavingProgressBar.Visibility = Visibility.Visible;
        }

    }
}
