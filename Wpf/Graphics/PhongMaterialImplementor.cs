/*
 * Assembles a Phong-style material from separate diffuse, specular and emissive parts, and each
 * Diffuse, Shininess or Specular change rebuilds a frozen MaterialGroup from whichever parts are
 * set. The shininess and specular fields keep the last value of each, so either property can be
 * set first without losing the other.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class PhongMaterialImplementor : MaterialImplementor, IPhongMaterialImplementor
    {
        private double shininess;
        private Color specular;

        public PhongMaterialImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public Color Ambient
        {
            set
            {
            }
        }

        public Color Diffuse
        {
            set
            {
                // Ambient response is set to black, so this layer reacts to diffuse light only.
                DiffuseMaterial = new DiffuseMaterial(new SolidColorBrush(value.ToMediaColor())){ AmbientColor = System.Windows.Media.Colors.Black  };
                UpdateMaterial();
            }
        }

        public DiffuseMaterial DiffuseMaterial { get; set; }

        /// <summary>
        /// Assigning this directly does not rebuild Material; it is picked up on the next Diffuse,
        /// Shininess or Specular change.
        /// </summary>
        public EmissiveMaterial EmissiveMaterial { get; set; }

        public double Shininess
        {
            set
            {
                shininess = value;
                SpecularMaterial = new SpecularMaterial(new SolidColorBrush(specular.ToMediaColor()), value);
                UpdateMaterial();
            }
        }

        public Color Specular
        {
            set
            {
                specular = value;
                SpecularMaterial = new SpecularMaterial(new SolidColorBrush(value.ToMediaColor()), shininess);
                UpdateMaterial();
            }
        }

        public SpecularMaterial SpecularMaterial { get; set; }

        private void UpdateMaterial()
        {
            Invoke(() =>
            {
                // Parts are added in diffuse, specular, emissive order and null parts are skipped,
                // so a material with only Diffuse set yields a one-child group.
                var group = new MaterialGroup();
                if (DiffuseMaterial is not null)
                {
                    group.Children.Add(DiffuseMaterial);
                }
                if (SpecularMaterial is not null)
                {
                    group.Children.Add(SpecularMaterial);
                }
                if (EmissiveMaterial is not null)
                {
                    group.Children.Add(EmissiveMaterial);
                }
                group.Freeze();

                Material = group;
            });
        }
    }
}
