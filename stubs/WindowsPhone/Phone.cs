/*
 * Not part of any SDK: the phone's own part, for stubs/PhoneHost and the tests. It starts the app as
 * the phone does (creates the App, raises Launching, navigates the frame to the manifest's start
 * page), passes on the user's keys, clicks and taps, moves the dispatcher's clock, prints the shown
 * page and raises Closing. Output receives what the phone shows besides the page: sounds, message
 * boxes, page changes, Launching and Closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public static class Phone
    {
        static PhoneApplicationFrame frame;

        public static Action<string> Output = _ => { };

        /// <summary>The phone's storage folder: PHONE_STORAGE, else one folder under the temp folder.</summary>
        internal static string Storage => Directory.CreateDirectory(
            Environment.GetEnvironmentVariable("PHONE_STORAGE") ?? Path.Combine(Path.GetTempPath(), "phone-storage")).FullName;

        /// <summary>Reads the rest of the stream from where it stands, as the phone's readers do.</summary>
        internal static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        static PhoneApplicationPage Page => frame.Content as PhoneApplicationPage;

        /// <summary>Starts the app in the given assembly as a new process of it does.</summary>
        public static Application Launch(Assembly app)
        {
            Dispatcher.Clear();
            CameraButtons.Clear();
            System.IO.IsolatedStorage.IsolatedStorageSettings.Forget();
            var application = (Application)Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
            frame = PhoneApplicationFrame.Created;
            string start = XElement.Load(app.GetManifestResourceStream("Properties/WMAppManifest.xml"))
                .Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Dispatcher.Run(PhoneApplicationService.Current.RaiseLaunching);
            Dispatcher.Run(() => frame.Navigate(new Uri("/" + start, UriKind.Relative)));
            Advance(TimeSpan.Zero);
            return application;
        }

        public static void Advance(TimeSpan time) => Dispatcher.Advance(time);

        public static void Close() => Dispatcher.Run(PhoneApplicationService.Current.RaiseClosing);

        /// <summary>
        /// One user action: shutter, half, release, click NAME, tap TEXT, back or screen. Returns false
        /// when the app has closed (back on the first page).
        /// </summary>
        public static bool Do(string command)
        {
            string[] words = command.Split(' ', 2);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "shutter": Dispatcher.Run(CameraButtons.Press); break;
                case "half": Dispatcher.Run(CameraButtons.HalfPress); break;
                case "release": Dispatcher.Run(CameraButtons.Release); break;
                case "click":
                    if (Page.FindName(argument) is Button button) Dispatcher.Run(button.RaiseClick);
                    else Output("no button " + argument);
                    break;
                case "tap":
                    UIElement element = Shown(Page).Select(s => s.Element).FirstOrDefault(e => e.Shows == argument);
                    if (element == null) Output("nothing shows " + argument);
                    for (; element != null; element = element.Parent) Dispatcher.Run(element.RaiseTap);
                    break;
                case "back":
                    if (!frame.CanGoBack)
                    {
                        Close();
                        return false;
                    }
                    Dispatcher.Run(frame.GoBack);
                    break;
                case "screen": Output(Screen()); break;
                default: Output("unknown command " + command); break;
            }
            Advance(TimeSpan.Zero);
            return true;
        }

        /// <summary>The shown page, a line per shown element, indented by its depth.</summary>
        public static string Screen() => Application.Current.RootVisual == null ? "(splash screen)" : string.Join("\n",
            Shown(Page).Select(s => new string(' ', s.Depth * 2) + s.Element.GetType().Name
                + (s.Element is FrameworkElement { Name: not null } f ? " " + f.Name : "") + s.Element.Describe()));

        /// <summary>The element and each of its children, down the tree, that is not collapsed.</summary>
        static IEnumerable<(UIElement Element, int Depth)> Shown(UIElement e, int depth = 0) =>
            new[] { (e, depth) }.Concat(e.VisualChildren().Where(c => c.Visibility == Visibility.Visible).SelectMany(c => Shown(c, depth + 1)));
    }
}
