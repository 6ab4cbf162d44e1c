/*
 * A Shape whose geometry is rebuilt from six double dependency properties, each defaulting to 0
 * and each triggering measure and render on change. DefiningGeometry draws one closed figure. It
 * goes out along the start edge, clockwise along the outer arc, in along the end edge, and
 * counterclockwise back along the inner arc.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
/// A ring segment around (CentreX, CentreY) between InnerRadius and Radius, WedgeAngle degrees wide, starting
/// RotationAngle degrees clockwise from the top; StatusControl draws its progress with two of them.
/// </summary>
public class PiePiece : Shape
{
    public static readonly DependencyProperty RadiusProperty = Register("Radius");
    public static readonly DependencyProperty InnerRadiusProperty = Register("InnerRadius");
    public static readonly DependencyProperty WedgeAngleProperty = Register("WedgeAngle");
    public static readonly DependencyProperty RotationAngleProperty = Register("RotationAngle");
    public static readonly DependencyProperty CentreXProperty = Register("CentreX");
    public static readonly DependencyProperty CentreYProperty = Register("CentreY");

    private static DependencyProperty Register(string name) =>
        DependencyProperty.Register(name, typeof(double), typeof(PiePiece),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

    public double Radius { get => (double)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
    public double InnerRadius { get => (double)GetValue(InnerRadiusProperty); set => SetValue(InnerRadiusProperty, value); }
    public double WedgeAngle { get => (double)GetValue(WedgeAngleProperty); set => SetValue(WedgeAngleProperty, value); }
    public double RotationAngle { get => (double)GetValue(RotationAngleProperty); set => SetValue(RotationAngleProperty, value); }
    public double CentreX { get => (double)GetValue(CentreXProperty); set => SetValue(CentreXProperty, value); }
    public double CentreY { get => (double)GetValue(CentreYProperty); set => SetValue(CentreYProperty, value); }

    protected override System.Windows.Media.Geometry DefiningGeometry
    {
        get
        {
            // An arc whose end point equals its start point draws nothing, so a full 360 degree
            // wedge is capped just below it.
            var wedge = Math.Min(WedgeAngle, 359.999);
            Point At(double radius, double angle)
            {
                // Subtracting 90 turns screen angles, where 0 points right and angles grow
                // clockwise because y points down, into angles measured from the top. Angle 0
                // gives (CentreX, CentreY - radius) and angle 90 gives (CentreX + radius,
                // CentreY).
                var rad = (angle - 90) * Math.PI / 180;
                return new Point(CentreX + radius * Math.Cos(rad), CentreY + radius * Math.Sin(rad));
            }
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                // Past 180 degrees the arcs must take the long way round. A wedge of 270 sets this
                // flag, while one of 90 does not.
                var large = wedge > 180;
                context.BeginFigure(At(InnerRadius, RotationAngle), true, true);
                context.LineTo(At(Radius, RotationAngle), true, true);
                context.ArcTo(At(Radius, RotationAngle + wedge), new Size(Radius, Radius), 0, large, SweepDirection.Clockwise, true, true);
                context.LineTo(At(InnerRadius, RotationAngle + wedge), true, true);
                // This arc returns to the start point and closes the ring. With InnerRadius 0 both
                // inner points sit at the centre, and the piece is a plain pie slice.
                context.ArcTo(At(InnerRadius, RotationAngle), new Size(InnerRadius, InnerRadius), 0, large, SweepDirection.Counterclockwise, true, true);
            }
            // Frozen, so the returned geometry cannot be changed afterwards.
            geometry.Freeze();
            return geometry;
        }
    }
}
