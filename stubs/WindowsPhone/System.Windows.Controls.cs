/*
 * Stand-in for Silverlight's System.Windows.Controls and System.Windows.Shapes: the panels, text,
 * image, button, scroll viewer and items control of the app's XAML. Each element knows its children
 * and what the host's screen command prints of it; nothing is laid out or drawn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }

        internal override IEnumerable<UIElement> VisualChildren() => Children;
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class Border : FrameworkElement
    {
        UIElement child;

        public UIElement Child { get => child; set => child = Adopt(value); }

        internal override IEnumerable<UIElement> VisualChildren() => new[] { child }.Where(c => c != null);
    }

    public class ContentControl : FrameworkElement
    {
        object content;

        public object Content { get => content; set => content = Adopt(value); }

        internal override IEnumerable<UIElement> VisualChildren() => content is UIElement e ? new[] { e } : Enumerable.Empty<UIElement>();

        internal override string Shows => content is UIElement ? null : content?.ToString();

        internal override string Describe() => (Shows == null ? "" : $" \"{Shows}\"") + base.Describe();
    }

    public class ScrollViewer : ContentControl { }

    public class Button : ContentControl
    {
        public bool IsEnabled { get; set; } = true;

        public event EventHandler<RoutedEventArgs> Click;

        /// <summary>A click reaches the handler only while the button is enabled.</summary>
        internal void RaiseClick()
        {
            if (IsEnabled) Click?.Invoke(this, new RoutedEventArgs());
        }

        internal override string Describe() => base.Describe() + (IsEnabled ? "" : " disabled");
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text starts as null in this stub, while Silverlight's TextBlock starts with an empty
        /// string.
        /// </summary>
        public string Text { get; set; }
        public Brush Foreground { get; set; }

        internal override string Shows => Text;

        internal override string Describe() =>
            $" \"{Text}\"" + (Foreground is SolidColorBrush b ? " " + b.Color : "") + base.Describe();
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        internal override string Shows => Tag?.ToString();

        internal override string Describe() =>
            (Source is BitmapImage b ? $" {b.Bytes.Length} bytes {Convert.ToHexString(SHA256.HashData(b.Bytes))[..8]}" : "")
            + (Tag == null ? "" : " Tag " + Tag) + base.Describe();
    }

    /// <summary>Builds ItemTemplate once per item of ItemsSource, again whenever the collection changes.</summary>
    public class ItemsControl : FrameworkElement
    {
        IEnumerable itemsSource;
        readonly List<UIElement> items = new List<UIElement>();

        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= Rebuild;
                itemsSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += Rebuild;
                Rebuild(null, null);
            }
        }

        void Rebuild(object sender, NotifyCollectionChangedEventArgs e)
        {
            items.Clear();
            foreach (object item in itemsSource ?? Enumerable.Empty<object>())
            {
                // This stub calls LoadContent even when ItemTemplate is null, so an ItemsSource
                // with items and no template throws here, while Silverlight shows each item's
                // ToString.
                var element = (FrameworkElement)ItemTemplate.LoadContent();
                element.DataContext = item;
                items.Add(Adopt(element));
            }
        }

        internal override IEnumerable<UIElement> VisualChildren() => items;
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }

        internal override string Describe() =>
            (Fill is VideoBrush v && v.Camera != null ? $" viewfinder: camera {v.Camera.CameraType} flash {v.Camera.FlashMode}" : "") + base.Describe();
    }
}
