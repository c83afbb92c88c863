/*
 * Drives the camera screen. Each navigation to the page creates the primary PhotoCamera on the
 * dispatcher, attaches the shutter-key handlers and feeds the viewfinder brush. A full shutter
 * press captures at once when Seconds is 0; otherwise it starts a one-second timer. When the count
 * reaches zero, dpt_Tick calls Focus, and cam_AutoFocusCompleted captures only while
 * countdownrunning is set, then clears it. Captures are saved to the camera roll and put at the
 * front of History. In trial mode an ad overlay covers everything until its skip countdown ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System.Device.Location;
using Microsoft.Devices;
using System.Windows.Threading;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows.Media.Animation;
using InneractiveAdSDK;
using InneractiveAdLocation;

namespace SelfTimer
{
    public partial class MainPage : PhoneApplicationPage
    {

        #region variables

        // ViewModel
        private MainPageViewModel _viewModel;

        // Handling of Camera
        private PhotoCamera cam;
        /// <summary>
        /// The library is created on the first navigation and reused; every capture is saved
        /// through it.
        /// </summary>
        private MediaLibrary library;

        // Timer
        DispatcherTimer dpt = new DispatcherTimer();
        /// <summary>
        /// Built once in the constructor; its own timer keeps XNA audio updated for the page's
        /// lifetime.
        /// </summary>
        private CamSoundEffects soundeffects;

        /// <summary>
        /// Set only by StartCountdown and cleared by every stop path and after each focus
        /// completion. It decides whether a finished autofocus also captures, so a half-press focus
        /// alone never takes a picture.
        /// </summary>
        private bool countdownrunning;
        /// <summary>
        /// Counts the seconds elapsed since StartCountdown reset it to 0; dpt_Tick compares it with
        /// Seconds and then increments it.
        /// </summary>
        private int ticks;
        /// <summary>
        /// Counts down the seconds on the skip button; it starts at 10 and ends at -1 after the
        /// last tick.
        /// </summary>
        private int adticks;

        /// <summary>
        /// Starts false, which matches the strip's initial TranslateY of 110 (hidden) in the XAML.
        /// </summary>
        bool historyvisible;

        /// <summary>
        /// Receives a GPS entry when a location arrives and is then passed to DisplayAd.
        /// </summary>
        Dictionary<InneractiveAd.IaOptionalParams, string> optionalParams = new Dictionary<InneractiveAd.IaOptionalParams, string>();

        #endregion

        #region constructor, initializing

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            _viewModel = new MainPageViewModel();
            DataContext = _viewModel;

            soundeffects = new CamSoundEffects();

            // In trial mode the AdPage overlay stays visible over the camera UI; otherwise it is
            // collapsed before the user sees it.
            if (Guide.IsTrialMode)
            {
                ShowAd();
            }
            else
                AdPage.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// The skip button starts disabled and reads "10". The ad itself is requested only when the
        /// location watch reports Done, while a separate one-second timer runs the skip countdown.
        /// </summary>
        private void ShowAd()
        {
            SkipAd.Content = "10";
            SkipAd.IsEnabled = false;
            adticks = 10;

            IaLocationClass watch = new IaLocationClass();
            watch.Done += new EventHandler<IaLocationEventArgs>(iaLocation_Done);
            watch.StartWatchLocation();

            DispatcherTimer adtimer = new DispatcherTimer();
            adtimer.Interval = new TimeSpan(0, 0, 1);
            adtimer.Tick += new EventHandler(adtimer_Tick);
            adtimer.Start();
        }

        /// <summary>
        /// The button shows adticks before it is decremented. Trace from 10: ticks 1 to 10 show 10
        /// down to 1. Tick 11 shows 0, stops the timer and enables "Continue", which leaves adticks
        /// at -1. So skipping is possible after about eleven seconds.
        /// </summary>
        void adtimer_Tick(object sender, EventArgs e)
        {
            SkipAd.Content = adticks.ToString();

            if (adticks < 1)
            {
                // The timer lives only as a local in ShowAd, so sender is the only way to reach it
                // and stop further ticks.
                DispatcherTimer t = sender as DispatcherTimer;
                if (t != null)
                    t.Stop();

                SkipAd.Content = "Continue";
                SkipAd.IsEnabled = true;
            }

            adticks--;
        }

        void iaLocation_Done(object sender, IaLocationEventArgs e)
        {
            // The ad is requested whether or not a location arrived; a GPS parameter is added only
            // for a non-null location.
            if (e != null && e.location != null)
            {
                optionalParams.Add(InneractiveAd.IaOptionalParams.Key_GPS_Coordinates, e.location);
            }

            InneractiveAd.DisplayAd("YOUR_INNERACTIVE_APP_ID", InneractiveAd.IaAdType.IaAdType_Banner, AdGrid, 30, optionalParams);
        }

        /// <summary>
        /// The button is enabled only after adtimer_Tick finishes, so the overlay cannot be
        /// dismissed earlier.
        /// </summary>
        private void SkipAd_Click(object sender, RoutedEventArgs e)
        {
            AdPage.Visibility = System.Windows.Visibility.Collapsed;
        }



        /// <summary>
        /// Runs on every arrival at the page, including the return from PictureViewPage. The camera
        /// setup is queued with BeginInvoke, so it runs after this method has returned.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (library == null)
                library = new MediaLibrary();

            Dispatcher.BeginInvoke(() =>
          {
              // Init Camera
              cam = new Microsoft.Devices.PhotoCamera(Microsoft.Devices.CameraType.Primary);
              cam.Initialized += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_Initialized);
              cam.CaptureImageAvailable += new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureImageAvailable);
              cam.CaptureThumbnailAvailable += new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureThumbnailAvailable);
              cam.AutoFocusCompleted += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_AutoFocusCompleted);
              cam.CaptureStarted += new EventHandler(cam_CaptureStarted);
              // CameraButtons events are static, so each handler is removed before it is added.
              // This keeps exactly one subscription however often the page is navigated to.
              Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed -= OnButtonHalfPress;
              Microsoft.Devices.CameraButtons.ShutterKeyPressed -= OnButtonFullPress;
              Microsoft.Devices.CameraButtons.ShutterKeyReleased -= OnButtonRelease;
              Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed += OnButtonHalfPress;
              Microsoft.Devices.CameraButtons.ShutterKeyPressed += OnButtonFullPress;
              Microsoft.Devices.CameraButtons.ShutterKeyReleased += OnButtonRelease;
              // Connects the live preview to the rectangle's VideoBrush.
              viewfinderBrush.SetSource(cam);
          });

            // Init Timer
            dpt.Interval = new TimeSpan(0, 0, 1);
            // dpt is a field kept across navigations; removing dpt_Tick first keeps one handler,
            // so the count does not advance twice per second.
            dpt.Tick -= dpt_Tick;
            dpt.Tick += new EventHandler(dpt_Tick);

            // Update UI
            _viewModel.LastPictureVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.CountdownVisibility = System.Windows.Visibility.Collapsed;
            // Dims the buttons and debug text so the viewfinder stays visible behind them.
            _viewModel.UIOpacity = 0.6;
        }



        #endregion

        void cam_CaptureStarted(object sender, EventArgs e)
        {
            // This event fires for immediate shots and countdown shots alike, so both get the
            // capture sound when Sound is on.
            if (_viewModel.Sound)
                soundeffects.PlaySound(CamSounds.Capture);
        }

        private void cam_Initialized(object sender, CameraOperationCompletedEventArgs e)
        {

            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() => { _viewModel.DebugText = "Camera initialized."; });
            }
            else
            {
                // The MessageBox is inside the BeginInvoke so that it opens on the UI thread.
                Dispatcher.BeginInvoke(() => { _viewModel.DebugText = "Camera initialization failed. Try restarting the app!";
                MessageBox.Show("Camera initialization failed. Try restarting the app!");
                });
            }
        }

        public void cam_CaptureThumbnailAvailable(object sender, ContentReadyEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                BitmapImage bmp = new BitmapImage();
                // None decodes at once, so the preview is ready before the fade animation starts.
                bmp.CreateOptions = BitmapCreateOptions.None;
                bmp.SetSource(e.ImageStream);
                _viewModel.LastPicture = bmp;
                _viewModel.LastPictureVisibility = System.Windows.Visibility.Visible;
                PlayCapturedAnimation();
            });
        }

        /// <summary>
        /// The name SelfTimer_&lt;guid&gt;.jpg is unique and has only letters, digits, hyphens, an
        /// underscore and a dot. The history entry keeps it, so Image_Tap can put it in a query
        /// string unescaped and PictureViewPage can find the picture by Name.
        /// </summary>
        void cam_CaptureImageAvailable(object sender, ContentReadyEventArgs e)
        {
            // Save file
            string fileName = "SelfTimer_" + Guid.NewGuid().ToString() + ".jpg";
            library.SavePictureToCameraRoll(fileName, e.ImageStream);

            Dispatcher.BeginInvoke(() =>
            {
                _viewModel.DebugText = "Image captured.";

                // Add to history
                BitmapImage bmp = new BitmapImage();
                // DelayCreation defers decoding until a history image is actually displayed.
                bmp.CreateOptions = BitmapCreateOptions.DelayCreation;
                // The camera-roll save read the stream to its end, so it is read again from the start.
                e.ImageStream.Seek(0, System.IO.SeekOrigin.Begin);
                bmp.SetSource(e.ImageStream);



                // History is created on the first capture; the property-change notice makes the
                // ItemsControl bind to the new collection.
                if (_viewModel.History == null)
                {
                    _viewModel.History = new ObservableCollection<Pic>();
                    _viewModel.RaisePropertyChanged("History");
                }

                // Inserting at 0 keeps the newest shot first in the strip.
                _viewModel.History.Insert(0, new Pic() { FileName = fileName, BitmapImage = bmp });
            });
        }

        /// <summary>
        /// The storyboard fades the thumbnail from opacity 1 to 0 over 1.5 s. From="1" restarts it
        /// fully visible each time, and completion collapses the image.
        /// </summary>
        private void PlayCapturedAnimation()
        {
            Storyboard s = (Storyboard)Resources["CapturedAnimation"];
            // The storyboard is shared by every capture; removing s_Completed first keeps one handler.
            s.Completed -= s_Completed;
            s.Completed += new EventHandler(s_Completed);
            s.Begin();
        }

        void s_Completed(object sender, EventArgs e)
        {
            _viewModel.LastPictureVisibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Completion starts a capture whenever a countdown is running, whether or not focus
        /// succeeded, so a picture is still taken when focusing fails. Otherwise the completion
        /// only updates the debug text.
        /// </summary>
        void cam_AutoFocusCompleted(object sender, CameraOperationCompletedEventArgs e)
        {
            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() => { _viewModel.DebugText = "Camera focused."; });

                // Take the picture if we are countung down
                if (countdownrunning)
                {
                    try
                    {
                        cam.CaptureImage();
                    }
                    catch
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            _viewModel.DebugText = "Cannot capture picture.";
                        });
                    }
                }
            }
            else
            {
                if (countdownrunning)
                {
                    try
                    {
                        cam.CaptureImage();
                    }
                    catch
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            _viewModel.DebugText = "Cannot capture picture.";
                        });
                    }
                }
            }

            // The flag is cleared after every focus completion, so one countdown yields exactly
            // one capture attempt.
            countdownrunning = false;
        }

        #region camera button handling

        /// <summary>
        /// A half press during a countdown aborts the countdown and clears the flag, so this focus
        /// never captures.
        /// </summary>
        private void OnButtonHalfPress(object sender, EventArgs e)
        {
            StopCountdown();
            countdownrunning = false;

            try
            {
                cam.Focus();
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(() => { _viewModel.DebugText = "Cannot focus camera."; });
            }
        }

        private void OnButtonFullPress(object sender, EventArgs e)
        {
            TakePicture();
        }

        /// <summary>
        /// The countdown is stopped first, so a press during a countdown restarts it from the full
        /// Seconds. Seconds of 0 captures directly with no focus step.
        /// </summary>
        private void TakePicture()
        {
            StopCountdown();
            countdownrunning = false;

            if (_viewModel.Seconds == 0)
            {
                try
                {
                    cam.CaptureImage();
                }
                catch
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        _viewModel.DebugText = "Cannot capture picture.";
                    });
                }

            }
            else
            {
                StartCountdown(_viewModel.Seconds);
            }
        }

        #endregion

        #region countdown

        /// <summary>
        /// Countdown shows the full value at once, before the first tick, which arrives one second
        /// later.
        /// </summary>
        private void StartCountdown(int sec)
        {
            ticks = 0;

            countdownrunning = true;

            _viewModel.CountdownVisibility = System.Windows.Visibility.Visible;

            _viewModel.CountdownColor = new SolidColorBrush(Colors.Green);

            _viewModel.Countdown = sec.ToString();
            dpt.Start();
        }

        /// <summary>
        /// Hides the digits and stops the timer but leaves countdownrunning alone. The last tick
        /// relies on that to keep the flag set for the autofocus capture; the other callers clear
        /// it themselves.
        /// </summary>
        private void StopCountdown()
        {
            _viewModel.CountdownVisibility = System.Windows.Visibility.Collapsed;
            dpt.Stop();
        }

        /// <summary>
        /// Trace for Seconds = 3. Ticks 1 to 3 show 3, 2 and 1, all in red with the Sec3 sound.
        /// Tick 4 shows 0, sees ticks 3 &gt;= 3, stops the timer and calls Focus. With 5 the
        /// display runs 5, 4, 3, 2, 1, 0, and focus starts on the sixth tick.
        /// </summary>
        void dpt_Tick(object sender, EventArgs e)
        {

            // remaining is computed before BeginInvoke, so the queued lambda sees this tick's
            // value. Seconds cannot change mid-count, because btn_seconds_Click stops the
            // countdown first.
            int remaining = _viewModel.Seconds - ticks;

            Dispatcher.BeginInvoke(() =>
            {

                // Red and the sound apply for remaining 3, 2, 1 and 0; with Seconds = 3 every tick
                // qualifies.
                if (remaining <= 3)
                {
                    _viewModel.CountdownColor = new SolidColorBrush(Colors.Red);
                    if (_viewModel.Sound)
                        soundeffects.PlaySound(CamSounds.Sec3);
                }

                _viewModel.Countdown = remaining.ToString();


                _viewModel.DebugText = "Countdown started.";
            });

            if (ticks >= _viewModel.Seconds)
            {

                // Time's up. Layz Update for Focus, otherwise takepicture-callback will fail
                StopCountdown();

                // Start Focus and Takepicture Chain
                try
                {
                    cam.Focus();
                }
                catch (Exception)
                {
                    Dispatcher.BeginInvoke(() => { _viewModel.DebugText = "Cannot focus camera."; });
                }
            }

            // The increment comes after the comparison, so ticks is 0 on the first tick.
            ticks++;
        }

        #endregion

        private void OnButtonRelease(object sender, EventArgs e)
        {
            // Releasing the shutter cancels a focus started by a half press.
            cam.CancelFocus();
        }

        /// <summary>
        /// Cycles 0 → 3 → 5 → 10 → 20 → 30 → 0. A Seconds value outside this list matches no case
        /// and stays as it is.
        /// </summary>
        private void btn_seconds_Click(object sender, RoutedEventArgs e)
        {
            StopCountdown();
            countdownrunning = false;

            switch (_viewModel.Seconds)
            {
                case 0: _viewModel.Seconds = 3;
                    break;
                case 3: _viewModel.Seconds = 5;
                    break;
                case 5: _viewModel.Seconds = 10;
                    break;
                case 10: _viewModel.Seconds = 20;
                    break;
                case 20: _viewModel.Seconds = 30;
                    break;
                case 30: _viewModel.Seconds = 0;
                    break;
            }

        }

        /// <summary>
        /// Flash values map to camera modes: 0 is Auto, 1 is On and 2 is Off. Each click moves to
        /// the next value in that cycle and sets the matching FlashMode. Values outside 0 to 2
        /// change nothing.
        /// </summary>
        private void btn_flash_Click(object sender, RoutedEventArgs e)
        {
            switch (_viewModel.FlashMode)
            {
                case 0: _viewModel.FlashMode = 1;
                    cam.FlashMode = FlashMode.On;
                    break;
                case 1: _viewModel.FlashMode = 2;
                    cam.FlashMode = FlashMode.Off;
                    break;
                case 2: _viewModel.FlashMode = 0;
                    cam.FlashMode = FlashMode.Auto;
                    break;
            }
        }

        /// <summary>
        /// Showing moves the strip to TranslateY 0. Hiding moves it back to 110, the ScrollViewer's
        /// height, so only the header stays on screen.
        /// </summary>
        private void history_Tap(object sender, GestureEventArgs e)
        {
            if (!historyvisible)
            {
                Storyboard show = (Storyboard)this.Resources["ShowHistoryAnimation"];
                show.Begin();
                historyvisible = true;
            }
            else
            {
                Storyboard hide = (Storyboard)this.Resources["HideHistoryAnimation"];
                hide.Begin();
                historyvisible = false;
            }
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
            Image i = (Image)sender;
            // Tag is bound to the history entry's FileName.
            string filename = "";
            if (i != null)
                filename = i.Tag.ToString();

            try
            {
                // Exceptions from Navigate are swallowed, so a failed navigation leaves the user
                // on the camera page.
                NavigationService.Navigate(new Uri("/PictureViewPage.xaml?filename=" + filename, UriKind.Relative));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clearing the flag also covers the moment after the last tick, when Focus is already in
        /// flight: the pending autofocus completion then does not capture.
        /// </summary>
        private void btn_abort_Click(object sender, RoutedEventArgs e)
        {
            StopCountdown();
            countdownrunning = false;
        }

    }
}
