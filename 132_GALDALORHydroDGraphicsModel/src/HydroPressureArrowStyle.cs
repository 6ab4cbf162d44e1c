/*
 * Plain auto-property settings for drawing hydro pressure arrows: color, diameter, length and a
 * division count.
 */
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel;

public class HydroPressureArrowStyle
{
    public Color Color { get; set; }

    public double Diameter { get; set; }

    public int Divisions { get; set; }

    public double Length { get; set; }
}
