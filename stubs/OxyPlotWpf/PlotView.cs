// Stand-in for OxyPlot.Wpf's PlotView (see OxyPlotWpf.csproj), written from its caller.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using OxyPlot;

[assembly: System.Windows.Markup.XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>Shows a plot model at the control's size; redrawn when the model or the size changes.</summary>
    public class PlotView : Image
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, (d, e) => ((PlotView)d).Redraw()));

        public PlotView()
        {
            Stretch = System.Windows.Media.Stretch.None;
            SizeChanged += (s, e) => Redraw();
        }

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// The updateData argument is ignored here. OxyPlot's PlotView updates the model's data
        /// when it is true, while this stub only exports the model again as a PNG bitmap.
        /// </summary>
        public void InvalidatePlot(bool updateData = true) => Redraw();

        private void Redraw()
        {
            var width = (int)Math.Max(ActualWidth, 1);
            var height = (int)Math.Max(ActualHeight, 1);
            if (Model == null || width < 2 || height < 2)
            {
                Source = null;
                return;
            }

            using var stream = new MemoryStream();
            new OxyPlot.SkiaSharp.PngExporter { Width = width, Height = height }.Export(Model, stream);
            stream.Position = 0;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            Source = bitmap;
        }
    }
}
