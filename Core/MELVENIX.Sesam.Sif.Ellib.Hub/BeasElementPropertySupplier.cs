/*
 * Turns a beam section's moments and product of inertia into principal-axis quantities for the
 * stiffness calculation. GetTransformationAngle validates the inertia values and finds the
 * rotation angle thetaStar. The element-property, shear-distortion and shear-center methods each
 * recompute that angle and rotate their values by it. GetCoordinatesAccountingUnsymmetricSection
 * uses the same angle with a 3x3 direction-cosine matrix to rebuild the element's third
 * orientation point, so the local axes follow the principal axes. All methods are static and share
 * no state, and invalid inertia input raises InvalidOperationException.
 */
using System;
using MELVENIX.Sesam.Sif.Ellib.Cpp;


namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
    public static class BeasElementPropertySupplier
    {
        /// <summary>
        /// Relative tolerance used in the non-positive moment check and the equal-moments test.
        /// </summary>
        private const double Epsilon = 1e-10;
        /// <summary>
        /// The product of inertia counts as zero when its magnitude is within this fraction of IY +
        /// IZ.
        /// </summary>
        private const double ComparisonTolerance = 1e-4;

        /// <summary>
        /// Gives area divided by shear area, or 0 when the shear area's magnitude is below 1e-6,
        /// which callers read as no shear deformation. For example, area 10 and shear area 8 give
        /// 1.25.
        /// </summary>
        private static double GetShearConstant(double area, double shearArea)
        {
            if (Math.Abs(shearArea) < 1e-6)
            {
                return 0.0;
            }
            else
            {
                return area / shearArea;
            }
        }

        /// <summary>
        /// The order matches what Bels31 reads: E, G, A, then principal Iz (Item2) before Iy
        /// (Item1), then the torsion constant. G is E/(2(1+nu)), so E 210000 and nu 0.3 give about
        /// 80769.
        /// </summary>
        public static double[] GetTransformedElementProperties(Material material, Section section)
        {
            var iy = section.MomentOfInertiaY;
            var iz = section.MomentOfInertiaZ;
            var iProd = section.ProductOfInertia;

            var thetaStar = GetTransformationAngle(iy, iz, iProd);
            var transformedMoments = GetTransformedYZMomentsOfInertia(thetaStar, iy, iz, iProd);

            var shearModulus = material.YoungsModulus / (2.0 * (1.0 + material.PoissonRatio));

            return new[]
            {
                 material.YoungsModulus,
                 shearModulus,
                 section.Area,
                 transformedMoments.Item2,
                 transformedMoments.Item1,
                 section.StVenantTorsionConstant
            };
        }

        /// <summary>
        /// Returns the effective shear values along the principal axes. The result is a zero pair
        /// when neither direction has a shear area above the threshold.
        /// </summary>
        public static double[] GetTransformedShearDistortions(Section section)
        {
            double shearFactorY = GetShearConstant(section.Area, section.ShearAreaY);
            double shearFactorZ = GetShearConstant(section.Area, section.ShearAreaZ);

            if (shearFactorY == 0.0 && shearFactorZ == 0.0)
            {
                return new[] { 0.0, 0.0 };
            }
            else
            {
                var thetaStar = GetTransformationAngle(section.MomentOfInertiaY, section.MomentOfInertiaZ, section.ProductOfInertia);

                // Area divided by (Area / shearArea) gives back the shear area itself. A value of
                // -1 marks a direction whose factor is not positive.
                double iy = shearFactorY > 0.0 ? section.Area / shearFactorY : -1.0;
                double iz = shearFactorZ > 0.0 ? section.Area / shearFactorZ : -1.0;
                double kaTheta = Math.PI;
                double iYz;
                double kappa;
                double theta;

                // When only one direction has shear, kappa is 1. The angle is kept if Y is missing
                // and turned a quarter turn if Z is missing.
                if (iy == -1.0)
                {
                    kappa = 1.0;
                    theta = thetaStar;
                    iYz = iz;
                }
                else if (iz == -1.0)
                {
                    kappa = 1.0;
                    theta = thetaStar + 0.5 * kaTheta;
                    iYz = iy;
                }
                else
                {
                    // When both directions have shear, the larger value goes to iYMax, and theta
                    // turns by pi/2 if Z was larger. Kappa is sqrt(max² - min²) / max, so 5 and 3
                    // give 0.8.
                    double iYMax = iy;
                    iYz = iz;
                    theta = thetaStar;
                    if (iz > iy)
                    {
                        double temp = iYz;
                        iYz = iYMax;
                        iYMax = temp;
                        theta = theta + 0.5 * kaTheta;
                    }

                    kappa = Math.Sqrt(iYMax * iYMax - iYz * iYz) / iYMax;
                }

                // Apply transformation to principal axes
                var temp2 = 1.0 - kappa * kappa * Math.Cos(theta) * Math.Cos(theta);
                // With thetaStar 0, iy 5 and iz 3: temp2 = 1 - 0.64 = 0.36, so f1 = 3 / 0.6 = 5.
                // The next step gives f2 = 3, and the result is Area/5, Area/3.
                var f1 = Math.Sqrt(iYz * iYz / temp2);
                temp2 = 1.0 - kappa * kappa * Math.Sin(theta) * Math.Sin(theta);
                var f2 = Math.Sqrt(iYz * iYz / temp2);

                return new[] { section.Area / f1, section.Area / f2 };
            }
        }

        /// <summary>
        /// Rotates the shear-center offset by thetaStar. A zero angle returns (sy, sz) unchanged.
        /// </summary>
        public static double[] GetTransformedShearCenter(Section section)
        {
            var thetaStar = GetTransformationAngle(
            section.MomentOfInertiaY,
            section.MomentOfInertiaZ,
            section.ProductOfInertia);
            var sy = section.ShearCenterY;
            var sz = section.ShearCenterZ;

            var sinThetaStar = Math.Sin(thetaStar);
            var cosThetaStar = Math.Cos(thetaStar);

            return new[]
            {
                sz * sinThetaStar + sy * cosThetaStar,
                sz * cosThetaStar - sy * sinThetaStar
            };
        }

        /// <summary>
        /// Recomputes the principal angle from the section, then delegates to TransformCoordinates.
        /// </summary>
        public static double[] TransformThirdPointCoordinates(Section section, double[] globalToLocalTransformationMatrix, double[] x, double[] y, double[] z)
        {
            var thetaStar = GetTransformationAngle(
            section.MomentOfInertiaY,
            section.MomentOfInertiaZ,
            section.ProductOfInertia);

            return TransformCoordinates(thetaStar, globalToLocalTransformationMatrix, x, y, z);
        }

        /// <summary>
        /// Copies the inputs into arrays of at least three entries, leaving the caller's arrays
        /// unchanged. It then overwrites index 2 with node 1 plus the local offset.
        /// </summary>
        public static (double[], double[], double[]) GetCoordinatesAccountingUnsymmetricSection(Section section, double[] transformation, double[] x, double[] y, double[] z)
        {
            var localGunivec = GetLocalGunivec(section, x, y, z, transformation);
            var newX = new double[Math.Max(x.Length, 3)];
            var newY = new double[Math.Max(y.Length, 3)];
            var newZ = new double[Math.Max(z.Length, 3)];

            Array.Copy(x, newX, x.Length);
            Array.Copy(y, newY, y.Length);
            Array.Copy(z, newZ, z.Length);

            CreateCoordinateVectors(newX, newY, newZ, localGunivec[0], localGunivec[1], localGunivec[2], 2);
            return (newX, newY, newZ);
        }

        /// <summary>
        /// Offset from node 1 to the transformed third point.
        /// </summary>
        public static double[] GetLocalGunivec(Section section, double[] x, double[] y, double[] z, double[] transformation)
        {
            var newTriplet = TransformThirdPointCoordinates(section, transformation, x, y, z);
            return new[] { newTriplet[0] - x[0], newTriplet[1] - y[0], newTriplet[2] - z[0] };
        }

        /// <summary>
        /// Sets point n to point 0 shifted by the given vector, overwriting whatever was at index
        /// n.
        /// </summary>
        public static void CreateCoordinateVectors(double[] x, double[] y, double[] z, double gunivecX, double gunivecY, double gunivecZ, int n)
        {
            x[n] = x[0] + gunivecX;
            y[n] = y[0] + gunivecY;
            z[n] = z[0] + gunivecZ;
        }

        /// <summary>
        /// Returns 0 when the product is negligible. Returns pi/4 when IY and IZ are effectively
        /// equal, which would make the atan argument divide by almost zero. Otherwise it returns
        /// half of atan(2 IProd / (IZ - IY)). For example, IY 4, IZ 6 and IProd 1 give 0.5 atan(1)
        /// = pi/8.
        /// </summary>
        private static double GetTransformationAngle(double IY, double IZ, double IProd)
        {
            CheckMomentsOfInertia(IY, IZ, IProd);

            // if product of inertia is zero
            if (Math.Abs(IProd) <= ComparisonTolerance * (IY + IZ))
            {
                // the area is consider symmetric, the angle is zero
                return 0.0;
            }
            else if (Math.Abs(IZ - IY) <= Epsilon * Math.Abs(IProd))
            {
                return Math.PI / 4.0;
            }
            else
            {
                return 0.5 * Math.Atan(2.0 * IProd / (IZ - IY));
            }
        }

        /// <summary>
        /// Continuing that example with theta pi/8: mean 5, delta 0.7071 and deltat 0.7071, so Iy =
        /// 3.586 and Iz = 6.414. Because double.Epsilon is the smallest positive double, zero or
        /// negative results throw.
        /// </summary>
        private static (double, double) GetTransformedYZMomentsOfInertia(double theta, double IY, double IZ, double IProd)
        {
            var IYZBar = 0.5 * (IZ + IY);
            var delta = 0.5 * (IZ - IY) * Math.Cos(2.0 * theta);
            var deltat = IProd * Math.Sin(2.0 * theta);
            var Iy = IYZBar - delta - deltat;
            var Iz = IYZBar + delta + deltat;

            if (Iy < double.Epsilon)
            {
                throw new InvalidOperationException("The moment of inertia (I_Y, transformed to principal axis) is negative. Please verify that the model is correct.");
            }

            if (Iz < double.Epsilon)
            {
                throw new InvalidOperationException("The moment of inertia (I_Z, transformed to principal axis) is negative. Please verify that the model is correct.");
            }

            return (Iy, Iz);
        }

        /// <summary>
        /// Arrays shorter than three are padded, and exactly two points get a third point one unit
        /// above node 1 in z. gpp3 projects the third-point offset onto the third column of gp. The
        /// result is node 1 plus gpp3 along the second and third columns mixed by -sin theta and
        /// cos theta.
        /// </summary>
        private static double[] TransformCoordinates(double theta, double[] globalToLocalTransformationMatrix, double[] x, double[] y, double[] z)
        {
            var gp = globalToLocalTransformationMatrix;
            double gpp3;
            double temp;
            double temp2;
            double temp3;

            if (x.Length < 3 || y.Length < 3 || z.Length < 3)
            {
                var x1 = new double[3];
                var y1 = new double[3];
                var z1 = new double[3];
                Array.Copy(x, x1, Math.Min(x.Length, 3));
                Array.Copy(y, y1, Math.Min(y.Length, 3));
                Array.Copy(z, z1, Math.Min(z.Length, 3));
                if (x.Length == 2)
                {
                    x1[2] = x1[0];
                    y1[2] = y1[0];
                    z1[2] = z1[0] + 1.0;
                }

                x = x1;
                y = y1;
                z = z1;
            }

            gpp3 = gp[2] * (x[2] - x[0]) + gp[5] * (y[2] - y[0]) + gp[8] * (z[2] - z[0]);
            var sinOfTheta = -Math.Sin(theta);
            var cosOfTheta = Math.Cos(theta);
            temp = sinOfTheta * gp[1] + cosOfTheta * gp[2];
            temp2 = sinOfTheta * gp[4] + cosOfTheta * gp[5];
            temp3 = sinOfTheta * gp[7] + cosOfTheta * gp[8];

            return new[] { x[0] + temp * gpp3, y[0] + temp2 * gpp3, z[0] + temp3 * gpp3 };
        }

        /// <summary>
        /// Both checks run before any angle is computed.
        /// </summary>
        private static void CheckMomentsOfInertia(double IY, double IZ, double IYZ)
        {
            CheckWhetherMomentsOfInertiaAreNonPositive(IY, IZ, IYZ);
            CheckWhetherMomentsOfInertiaAreEqualToProductOfInertia(IY, IZ, IYZ);
        }

        /// <summary>
        /// Rejects a moment below |IYZ| × 1e-10. With IYZ equal to 0, only negative moments are
        /// rejected here.
        /// </summary>
        private static void CheckWhetherMomentsOfInertiaAreNonPositive(double IY, double IZ, double IYZ)
        {
            if (IY < Math.Abs(IYZ) * Epsilon)
            {
                throw new InvalidOperationException("The moment of inertia (I_Y) is zero, and the product of inertia (I_YZ) is nonzero. Please correct the model input.");
            }

            if (IZ < Math.Abs(IYZ) * Epsilon)
            {
                throw new InvalidOperationException("The moment of inertia (I_Z) is zero, and the product of inertia (I_YZ) is nonzero. Please correct the model input.");
            }
        }

        /// <summary>
        /// Rejects a moment within 1e-15 of the product in absolute terms. So a zero moment with a
        /// zero product throws here.
        /// </summary>
        private static void CheckWhetherMomentsOfInertiaAreEqualToProductOfInertia(double IY, double IZ, double IYZ)
        {
            if (IsAlmostEqual(IY, IYZ, 1e-15))
            {
                throw new InvalidOperationException($"The moment of inertia (I_Y = {IY}) is equal to the product of inertia(I_YZ = {IYZ}). Please correct the model input.");
            }

            if (IsAlmostEqual(IZ, IYZ, 1e-15))
            {
                throw new InvalidOperationException($"The moment of inertia (I_Z = {IZ}) is equal to the product of inertia (I_YZ = {IYZ}). Please correct the model input.");
            }
        }

        /// <summary>
        /// Compares the absolute difference, not a relative one.
        /// </summary>
        private static bool IsAlmostEqual(double a, double b, double tolerance = 1.0E-15)
        {
            return Math.Abs(a - b) <= tolerance;
        }
    }
}
