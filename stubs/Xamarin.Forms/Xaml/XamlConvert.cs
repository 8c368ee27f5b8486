// Stand-in for Xamarin.Forms (not the real library): XAML value conversion by target type and the markup-extension parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal sealed partial class XamlLoader
    {
        /// <summary>
        /// Turns XAML attribute text, or values already built, into the type a property needs.
        /// Strings are converted by target type in FromString; other values go through
        /// Color-to-brush conversion, implicit operators and numeric conversion, in that order.
        /// Markup parses "{Name arg, Key=value}" text, with nested braces and quoting, into a name
        /// and an ordered list of arguments.
        /// </summary>
        internal static object Conv(object v, Type t, XElement el = null, XamlLoader loader = null)
        {
            if (t == null || v == null || t.IsInstanceOfType(v))
                return v;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(v))
                return v;
            if (v is string s)
                return FromString(s, t, el, loader);
            if (v is Color c && t.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(c);
            var op = Implicit(v.GetType(), t);
            if (op != null)
                return op.Invoke(null, new[] { v });
            if (v is IConvertible && (t.IsPrimitive || t == typeof(decimal)))
                return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            return v;
        }

        static MethodInfo Implicit(Type from, Type to) => to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(x => x.Name == "op_Implicit" && to.IsAssignableFrom(x.ReturnType) && x.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        static object FromString(string s, Type t, XElement el, XamlLoader loader)
        {
            var inv = CultureInfo.InvariantCulture;
            var x = s.Trim();
            if (t == typeof(string) || t == typeof(object))
                return s;
            if (t.IsEnum)
                return Enum.Parse(t, x.Replace('|', ','), true);
            if (t == typeof(bool))
                return bool.Parse(x);
            if (t == typeof(double) && !double.TryParse(x, NumberStyles.Float, inv, out _) && Enum.TryParse(x, true, out NamedSize named))
                return Device.GetNamedSize(named, loader?.parents.LastOrDefault()?.GetType() ?? typeof(Label));
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(x, t, inv);
            if (t == typeof(Type))
                return loader.TypeName(x, el);
            if (t == typeof(BindableProperty))
            {
                var owner = Enumerable.Reverse(loader.parents).Select(p => p.GetType().GetProperty("TargetType")?.GetValue(p) as Type).FirstOrDefault(p => p != null)
                    ?? throw new XamlParseException($"Setter Property=\"{x}\" without a TargetType");
                int i = x.IndexOf(':');
                var ns = i < 0 ? el.GetDefaultNamespace().NamespaceName : el.GetNamespaceOfPrefix(x.Substring(0, i))?.NamespaceName;
                return loader.Resolve(owner, ns, x.Substring(i + 1), el).Bp ?? throw new XamlParseException($"{x} is not a bindable property of {owner.Name}");
            }
            if (t == typeof(Color))
                return ToColor(x);
            if (t.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(ToColor(x));
            var n = x.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => double.TryParse(p, NumberStyles.Float, inv, out var d) ? d : double.NaN).ToArray();
            if (t == typeof(Thickness))
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            if (t == typeof(CornerRadius))
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            if (t == typeof(Rectangle))
                return new Rectangle(n[0], n[1], n[2], n[3]);
            if (t == typeof(Point))
                return new Point(n[0], n[1]);
            if (t == typeof(GridLength))
                return ToGridLength(x);
            if (t == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var p in x.Split(','))
                    rows.Add(new RowDefinition { Height = ToGridLength(p.Trim()) });
                return rows;
            }
            if (t == typeof(ColumnDefinitionCollection))
            {
                var columns = new ColumnDefinitionCollection();
                foreach (var p in x.Split(','))
                    columns.Add(new ColumnDefinition { Width = ToGridLength(p.Trim()) });
                return columns;
            }
            // In this stub an absolute URI becomes a URI source only when its scheme starts with
            // "http", and anything else is treated as a file; Xamarin.Forms' ImageSourceConverter
            // treats any absolute URI whose scheme is not "file" as a URI source.
            if (t == typeof(ImageSource))
                return Uri.TryCreate(x, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? ImageSource.FromUri(uri) : ImageSource.FromFile(x);
            if (t == typeof(WebViewSource))
                return new UrlWebViewSource { Url = x };
            if (t == typeof(TimeSpan))
                return TimeSpan.Parse(x, inv);
            if (t == typeof(Uri))
                return new Uri(x, UriKind.RelativeOrAbsolute);
            var st = Static(t, x);
            if (st != null)
                return st;
            var op = Implicit(typeof(string), t);
            if (op != null)
                return op.Invoke(null, new object[] { s });
            throw new XamlParseException($"Cannot convert \"{s}\" to {t.Name}");
        }

        static object Static(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var v = t.GetField(name, flags)?.GetValue(null) ?? t.GetProperty(name, flags)?.GetValue(null);
            return t.IsInstanceOfType(v) ? v : null;
        }

        static Color ToColor(string x) => x.StartsWith("#") ? Color.FromHex(x)
            : Static(typeof(Color), x) is Color c ? c : throw new XamlParseException($"Unknown colour {x}");

        static GridLength ToGridLength(string x) => x.Equals("Auto", StringComparison.OrdinalIgnoreCase) ? GridLength.Auto
            : x.EndsWith("*") ? new GridLength(x.Length == 1 ? 1 : double.Parse(x.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star)
            : new GridLength(double.Parse(x, CultureInfo.InvariantCulture));
    }

    internal sealed class Markup
    {
        public string Name;
        public List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>();

        public static Markup Parse(string s)
        {
            int i = 0;
            return Read(s, ref i);
        }

        static Markup Read(string s, ref int i)
        {
            var m = new Markup();
            int start = ++i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}')
                i++;
            m.Name = s.Substring(start, i - start);
            while (i < s.Length && s[i] != '}')
            {
                if (s[i] == ',' || char.IsWhiteSpace(s[i]))
                {
                    i++;
                    continue;
                }
                string key = null;
                object value = s[i] == '{' ? Read(s, ref i) : (object)Token(s, ref i);
                if (value is string tok && i < s.Length && s[i] == '=')
                {
                    key = tok;
                    i++;
                    while (i < s.Length && char.IsWhiteSpace(s[i]))
                        i++;
                    value = i < s.Length && s[i] == '{' ? Read(s, ref i) : (object)Token(s, ref i);
                }
                m.Args.Add(new KeyValuePair<string, object>(key, value));
            }
            if (i >= s.Length)
                throw new XamlParseException($"Unterminated markup extension {s}");
            i++;
            return m;
        }

        static string Token(string s, ref int i)
        {
            var sb = new StringBuilder();
            char quote = '\0';
            for (; i < s.Length; i++)
            {
                var c = s[i];
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    else
                        sb.Append(c);
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '\\' && i + 1 < s.Length)
                    sb.Append(s[++i]);
                else if (c == ',' || c == '=' || c == '}')
                    break;
                else
                    sb.Append(c);
            }
            return sb.ToString().Trim();
        }
    }
}
