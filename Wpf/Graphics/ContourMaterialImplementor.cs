/*
 * Turns a map from scale value to color into a horizontal linear-gradient material, using each key
 * as a gradient stop offset. When IsGradient is false, extra stops are inserted so each color
 * fills a solid band up to the next key instead of blending into it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class ContourMaterialImplementor : MaterialImplementor, IContourMaterialImplementor
    {
        public ContourMaterialImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public System.Collections.Generic.Dictionary<double, Color> Colors
        {
            set
            {
                // Absolute mapping with the gradient line running from (0,0) to (1,0) means a
                // stop's offset equals the x coordinate where its color lands.
                var gb = new LinearGradientBrush { StartPoint = new System.Windows.Point(0, 0), EndPoint = new System.Windows.Point(1, 0) };
                gb.MappingMode = BrushMappingMode.Absolute;

                GradientStop last = null;

                foreach (var kvp in value.OrderBy(kvp => kvp.Key))
                {
                    // this statement is to get correct rendering of non-gradient scales
                    if (!IsGradient)
                    {
                        if (last != null)
                        {
                            gb.GradientStops.Add(new GradientStop(last.Color, kvp.Key));
                        }
                    }

                    var gs = new GradientStop(kvp.Value.ToMediaColor(), kvp.Key);
                    gb.GradientStops.Add(gs);
                    last = gs;
                }

                // this statement is to get correct rendering of non-gradient scales
                if (!IsGradient && last != null)
                {
                    gb.GradientStops.Add(new GradientStop(last.Color, 1.0));
                }

                // Frozen so the brush, built on the calling thread, can be used inside the
                // dispatcher-thread Invoke below.
                gb.Freeze();

                Invoke(() =>
                {
                    var materialGroup = new MaterialGroup();
                    materialGroup.Children.Add(new DiffuseMaterial(gb) { Color = System.Windows.Media.Colors.White });
                    materialGroup.Children.Add(new SpecularMaterial(Brushes.DarkGray, 40.0));
                    materialGroup.Freeze();
                    Material = materialGroup;
                });
            }
        }

        /// <summary>
        /// Read while Colors is being set, so it must be assigned before Colors to affect the
        /// stops.
        /// </summary>
        public bool IsGradient { get; set; }
    }
}
