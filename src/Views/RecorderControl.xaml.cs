/*
 * A WPF control that shows recording progress and offers pause, resume, cancel and finish buttons.
 * Each button click is swallowed and raised again as a bubbling routed event from the control
 * itself, so ancestors subscribe through the CLR event wrappers. Setting ElapsedTime refreshes the
 * progress bar and the mm:ss text. Setting RecordingState enables, disables, shows or hides the
 * buttons. MaxRecordingTime is read only while the progress bar is refreshed.
 */
namespace NorvoVo.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RecorderControl : UserControl {
        /// <summary>
        /// With this default, the progress bar fills after 7 seconds of elapsed time.
        /// </summary>
        private static readonly TimeSpan DEFAULT_MAX_RECORDING_TIME = TimeSpan.FromSeconds(7);

        /// <summary>
        /// Bubbling lets any ancestor element handle these events without a direct reference to the
        /// control.
        /// </summary>
        public static readonly RoutedEvent OnPauseEvent = EventManager.RegisterRoutedEvent(
            "OnPause",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RecorderControl)
        );
        public static readonly RoutedEvent OnResumeEvent = EventManager.RegisterRoutedEvent(
            "OnResume",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RecorderControl)
        );
        public static readonly RoutedEvent OnCancelEvent = EventManager.RegisterRoutedEvent(
            "OnCancel",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RecorderControl)
        );
        public static readonly RoutedEvent OnFinishRecordingEvent = EventManager.RegisterRoutedEvent(
            "OnFinishRecording",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RecorderControl)
        );

        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register(
            "ElapsedTime",
            typeof(TimeSpan),
            typeof(RecorderControl),
            new PropertyMetadata(TimeSpan.Zero, ElapsedTimeChanged)
        );
        /// <summary>
        /// Changing only this value does not redraw the bar; it takes effect at the next
        /// ElapsedTime change.
        /// </summary>
        public static readonly DependencyProperty MaxRecordingTimeProperty = DependencyProperty.Register(
             "MaxRecordingTime",
             typeof(TimeSpan),
             typeof(RecorderControl),
             new PropertyMetadata(DEFAULT_MAX_RECORDING_TIME, MaxRecordingTimeChanged)
         );
        /// <summary>
        /// The default is Recording, so a control that never gets a binding starts in the recording
        /// layout.
        /// </summary>
        public static readonly DependencyProperty RecordingStateProperty = DependencyProperty.Register(
            "RecordingState",
            typeof(ViewModels.RecordingState),
            typeof(RecorderControl),
            new PropertyMetadata(ViewModels.RecordingState.Recording, RecordingStateChanged)
        );

        // Utility event to handle routed events
        public event RoutedEventHandler OnPause {
            add { this.AddHandler(OnPauseEvent, value); }
            remove { this.RemoveHandler(OnPauseEvent, value); }
        }
        public event RoutedEventHandler OnResume {
            add { this.AddHandler(OnResumeEvent, value); }
            remove { this.RemoveHandler(OnResumeEvent, value); }
        }
        public event RoutedEventHandler OnCancel {
            add { this.AddHandler(OnCancelEvent, value); }
            remove { this.RemoveHandler(OnCancelEvent, value); }
        }
        public event RoutedEventHandler OnFinishRecording {
            add { this.AddHandler(OnFinishRecordingEvent, value); }
            remove { this.RemoveHandler(OnFinishRecordingEvent, value); }
        }

        // Utility property to update display periodically
        public TimeSpan ElapsedTime {
            get { return (TimeSpan)this.GetValue(ElapsedTimeProperty); }
            set { this.SetValue(ElapsedTimeProperty, value); }
        }
        /// <summary>
        /// Both the bar and the text are recomputed on every change, so the owner just keeps
        /// assigning ElapsedTime.
        /// </summary>
        private static void ElapsedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var control = (RecorderControl)d;
            control.UpdateProgressBar();
            control.UpdateRecordingTimeText();
        }

        public TimeSpan MaxRecordingTime {
            get { return (TimeSpan)this.GetValue(MaxRecordingTimeProperty); }
            set { this.SetValue(MaxRecordingTimeProperty, value); }
        }
        private static void MaxRecordingTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // We use UpdateProgressBar to update value
        }

        public ViewModels.RecordingState RecordingState {
            get { return (ViewModels.RecordingState)this.GetValue(RecordingStateProperty); }
            set { this.SetValue(RecordingStateProperty, value); }
        }
        private static void RecordingStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var recorderControl = (RecorderControl)d;
            recorderControl.ApplyRecordingState();
        }

        public RecorderControl() {
            InitializeComponent();
            // The change callback does not fire for the default value, so the initial state is
            // applied here; this must come after InitializeComponent because it touches named
            // buttons.
            this.ApplyRecordingState();
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e) {
            // Cancel event to send to child windows
            e.Handled = true;
            // Raised from the control rather than the button, so handlers see RecorderControl as
            // the source.
            this.RaiseEvent(new RoutedEventArgs(OnPauseEvent));
        }
        private void ResumeButton_Click(object sender, RoutedEventArgs e) {
            // Cancel event to send to child windows
            e.Handled = true;
            this.RaiseEvent(new RoutedEventArgs(OnResumeEvent));
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // Cancel event to send to child windows
            e.Handled = true;
            this.RaiseEvent(new RoutedEventArgs(OnCancelEvent));
        }
        private void CheckButton_Click(object sender, RoutedEventArgs e) {
            // Cancel event to send to child windows
            e.Handled = true;
            this.RaiseEvent(new RoutedEventArgs(OnFinishRecordingEvent));
        }

        // Update UI

        private void UpdateProgressBar() {
            // Yields a percentage capped at 100; for example, 3.5 s of 7 s gives 50, and 10 s of 7
            // s gives min(100, 142.9) = 100.
            RecordingProgressBar.Value = Math.Min(100, 100 * ElapsedTime.TotalSeconds / MaxRecordingTime.TotalSeconds);
        }
        /// <summary>
        /// Cancel is enabled only in Pausing and Paused. CheckButton is changed only in Cancelling,
        /// where it is disabled, and no branch enables it again. Any other state throws, including
        /// from the constructor.
        /// </summary>
        private void ApplyRecordingState() {
            if (RecordingState == ViewModels.RecordingState.Recording) {
                CancelButton.IsEnabled = false;
                PauseButton.IsEnabled = true;
                PauseButton.Visibility = Visibility.Visible;
                // Hidden, unlike Collapsed, keeps the button's layout space; only the Paused state
                // swaps Pause for Resume.
                ResumeButton.Visibility = Visibility.Hidden;
            } else if (RecordingState == ViewModels.RecordingState.Pausing) {
                CancelButton.IsEnabled = true;
                PauseButton.IsEnabled = false;
                PauseButton.Visibility = Visibility.Visible;
                ResumeButton.Visibility = Visibility.Hidden;
            } else if (RecordingState == ViewModels.RecordingState.Paused) {
                CancelButton.IsEnabled = true;
                PauseButton.IsEnabled = true;
                PauseButton.Visibility = Visibility.Hidden;
                ResumeButton.Visibility = Visibility.Visible;
            } else if (RecordingState == ViewModels.RecordingState.Cancelling) {
                CancelButton.IsEnabled = false;
                PauseButton.IsEnabled = false;
                CheckButton.IsEnabled = false;
            } else {
                throw new NotImplementedException();
            }
        }
        private void UpdateRecordingTimeText() {
            // The mm format shows the minutes component (0 to 59) and drops hours, so 1:05:03
            // shows as "05:03"; the backslash escapes the colon in the custom TimeSpan format.
            RecordingTimeText.Text = ElapsedTime.ToString("mm\\:ss");
        }
    }
}
