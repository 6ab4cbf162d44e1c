// The mesh model implementors' default materials.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public static class MaterialBuilder
    {
        /// <summary>
        /// A frozen diffuse material of the brush (its ambient colour the grey of <paramref name="ambient"/>)
        /// with a white highlight of the given power. WPF draws a back face only through a back material,
        /// so a double-sided caller sets the result as both.
        /// </summary>
        public static System.Windows.Media.Media3D.Material CreateMaterial(Brush brush, double specularPower, byte ambient = 255, bool isDoubleSided = false)
        {
            var group = new MaterialGroup();
            group.Children.Add(new DiffuseMaterial(brush) { AmbientColor = System.Windows.Media.Color.FromRgb(ambient, ambient, ambient) });
            group.Children.Add(new SpecularMaterial(Brushes.White, specularPower));
            group.Freeze();
            return group;
        }
    }
}
