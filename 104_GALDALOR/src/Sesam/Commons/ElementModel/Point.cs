namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>A point of a beam section's outline (Y and Z in the section plane; missing own class, written from its callers).</summary>
    public class Point
    {
        public Point()
        {
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
