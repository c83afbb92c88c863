/*
 * Stand-in for Silverlight's System.Windows (System.Windows.dll of the Windows Phone 7.1 SDK): the
 * application object, the element base classes with their data context and bindings, routed event
 * arguments, MessageBox and resource streams. Only the members that src/, its XAML and the host use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);

        /// <summary>Builds the embedded XAML named by the component URI onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) =>
            Xaml.Fill(component, Xaml.Read(component.GetType().Assembly, resourceLocator.OriginalString.Split("component/").Last()), component);

        /// <summary>A content file of the app, or null when there is none.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path)) : null;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e) { ExceptionObject = e; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class RoutedEventArgs : EventArgs { }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Content;
        internal object Root;

        public DependencyObject LoadContent() => (DependencyObject)Xaml.Create(Content, Root);
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText) => WindowsPhone.Phone.Output("MessageBox: " + messageBoxText);
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher => Dispatcher.Current;
    }

    public class UIElement : DependencyObject
    {
        internal UIElement Parent;

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Transform RenderTransform { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap() => Tap?.Invoke(this, new GestureEventArgs());

        internal virtual IEnumerable<UIElement> VisualChildren() => Enumerable.Empty<UIElement>();

        /// <summary>The text the user sees on the element, for a tap.</summary>
        internal virtual string Shows => null;

        /// <summary>What the host's screen command prints after the type and name.</summary>
        internal virtual string Describe() =>
            RenderTransform is CompositeTransform t && t.TranslateY != 0 ? " TranslateY " + t.TranslateY : "";

        /// <summary>Makes this element the parent of child and refreshes the child's bindings.</summary>
        internal T Adopt<T>(T child) where T : class
        {
            if (child is UIElement e)
            {
                e.Parent = this;
                (e as FrameworkElement)?.Refresh();
            }
            return child;
        }
    }

    public class FrameworkElement : UIElement
    {
        readonly List<Xaml.Binding> bindings = new List<Xaml.Binding>();
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        object dataContext;

        public string Name { get; set; }
        public object Tag { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        /// <summary>Its own, else inherited from the parent.</summary>
        public object DataContext
        {
            get => dataContext ?? (Parent as FrameworkElement)?.DataContext;
            set { dataContext = value; Refresh(); }
        }

        public object FindName(string name) => Names.TryGetValue(name, out object o) ? o : null;

        internal void Bind(Xaml.Binding binding)
        {
            bindings.Add(binding);
            binding.Attach();
        }

        /// <summary>Re-reads every binding below this element after its data context changed.</summary>
        internal void Refresh()
        {
            foreach (Xaml.Binding b in bindings) b.Attach();
            foreach (UIElement child in VisualChildren()) (child as FrameworkElement)?.Refresh();
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item) => base.InsertItem(index, owner.Adopt(item));
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Ink
{
    /// <summary>Only named in a using of App.xaml.cs.</summary>
    public class Stroke { }
}
