// The factory that VisualizationView and the picture export create: it makes the WPF implementor of
// each scene-graph object.
using System.Windows;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>Creates the WPF implementors of scene-graph objects, owned by the UI thread's dispatcher.</summary>
    public class WpfGraphicsFactory : IGraphicsFactory
    {
        private readonly Dispatcher dispatcher;

        public WpfGraphicsFactory()
            : this(Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher)
        {
        }

        public WpfGraphicsFactory(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>Objects with no WPF counterpart here (cuboids, polygons, grids, ...) get none and are not drawn.</summary>
        public object CreateImplementor(object owner) => owner switch
        {
            CompositeModel => new CompositeModelImplementor(dispatcher),
            AnnotationLineModel => new AnnotationLineModelImplementor(dispatcher),
            AnnotationPointModel => new AnnotationPointModelImplementor(dispatcher),
            BillboardTextModel => new BillboardTextModelImplementor(dispatcher),
            Camera => new CameraImplementor(dispatcher),
            ColorMaterial => new ColorMaterialImplementor(dispatcher),
            CutPlanes => new CutPlanesImplementor(dispatcher),
            LineGeometryBuilder => new LineGeometryImplementor(dispatcher),
            PointGeometryBuilder => new PointGeometryImplementor(dispatcher),
            _ => null,
        };
    }
}
