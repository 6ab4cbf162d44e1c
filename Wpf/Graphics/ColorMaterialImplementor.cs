/*
 * Builds a frozen WPF material from one color: a diffuse layer whose brush and ambient color are
 * both that color, plus a fixed dark-gray specular layer with power 40. Transparency follows the
 * alpha channel, so A = 255 reads as opaque and any lower alpha, such as 128, as transparent.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class ColorMaterialImplementor : MaterialImplementor, IColorMaterialImplementor
    {
        private bool isTransparent;

        public ColorMaterialImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public Color Color
        {
            set
            {
                Invoke(() =>
                {
                    var materialGroup = new MaterialGroup();
                    materialGroup.Children.Add(new DiffuseMaterial(new SolidColorBrush(value.ToMediaColor())) { AmbientColor = value.ToMediaColor() });
                    materialGroup.Children.Add(new SpecularMaterial(Brushes.DarkGray, 40.0));
                    Material = materialGroup;
                    Material.Freeze();
                    isTransparent = value.A < 255;
                });
            }
        }

        public override bool IsTransparent() => isTransparent;
    }
}
