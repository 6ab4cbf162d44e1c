namespace OBBEBEX.One.Geometry
{
    /// <summary>
    /// An affine 3D transformation: the linear part X00..X22 and the translation X03, X13, X23. Points
    /// are column vectors (p' = M p), so in a * b the transformation b acts first.
    /// </summary>
    public class Matrix3D
    {
        public double X00, X01, X02, X03;
        public double X10, X11, X12, X13;
        public double X20, X21, X22, X23;

        /// <summary>The identity.</summary>
        public Matrix3D()
        {
            X00 = X11 = X22 = 1;
        }

        public Matrix3D(Matrix3D m)
            : this(m.X00, m.X01, m.X02, m.X10, m.X11, m.X12, m.X20, m.X21, m.X22, m.X03, m.X13, m.X23)
        {
        }

        /// <summary>The linear part row by row, then the translation.</summary>
        public Matrix3D(double x00, double x01, double x02, double x10, double x11, double x12, double x20, double x21, double x22, double x03, double x13, double x23)
        {
            X00 = x00; X01 = x01; X02 = x02; X03 = x03;
            X10 = x10; X11 = x11; X12 = x12; X13 = x13;
            X20 = x20; X21 = x21; X22 = x22; X23 = x23;
        }

        /// <summary>
        /// A 4x4 matrix in the row-vector layout (points transform as p * M): the 3x3 linear part
        /// row by row with the projective column (m14, m24, m34, not kept), then the offsets and m44.
        /// </summary>
        public Matrix3D(double m11, double m12, double m13, double m14, double m21, double m22, double m23, double m24, double m31, double m32, double m33, double m34, double offsetX, double offsetY, double offsetZ, double m44)
            : this(m11, m21, m31, m12, m22, m32, m13, m23, m33, offsetX, offsetY, offsetZ)
        {
        }

        /// <summary>A 3x4 or 4x4 array [row, column].</summary>
        public Matrix3D(double[,] m)
            : this(m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2], m[0, 3], m[1, 3], m[2, 3])
        {
        }

        public static Matrix3D Identity => new Matrix3D();

        /// <summary>The heel, trim and z rotation of the transform, and its translation.</summary>
        public static GALDALOR.Sesam.Commons.SpatialConfiguration ToSpatialConfiguration(Matrix3D m)
        {
            var d = GALDALOR.Sesam.Commons.TransformationHelper.GetTransformationDecomposition(m);
            return new GALDALOR.Sesam.Commons.SpatialConfiguration(d.heel, d.trim, d.rotz, m.X03, m.X13, m.X23);
        }

        // The same matrix in the row-vector layout of the 16-value constructor.
        public double M11 => X00;

        public double M12 => X10;

        public double M13 => X20;

        public double M14 => 0;

        public double M21 => X01;

        public double M22 => X11;

        public double M23 => X21;

        public double M24 => 0;

        public double M31 => X02;

        public double M32 => X12;

        public double M33 => X22;

        public double M34 => 0;

        public double M44 => 1;

        public double OffsetX => X03;

        public double OffsetY => X13;

        public double OffsetZ => X23;

        /// <summary>The translation part.</summary>
        public Vector3D TranslationPart => new Vector3D(X03, X13, X23);

        /// <summary>The angles about X, Y and Z (radians) of the rotation Rz * Ry * Rx that this matrix holds.</summary>
        public Vector3D RotationRadians =>
            new Vector3D(Math.Atan2(X21, X22), Math.Asin(Math.Clamp(-X20, -1, 1)), Math.Atan2(X10, X00));

        public static Matrix3D CreateTranslation(Vector3D t) => new Matrix3D(1, 0, 0, 0, 1, 0, 0, 0, 1, t.X, t.Y, t.Z);

        public static Matrix3D Translation(Vector3D t) => CreateTranslation(t);

        public static Matrix3D CreateScaling(Vector3D s) => new Matrix3D(s.X, 0, 0, 0, s.Y, 0, 0, 0, s.Z, 0, 0, 0);

        public static Matrix3D CreateRotationX(double radians)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            return new Matrix3D(1, 0, 0, 0, c, -s, 0, s, c, 0, 0, 0);
        }

        public static Matrix3D CreateRotationY(double radians)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            return new Matrix3D(c, 0, s, 0, 1, 0, -s, 0, c, 0, 0, 0);
        }

        public static Matrix3D CreateRotationZ(double radians)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            return new Matrix3D(c, -s, 0, s, c, 0, 0, 0, 1, 0, 0, 0);
        }

        /// <summary>A right-handed rotation by the angle (radians) about the axis through the center.</summary>
        public static Matrix3D CreateRotation(Vector3D axis, Point3D center, double radians)
        {
            var n = axis.Normalized();
            double c = Math.Cos(radians), s = Math.Sin(radians), t = 1 - c;
            var r = new Matrix3D(
                t * n.X * n.X + c, t * n.X * n.Y - n.Z * s, t * n.X * n.Z + n.Y * s,
                t * n.X * n.Y + n.Z * s, t * n.Y * n.Y + c, t * n.Y * n.Z - n.X * s,
                t * n.X * n.Z - n.Y * s, t * n.Y * n.Z + n.X * s, t * n.Z * n.Z + c,
                0, 0, 0);
            var v = center.ToVector3D();
            return CreateTranslation(v) * r * CreateTranslation(-v);
        }

        public static Matrix3D Rotation(Vector3D axis, double radians, Point3D center) => CreateRotation(axis, center, radians);

        public static Matrix3D Rotation(Quaternion q, Point3D center) => CreateRotation(q.Axis, center, q.Angle);

        /// <summary>The transformation a followed by b (b * a), as SuperElementModel composes placements and mirrors.</summary>
        public static Matrix3D Multiply(Matrix3D a, Matrix3D b) => b * a;

        public Matrix3D Clone() => new Matrix3D(this);

        public Matrix3D ToMatrix3D() => new Matrix3D(this);

        public Point3D Transform(Point3D p) => new Point3D(
            X00 * p.X + X01 * p.Y + X02 * p.Z + X03,
            X10 * p.X + X11 * p.Y + X12 * p.Z + X13,
            X20 * p.X + X21 * p.Y + X22 * p.Z + X23);

        /// <summary>A vector is a direction: only the linear part acts on it.</summary>
        public Vector3D Transform(Vector3D v) => TransformDirection(v);

        /// <summary>The axis-aligned box around the transformed corners of the box.</summary>
        public Rect3D Transform(Rect3D r) => r.IsEmpty ? r : Rect3D.FromPoints(
            Transform(r.FrontBottomLeft), Transform(r.FrontBottomRight), Transform(r.FrontTopLeft), Transform(r.FrontTopRight),
            Transform(r.BackBottomLeft), Transform(r.BackBottomRight), Transform(r.BackTopLeft), Transform(r.BackTopRight));

        public Vector3D TransformDirection(Vector3D v) => new Vector3D(
            X00 * v.X + X01 * v.Y + X02 * v.Z,
            X10 * v.X + X11 * v.Y + X12 * v.Z,
            X20 * v.X + X21 * v.Y + X22 * v.Z);

        /// <summary>Adds a translation after this transformation.</summary>
        public void Translate(Vector3D t)
        {
            X03 += t.X;
            X13 += t.Y;
            X23 += t.Z;
        }

        public void Translate(Point3D t) => Translate(t.ToVector3D());

        public Matrix3D ExtractLinearMatrix() => new Matrix3D(X00, X01, X02, X10, X11, X12, X20, X21, X22, 0, 0, 0);

        public Vector3D ExtractTranslationVector() => TranslationPart;

        public double Determinant =>
            X00 * (X11 * X22 - X12 * X21) - X01 * (X10 * X22 - X12 * X20) + X02 * (X10 * X21 - X11 * X20);

        public Matrix3D GetInverse()
        {
            var d = Determinant;
            var inverse = new Matrix3D(
                (X11 * X22 - X12 * X21) / d, (X02 * X21 - X01 * X22) / d, (X01 * X12 - X02 * X11) / d,
                (X12 * X20 - X10 * X22) / d, (X00 * X22 - X02 * X20) / d, (X02 * X10 - X00 * X12) / d,
                (X10 * X21 - X11 * X20) / d, (X01 * X20 - X00 * X21) / d, (X00 * X11 - X01 * X10) / d,
                0, 0, 0);
            var t = inverse.TransformDirection(TranslationPart);
            inverse.X03 = -t.X;
            inverse.X13 = -t.Y;
            inverse.X23 = -t.Z;
            return inverse;
        }

        public Matrix3D Inverse() => GetInverse();

        public bool EqualsWithTolerance(Matrix3D m, double tolerance)
        {
            var a = ToArray();
            var b = m.ToArray();
            return a.Zip(b).All(p => Math.Abs(p.First - p.Second) <= tolerance);
        }

        public double[] ToArray() => new[] { X00, X01, X02, X03, X10, X11, X12, X13, X20, X21, X22, X23 };

        public static Matrix3D operator *(Matrix3D a, Matrix3D b) => new Matrix3D(
            a.X00 * b.X00 + a.X01 * b.X10 + a.X02 * b.X20,
            a.X00 * b.X01 + a.X01 * b.X11 + a.X02 * b.X21,
            a.X00 * b.X02 + a.X01 * b.X12 + a.X02 * b.X22,
            a.X10 * b.X00 + a.X11 * b.X10 + a.X12 * b.X20,
            a.X10 * b.X01 + a.X11 * b.X11 + a.X12 * b.X21,
            a.X10 * b.X02 + a.X11 * b.X12 + a.X12 * b.X22,
            a.X20 * b.X00 + a.X21 * b.X10 + a.X22 * b.X20,
            a.X20 * b.X01 + a.X21 * b.X11 + a.X22 * b.X21,
            a.X20 * b.X02 + a.X21 * b.X12 + a.X22 * b.X22,
            a.X00 * b.X03 + a.X01 * b.X13 + a.X02 * b.X23 + a.X03,
            a.X10 * b.X03 + a.X11 * b.X13 + a.X12 * b.X23 + a.X13,
            a.X20 * b.X03 + a.X21 * b.X13 + a.X22 * b.X23 + a.X23);

        public static Point3D operator *(Matrix3D m, Point3D p) => m.Transform(p);

        public override string ToString() => string.Join(",", ToArray().Select(d => d.ToString(CultureInfo.InvariantCulture)));
    }
}
