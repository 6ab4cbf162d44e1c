using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;
using Rect3D = OBBEBEX.One.Geometry.Rect3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for a <see cref="PointModel2D"/>.</summary>
	public class PointModel2DImplementor : ModelImplementor, IPointModel2DImplementor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PointModel2DImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public PointModel2DImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.Invoke(() =>
			{
				// The visual is created on the dispatcher thread because WPF objects may only be
				// used on the thread that created them.
				this.VisualElement = new PointsVisual3D
				{
					DepthOffset = 0.0001, // a small offset to get intersections right
				};
			});
		}

		/// <inheritdoc/>
		public Color Color
		{
			set
			{
				this.Invoke(() =>
				{
					((PointsVisual3D)this.VisualElement).Color = value.ToMediaColor();
				});
			}
		}

		/// <summary>
		/// Sets the geometry 2d.
		/// </summary>
		public PointGeometry2D Geometry
		{
			set
			{
			}
		}

		/// <inheritdoc/>
		public double Size
		{
			set
			{
				this.Invoke(() =>
				{
					((PointsVisual3D)this.VisualElement).Size = value;
				});
			}
		}

		/// <inheritdoc/>
		public override bool IsTransparent() => ((PointsVisual3D)this.VisualElement).Color.A < 255;

		/// <inheritdoc/>
		public override Rect3D GetBounds()
		{
			// The visual is read here without going through the dispatcher, so this must run on
			// the UI thread or on a visual that is not yet bound to another thread.
			var visual = (PointsVisual3D)this.VisualElement;
			if (!this.IncludeInBounds)
			{
				return Rect3D.Empty;
			}

			// This returns the bounds of the untransformed geometry. The transformation is added in a later step.
			return Rect3D.Union(visual.Points.Select(p => p.ToOne()));
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			yield return this.Invoke(() => ((PointsVisual3D)VisualElement).Content);
		}
	}
}
