/*
 * Stand-in for Microsoft.Phone.dll of the Windows Phone 7.1 SDK: the page and the frame that navigates
 * between the app's .xaml pages (System.Windows.Navigation), and the PhoneApplicationService whose
 * Launching and Closing the phone raises (Microsoft.Phone.Shell).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        internal Uri Uri;

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        /// <summary>The frame the phone navigates to the start page: the last one the app created.</summary>
        internal static PhoneApplicationFrame Created;
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame() { Created = this; }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack => backStack.Count > 0;

        /// <summary>Creates the x:Class of the .xaml that uri's path names and shows it; a path with no page fails.</summary>
        public bool Navigate(Uri source)
        {
            // In this stub, Navigate creates and shows the page before it returns, while
            // Silverlight's frame navigates asynchronously and returns first.
            string[] parts = source.OriginalString.Split('?');
            XElement xaml = Xaml.Read(Application.Current.GetType().Assembly, parts[0]);
            if (xaml == null)
            {
                WindowsPhone.Phone.Output("navigation failed: " + source);
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs { Uri = source });
                return false;
            }
            Type type = Application.Current.GetType().Assembly.GetType((string)xaml.Attribute(Xaml.X + "Class"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.Uri = source;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parts.Skip(1).SelectMany(q => q.Split('&')).Select(p => p.Split('=', 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : ""));
            if (Content is PhoneApplicationPage current) backStack.Push(current);
            Show(page);
            return true;
        }

        /// <summary>Returns to the previous page instance, which is navigated to again.</summary>
        public void GoBack() => Show(backStack.Pop());

        void Show(PhoneApplicationPage page)
        {
            Content = page;
            WindowsPhone.Phone.Output("navigated to " + page.Uri);
            var e = new NavigationEventArgs { Uri = page.Uri, Content = page };
            page.OnNavigatedTo(e);
            Navigated?.Invoke(this, e);
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public bool Navigate(Uri source) => frame.Navigate(source);
    }

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public object Content { get; internal set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        /// <summary>
        /// Setting this has no effect in this stub; on the phone, Disabled keeps the screen from
        /// locking while the user is idle.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        /// <summary>
        /// This stub never raises Activated or Deactivated, unlike the real service, which raises
        /// them when the app returns from or leaves for the background.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching()
        {
            WindowsPhone.Phone.Output("Launching");
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            WindowsPhone.Phone.Output("Closing");
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}
