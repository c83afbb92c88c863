// The jobs of the app, each through the real App and its pages as the phone stand-in starts them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InneractiveAdLocation;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelfTimer.Tests
{
    public class JobTests : IDisposable
    {
        readonly List<string> output = new List<string>();
        readonly string storage = Directory.CreateTempSubdirectory().FullName;

        public JobTests()
        {
            // Set before any Start so that launches in this test use this folder; PHONE_GPS is
            // cleared because environment variables are process-wide and two tests set it.
            Environment.SetEnvironmentVariable("PHONE_STORAGE", storage);
            Environment.SetEnvironmentVariable("PHONE_GPS", null);
            Phone.Output = output.Add;
        }

        public void Dispose()
        {
            // Guide is static and one test turns trial mode off, so it is restored for the tests
            // that follow in the same process; the assembly attribute above keeps tests from
            // running in parallel on this shared state.
            Guide.IsTrialMode = true;
            Directory.Delete(storage, true);
        }

        /// <summary>
        /// Each call launches a new App from the app assembly; a second call in one test shows what
        /// survives a restart through storage.
        /// </summary>
        static App Start() => (App)Phone.Launch(typeof(App).Assembly);

        /// <summary>The user's actions as the host takes them, with "wait" moving the clock at once; returns the screen.</summary>
        static string Do(params string[] commands)
        {
            // The seconds are parsed with the invariant culture so "wait 1.5" keeps its decimal
            // point even while a test has switched the current culture.
            foreach (string command in commands)
                if (command.StartsWith("wait ")) Phone.Advance(TimeSpan.FromSeconds(double.Parse(command.Substring(5), CultureInfo.InvariantCulture)));
                else Phone.Do(command);
            return Phone.Screen();
        }

        static string[] CameraRoll => new MediaLibrary().Pictures.Select(p => p.Name).ToArray();

        /// <summary>
        /// From the starting value the first three clicks show 20, 30 and 0 (see
        /// Seconds_cycle_and_are_kept_across_a_restart), so a following shutter takes the picture
        /// with no delay.
        /// </summary>
        static readonly string[] SecondsToZero = { "click btn_seconds", "click btn_seconds", "click btn_seconds" };

        [Fact]
        public void Start_shows_MainPage_in_the_root_frame()
        {
            App app = Start();

            Assert.Same(app.RootFrame, app.RootVisual);
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.Contains("TextBlock \"Camera initialized.\"", Phone.Screen());
            Assert.Equal(new[] { "Launching", "navigated to /MainPage.xaml" }, output);
        }

        [Fact]
        public void Trial_ad_carries_the_location_and_can_be_skipped_after_the_countdown()
        {
            Environment.SetEnvironmentVariable("PHONE_GPS", "48.1,11.5");
            Start();

            // A click during the countdown leaves the ad page in place, with the button still
            // disabled at 10.
            string screen = Do("click SkipAd");
            Assert.Contains("TextBlock \"ad YOUR_INNERACTIVE_APP_ID IaAdType_Banner Key_GPS_Coordinates=48.1,11.5\"", screen);
            Assert.Contains("Button SkipAd \"10\" disabled", screen);
            // Ten more seconds bring it to 1 and one more to Continue, so the countdown drops by
            // one each second.
            Assert.Contains("Button SkipAd \"1\" disabled", Do("wait 10"));
            Assert.Contains("Button SkipAd \"Continue\"", Do("wait 1"));
            Assert.DoesNotContain("AdPage", Do("click SkipAd"));
        }

        [Fact]
        public void Ad_without_location_has_no_coordinates_and_a_bought_app_shows_no_ad()
        {
            Start();
            // A zero wait still runs all queued work that is due now, since Dispatcher.Advance
            // takes everything due at or before the end of the span, so work posted during launch
            // has run before the screen is read.
            Assert.Contains("TextBlock \"ad YOUR_INNERACTIVE_APP_ID IaAdType_Banner\"", Do("wait 0"));

            Guide.IsTrialMode = false;
            Start();
            Assert.DoesNotContain("AdPage", Phone.Screen());
        }

        [Fact]
        public void Location_is_reported_once_as_invariant_coordinates_or_null()
        {
            Start();
            // In de-DE the decimal separator is a comma, so getting "48.1,11.5" back unchanged
            // shows the coordinates are written invariantly; the culture is restored afterwards so
            // later code on this thread parses as before.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var reported = new List<string>();
            foreach (string gps in new[] { "48.1,11.5", null })
            {
                Environment.SetEnvironmentVariable("PHONE_GPS", gps);
                var watch = new IaLocationClass();
                watch.Done += (sender, e) => reported.Add(e.location);
                watch.StartWatchLocation();
                Do("wait 1");
            }
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // Exactly two entries for two watches means each watch reported once.
            Assert.Equal(new[] { "48.1,11.5", null }, reported);
        }

        [Fact]
        public void Shot_at_once_saves_the_picture_and_shows_the_thumbnail_for_a_while()
        {
            Start();

            string screen = Do(SecondsToZero.Append("shutter").ToArray());
            string name = Assert.Single(CameraRoll);
            // Thirty-six hex digits and dashes match a GUID in its default format.
            Assert.Matches(@"^SelfTimer_[0-9a-f-]{36}\.jpg$", name);
            Assert.Contains("TextBlock \"Image captured.\"", screen);
            Assert.Contains("Image image ", screen);
            Assert.Contains("Tag " + name, screen);
            Assert.Contains("sound 0.30 s", output);
            // After 1.5 seconds the thumbnail image is gone from the screen.
            Assert.DoesNotContain("Image image", Do("wait 1.5"));
        }

        [Fact]
        public void Self_timer_counts_down_in_red_with_a_sound_then_takes_one_picture_first_in_history()
        {
            Start();
            // The fourth click moves the delay from 0 to 3 seconds for the timed shot below.
            Do(SecondsToZero.Append("shutter").Append("click btn_seconds").ToArray());
            string first = Assert.Single(CameraRoll);
            output.Clear();

            // Green at the moment of the shutter, red from the first tick on, and no picture until
            // the count has run out.
            Assert.Contains("TextBlock \"3\" #FF008000", Do("shutter"));
            Assert.Contains("TextBlock \"3\" #FFFF0000", Do("wait 1"));
            Assert.Contains("TextBlock \"2\" #FFFF0000", Do("wait 1"));
            Assert.Contains("TextBlock \"1\" #FFFF0000", Do("wait 1"));
            Assert.Single(CameraRoll);

            string screen = Do("wait 1");
            // Regex.Match finds the first Tag on the screen, so the new picture being the one
            // shown first in the history strip is what this checks.
            string second = Assert.Single(CameraRoll.Except(new[] { first }));
            Assert.Equal(second, Regex.Match(screen, @"Tag (\S+)").Groups[1].Value);
            Assert.DoesNotContain("#FFFF0000", screen);
            Assert.Equal(new[] { "sound 0.10 s", "sound 0.10 s", "sound 0.10 s", "sound 0.10 s", "sound 0.30 s" }, output);
        }

        [Fact]
        public void Half_press_stops_the_count_and_focuses_without_a_picture()
        {
            Start();

            string screen = Do("shutter", "wait 2", "half", "release");
            Assert.Contains("TextBlock \"Camera focused.\"", screen);
            Assert.DoesNotContain("#FF", screen);
            // Fifteen seconds is well past the remaining delay, so a count that was not really
            // stopped would have saved a picture by now.
            Do("wait 15");
            Assert.Empty(CameraRoll);
        }

        [Fact]
        public void Abort_stops_the_count_without_a_picture()
        {
            Start();

            Assert.DoesNotContain("#FF", Do("shutter", "wait 2", "click btn_abort"));
            Do("wait 15");
            Assert.Empty(CameraRoll);
        }

        [Fact]
        public void Seconds_cycle_and_are_kept_across_a_restart()
        {
            Start();

            // Select is lazy: the seven clicks happen only when Assert.Equal enumerates it, which
            // is still before the second Start.
            var shown = Enumerable.Range(0, 7).Select(_ => Regex.Match(Do("click btn_seconds"), "btn_seconds \"(\\d+)\"").Groups[1].Value);
            Assert.Equal(new[] { "20", "30", "0", "3", "5", "10", "20" }, shown);
            Start();
            Assert.Contains("Button btn_seconds \"20\"", Phone.Screen());
        }

        [Fact]
        public void Flash_cycles_into_the_camera_and_is_kept_across_a_restart()
        {
            Start();

            foreach (string mode in new[] { "On", "Off", "Auto", "On" })
            {
                string screen = Do("click btn_flash");
                Assert.Contains($"Button btn_flash \"{mode}\"", screen);
                // The camera's own line on the screen follows the button, so the mode reached the
                // camera and not only the label.
                Assert.Contains("flash " + mode, screen);
            }
            Start();
            Assert.Contains("Button btn_flash \"On\"", Phone.Screen());
        }

        [Fact]
        public void History_strip_slides_in_and_out_on_a_tap()
        {
            Start();

            Assert.Contains("StackPanel stackPanel TranslateY 110", Phone.Screen());
            // Describe prints nothing when TranslateY is 0, so a line ending right after the name
            // means the strip has slid fully in.
            Assert.Matches("StackPanel stackPanel\r?\n", Do("tap history", "wait 0.3"));
            Assert.Contains("StackPanel stackPanel TranslateY 110", Do("tap history", "wait 0.3"));
        }

        [Fact]
        public void Tapping_a_history_picture_shows_it_and_back_returns_to_the_camera()
        {
            Start();
            Do(SecondsToZero.Append("shutter").ToArray());
            string name = Assert.Single(CameraRoll);
            // Keeps the byte count and word the history thumbnail shows, to find the same picture
            // on the viewer page.
            string picture = Regex.Match(Phone.Screen(), @"Image (\d+ bytes \w+) Tag").Groups[1].Value;

            string screen = Do("tap history", "wait 0.3", "tap " + name);
            Assert.StartsWith("PictureViewPage", screen);
            Assert.Contains("Image image " + picture, screen);

            screen = Do("back");
            Assert.StartsWith("MainPage", screen);
            Assert.Contains("TextBlock \"Camera initialized.\"", screen);

            // With the file behind the history entry deleted, a tap shows an empty image rather
            // than failing.
            File.Delete(Path.Combine(storage, "CameraRoll", name));
            Assert.Contains("Image image 0 bytes", Do("tap " + name));
        }

        [Fact]
        public void Exception_in_a_handler_is_marked_handled_and_the_app_goes_on()
        {
            App app = Start();
            // Dispatcher.Run passes the exception to Application.UnhandledException and rethrows
            // unless Handled is set, so the zero wait returning at all shows the app's handler
            // marked it handled.
            app.RootFrame.Dispatcher.BeginInvoke(() => throw new InvalidOperationException());

            Assert.StartsWith("MainPage", Do("wait 0"));
            Assert.Contains("Button btn_seconds \"20\"", Do("click btn_seconds"));
        }
    }
}
