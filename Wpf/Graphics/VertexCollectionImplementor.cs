/*
 * Converts the library's normal, position and texture-coordinate lists into WPF collections on the
 * dispatcher thread and keeps them in internal fields. Each setter runs its converter through
 * Invoke. A converter turns null into an empty collection; otherwise it builds a new collection
 * and freezes it so it is read-only and usable from any thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Point = OBBEBEX.One.Geometry.Point;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class VertexCollectionImplementor : Implementor, IVertexCollectionImplementor
    {
        /// <summary>
        /// Each setter replaces these rather than editing them. After a non-null assignment the
        /// collection is frozen, while the empty one made for null is left unfrozen.
        /// </summary>
        internal Vector3DCollection normals;
        internal Point3DCollection positions;
        internal PointCollection textureCoordinates;

        public VertexCollectionImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        /// <summary>
        /// Stored only; nothing in this class reads them.
        /// </summary>
        public bool UsingWindowCoordinates { get; set; }
        public int WindowHeight { get; set; }

        public IList<Vector3D> Normals
        {
            set { Invoke(() => SetNormals(value)); }
        }

        public IList<Point3D> Positions
        {
            set { Invoke(() => SetPositions(value)); }
        }

        public IList<Point> TextureCoordinates
        {
            set { Invoke(() => SetTextureCoordinates(value)); }
        }

        /// <summary>
        /// Null gives an empty collection. A List or array is converted with ConvertAll, which
        /// sizes the result up front, and any other IList falls back to a LINQ Select over its
        /// elements.
        /// </summary>
        private void SetNormals(IList<Vector3D> value)
        {
            if (value == null)
            {
                normals = new Vector3DCollection();
                return;
            }

            var list = value as List<Vector3D>;
            if (list != null)
            {
                normals = new Vector3DCollection(list.ConvertAll(v => new System.Windows.Media.Media3D.Vector3D(v.X, v.Y, v.Z)));
                normals.Freeze();
                return;
            }

            var array = value as Vector3D[];
            if (array != null)
            {
                normals = new Vector3DCollection(Array.ConvertAll(array, v => new System.Windows.Media.Media3D.Vector3D(v.X, v.Y, v.Z)));
                normals.Freeze();
                return;
            }

            normals = new Vector3DCollection(value.Select(v => new System.Windows.Media.Media3D.Vector3D(v.X, v.Y, v.Z)));
            normals.Freeze();
        }

        /// <summary>
        /// Follows the same branches as SetNormals (null, List, array, then any other IList), and
        /// every case except null ends in a frozen collection.
        /// </summary>
        private void SetPositions(IList<Point3D> value)
        {
            if (value == null)
            {
                positions = new Point3DCollection();
                return;
            }

            var list = value as List<Point3D>;
            if (list != null)
            {
                positions = new Point3DCollection(list.ConvertAll(p => new System.Windows.Media.Media3D.Point3D(p.X, p.Y, p.Z)));
                positions.Freeze();
                return;
            }

            var array = value as Point3D[];
            if (array != null)
            {
                positions = new Point3DCollection(Array.ConvertAll(array, p => new System.Windows.Media.Media3D.Point3D(p.X, p.Y, p.Z)));
                positions.Freeze();
                return;
            }

            positions = new Point3DCollection(value.Select(p => p.ToMedia3D()));
            positions.Freeze();
        }

        /// <summary>
        /// Keeps only X and Y of each point; for example, a list holding (0.5, 1) becomes a
        /// one-element frozen PointCollection with that point.
        /// </summary>
        private void SetTextureCoordinates(IList<Point> value)
        {
            if (value == null)
            {
                textureCoordinates = new PointCollection();
                return;
            }

            var list = value as List<Point>;
            if (list != null)
            {
                textureCoordinates = new PointCollection(list.ConvertAll(p => new System.Windows.Point(p.X, p.Y)));
                textureCoordinates.Freeze();
                return;
            }

            var array = value as Point[];
            if (array != null)
            {
                textureCoordinates = new PointCollection(Array.ConvertAll(array, p => new System.Windows.Point(p.X, p.Y)));
                textureCoordinates.Freeze();
                return;
            }

            textureCoordinates = new PointCollection(value.Select(p => new System.Windows.Point(p.X, p.Y)));
            textureCoordinates.Freeze();
        }
    }
}
