namespace OBBEBEX.One.Geometry
{
    /// <summary>The sizes of a box along X (width), Y (height) and Z (depth).</summary>
    public struct Size3D
    {
        public Size3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }

    /// <summary>
    /// An axis-aligned box from (X, Y, Z) with sizes Width (X), Height (Y) and Depth (Z): Left/Right
    /// bound X, Bottom/Top bound Y, Back/Front bound Z. Empty has negative sizes and holds nothing.
    /// </summary>
    public struct Rect3D
    {
        /// <summary>An empty box.</summary>
        public Rect3D()
        {
            this = Empty;
        }

        public Rect3D(double x, double y, double z, double sizeX, double sizeY, double sizeZ)
        {
            X = x;
            Y = y;
            Z = z;
            SizeX = sizeX;
            SizeY = sizeY;
            SizeZ = sizeZ;
        }

        public Rect3D(Point3D location, Size3D size)
            : this(location.X, location.Y, location.Z, size.X, size.Y, size.Z)
        {
        }

        /// <summary>The box spanned by two corners.</summary>
        public Rect3D(Point3D a, Point3D b)
            : this(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y), Math.Abs(a.Z - b.Z))
        {
        }

        public static Rect3D Empty => new Rect3D(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double SizeX { get; set; }

        public double SizeY { get; set; }

        public double SizeZ { get; set; }

        public double Width => SizeX;

        public double Height => SizeY;

        public double Depth => SizeZ;

        public bool IsEmpty => SizeX < 0 || SizeY < 0 || SizeZ < 0;

        public Point3D Location => new Point3D(X, Y, Z);

        public Size3D Size => new Size3D(SizeX, SizeY, SizeZ);

        public Point3D Min => Location;

        public Point3D P1 => Location;

        public Point3D Max => new Point3D(Right, Top, Front);

        public Point3D Center => new Point3D(X + SizeX / 2, Y + SizeY / 2, Z + SizeZ / 2);

        public double Left => X;

        public double Right => X + SizeX;

        public double Bottom => Y;

        public double Top => Y + SizeY;

        public double Back => Z;

        public double Front => Z + SizeZ;

        public Point3D FrontBottomLeft => new Point3D(Left, Bottom, Front);

        public Point3D FrontBottomRight => new Point3D(Right, Bottom, Front);

        public Point3D FrontTopLeft => new Point3D(Left, Top, Front);

        public Point3D FrontTopRight => new Point3D(Right, Top, Front);

        public Point3D BackBottomLeft => new Point3D(Left, Bottom, Back);

        public Point3D BackBottomRight => new Point3D(Right, Bottom, Back);

        public Point3D BackTopLeft => new Point3D(Left, Top, Back);

        public Point3D BackTopRight => new Point3D(Right, Top, Back);

        public static Rect3D FromPoints(params Point3D[] points)
        {
            var r = Empty;
            foreach (var p in points)
            {
                r.Union(p);
            }

            return r;
        }

        public static Rect3D Union(Rect3D a, Rect3D b)
        {
            a.Join(b);
            return a;
        }

        public static Rect3D Union(Rect3D a, Point3D p) => a.Include(p);

        /// <summary>The smallest box holding all the points (Empty for none).</summary>
        public static Rect3D Union(IEnumerable<Point3D> points) => FromPoints(points.ToArray());

        /// <summary>Grows this box to hold the point.</summary>
        public void Union(Point3D p) => this = Include(p);

        /// <summary>Grows this box to hold the other box.</summary>
        public void Join(Rect3D r)
        {
            if (!r.IsEmpty)
            {
                this = Include(r.Min).Include(r.Max);
            }
        }

        /// <summary>A copy of this box grown to hold the point.</summary>
        public Rect3D Include(Point3D p)
        {
            if (IsEmpty)
            {
                return new Rect3D(p.X, p.Y, p.Z, 0, 0, 0);
            }

            var min = new Point3D(Math.Min(Left, p.X), Math.Min(Bottom, p.Y), Math.Min(Back, p.Z));
            var max = new Point3D(Math.Max(Right, p.X), Math.Max(Top, p.Y), Math.Max(Front, p.Z));
            return new Rect3D(min, max);
        }

        public bool Contains(Point3D p) =>
            !IsEmpty && p.X >= Left && p.X <= Right && p.Y >= Bottom && p.Y <= Top && p.Z >= Back && p.Z <= Front;

        public bool Contains(Rect3D r) => !r.IsEmpty && Contains(r.Min) && Contains(r.Max);

        public bool IntersectsWith(Rect3D r) =>
            !IsEmpty && !r.IsEmpty && r.Left <= Right && r.Right >= Left && r.Bottom <= Top && r.Top >= Bottom && r.Back <= Front && r.Front >= Back;

        /// <summary>The distance from the point to the nearest point of the box (0 inside).</summary>
        public double MinimumDistanceToBounds(double x, double y, double z)
        {
            var dx = Math.Max(Math.Max(Left - x, 0), x - Right);
            var dy = Math.Max(Math.Max(Bottom - y, 0), y - Top);
            var dz = Math.Max(Math.Max(Back - z, 0), z - Front);
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public override string ToString() => IsEmpty ? "Empty" : $"{Location} {SizeX},{SizeY},{SizeZ}";
    }
}
