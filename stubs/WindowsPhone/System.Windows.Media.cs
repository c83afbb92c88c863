/*
 * Stand-in for Silverlight's System.Windows.Media, .Media.Imaging and .Media.Animation: brushes and
 * colours, the viewfinder's VideoBrush, a BitmapImage that keeps the bytes it was given, transforms,
 * and a Storyboard that brings each DoubleAnimation's target to its To value after its Duration.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
    }

    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    /// <summary>Shows the camera given by Microsoft.Devices' SetSource.</summary>
    public class VideoBrush : Brush
    {
        internal Microsoft.Devices.PhotoCamera Camera;
    }

    public class ImageSource : DependencyObject { }

    public class Transform : DependencyObject { }

    public class CompositeTransform : Transform
    {
        public double TranslateY { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation }

    public class BitmapImage : ImageSource
    {
        internal byte[] Bytes = Array.Empty<byte>();

        public BitmapCreateOptions CreateOptions { get; set; }

        public void SetSource(Stream streamSource) => Bytes = WindowsPhone.Phone.ReadAll(streamSource);
    }
}

namespace System.Windows.Media.Animation
{
    public class DoubleAnimation
    {
        public string TargetName { get; set; }
        public string TargetProperty { get; set; }
        public double? From { get; set; }
        public double? To { get; set; }
        public TimeSpan Duration { get; set; }

        /// <summary>Sets the property that TargetProperty names, such as (UIElement.RenderTransform).(CompositeTransform.TranslateY).</summary>
        internal void Set(FrameworkElement scope, double? value)
        {
            if (value == null) return;
            object o = scope.FindName(TargetName);
            string[] path = TargetProperty.Split(").(").Select(s => s.Trim('(', ')').Split('.').Last()).ToArray();
            foreach (string step in path.SkipLast(1)) o = o.GetType().GetProperty(step).GetValue(o);
            o.GetType().GetProperty(path.Last()).SetValue(o, value.Value);
        }
    }

    public class Storyboard
    {
        internal FrameworkElement Scope;

        public List<DoubleAnimation> Children { get; } = new List<DoubleAnimation>();

        public event EventHandler Completed;

        public void Begin()
        {
            foreach (DoubleAnimation a in Children) a.Set(Scope, a.From);
            // This stub sets no values in between: To is set once, after the longest Duration,
            // while Silverlight animates each value over its Duration; with no children, Max
            // throws, while Silverlight's storyboard simply completes.
            Threading.Dispatcher.Post(Children.Max(a => a.Duration), () =>
            {
                foreach (DoubleAnimation a in Children) a.Set(Scope, a.To);
                Completed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
