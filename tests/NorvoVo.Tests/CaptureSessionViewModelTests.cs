/*
 * Runs the capture session end to end with fakes: a clock that advances one second per read, a
 * capturer that paints a solid colour, and recorders for shell, dialog, navigator, version and
 * placement calls. Because every frame adds exactly one second, a recording that runs to the limit
 * always ends after seven frames. CreateViewModel counts each ClosingRequest and completes a task
 * on the first one, so a test can await closing or poll with WaitUntil. xUnit builds a new
 * instance for each test, so every test gets its own fakes and its own temporary GIF folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NorvoVo.Models.Capture;
using NorvoVo.ViewModels;
using SixLabors.ImageSharp;
using Xunit;

namespace NorvoVo.Tests
{
    public class CaptureSessionViewModelTests
    {
        private readonly FakeScreenCapturer _capturer = new FakeScreenCapturer();
        private readonly FakeClock _clock = new FakeClock();
        private readonly FakeShell _shell = new FakeShell();
        private readonly FakeDialog _dialog = new FakeDialog();
        private readonly FakeNavigator _navigator = new FakeNavigator();
        private readonly FakeVersionChecker _versionChecker = new FakeVersionChecker();
        private readonly FakePlacer _placer = new FakePlacer();
        /// <summary>
        /// A new GUID folder each time, so a missing folder proves that nothing was saved.
        /// </summary>
        private readonly string _gifFolder = Path.Combine(Path.GetTempPath(), "NorvoVoTests", Guid.NewGuid().ToString());
        /// <summary>
        /// Completed only by the first close; later closes only raise the counter.
        /// </summary>
        private readonly TaskCompletionSource<bool> _closed = new TaskCompletionSource<bool>();
        private readonly CaptureArea _area = new CaptureArea(10, 20, 64, 48, new Scale(1, 1));
        private int _closingRequests;

        private CaptureSessionViewModel CreateViewModel()
        {
            var viewModel = new CaptureSessionViewModel(_capturer, _dialog, _shell, _navigator, _versionChecker, _clock, _gifFolder);
            viewModel.ControlPlacer = _placer;
            viewModel.ClosingRequest += (s, e) => { _closingRequests++; _closed.TrySetResult(true); };
            return viewModel;
        }

        private async Task WaitClosed()
        {
            // Fails instead of hanging if no close arrives within ten seconds.
            Assert.Same(_closed.Task, await Task.WhenAny(_closed.Task, Task.Delay(10000)));
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about ten seconds, then asserts once more.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task RecordingThatReachesMaxTimeIsSavedAsLoopingGifCopiedAndOpened()
        {
            var viewModel = CreateViewModel();
            // No finish call: the seventh frame reaches MaxRecordingTime and saving starts on its
            // own.
            viewModel.StartCapture(_area);
            await WaitClosed();

            Assert.Equal(1, _placer.RecorderControlPlacements);
            Assert.Equal(1, _placer.ProgressBarPlacements);
            Assert.Equal(TimeSpan.FromSeconds(7), viewModel.ElapsedTime);
            string path = Assert.Single(Directory.GetFiles(_gifFolder));
            Assert.EndsWith(".gif", path);
            Assert.Equal(new[] { path }, _shell.Clipboard);
            Assert.Equal(new[] { path }, _shell.Opened);
            using (var gif = Image.Load(path))
            {
                // One GIF frame per capture, because the blank root frame has been removed.
                Assert.Equal(_capturer.Calls, gif.Frames.Count);
                Assert.Equal(_area.Width, gif.Width);
                Assert.Equal(0, gif.Metadata.GetGifMetadata().RepeatCount);
                // 100 ms becomes 10 in the GIF's hundredths of a second.
                Assert.Equal(10, gif.Frames[1].Metadata.GetGifMetadata().FrameDelay);
            }
            Assert.Empty(_dialog.Errors);
        }

        [Fact]
        public async Task PausedRecordingTakesNoFramesAndCountsNoTime()
        {
            var viewModel = CreateViewModel();
            viewModel.StartCapture(_area);
            WaitUntil(() => _capturer.Calls >= 2);
            viewModel.PauseRecording();
            WaitUntil(() => viewModel.RecordingState == RecordingState.Paused);
            int calls = _capturer.Calls;
            TimeSpan elapsed = viewModel.ElapsedTime;
            // An hour's jump during the pause must not count, because resuming reads a fresh start
            // time.
            _clock.Current = _clock.Current.AddHours(1);
            Thread.Sleep(500);
            Assert.Equal(calls, _capturer.Calls);
            Assert.Equal(elapsed, viewModel.ElapsedTime);

            viewModel.ResumeRecording();
            // Checked at once, because ResumeRecording sets Recording before its first await.
            Assert.Equal(RecordingState.Recording, viewModel.RecordingState);
            await WaitClosed();

            // Still seven frames: the clock adds one second per frame whether or not there was a
            // pause.
            Assert.Equal(7, _capturer.Calls);
            Assert.Equal(TimeSpan.FromSeconds(7), viewModel.ElapsedTime);
        }

        [Fact]
        public async Task CancelledRecordingSavesNothingAndLaterDoneDoesNothing()
        {
            var viewModel = CreateViewModel();
            viewModel.StartCapture(_area);
            WaitUntil(() => _capturer.Calls >= 1);
            await viewModel.CancelRecording();
            // FinishRecording and the second CancelRecording find _isEnding already set, so there
            // is still one close and no save.
            await viewModel.FinishRecording();
            await viewModel.CancelRecording();

            Assert.Equal(RecordingState.Cancelling, viewModel.RecordingState);
            Assert.Equal(1, _closingRequests);
            // Only saving creates the folder, so its absence shows that no GIF was written.
            Assert.False(Directory.Exists(_gifFolder));
            Assert.Empty(_shell.Opened);
        }

        [Fact]
        public async Task FailuresWhileCapturingOrSavingReachErrorDialogAndClose()
        {
            // The capturer throws on the very first frame, inside the synchronous part of
            // StartCapture.
            _capturer.Failure = new InvalidOperationException("capture failed");
            CreateViewModel().StartCapture(_area);
            await WaitClosed();
            Assert.Equal(new[] { "capture failed" }, _dialog.Errors);

            // A file where the GIF folder should be: saving fails.
            _capturer.Failure = null;
            Directory.CreateDirectory(Path.GetDirectoryName(_gifFolder));
            // Creating a directory where a file of that name exists throws IOException, so SaveGif
            // fails at its first step.
            File.WriteAllText(_gifFolder, "");
            var viewModel = CreateViewModel();
            viewModel.StartCapture(_area);
            await viewModel.FinishRecording();
            Assert.Equal(2, _dialog.Errors.Count);
            Assert.Equal(2, _closingRequests);
            // Nothing is opened, because the save failure skips both the clipboard and the open
            // step.
            Assert.Empty(_shell.Opened);
        }

        [Fact]
        public async Task CaptureImageLaunchesVelretraAndCloses()
        {
            // No StartCapture is needed, since this path never touches the area or the frames.
            await CreateViewModel().ChangeToCaptureImageMode();
            Assert.Equal(1, _shell.VelretraLaunches);
            Assert.Equal(1, _closingRequests);
            Assert.Empty(_dialog.Errors);

            _shell.LaunchFailure = new InvalidOperationException("no Velretra");
            // A new view model, because the first one is already ending and would ignore the call.
            await CreateViewModel().ChangeToCaptureImageMode();
            Assert.Equal(new[] { "no Velretra" }, _dialog.Errors);
            Assert.Equal(2, _closingRequests);
        }

        [Fact]
        public async Task CancelCaptureBeforeRecordingCloses()
        {
            await CreateViewModel().CancelCapture();
            Assert.Equal(1, _closingRequests);
            // A session cancelled before recording never calls the capturer.
            Assert.Equal(0, _capturer.Calls);
        }

        [Fact]
        public void InitializeShowsMediaFeaturePackDialogOnlyWhenPackIsMissing()
        {
            CreateViewModel().Initialize();
            // The fake reports the pack as present unless the test sets the flag.
            Assert.Equal(0, _navigator.MediaFeaturePackDialogs);

            _versionChecker.MediaFeaturePackMissing = true;
            CreateViewModel().Initialize();
            Assert.Equal(1, _navigator.MediaFeaturePackDialogs);
        }
    }
}
