/*
 * Backs a line model with a LinesVisual3D created at construction and stored as VisualElement,
 * forwarding color and thickness to it on the dispatcher thread. Bounds come from the line points,
 * and transparency comes from the color's alpha.
 */
using OBBEBEX.One.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Rect3D = OBBEBEX.One.Geometry.Rect3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class LineModel2DImplementor : ModelImplementor, ILineModel2DImplementor
    {
        public LineModel2DImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
            // Created inside Invoke so the visual belongs to the dispatcher thread; the returned
            // value is not used.
            Invoke<Visual3D>(() =>
            {
                var linesVisual3D = new LinesVisual3D { DepthOffset = 0.0001 };
                VisualElement = linesVisual3D;
                return linesVisual3D;
            });
        }

        public Color Color
        {
            set => Invoke(() => ((LinesVisual3D)VisualElement).Color = value.ToMediaColor());
        }

        public LineGeometry2D Geometry
        {
            set
            {
            }
        }

        public double Thickness
        {
            set
            {
                Invoke(() => ((LinesVisual3D)VisualElement).Thickness = value);
            }
        }

        public override bool IsTransparent() => ((LinesVisual3D)VisualElement).Color.A < 255;

        public override Rect3D GetBounds()
        {
            var lines = (LinesVisual3D)VisualElement;

            // Excluded models report Rect3D.Empty; otherwise the box encloses every line point.
            if (!IncludeInBounds)
            {
                return Rect3D.Empty;
            }

            return Rect3D.Union(lines.Points.Select(p => p.ToOne()));
        }

        protected override IEnumerable<Model3D> GetVisualModels()
        {
            // The iterator is lazy, so Content is fetched on the dispatcher thread only when the
            // sequence is enumerated.
            yield return Invoke(() => ((LinesVisual3D)VisualElement).Content);
        }
    }
}
