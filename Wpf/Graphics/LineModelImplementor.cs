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
	/// <summary>Implementation for a <see cref="LineModel"/>.</summary>
	public class LineModelImplementor : ModelImplementor, ILineModelImplementor
	{
		private ILineGeometryImplementor geometry;

		/// <summary>
		/// Initializes a new instance of the <see cref="LineModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public LineModelImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.Invoke(() =>
			{
				// Lines are drawn slightly toward the camera so they stay visible where they lie
				// on coincident surfaces.
				this.VisualElement = new LinesVisual3D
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
					((LinesVisual3D)this.VisualElement).Color = value.ToMediaColor();
				});
			}
		}

		/// <inheritdoc/>
		public ILineGeometryImplementor Geometry
		{
			get
			{
				return this.geometry;
			}

			set
			{
				// The geometry is stored before the dispatch, so the getter returns the new value
				// right away; a null geometry clears the points.
				this.geometry = value;
				this.Invoke(() =>
				{
					((LinesVisual3D)this.VisualElement).Points = ((LineGeometryImplementor)value)?.GetPoints();
				});
			}
		}

		/// <inheritdoc/>
		public double Thickness
		{
			set
			{
				this.Invoke(() =>
				{
					((LinesVisual3D)this.VisualElement).Thickness = value;
				});
			}
		}

		/// <inheritdoc/>
		public override bool IsTransparent() => ((LinesVisual3D)this.VisualElement).Color.A < 255;

		/// <inheritdoc/>
		public override Rect3D GetBounds()
		{
			var visual = (LinesVisual3D)this.VisualElement;
			if (!this.IncludeInBounds || visual.Points == null)
			{
				return Rect3D.Empty;
			}

			// This returns the bounds of the untransformed geometry. The transformation is added in a later step.
			return Rect3D.Union(visual.Points.Select(p => p.ToOne()));
		}

		/// <inheritdoc/>
		public override Rect3D GetBoundsWithTransformation()
		{
			// The transform is read before the IncludeInBounds check, so Model has to be available
			// even when the result is empty.
			var transform = this.Model.Transform;
			var visual = (LinesVisual3D)this.VisualElement;
			if (!this.IncludeInBounds || visual.Points == null)
			{
				return Rect3D.Empty;
			}

			// This returns the bounds of the transformed geometry. The transformation is added here,
			// because it is given relative to the current coordinate system.
			return Rect3D.Union(visual.Points.Select(p => transform.Transform(p.ToOne())));
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			yield return this.Invoke(() => ((LinesVisual3D)this.VisualElement).Content);
		}
	}
}
