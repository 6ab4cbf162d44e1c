/*
 * Holds a named, ordered list of 3D points with value semantics. Equality compares the name and
 * the points position by position, coordinate by coordinate, and Clone builds new Point3D objects
 * for a deep copy. Points can only be added, through AddPoint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class Section : ICloneable, IEquatable<Section>
    {
        private IList<Point3D> internalPoints = new List<Point3D>();
        private string name;

        /// <summary>
        /// Each call wraps the live list in a new read-only view, so callers see later AddPoint
        /// calls but cannot change the list through it.
        /// </summary>
        public IList<Point3D> Points
        {
            get
            {
                return new ReadOnlyCollection<Point3D>(this.internalPoints);
            }
        }

        public string Name
        {
            get => this.name;
            private set => this.name = value;
        }

        public Section(string sectionName)
        {
            this.Name = sectionName;
        }

        public void AddPoint(Point3D point)
        {
            this.internalPoints.Add(point);
        }

        /// <summary>
        /// Grows from Rect3D.Empty by including each point, so a section with no points returns
        /// Rect3D.Empty.
        /// </summary>
        public Rect3D GetBoundingBox()
        {
            var bbox = Rect3D.Empty;

            foreach (var point in this.internalPoints)
            {
                bbox = bbox.Include(point);
            }

            return bbox;
        }

        public object Clone()
        {
            var section = new Section(this.Name);

            foreach (var point in this.internalPoints)
            {
                var newPoint = new Point3D(point.X, point.Y, point.Z);
                section.AddPoint(newPoint);
            }

            return section;
        }

        public bool Equals(Section other)
        {
            if (other == null)
            {
                return false;
            }

            var otherSec = other;

            var pointsEqual = otherSec.internalPoints.Count == this.internalPoints.Count;

            if (pointsEqual)
            {
                // Zip pairs points by position, and & checks every pair without stopping early.
                // The same points in another order make the sections unequal.
                pointsEqual = this.internalPoints.Zip(otherSec.internalPoints, (p1, p2) => new { p1, p2 }).Aggregate(true, (current, p) => current & ArePointsEqual(p.p1, p.p2));
            }

            return otherSec.Name == this.Name && pointsEqual;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Section);
        }

        /// <summary>
        /// The name hash is multiplied by 37 and the sum of point hashes is added. The sum does not
        /// depend on point order.
        /// </summary>
        public override int GetHashCode()
        {
            var result = 37;
            var pointHashCode = 0;

            foreach (var point in this.internalPoints)
            {
                pointHashCode += point.GetHashCode();
            }

            result *= this.Name.GetHashCode();
            result += pointHashCode;

            return result;
        }

        public static bool operator ==(Section left, Section right)
        {
            // Two nulls are equal; a null and a non-null are not.
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(Section left, Section right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Exact comparison with no tolerance; double.Equals also counts NaN as equal to NaN.
        /// </summary>
        private static bool ArePointsEqual(Point3D point1, Point3D point2)
        {
            return point1.X.Equals(point2.X)
                && point1.Y.Equals(point2.Y)
                && point1.Z.Equals(point2.Z);
        }
    }
}
