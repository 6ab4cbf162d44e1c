using GisColor = OBBEBEX.One.Graphics.Color;
using GisColors = OBBEBEX.One.Graphics.Colors;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
  /// <summary>
  /// Color definition
  /// </summary>
  public class Color
  {
    /// <summary>
    /// Alpha channel
    /// </summary>
    [XmlIgnore]
    public byte A { get; set; }

    /// <summary>
    /// Red channel
    /// </summary>
    [XmlIgnore]
    public byte R { get; set; }

    /// <summary>
    /// Green channel
    /// </summary>
    [XmlIgnore]
    public byte G { get; set; }

    /// <summary>
    /// Blue channel
    /// </summary>
    [XmlIgnore]
    public byte B { get; set; }

    /// <summary>
    /// Converts from a 'GisColor'
    /// </summary>
    /// <param name="c">GIS color</param>
    public static implicit operator Color(GisColor c)
    {
      // The channels are copied one by one into a new instance.
      return new Color { A = c.A, R = c.R, G = c.G, B = c.B };
    }

    /// <summary>
    /// Converts to a 'GisColor'
    /// </summary>
    /// <param name="c">Concept colors</param>
    public static implicit operator GisColor(Color c)
    {
      if(c == null)
      {
        // A null Color becomes GisColors.Undefined instead of throwing.
        return GisColors.Undefined;
      }
      return GisColor.FromArgb(c.A, c.R, c.G, c.B);
    }

    /// <summary>
    /// Converts from alpha, RGB integer channels
    /// </summary>
    public static Color FromArgb(int a, int r, int g, int b)
    {
      // The int overload goes through GisColor, so range handling for channels outside 0 to 255 is
      // left to GisColor.FromArgb.
      return (Color)GisColor.FromArgb(a, r, g, b);
    }

    /// <summary>
    /// Converts from alpha, RGB byte channels
    /// </summary>
    public static Color FromArgb(byte a, byte r, byte g, byte b)
    {
      return new Color { A = a, R = r, G = g, B = b };
    }

    /// <summary>
    /// Parses a string in hex format, e.g. #FFFFFF
    /// </summary>
    public static Color Parse(string value)
    {
      return (Color)GisColor.Parse(value);
    }

    /// <summary>
    /// Returns a hex string representing this color, e.g. #FFFFFF
    /// </summary>
    public string ToHexString()
    {
      return ((GisColor)this).ToHexString();
    }

    /// <summary>
    /// The hash code of the object is a 32-bit signed integer.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Hash of 17 with multiplier 23 over A, R, G, B; unchecked lets the multiplications wrap.
      uint hash = 17;
      unchecked
      {
        hash = hash * 23 + (uint)A.GetHashCode();
        hash = hash * 23 + (uint)R.GetHashCode();
        hash = hash * 23 + (uint)G.GetHashCode();
        hash = hash * 23 + (uint)B.GetHashCode();
      }
      return (int)hash;
    }

    public override bool Equals(object other)
    {
      if(other is null)
      {
        return false;
      }
      // Equality compares the four channels, and only another Color can be equal.
      return other is Color c && A == c.A && R == c.R && G == c.G && B == c.B;
    }

    /// <summary>
    /// String representation of the color RGBA value.
    /// </summary>
    [XmlText]
    public string XmlValue
    {
      // Only this text is written to XML, because the separate channel properties are marked
      // XmlIgnore.
      get { return ((GisColor)this).ToString(); }
      set
      {
        // All four channels are set from a single parse, so a value that fails to parse leaves the
        // colour unchanged.
        var color = GisColor.Parse(value);

        A = color.A;
        R = color.R;
        G = color.G;
        B = color.B;
      }
    }
  }
}
