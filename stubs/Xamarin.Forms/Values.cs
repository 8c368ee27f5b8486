// Stand-in for Xamarin.Forms (not the real library): value types (Color, Thickness, GridLength, LayoutOptions...) and enums.
using System;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Value types and enums that imitate Xamarin.Forms layout and styling values. Color keeps
    /// clamped 0–1 components plus a flag that marks an unset default, and its named colors are
    /// built through FromHex.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        readonly bool _set;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _set = true;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        public Color(double value) : this(value, value, value, 1)
        {
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !_set;
        /// <summary>
        /// Here Default has R, G, B and A of 0 with IsDefault true; in Xamarin.Forms, Color.Default
        /// reports -1 for each component.
        /// </summary>
        public static Color Default => default(Color);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));

        public static Color FromHex(string hex)
        {
            hex = (hex ?? "").Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length != 6 && hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                return Default;
            }
            return FromUint(hex.Length == 6 ? 0xff000000 | v : v);
        }

        public string ToHex() => "#" + ((int)Math.Round(A * 255)).ToString("X2") + ((int)Math.Round(R * 255)).ToString("X2") + ((int)Math.Round(G * 255)).ToString("X2") + ((int)Math.Round(B * 255)).ToString("X2");

        public bool Equals(Color o) => _set == o._set && R == o.R && G == o.G && B == o.B && A == o.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A, _set).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// This stub returns the #AARRGGBB hex or Default, whereas Xamarin.Forms Color.ToString
        /// gives a bracketed list of A, R, G, B, hue, saturation and luminosity.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : ToHex();

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color Yellow = FromHex("#FFFF00");
        public static readonly Color Orange = FromHex("#FFA500");
        public static readonly Color Purple = FromHex("#800080");
        public static readonly Color Pink = FromHex("#FFC0CB");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color Brown = FromHex("#A52A2A");
        public static readonly Color Cyan = FromHex("#00FFFF");
        public static readonly Color Lime = FromHex("#00FF00");
        public static readonly Color Teal = FromHex("#008080");
        public static readonly Color LightGreen = FromHex("#90EE90");
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public struct CornerRadius : IEquatable<CornerRadius>
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius)
        {
        }

        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        {
            TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight;
        }

        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
        public bool Equals(CornerRadius o) => TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
        public override bool Equals(object obj) => obj is CornerRadius c && Equals(c);
        public override int GetHashCode() => (TopLeft, TopRight, BottomLeft, BottomRight).GetHashCode();
        public static bool operator ==(CornerRadius a, CornerRadius b) => a.Equals(b);
        public static bool operator !=(CornerRadius a, CornerRadius b) => !a.Equals(b);
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength : IEquatable<GridLength>
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        /// <summary>
        /// No argument check here; Xamarin.Forms throws ArgumentException for a negative or NaN
        /// value.
        /// </summary>
        public GridLength(double value, GridUnitType type)
        {
            Value = value; GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
        public override string ToString() => $"{Value}.{GridUnitType}";
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment; Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => (Alignment, Expands).GetHashCode();
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x; Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => $"{X},{Y}";
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width; Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public Rectangle(Point loc, Size sz) : this(loc.X, loc.Y, sz.Width, sz.Height)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public override string ToString() => $"{X},{Y},{Width},{Height}";
    }

    public class Keyboard
    {
        readonly string _name;

        Keyboard(string name)
        {
            _name = name;
        }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public override string ToString() => _name;
    }

    public enum NamedSize
    {
        Default,
        Micro,
        Small,
        Medium,
        Large,
        Body,
        Header,
        Title,
        Subtitle,
        Caption
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    [Flags]
    public enum TextDecorations
    {
        None = 0,
        Underline = 1,
        Strikethrough = 2
    }

    public enum TextTransform
    {
        None,
        Default,
        Lowercase,
        Uppercase
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    /// <summary>
    /// Only WordWrap and TailTruncation exist here, as 0 and 1; Xamarin.Forms starts this enum with
    /// NoWrap and has more members, so the numeric values differ.
    /// </summary>
    public enum LineBreakMode
    {
        WordWrap,
        TailTruncation
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal,
        Both
    }

    /// <summary>
    /// Always is missing here, so Never is 1, while in Xamarin.Forms it is 2.
    /// </summary>
    public enum ScrollBarVisibility
    {
        Default,
        Never
    }

    /// <summary>
    /// Xamarin.Forms puts MakeVisible first, so Start, Center and End are one lower here than
    /// there.
    /// </summary>
    public enum ScrollToPosition
    {
        Start,
        Center,
        End
    }

    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum ItemsLayoutOrientation
    {
        Vertical,
        Horizontal
    }

    public enum SwipeMode
    {
        Reveal,
        Execute
    }

    /// <summary>
    /// Xamarin.Forms starts with Unsupported, so Phone is 0 here but 1 there.
    /// </summary>
    public enum TargetIdiom
    {
        Phone,
        Tablet
    }

    public enum OSAppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary,
        Secondary
    }

    /// <summary>
    /// Collapsible is missing here, so Expanded is 1 rather than the Xamarin.Forms value of 2.
    /// </summary>
    public enum SearchBoxVisibility
    {
        Hidden,
        Expanded
    }

    public enum FlexWrap
    {
        NoWrap,
        Wrap
    }

    public enum FlexPosition
    {
        Relative,
        Absolute
    }

    /// <summary>
    /// Only None and All are declared here; Xamarin.Forms also has the per-axis proportional flags
    /// and their combinations.
    /// </summary>
    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        All = 15
    }
}
