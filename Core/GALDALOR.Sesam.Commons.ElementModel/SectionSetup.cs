namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// The setup halves of the partial section classes of PipeSection.cs: each stores the dimensions that its
    /// property setters pass in.
    /// </summary>
    public partial class PipeSection
    {
        private void SetupPipe(double innerDiameter, double thickness, double outerDiameter, int nCircum, int nRad)
        {
            _Inner_diameter = innerDiameter;
            _Thickness = thickness;
            _Outer_diameter = outerDiameter;
            _nCircum = nCircum;
            _nRad = nRad;
        }
    }

    public partial class UnsymmetricalISection
    {
        /// <summary>The section's local axes: origin and Z axis in the section plane.</summary>
        private readonly (Point Origin, Point AxisZ) _localAxis = (new Point(0, 0, 0), new Point(0, 0, 1));

        private void Setup(double bottomFlangeHalfWidth, double bottomFlangeWidth, double topFlangeHalfWidth, double topFlangeWidth,
            double height, double bottomFlangeThickness, double topFlangeThickness, double webThickness, int nIntegrationTop,
            int nIntegrationBottom, int nIntegrationBeam)
        {
            _BottomFlangeHalfWidth = bottomFlangeHalfWidth;
            _BottomFlangeWidth = bottomFlangeWidth;
            _TopFlangeHalfWidth = topFlangeHalfWidth;
            _TopFlangeWidth = topFlangeWidth;
            _Height = height;
            _BottomFlangeThickness = bottomFlangeThickness;
            _TopFlangeThickness = topFlangeThickness;
            _WebThickness = webThickness;
            _nIntegrationTop = nIntegrationTop;
            _nIntegrationBottom = nIntegrationBottom;
            _nIntegrationBeam = nIntegrationBeam;
        }
    }
}
