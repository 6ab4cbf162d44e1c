using System;
using System.Globalization;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class Vector : IFormattable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Vector"/> class.
    /// </summary>
    public Vector()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Vector"/> class.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    public Vector(double x, double y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Gets or sets the x.
    /// </summary>
    /// <value>The x.</value>
    [XmlIgnore]
    public double X { get; set; }

    /// <summary>
    /// Gets or sets the y.
    /// </summary>
    /// <value>The y.</value>
    [XmlIgnore]
    public double Y { get; set; }

    /// <summary>
    /// X and Y are ignored by XmlSerializer; the vector travels as this one text value.
    /// </summary>
    [XmlText]
    public string XmlValue
    {
        get
        {
            // Round-trip "R" with the invariant culture keeps the doubles exact and
            // locale-independent.
            return ToString("R", CultureInfo.InvariantCulture);
        }
        set
        {
            // Parse errors propagate, and X and Y are unchanged if parsing throws.
            var vector = OBBEBEX.One.Geometry.Vector.Parse(value, CultureInfo.InvariantCulture);
            X = vector.X;
            Y = vector.Y;
        }
    }

    /// <summary>
    /// Performs an implicit conversion from <see cref="OBBEBEX.One.Geometry.Vector"/> to <see cref="Vector"/>.
    /// </summary>
    /// <param name="v">The v.</param>
    /// <returns>The result of the conversion.</returns>
    public static implicit operator Vector(OBBEBEX.One.Geometry.Vector v)
    {
        return new Vector { X = v.X, Y = v.Y };
    }

    /// <summary>
    /// Performs an implicit conversion from <see cref="Vector"/> to <see cref="OBBEBEX.One.Geometry.Vector"/>.
    /// </summary>
    /// <param name="v">The v.</param>
    /// <returns>The result of the conversion.</returns>
    public static implicit operator OBBEBEX.One.Geometry.Vector(Vector v)
    {
        // A null Vector throws NullReferenceException here.
        return new OBBEBEX.One.Geometry.Vector(v.X, v.Y);
    }

    /// <summary>
    /// Parsing builds the geometry vector and copies it through the implicit conversion.
    /// </summary>
    public static Vector Parse(string source, IFormatProvider provider) => OBBEBEX.One.Geometry.Vector.Parse(source, provider);
   
    public string ToString(IFormatProvider provider) => ((OBBEBEX.One.Geometry.Vector)this).ToString(provider);
   
    public string ToString(string format, IFormatProvider formatProvider) => ((OBBEBEX.One.Geometry.Vector)this).ToString(format, formatProvider); 
}
