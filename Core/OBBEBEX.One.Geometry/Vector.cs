namespace OBBEBEX.One.Geometry
{
    /// <summary>A 2D vector.</summary>
    public struct Vector
    {
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>Reads "x,y" (or "x y").</summary>
        public static Vector Parse(string source, IFormatProvider provider)
        {
            // ',', ';' and ' ' all split, and runs of them collapse. Numbers must not contain
            // these characters, so a decimal comma cannot be read.
            var parts = source.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                throw new FormatException("Invalid Vector format: " + source);
            }

            return new Vector(double.Parse(parts[0], NumberStyles.Float, provider), double.Parse(parts[1], NumberStyles.Float, provider));
        }

        /// <summary>
        /// Writes "x,y" with the invariant culture, which Parse reads back with that culture.
        /// </summary>
        public override string ToString() => ToString(null, CultureInfo.InvariantCulture);

        public string ToString(IFormatProvider provider) => ToString(null, provider);

        public string ToString(string format, IFormatProvider provider) =>
            string.Format(provider, "{0},{1}", X.ToString(format, provider), Y.ToString(format, provider));
    }
}
