/*
 * Draws a point cloud through a PointsVisual3D. Color, points and size are written straight to the
 * visual inside Invoke, without SetValue batching. Bounds are the union of the points, either raw
 * or passed through the owning Model's Transform.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using Rect3D = OBBEBEX.One.Geometry.Rect3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class PointModelImplementor : ModelImplementor, IPointModelImplementor
    {
        public PointModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            Invoke(() => VisualElement = new PointsVisual3D { DepthOffset = 0.0001 });
        }

        public Color Color { set { Invoke(() => ((PointsVisual3D)VisualElement).Color = value.ToMediaColor()); } }
        /// <summary>
        /// Null clears the points; any other value must be a PointGeometryImplementor, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public IPointGeometryImplementor Geometry { set { Invoke(() => ((PointsVisual3D)VisualElement).Points = value != null ? ((PointGeometryImplementor)value).GetPoints() : null); } }
        public double Size { set { Invoke(() => ((PointsVisual3D)VisualElement).Size = value); } }

        public override bool IsTransparent()
        {
            // Any alpha below 255 counts as transparent.
            return ((PointsVisual3D)VisualElement).Color.A < 255;
        }

        public override Rect3D GetBounds()
        {
            var implementor = (PointsVisual3D)VisualElement;

            if (!IncludeInBounds || implementor.Points == null)
            {
                return Rect3D.Empty;
            }

            return Rect3D.Union(implementor.Points.Select(p => p.ToOne()));
        }

        public override Rect3D GetBoundsWithTransformation()
        {
            // Model.Transform is read before the IncludeInBounds check, so Model must be set even
            // when the points are excluded.
            var tranformation3D = Model.Transform;
            var implementor = (PointsVisual3D)VisualElement;
            if (!IncludeInBounds || implementor.Points == null)
            {
                return Rect3D.Empty;
            }
            return Rect3D.Union(implementor.Points.Select(p => tranformation3D.Transform(p.ToOne())));
        }

        protected override IEnumerable<Model3D> GetVisualModels()
        {
            // Yields the Content of the PointsVisual3D, read inside Invoke, so the Model setter
            // can tag it.
            yield return Invoke(() => ((PointsVisual3D)VisualElement).Content);
        }
    }
}
