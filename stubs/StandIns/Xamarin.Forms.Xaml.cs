// Stand-in for Xamarin.Forms' XAML loader and bindings: loads a page's XAML into the page at run time and
// keeps each {Binding} in step with its source, following PropertyChanged at every step of its path.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public class Binding
    {
        public string Path { get; set; } = ".";
        public string StringFormat { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    sealed class BindingExpression(BindableObject target, PropertyInfo property, Binding binding)
    {
        readonly string[] path = binding.Path == "." ? [] : binding.Path.Split('.');
        readonly List<INotifyPropertyChanged> watched = new();
        object context;
        bool applying;

        public void Apply(object context)
        {
            foreach (var source in watched) source.PropertyChanged -= SourceChanged;
            watched.Clear();
            this.context = context;
            if (context == null) return;
            var value = context;
            foreach (var name in path)
            {
                if (value is INotifyPropertyChanged source)
                {
                    source.PropertyChanged += SourceChanged;
                    watched.Add(source);
                }
                value = value?.GetType().GetProperty(name)?.GetValue(value);
            }
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (binding.StringFormat != null) value = string.Format(binding.StringFormat, value);
            applying = true;
            try { property.SetValue(target, Xaml.XamlLoader.ConvertTo(value, property.PropertyType)); }
            finally { applying = false; }
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || path.Contains(e.PropertyName)) Apply(context);
        }

        /// <summary>
        /// This stub writes back without calling the converter's ConvertBack and whatever the
        /// binding mode. The library runs ConvertBack on the way to the source and writes back only
        /// for two-way or one-way-to-source bindings.
        /// </summary>
        public void UpdateSource(object value)
        {
            if (applying || context == null || path.Length == 0) return;
            var source = path[..^1].Aggregate(context, (o, name) => o?.GetType().GetProperty(name)?.GetValue(o));
            var sourceProperty = source?.GetType().GetProperty(path[^1]);
            sourceProperty?.SetValue(source, Xaml.XamlLoader.ConvertTo(value, sourceProperty.PropertyType));
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view).Fill(view, XDocument.Parse(xaml).Root);
            return view;
        }
    }

    sealed class XamlLoader(object root)
    {
        const string Forms = "http://xamarin.com/schemas/2014/forms";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly object Unset = new();
        /// <summary>
        /// These named sizes are fixed values here. The library asks the platform for them, so real
        /// sizes differ by device and element type.
        /// </summary>
        static readonly Dictionary<string, double> NamedSizes = new() { ["Micro"] = 10, ["Small"] = 14, ["Medium"] = 17, ["Large"] = 22 };

        public void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name") root.GetType().GetField(attribute.Value, Members)?.SetValue(root, target);
                }
                else if (name.Contains('.')) ((BindableObject)target).Attached[name] = attribute.Value;
                else if (target.GetType().GetEvent(name) is { } handler)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, root.GetType().GetMethod(attribute.Value, Members)));
                else Set(target, name, attribute.Value.StartsWith('{') ? Markup(attribute.Value, element) : attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0)
                    foreach (var item in child.Elements()) Set(target, child.Name.LocalName[(dot + 1)..], Create(item));
                else if (target is ResourceDictionary resources) resources.Add((string)child.Attribute(X + "Key"), Create(child));
                else Set(target, target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name, Create(child));
            }
        }

        object Create(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "OnPlatform":
                    var android = element.Attribute("Android");
                    return android == null ? Unset : ConvertTo(android.Value, Resolve((string)element.Attribute(X + "TypeArguments"), element));
                case "DataTemplate":
                    var content = element.Elements().Single();
                    return new DataTemplate(() => Create(content));
            }
            var target = Activator.CreateInstance(Resolve(element.Name));
            Fill(target, element);
            return target;
        }

        static void Set(object target, string name, object value)
        {
            if (value == Unset) return;
            var property = target.GetType().GetProperty(name);
            if (value is Binding binding && property.PropertyType != typeof(Binding)) ((BindableObject)target).SetBinding(property, binding);
            else if (property.GetValue(target) is System.Collections.IList list && value is not System.Collections.IList) list.Add(value);
            else property.SetValue(target, ConvertTo(value, property.PropertyType));
        }

        // A markup extension: {Binding path, Name=value, ...}, {StaticResource key} or {x:Static prefix:Type.Member}.
        object Markup(string text, XElement element)
        {
            var body = text[1..^1].Trim();
            var space = body.IndexOf(' ');
            var args = space < 0 ? [] : Split(body[(space + 1)..]);
            switch (space < 0 ? body : body[..space])
            {
                case "Binding":
                    var binding = new Binding();
                    foreach (var arg in args)
                    {
                        var eq = arg.IndexOf('=');
                        if (eq < 0) binding.Path = arg;
                        else typeof(Binding).GetProperty(arg[..eq].Trim()).SetValue(binding, Value(arg[(eq + 1)..].Trim(), element));
                    }
                    return binding;
                case "StaticResource":
                    // This stub looks only in the root page's Resources, so a missing key fails
                    // with a dictionary lookup error. The library also searches parent elements
                    // and the application's resources.
                    return ((VisualElement)root).Resources[args[0]];
                case "x:Static":
                    var dot = args[0].LastIndexOf('.');
                    var member = Resolve(args[0][..dot], element).GetMember(args[0][(dot + 1)..])[0];
                    return member is PropertyInfo property ? property.GetValue(null) : ((FieldInfo)member).GetValue(null);
            }
            throw new NotSupportedException(text);
        }

        object Value(string text, XElement element) => text.StartsWith('{') ? Markup(text, element) : text.Trim('\'');

        static string[] Split(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '\'': quoted = !quoted; break;
                    case '{' when !quoted: depth++; break;
                    case '}' when !quoted: depth--; break;
                    case ',' when !quoted && depth == 0:
                        parts.Add(text[start..i].Trim());
                        start = i + 1;
                        break;
                }
            }
            parts.Add(text[start..].Trim());
            return parts.ToArray();
        }

        static Type Resolve(XName name)
        {
            if (name.Namespace == X) return Type.GetType("System." + name.LocalName);
            var ns = name.NamespaceName == Forms ? "Xamarin.Forms" : name.NamespaceName.Split(';')[0]["clr-namespace:".Length..];
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)).First(t => t != null);
        }

        static Type Resolve(string qualified, XElement element)
        {
            var parts = qualified.Split(':');
            return Resolve(parts.Length == 1 ? element.GetDefaultNamespace() + qualified : element.GetNamespaceOfPrefix(parts[0]) + parts[1]);
        }

        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        // A value as the target property's type: text as XAML writes it (numbers, named font sizes, colours,
        // thickness, grid lengths, enums), other values through their own conversions.
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            if (value is not string text) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(double)) return NamedSizes.TryGetValue(text, out var size) ? size : Number(text);
            // Here a colour name resolves only against the few static properties on this stub's
            // Color, so a name such as Red fails. The library's converter accepts the full set of
            // named colours.
            if (type == typeof(Color)) return text.StartsWith('#') ? Color.FromHex(text) : typeof(Color).GetProperty(text).GetValue(null);
            if (type == typeof(GridLength))
                return text == "Auto" ? new GridLength(1, GridUnitType.Auto)
                    : text.EndsWith('*') ? new GridLength(text == "*" ? 1 : Number(text[..^1]), GridUnitType.Star)
                    : new GridLength(Number(text), GridUnitType.Absolute);
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(Number).ToArray();
                return n.Length == 1 ? new Thickness(n[0], n[0], n[0], n[0])
                    : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1])
                    : new Thickness(n[0], n[1], n[2], n[3]);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
