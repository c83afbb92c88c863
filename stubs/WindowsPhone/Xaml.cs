/*
 * Stand-in for Silverlight's XAML parser: builds an embedded .xaml onto an object. It handles x:Name
 * (FindName and the key of a resource), event attributes wired to the root object's handler, {Binding
 * Path}, {StaticResource} (a missing one is passed over), property elements, content children,
 * resources and data templates. Attributes that no stand-in member needs are passed over.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Types are found by their local name among the exported types of this assembly, whatever the
    /// element's XML namespace, unlike Silverlight, which resolves the prefix through its namespace
    /// mapping.
    /// </summary>
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static XElement Read(Assembly assembly, string path)
        {
            using var stream = assembly.GetManifestResourceStream(path.TrimStart('/'));
            return stream == null ? null : XElement.Load(stream);
        }

        internal static object Create(XElement element, object root)
        {
            if (element.Name.LocalName == nameof(DataTemplate))
                return new DataTemplate { Content = element.Elements().First(), Root = root };
            Type type = typeof(Xaml).Assembly.GetExportedTypes().FirstOrDefault(t => t.Name == element.Name.LocalName)
                ?? throw new InvalidOperationException("XAML: no type " + element.Name.LocalName);
            object o = Activator.CreateInstance(type);
            if (o is Storyboard s) s.Scope = root as FrameworkElement;
            Fill(o, element, root);
            return o;
        }

        /// <summary>Sets o's attributes and children from element; root holds the names and handlers.</summary>
        internal static void Fill(object o, XElement element, object root)
        {
            Type type = o.GetType();
            foreach (XAttribute a in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
            {
                if (a.Name == X + "Name")
                {
                    if (o is FrameworkElement named) named.Name = a.Value;
                    if (root is FrameworkElement scope) scope.Names[a.Value] = o;
                    continue;
                }
                // An attached property such as Grid.Row is cut to its last part and looked up on
                // the element's own type, unlike Silverlight, which sets it through the owning
                // type's static setter.
                string name = a.Name.LocalName.Split('.').Last();
                EventInfo e = type.GetEvent(name);
                PropertyInfo p = type.GetProperty(name);
                if (e != null)
                    e.AddEventHandler(o, Delegate.CreateDelegate(e.EventHandlerType, root,
                        root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                else if (p == null)
                    continue;
                else if (a.Value.StartsWith("{Binding"))
                    ((FrameworkElement)o).Bind(new Binding((FrameworkElement)o, p, a.Value.Trim('{', '}').Substring(7).Trim().Replace("Path=", "")));
                else if (a.Value.StartsWith("{StaticResource"))
                {
                    string key = a.Value.Trim('{', '}').Substring(14).Trim();
                    if ((root as FrameworkElement)?.Resources.TryGetValue(key, out object value) == true
                        || Application.Current?.Resources.TryGetValue(key, out value) == true)
                        p.SetValue(o, value);
                }
                else
                    p.SetValue(o, Convert(a.Value, p.PropertyType));
            }
            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                {
                    // The content property is guessed from the names Children, Child and Content
                    // in that order, unlike Silverlight, which reads the type's
                    // ContentPropertyAttribute.
                    PropertyInfo content = type.GetProperty("Children") ?? type.GetProperty("Child") ?? type.GetProperty("Content");
                    Put(o, content, Create(child, root), null);
                    continue;
                }
                PropertyInfo p = type.GetProperty(parts[1]);
                if (p != null)
                    foreach (XElement value in child.Elements())
                        Put(o, p, Create(value, root), (string)value.Attribute(X + "Name") ?? (string)value.Attribute(X + "Key"));
            }
        }

        static void Put(object o, PropertyInfo p, object value, string key)
        {
            object current = p.GetValue(o);
            if (current is IDictionary dictionary) dictionary[key] = value;
            else if (current is IList list && !p.CanWrite) list.Add(value);
            else p.SetValue(o, value);
        }

        static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(object)) return text;
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>One-way {Binding Path} from the target's data context, kept current through INotifyPropertyChanged.</summary>
        internal sealed class Binding
        {
            readonly FrameworkElement target;
            readonly PropertyInfo property;
            readonly string path;
            INotifyPropertyChanged source;

            internal Binding(FrameworkElement target, PropertyInfo property, string path)
            {
                this.target = target;
                this.property = property;
                this.path = path;
            }

            internal void Attach()
            {
                if (source != null) source.PropertyChanged -= Changed;
                object context = target.DataContext;
                source = context as INotifyPropertyChanged;
                if (source != null) source.PropertyChanged += Changed;
                Update(context);
            }

            void Changed(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == path) Update(sender);
            }

            void Update(object context)
            {
                PropertyInfo p = context?.GetType().GetProperty(path);
                if (p != null) property.SetValue(target, p.GetValue(context));
            }
        }
    }
}
