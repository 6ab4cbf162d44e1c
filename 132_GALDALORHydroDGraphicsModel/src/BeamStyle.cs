/*
 * Beam-specific drawing settings on top of ElementStyle: fill and back colors, section division
 * count, and wireframe color and thickness.
 */
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel;

public class BeamStyle : ElementStyle
{
    public Color BackColor { get; set; }

    public Color Color { get; set; }

    public int SectionDivisions { get; set; }

    public Color WireframeColor { get; set; }

    public double WireframeThickness { get; set; }
}
