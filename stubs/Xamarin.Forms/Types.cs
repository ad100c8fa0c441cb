// Stand-in for Xamarin.Forms (core): value types (Color, Thickness, GridLength, LayoutOptions ...) and their converters.
using System;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ColorTypeConverter))]
    public struct Color
    {
        readonly bool _set;
        public Color(double r, double g, double b, double a) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _set = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !_set;

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        /// <summary>
        /// This stub throws on null input, and FormatException on hex it cannot parse; a 5- or
        /// 7-digit string is parsed as it stands. Xamarin.Forms instead returns Color.Default for
        /// null or too-short input.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6) h = "FF" + h;
            uint v = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }
        public string ToHex() => IsDefault ? "Default" : $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
        public override string ToString() => ToHex();
        public override bool Equals(object obj) => obj is Color c && c._set == _set && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _set);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        /// <summary>
        /// Here Default has R, G, B and A all 0 and differs from other colours only by the unset
        /// flag, unlike Xamarin.Forms, whose Default reports -1 for each component.
        /// </summary>
        public static readonly Color Default = default(Color);
        public static readonly Color Accent = FromHex("#FF3498DB");
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color LightGray = FromHex("#D3D3D3");
        public static readonly Color DarkBlue = FromHex("#00008B");
    }

    public sealed class ColorTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only "#" hex, the names of Color's static fields (optionally prefixed "Color.") and
        /// System.Drawing known colour names are accepted in this stub. Xamarin.Forms also parses
        /// rgb(), rgba(), hsl() and hsla() forms.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (value.StartsWith("#")) return Color.FromHex(value);
            var f = typeof(Color).GetField(value.Replace("Color.", ""), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            if (f != null) return f.GetValue(null);
            var dc = System.Drawing.Color.FromName(value);
            if (dc.IsKnownColor) return Color.FromRgba(dc.R, dc.G, dc.B, dc.A);
            throw new FormatException($"Cannot convert \"{value}\" into Color");
        }
    }

    static class Numbers
    {
        internal static double[] Parse(string s) =>
            s.Split(',').Select(p => double.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public sealed class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var n = Numbers.Parse(value);
            // Three numbers fall through to n[3] and throw IndexOutOfRangeException in this stub,
            // unlike Xamarin.Forms, which rejects that count with its own
            // InvalidOperationException.
            return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
        }
    }

    [TypeConverter(typeof(CornerRadiusTypeConverter))]
    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
    }

    public sealed class CornerRadiusTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var n = Numbers.Parse(value);
            return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? $"{Value.ToString(CultureInfo.InvariantCulture)}*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var s = value.Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public sealed class LayoutOptionsConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            typeof(LayoutOptions).GetField(value.Trim().Replace("LayoutOptions.", ""))?.GetValue(null) ?? throw new FormatException($"Cannot convert \"{value}\" into LayoutOptions");
    }
}
