using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for a <see cref="AnnotationPointModel"/>.</summary>
	public class AnnotationPointModelImplementor : PointModelImplementor, IAnnotationPointModelImplementor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AnnotationPointModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public AnnotationPointModelImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
		}
	}
}
