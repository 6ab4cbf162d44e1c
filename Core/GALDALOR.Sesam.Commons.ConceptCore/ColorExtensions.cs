// The hue operations of the graphics colour, for the concept colour; used by Concept's contrast
// colour.
using GisColor = OBBEBEX.One.Graphics.Color;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class ColorExtensions
    {
        public static OBBEBEX.One.Graphics.Hsv ToHsv(this Color c) => ((GisColor)c).ToHsv();

        public static Color ChangeHue(this Color c, double hue) => ((GisColor)c).ChangeHue(hue);
    }
}
