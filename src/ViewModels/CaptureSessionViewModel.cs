/*
 * Drives one recording session. StartCapture stores the area, places the recorder control and
 * starts a loop that grabs a bitmap of the area about every 100 ms into a shared list. Pause,
 * resume, cancel, finish and the switch to still-image mode all act on that loop through
 * RecordingState and the one-way _isEnding flag, so only the first ending path does any work.
 * Finishing encodes the frames as a looping GIF on a worker thread, copies its path to the
 * clipboard and opens it. Every ending path goes through Close, which disposes the frames and
 * raises ClosingRequest.
 */
using NorvoVo.Models.Capture;
using NorvoVo.Utils;
using NorvoVo.ViewModels.Service;
using NorvoVo.Views;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Velretra.NorvoVo.Model.Misc;
using Bitmap = System.Drawing.Bitmap;

namespace NorvoVo.ViewModels
{
    /// <summary>
    /// 領域を選んでから、GIFを保存して閉じるまでの撮影の流れ。
    /// </summary>
    public class CaptureSessionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 物理ピクセルの領域に合わせて、コントロールを置く。
        /// </summary>
        public interface IControlPlacer
        {
            /// <summary>
            /// Called once by StartCapture, before the first frame is taken.
            /// </summary>
            void PlaceRecorderControl(CaptureArea area);
            /// <summary>
            /// Called by FinishRecording before saving starts, with the same area that was
            /// recorded.
            /// </summary>
            void PlaceProgressBar(CaptureArea area);
        }

        /// <summary>
        /// This value sets both the wait between captures and every GIF frame delay. The delay
        /// stays fixed however long each capture actually took.
        /// </summary>
        private static readonly TimeSpan FRAME_INTERVAL = TimeSpan.FromMilliseconds(100);

        private readonly IScreenCapturer _screenCapturer;
        private readonly IDialogService _dialogService;
        private readonly IShellService _shellService;
        private readonly WindowNavigator _windowNavigator;
        private readonly WindowsVersionChecker _versionChecker;
        private readonly ITimeProvider _timeProvider;
        private readonly string _gifFolder;
        /// <summary>
        /// The bitmaps are owned here. Only Close disposes and clears them, and SaveGif reads them
        /// on a worker thread.
        /// </summary>
        private readonly List<Bitmap> _frames = new List<Bitmap>();
        private CaptureArea _area;
        /// <summary>
        /// Set by whichever ending path runs first and never cleared, so one view model serves one
        /// session.
        /// </summary>
        private bool _isEnding;
        private RecordingState _recordingState;
        private TimeSpan _elapsedTime;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ClosingRequest;

        public IControlPlacer ControlPlacer { get; set; }

        /// <summary>
        /// Compared with ElapsedTime after each frame, so the last frame can push the total
        /// slightly past this limit.
        /// </summary>
        public TimeSpan MaxRecordingTime { get; } = TimeSpan.FromSeconds(7);

        public RecordingState RecordingState
        {
            get { return _recordingState; }
            private set { _recordingState = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// 撮影した時間。一時停止中は数えない。
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return _elapsedTime; }
            private set { _elapsedTime = value; OnPropertyChanged(); }
        }

        public CaptureSessionViewModel(IScreenCapturer screenCapturer, IDialogService dialogService, IShellService shellService,
            WindowNavigator windowNavigator, WindowsVersionChecker versionChecker, ITimeProvider timeProvider, string gifFolder)
        {
            _screenCapturer = screenCapturer;
            _dialogService = dialogService;
            _shellService = shellService;
            _windowNavigator = windowNavigator;
            _versionChecker = versionChecker;
            _timeProvider = timeProvider;
            _gifFolder = gifFolder;
        }

        public void Initialize()
        {
            // Only shows the info dialog; nothing here stops recording from going ahead.
            if (_versionChecker.IsMediaFeaturePackMissing())
            {
                _windowNavigator.ShowMediaFeaturePackInfoDialog();
            }
        }

        /// <summary>
        /// ControlPlacer must already be set. Record runs synchronously up to its first await, so
        /// RecordingState is Recording and the first frame is taken by the time this returns.
        /// </summary>
        public void StartCapture(CaptureArea area)
        {
            _area = area;
            ControlPlacer.PlaceRecorderControl(area);
            Record();
        }

        public void PauseRecording()
        {
            // Pausing only asks the loop to stop. The loop sets Paused after its current frame and
            // delay, and until then ResumeRecording does nothing.
            if (RecordingState == RecordingState.Recording)
            {
                RecordingState = RecordingState.Pausing;
            }
        }

        public void ResumeRecording()
        {
            if (RecordingState == RecordingState.Paused)
            {
                Record();
            }
        }

        public Task CancelRecording()
        {
            if (!_isEnding)
            {
                _isEnding = true;
                // Cancelling is not Recording, so the loop stops at its next check and does not
                // turn this into Paused.
                RecordingState = RecordingState.Cancelling;
                Close();
            }
            return Task.CompletedTask;
        }

        public Task CancelCapture()
        {
            // Also works before StartCapture, because Close needs no area and has no frames to
            // dispose.
            return CancelRecording();
        }

        /// <summary>
        /// 静止画の撮影は Velretra for Windows に任せる。
        /// </summary>
        public Task ChangeToCaptureImageMode()
        {
            if (!_isEnding)
            {
                // Set before launching, so later calls to any ending method are ignored even if
                // the launch throws.
                _isEnding = true;
                try
                {
                    _shellService.LaunchVelretraWin();
                }
                catch (Exception e)
                {
                    // A launch failure is reported, and the window still closes.
                    _dialogService.ShowErrorDialog(e.Message);
                }
                Close();
            }
            return Task.CompletedTask;
        }

        public async Task FinishRecording()
        {
            if (_isEnding)
                return;

            _isEnding = true;
            // Runs before the first await, so progress is placed before encoding starts.
            ControlPlacer.PlaceProgressBar(_area);
            try
            {
                // Encoding runs on a worker thread. Meanwhile the pending Record loop sees
                // _isEnding and stops without adding frames.
                string path = await Task.Run(() => SaveGif());
                // If saving, copying or opening fails, the remaining steps are skipped and only
                // that error's message is shown.
                await _shellService.SetClipboardText(path);
                _shellService.OpenURLInBrowser(path);
            }
            catch (Exception e)
            {
                _dialogService.ShowErrorDialog(e.Message);
            }
            // Runs on success and failure alike, and only after SaveGif has finished reading the
            // frames.
            Close();
        }

        /// <summary>
        /// 一時停止されるか、終わるまでフレームを撮り続ける。最大時間に達したら完了ボタンと同じく保存する。
        /// </summary>
        private async void Record()
        {
            // Setting Recording first is what lets a resume from Paused keep the loop running.
            RecordingState = RecordingState.Recording;
            // A fresh start time on each call means time spent paused is never added to
            // ElapsedTime.
            DateTime last = _timeProvider.Now();
            try
            {
                while (RecordingState == RecordingState.Recording && !_isEnding)
                {
                    // Each frame gets a new bitmap sized to the area.
                    var frame = new Bitmap(_area.Width, _area.Height);
                    await _screenCapturer.CaptureScreenAsync(_area, frame, true);
                    // A cancel or finish can run while the capture is awaited. Close has then
                    // already cleared the list, so this frame is disposed here instead of being
                    // added.
                    if (_isEnding)
                    {
                        frame.Dispose();
                        return;
                    }
                    _frames.Add(frame);
                    DateTime now = _timeProvider.Now();
                    // Example: with a clock that moves one second per read, each frame adds 1 s,
                    // so the seventh frame reaches the 7 s limit and saving starts.
                    ElapsedTime += now - last;
                    last = now;
                    if (ElapsedTime >= MaxRecordingTime)
                    {
                        // FinishRecording sets _isEnding itself, so the loop does not run again.
                        await FinishRecording();
                        return;
                    }
                    await Task.Delay(FRAME_INTERVAL);
                }
            }
            catch (Exception e)
            {
                // Another ending path has already closed the session, so no second dialog or close
                // follows.
                if (_isEnding)
                    return;
                _isEnding = true;
                _dialogService.ShowErrorDialog(e.Message);
                Close();
                return;
            }
            // Reached when the loop stops because of a pause or an ending. Only a pause becomes
            // Paused; a cancel keeps Cancelling.
            if (RecordingState == RecordingState.Pausing)
            {
                RecordingState = RecordingState.Paused;
            }
        }

        private string SaveGif()
        {
            Directory.CreateDirectory(_gifFolder);
            // The file name is the save time to the second, in yyyyMMdd_HHmmss form.
            string path = Path.Combine(_gifFolder, _timeProvider.Now().ToString("yyyyMMdd_HHmmss") + ".gif");
            // The image starts with one blank root frame. It is removed once the captured frames
            // have been appended.
            using (var gif = new Image<Bgra32>(_area.Width, _area.Height))
            {
                foreach (Bitmap frame in _frames)
                {
                    // Locked as 32bpp ARGB, whose bytes lie in B, G, R, A order in memory, which
                    // is why they are reinterpreted as Bgra32. At 4 bytes per pixel, a 64×48 frame
                    // fills 12288 bytes.
                    BitmapData data = frame.LockBits(new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    var pixels = new byte[data.Stride * data.Height];
                    Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                    frame.UnlockBits(data);
                    // GIFの遅延は1/100秒単位。
                    gif.Frames.AddFrame(MemoryMarshal.Cast<byte, Bgra32>(pixels)).Metadata.GetGifMetadata().FrameDelay = (int)(FRAME_INTERVAL.TotalMilliseconds / 10);
                }
                // Removing the blank root frame leaves exactly one GIF frame per captured bitmap.
                gif.Frames.RemoveFrame(0);
                // A repeat count of 0 makes the GIF loop forever.
                gif.Metadata.GetGifMetadata().RepeatCount = 0;
                gif.SaveAsGif(path);
            }
            return path;
        }

        private void Close()
        {
            // The list is disposed and emptied before ClosingRequest is raised, so handlers and a
            // still-pending capture find no frames.
            foreach (Bitmap frame in _frames)
            {
                frame.Dispose();
            }
            _frames.Clear();
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
