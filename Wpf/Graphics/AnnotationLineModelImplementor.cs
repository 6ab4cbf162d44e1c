using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for a <see cref="AnnotationLineModel"/>.</summary>
	public class AnnotationLineModelImplementor : LineModelImplementor, IAnnotationLineModelImplementor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AnnotationLineModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public AnnotationLineModelImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
		}
	}
}
