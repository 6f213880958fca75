/*
 * Test doubles that record what CaptureSessionViewModel asks for instead of touching the screen,
 * clock, shell or windows. Failures are injected through the public Exception fields, and tests
 * read back the public counters and lists. WindowNavigator and WindowsVersionChecker are
 * subclassed by overriding their virtual members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using NorvoVo.Models.Capture;
using NorvoVo.Utils;
using NorvoVo.ViewModels;
using NorvoVo.ViewModels.Service;
using NorvoVo.Views;
using Velretra.NorvoVo.Model.Misc;

namespace NorvoVo.Tests
{
    // Test doubles for what CaptureSessionViewModel is handed.

    public class FakeScreenCapturer : IScreenCapturer
    {
        public int Calls;
        public Exception Failure;

        public Task CaptureScreenAsync(CaptureArea area, Bitmap destBitmap, bool drawCursor)
        {
            // Counted before any failure, so a failing capture still shows up in Calls.
            Calls++;
            if (Failure != null)
                throw Failure;
            using (var g = Graphics.FromImage(destBitmap))
            {
                // Each call fills the bitmap with a different blue level, wrapping at 256; for
                // example, call 9 gives 270 % 256 = 14.
                g.Clear(Color.FromArgb(0, 0, Calls * 30 % 256));
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>Each call to Now() is one second later.</summary>
    public class FakeClock : ITimeProvider
    {
        /// <summary>
        /// Advanced before each return, so the first Now() returns one second after this starting
        /// value.
        /// </summary>
        public DateTime Current = new DateTime(2026, 1, 2, 3, 4, 5);

        public DateTime Now()
        {
            Current = Current.AddSeconds(1);
            return Current;
        }
    }

    public class FakeShell : IShellService
    {
        public List<string> Opened = new List<string>();
        public List<string> Clipboard = new List<string>();
        public int VelretraLaunches;
        public Exception LaunchFailure;

        public void OpenURLInBrowser(string url) { Opened.Add(url); }
        public void SendBalloonMessage(string title, string content) { }
        /// <summary>
        /// Completes synchronously, so the awaiting code does not yield here.
        /// </summary>
        public Task SetClipboardText(string text) { Clipboard.Add(text); return Task.CompletedTask; }

        public void LaunchVelretraWin()
        {
            // Counted before the failure, so tests see the attempt even when it throws.
            VelretraLaunches++;
            if (LaunchFailure != null)
                throw LaunchFailure;
        }
    }

    public class FakeDialog : IDialogService
    {
        public List<string> Errors = new List<string>();
        public void ShowErrorDialog(string message) { Errors.Add(message); }
    }

    public class FakeNavigator : WindowNavigator
    {
        public int MediaFeaturePackDialogs;
        public override void ShowMediaFeaturePackInfoDialog() { MediaFeaturePackDialogs++; }
    }

    public class FakeVersionChecker : WindowsVersionChecker
    {
        public bool MediaFeaturePackMissing;
        public override bool IsMediaFeaturePackMissing() { return MediaFeaturePackMissing; }
    }

    public class FakePlacer : CaptureSessionViewModel.IControlPlacer
    {
        public int RecorderControlPlacements;
        public int ProgressBarPlacements;
        public void PlaceRecorderControl(CaptureArea area) { RecorderControlPlacements++; }
        public void PlaceProgressBar(CaptureArea area) { ProgressBarPlacements++; }
    }
}
