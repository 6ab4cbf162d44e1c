using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.Commons.Mathematics;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons
{
    #region TransformationHelper class

    /// <summary>
    /// Helper class for calculations related to transformations and model rigging
    /// </summary>
    public static class TransformationHelper
    {
        /// <summary>
        /// Factor converting degrees to radians
        /// </summary>
        public const double DegToRad = Math.PI / 180d;

        /// <summary>
        /// Factor converting radians to degrees
        /// </summary>
        public const double RadToDeg = 180d / Math.PI;

        /// <summary>
        /// Returns the signed offset of the point along the transformed waterplane normal. The
        /// normal direction is taken from the global origin mapped back into the input frame, so it
        /// only makes sense when the transform moves that origin off the plane; a zero translation
        /// gives a zero vector and a NaN from Normalized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double CalculateDraft(Point3D point, Matrix3D inputToGlobalTransform)
        {
            //Step 1: find a point along the normal of the original waterplane (which is the x-y plane in the input model) where x=0, y=0 will be transformed to zero in z
            //Step2: Project this point into the new coordinate system of the input and see what it's Z-value is

            Point3D testPoint = new Point3D(0, 0, 0);
            // The inverse maps the global origin back into input coordinates, and its position
            // relative to the input origin fixes the normal direction.
            Point3D inputPlaneNormal = inputToGlobalTransform.GetInverse().Transform(testPoint);
            Vector3D translationOfInputPlaneNormal = Point3D.Origin - inputPlaneNormal;
            Vector3D normalNormalized = translationOfInputPlaneNormal.Normalized();
            Point3D pointNormal = normalNormalized.ToPoint3D();
            Point3D pointNormalTransformed = inputToGlobalTransform.Transform(pointNormal);
            // The point is subtracted as a position vector, so the dot product below measures the
            // point's offset along that direction.
            var unitPointNormalInInputCoordinateSystem = pointNormalTransformed - point.ToVector3D();
            // The unit normal is used here, so the result is not scaled by the translation length.
            var internalOffset = unitPointNormalInInputCoordinateSystem.Dot(normalNormalized);
            return internalOffset;
        }

        /// <summary>
        /// Returns the length of the transformed x unit vector. For example, a uniform scale of 2
        /// with any rotation gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetScaleFactor(Matrix3D transform)
        {
            // IMPORTANT NOTE:  the current scale factor estimation only yields a return value that is
            //                  equal to the actual scale factor the transformation performs if the
            //                  transformation is a simple rotation with skew and scaling on the same
            //                  coordinate axis.  Otherwise, the matrix determinant is required.
            return transform.TransformDirection(new Vector3D(1, 0, 0)).Norm;
        }

        /// <summary>
        /// Creates a matrix for scaling about the given origin. (x, y, z).
        /// </summary>
        /// <param name="scaleX">Individual scale along x axis</param>
        /// <param name="scaleY">Individual scale along y axis</param>
        /// <param name="scaleZ">Individual scale along z axis</param>
        /// <param name="origin">Origin of the scaling</param>
        /// <returns>transformation matrix</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateScaleMatrix(double scaleX, double scaleY, double scaleZ, Point3D origin)
        {
            var transform = Matrix3D.Identity;
            transform.X00 = scaleX;
            transform.X11 = scaleY;
            transform.X22 = scaleZ;

            // The order translate back, scale, translate to origin keeps the origin fixed. For
            // origin (1,0,0) and scale 2, the point (2,0,0) maps to (3,0,0).
            return Matrix3D.CreateTranslation(origin.ToVector3D()) * transform * Matrix3D.CreateTranslation(-origin.ToVector3D());

        }

        /// <summary>
        /// Creates a matrix for uniform scaling about the given origin. (x, y, z).
        /// </summary>
        /// <param name="scale">Uniform scale value for all axis</param>
        /// <param name="origin">Origin of the scaling</param>
        /// <returns>transformation matrix</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateScaleMatrix(double scale, Point3D origin)
        {
            // The same factor is applied on all three axes.
            return CreateScaleMatrix(scale, scale, scale, origin);

        }

        /// <summary>
        /// Creates a matrix for mirroring containing rigid translation and rotation. (x, y, z).
        /// Based on the rigidInTransform assumption that rigidInTransform transformations only produce rotations with angles that are multiples of 90°,
        /// the determinant needs to be +-1 because translation and rotations preserve lengths and thus produce matrices where the determinant is +- 1.
        /// </summary>
        /// <param name="plane">PoseProcessing Geometry.Plane</param>
        /// <returns>transformation matrix</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateMirrorMatrix(Plane plane)
        {
            // This is a Householder reflection I - 2nn^T plus a translation along the normal. It
            // assumes Normal has unit length; otherwise lengths are not preserved.
            var transform = Matrix3D.Identity;
            transform.X00 = 1.0 - 2.0 * plane.Normal.X * plane.Normal.X;
            transform.X01 = -2.0 * plane.Normal.X * plane.Normal.Y;
            transform.X02 = -2.0 * plane.Normal.X * plane.Normal.Z;

            transform.X10 = -2.0 * plane.Normal.X * plane.Normal.Y;
            transform.X11 = 1.0 - 2.0 * plane.Normal.Y * plane.Normal.Y;
            transform.X12 = -2.0 * plane.Normal.Y * plane.Normal.Z;

            transform.X20 = -2.0 * plane.Normal.X * plane.Normal.Z;
            transform.X21 = -2.0 * plane.Normal.Y * plane.Normal.Z;
            transform.X22 = 1.0 - 2.0 * plane.Normal.Z * plane.Normal.Z;

            // The translation is 2·d·n with d = -CalculateDistanceToOrigin(), so points on the
            // plane map to themselves only if that method's sign convention matches.
            transform.X03 = 2 * -plane.CalculateDistanceToOrigin() * plane.Normal.X;
            transform.X13 = 2 * -plane.CalculateDistanceToOrigin() * plane.Normal.Y;
            transform.X23 = 2 * -plane.CalculateDistanceToOrigin() * plane.Normal.Z;

            return transform;
        }

        /// <summary>
        /// Creates a matrix for mirroring containing rigid translation and rotation. (x, y, z).
        /// Based on the rigidInTransform assumption that rigidInTransform transformations only produce rotations with angles that are multiples of 90°,
        /// the determinant needs to be +-1 because translation and rotations preserve lengths and thus produce matrices where the determinant is +- 1.
        /// </summary>
        /// <param name="normal">Normal that defines a plane</param>
        /// <param name="pointOnPlane">A point on the plane.  Mirroring is performed with respect to this plane.</param>
        /// <returns>transformation matrix</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateMirrorMatrix(Vector3D normal, Point3D pointOnPlane)
        {
            // Here d = -n·p0. The translation term below, 2·(n·p0)·n, puts the mirror plane
            // through pointOnPlane when normal has unit length.
            var negativeDistanceToOrigin = -normal.Dot(pointOnPlane.ToVector3D());
            var transform = Matrix3D.Identity;
            transform.X00 = 1.0 - 2.0 * normal.X * normal.X;
            transform.X01 = -2.0 * normal.X * normal.Y;
            transform.X02 = -2.0 * normal.X * normal.Z;

            transform.X10 = -2.0 * normal.X * normal.Y;
            transform.X11 = 1.0 - 2.0 * normal.Y * normal.Y;
            transform.X12 = -2.0 * normal.Y * normal.Z;

            transform.X20 = -2.0 * normal.X * normal.Z;
            transform.X21 = -2.0 * normal.Y * normal.Z;
            transform.X22 = 1.0 - 2.0 * normal.Z * normal.Z;

            // For example, with n=(0,0,1) and p0=(0,0,5), the translation z is 10, so z=0 maps to
            // z=10.
            transform.X03 = 2 * -negativeDistanceToOrigin * normal.X;
            transform.X13 = 2 * -negativeDistanceToOrigin * normal.Y;
            transform.X23 = 2 * -negativeDistanceToOrigin * normal.Z;

            return transform;

        }
        /// <summary>
        /// Creates an input to global transformation matrix from heel, trim, rotation about z and waterline
        /// </summary>
        /// <param name="heel">heel</param>
        /// <param name="trim">trim</param>
        /// <param name="rotz">rot z</param>
        /// <param name="zwl">zwl</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateInputToGlobalTransform(double heel, double trim, double rotz,
                                                            double zwl)
        {
            // Rotations apply right to left: first about z by rotz, then y by trim, then x by
            // heel, and finally a lift by zwl. All angles are in radians.
            return new Matrix3D(Matrix3D.CreateTranslation(new Vector3D(0, 0, zwl)) *
                                Matrix3D.CreateRotationX(heel) * Matrix3D.CreateRotationY(trim) *
                                Matrix3D.CreateRotationZ(rotz));
        }

        /// <summary>
        /// Creates an input to global transformation matrix from horizontal offsets, heel, trim, rotation about z and waterline
        /// </summary>
        /// <param name="dx">offset in x</param>
        /// <param name="dy">offset in y</param>
        /// <param name="heel">heel</param>
        /// <param name="trim">trim</param>
        /// <param name="rotz">rot z</param>
        /// <param name="zwl">zwl</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateInputToGlobalTransform(double dx, double dy, double heel, double trim, double rotz,
                                                            double zwl)
        {
            // This is the same as the overload above, with a horizontal offset added to the final
            // translation.
            return new Matrix3D(Matrix3D.CreateTranslation(new Vector3D(dx, dy, zwl)) *
                                Matrix3D.CreateRotationX(heel) * Matrix3D.CreateRotationY(trim) *
                                Matrix3D.CreateRotationZ(rotz));
        }

        /// <summary>
        /// Creates an input to global transformation matrix from input rotation and z-translation / waterline parameters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateInputToGlobalTransform(Vector3D rotationAxis, double angleInDegrees, double zwl)
        {
            var point = Point3D.Origin;
            // Rotation is applied after the zwl lift, so the lifted model is rotated about the
            // global origin. This differs from the heel/trim overloads, which translate last.
            return Matrix3D.CreateRotation(rotationAxis, point, angleInDegrees * DegToRad) *
                   Matrix3D.CreateTranslation(new Vector3D(0, 0, zwl));
        }

        /// <summary>
        /// Creates input to global transform from the old transform, a rotation axis and angle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateInputToGlobalTransform(Matrix3D inputToGlobalTransform,
                                                            Vector3D rotationAxis, Point3D centerOfRotation, double angleInDegrees, bool transformInput)
        {
            // The rotation is pre-multiplied, so it acts in global coordinates on the already
            // placed model. The transformInput argument is not read.
            return Matrix3D.CreateRotation(rotationAxis, centerOfRotation, angleInDegrees * DegToRad) *
                   inputToGlobalTransform;
        }

        /// <summary>
        /// This is a brute-force search in 0.25° steps over 0 to 360 for the first angle that makes
        /// rotation·t1 match t2 within tolerance. It returns 0 when no angle matches, which cannot
        /// be told apart from a genuine zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetRotationAngle(Matrix3D t1, Matrix3D t2, Vector3D rotationAxis)
        {
            double angle = 0;
            for (double d = 0; d <= 360; d += 0.25)
            {
                var angleRad = d * DegToRad;
                var t = Matrix3D.CreateRotation(rotationAxis, Point3D.Origin, angleRad);
                var t3 = t * t1;
                if (t3.EqualsWithTolerance(t2, 10e-4))
                {
                    angle = d;
                    break;
                }
            }
            return angle;
        }

        #region GetTransformationDecomposition

        /// <summary>
        /// Yields the primary heel/trim/rotz decomposition. It also yields the alternative (heel+π
        /// mirrored, rotz-π) solution, but only when a probe point placed by both agrees within
        /// tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SpatialConfiguration> DecomposeTransform(Matrix3D transform) 
        {
            var firstRotationAngles = transform.GetTransformationDecomposition();
            var secondRotationAngles =
                new SpatialConfiguration(-(firstRotationAngles.heel + Math.PI), firstRotationAngles.trim,
                                                     -Math.PI + firstRotationAngles.rotz);

            double tmpM;
            double zwl;
            double zwlRot;
            // The large ap and drafta values only place a probe point for the comparison; its z is
            // taken from the computed zwl.
            CalculateZwlOnly(10e6, -10e6, firstRotationAngles.heel, 10e5, firstRotationAngles.trim, out tmpM);
            var p0 = Point3D.Origin + new Vector3D(0, 0, tmpM);
            yield return firstRotationAngles;

            CalculateZwlOnly(10e6, -10e6, secondRotationAngles.heel, 10e5, secondRotationAngles.trim, out zwl);
            var r1 = Matrix3D.CreateRotation(Vector3D.ZAxis, Point3D.Origin, secondRotationAngles.rotz);
            var p0FromOtherTransfrom =
                Matrix3D.CreateTranslation(new Vector3D(0, 0, zwl)) *
                Matrix3D.CreateRotationY(secondRotationAngles.trim) * Matrix3D.CreateRotationX(secondRotationAngles.heel) *
                r1.GetInverse().Transform(p0);
            CalculateZwlOnly(10e6, -10e6, firstRotationAngles.heel, 10e5, firstRotationAngles.trim, out zwlRot);
            var p0Transfomed = r1.Transform(Matrix3D.CreateTranslation(new Vector3D(0, 0, zwlRot)).Transform(p0));

            if (p0Transfomed.CompareWithTolerance(p0FromOtherTransfrom, 10e-6) == 0)
            {
                
                yield return secondRotationAngles;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpatialConfiguration GetConfigurationFromRotationAngles(Matrix3D initialTransform, Vector3D rotationAxis, double rotationAngle, double balanceAngle)
        {
            // This nested search steps the balance angle from 0 toward balanceAngle, and the
            // rotation ±20° around rotationAngle, both in 0.25° steps. It stops at the first pair
            // whose rotated transform keeps the x and y translation of initialTransform.
            for (double d = Math.Min(balanceAngle, 0); d <= Math.Max(balanceAngle, 0); d += 0.25)
            {
                var angleRad = d * DegToRad;
                var t1a = Matrix3D.CreateRotation(rotationAxis, Point3D.Origin, angleRad);
                var angle = rotationAngle;
                for (double e = -20; e <= 20; e += 0.25)
                {
                    var angle2 = angle + e;

                    var angleRad2 = angle2 * DegToRad;
                    var t2B = Matrix3D.CreateRotation(rotationAxis, Point3D.Origin, angleRad2) * initialTransform;

                    var t2new = t2B * t1a;


                    if (t2B.X03.CompareWithTolerance(initialTransform.X03, 10e-6) == 0 && t2B.X13.CompareWithTolerance(initialTransform.X13, 10e-6) == 0)
                    {
                        return Matrix3D.ToSpatialConfiguration(t2new);
                    }
                }
            }
            // A zero configuration is the fallback when no pair matches.
            return new SpatialConfiguration(0, 0,0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpatialConfiguration GetTransformationDecomposition(this Matrix3D transform)
        {
            return GetTransformationDecomposition(transform, false);
        }

        /// <summary>
        /// The non-overtrimmed branch reads trim from X20 through asin, so trim is limited to ±90°.
        /// The cos(y1) divisions become unstable as trim nears ±90°.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpatialConfiguration GetTransformationDecomposition(Matrix3D transform, bool returnOvertrimmedSolution)
        {
            double heel1;
            double trim1;


            double heel2;
            double trim2;
            double rotz2;
            
            double y1, y2, z2;
            if (returnOvertrimmedSolution)
            {
                y1 = -Math.Asin(transform.X02);
                y2 = Math.Atan2(transform.X12, transform.X22);

                z2 = Math.Atan2(transform.X10 / Math.Cos(y2), transform.X11 / Math.Cos(y2));
            }
            else
            {
                y1 = Math.Asin(transform.X20);
                // Heel is read from the X21 and X22 terms, yaw from the X10 and X00 terms.
                y2 = Math.Atan2(transform.X21 / Math.Cos(y1), transform.X22 / Math.Cos(y1));
                z2 = Math.Atan2(transform.X10 / Math.Cos(y1), transform.X00 / Math.Cos(y1));
            }

            // The two sign flips cancel, so the returned heel and trim equal y2 and y1.
            trim1 = -y1;
            heel1 = -y2;

            heel2 = -heel1;
            trim2 = -trim1;
            rotz2 = z2;

            return new SpatialConfiguration(heel2, trim2, rotz2);
        }

        /// <summary>
        /// decomposes a transformation into axis and angle
        /// formula could not be found in literature
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisAngle ToAxisAngle(this Matrix3D m)
        {
            //the angle follows from the trace of the rotation part
            var angle = Math.Acos((m.X00 + m.X11 + m.X22 - 1) / 2);

            //the scaling makes the code more robust if thie input is not normalized
            var q1 = Math.Sqrt(Math.Pow(-m.X12 + m.X21, 2) + Math.Pow(m.X02 - m.X20, 2) + Math.Pow(-m.X01 + m.X10, 2));
            // The axis comes from the skew-symmetric part. It is undefined (0/0) for angles of 0
            // or π, where q1 is zero.
            var x = (-m.X12 + m.X21) / q1;
            var y = (m.X02 - m.X20) / q1;
            var z = (-m.X01 + m.X10) / q1;

            //although not necessary take the abs in case of false input
            return new AxisAngle(new Vector3D(x, y, z), Math.Abs(angle));
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OrientedPlane CreatePlane(double heel, double trim, double zwl)
        {
            var biw = CreateInputToGlobalTransform(heel, trim, 0, zwl);
            // The transformed (0,0,1) includes the zwl translation, so the normal is tilted and
            // also has zwl added to its z part; it is not a pure unit direction.
            var pointNormalTransformed = biw.Transform(new Point3D(0, 0, 1));
            return new OrientedPlane(Point3D.Origin, pointNormalTransformed - Point3D.Origin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OrientedPlane CreatePlane(double heel, double trim, double yaw, double zwl)
        {
            var biw = CreateInputToGlobalTransform(heel, trim, yaw, zwl);
            var normal = biw.Transform(new Point3D(0, 0, 1));
            return new OrientedPlane(Point3D.Origin, normal - Point3D.Origin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OrientedPlane CreatePlane(Matrix3D inputToGlobal)
        {
            var normal = inputToGlobal.Transform(new Point3D(0, 0, 1));
            return new OrientedPlane(Point3D.Origin, normal - Point3D.Origin);
        }

       ///<summary>
       /// Creates a rotation matrix for right hand rule orientation
       /// rotation around global x-axis means heel
       /// rotation around global y-axis means trim
       /// rotation around global z-axis means yaw
       ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateRotationMatrix(Vector3D rotations)
        {
            // Angles are in radians. The z rotation is applied first and x last.
            return Matrix3D.CreateRotationX(rotations.X) * Matrix3D.CreateRotationY(rotations.Y) * Matrix3D.CreateRotationZ(rotations.Z);
        }

        ///<summary>
        /// Creates a rotation matrix for right hand rule orientation
        /// rotation around global x-axis means heel
        /// rotation around global y-axis means trim
        /// rotation around global z-axis means yaw
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateRotationMatrixDegrees(Vector3D rotations)
        {
            return Matrix3D.CreateRotationX(rotations.X * DegToRad) * Matrix3D.CreateRotationY(rotations.Y * DegToRad) * Matrix3D.CreateRotationZ(rotations.Z * DegToRad);
        }

        ///<summary>
        /// Creates a rotation matrix for right hand rule orientation
        /// rotation around global x-axis means heel
        /// rotation around global y-axis means trim
        /// rotation around global z-axis means yaw
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateRotationMatrixDegrees(double heel, double trim, double yaw)
        {
            return Matrix3D.CreateRotationX(heel * DegToRad) * Matrix3D.CreateRotationY(trim * DegToRad) * Matrix3D.CreateRotationZ(yaw * DegToRad);
        }

        /// <summary>
        /// Creates a matrix for rotation and translation.
        /// rotations are applied in the order xyz arround the global axes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateMatrix(Vector3D rotations, Point3D rotationPoint, Vector3D translation)
        {
            // The argument translation is applied first, then rotations, then the move to
            // rotationPoint. Rotations are therefore about the origin, not about rotationPoint.
            return Matrix3D.CreateTranslation(rotationPoint - Point3D.Origin) * Matrix3D.CreateRotationX(rotations.X) * Matrix3D.CreateRotationY(rotations.Y) * Matrix3D.CreateRotationZ(rotations.Z) * Matrix3D.CreateTranslation(translation);
        }

        /// <summary>
        /// Creates a matrix for global to local transformation
        /// rotations are applied in the order xyz arround the global axes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix3D CreateGlobalToInputTransform(Matrix3D inputToGlobal)
        {
            // This rebuilds the inverse from Euler angles in reverse order. It matches the true
            // inverse only when the matrix is a pure xyz rotation plus translation.
            return (Matrix3D.CreateRotationZ(-inputToGlobal.RotationRadians.Z) * Matrix3D.CreateRotationY(-inputToGlobal.RotationRadians.Y) * Matrix3D.CreateRotationX(-inputToGlobal.RotationRadians.X) * Matrix3D.CreateTranslation(-inputToGlobal.TranslationPart)).ToMatrix3D();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateDrafts(double ap, double fp, double baseline, double heel, double trim, double rotz, double zwl,
                                              out double drafta, out double draftf)
        {
            var biw = CreateInputToGlobalTransform(heel, trim, rotz, zwl);
            CalculateDrafts(ap, fp, baseline, biw, out drafta, out draftf);
        }

        /// <summary>
        /// returns the drafts with an xy coordinate system, x aft, in z-direction of the base line coordinate system
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateDrafts(double ap, double fp, double baseline, Matrix3D inputToGlobalTransform,
                                              out double drafta, out double draftf)
        {
            // The ap and fp positions are placed on the y axis of the input frame.
            var pointAp = new Point3D(0, ap, 0);
            drafta = CalculateDraft(pointAp, inputToGlobalTransform);
            var pointFp = new Point3D(0, fp, 0);
            draftf = CalculateDraft(pointFp, inputToGlobalTransform);
            drafta += baseline;
            draftf += baseline;
        }

        /// <summary>
        /// calculates zwl and trim for a given pair of drafts, 
        /// trim is chosen to produce appropriate drafts for a defined interval
        /// </summary>
        /// <param name="ap">aft perpendicular</param>
        /// <param name="fp">forward perpendicular</param>
        /// <param name="baseline">base line</param>
        /// <param name="heel">heel</param>
        /// <param name="trim">trim</param>
        /// <param name="rotz">rot z</param>
        /// <param name="zwl">zwl</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateTrimZwl(double ap, double fp, double baseline, double heel, double rotz, double drafta,
                                              double draftf, out double trim, out double zwl)
        {
            // The 10e5 lift keeps the inverse-mapped points well away from the plane. The trim
            // rotation is left out because trim is the unknown being solved for.
            var offset = Matrix3D.CreateTranslation(new Vector3D(0, 0, 10e5)) *
                         Matrix3D.CreateRotationX(heel) * Matrix3D.CreateRotationZ(rotz);
            var pointAp = (new Point3D(0, ap, 0));
            var pointAp0 = offset.GetInverse().Transform(pointAp);
            var pointFp = (new Point3D(0, fp, 0));
            var pointFp0 = offset.GetInverse().Transform(pointFp);
            var dzp = pointFp0.Z - pointAp0.Z;

            //this is an issue if dzp is too small
            var trim1 = Math.Atan2(drafta - draftf, dzp);
            // zwl is chosen so the aft draft is met after projecting the lever arm through
            // cos(trim).
            var zwl1 = drafta + pointAp0.Z * Math.Cos(trim1);
            trim = trim1;
            zwl = zwl1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateZwlOnly(double ap, double baseline, double heel, double drafta, double trim, out double zwl)
        {
            // Both rotz and zwl are zero, so only heel and trim affect the inverse mapping.
            var offset = CreateInputToGlobalTransform(heel, trim, 0, 0);
            var pointAp = (new Point3D(0, ap, baseline));
            var pointAp0 = offset.GetInverse().Transform(pointAp);
            var zwl1 = drafta + pointAp0.Z * Math.Cos(trim);
            zwl = zwl1;
        }
    }

    #endregion
}
