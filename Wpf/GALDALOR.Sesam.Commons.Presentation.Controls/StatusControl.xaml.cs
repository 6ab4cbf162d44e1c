/*
 * Shows a percentage as a ring split into two wedges. Piece1 covers the completed part and Piece2,
 * filled light grey, covers the rest. Both a change of Progress and a resize of the control lead
 * to UpdateSlices, which recomputes the wedge angles. The resize handler first sets the shared
 * centre and radii.
 */
#region usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#endregion

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
///     Interaction logic for StatusControl.xaml
/// </summary>
public partial class StatusControl : UserControl
{
    /// <summary>
    /// Progress is read as a percentage with a default of 0, and every change redraws the wedges
    /// through ProgressChanged.
    /// </summary>
    public static readonly DependencyProperty ProgressProperty =
        DependencyProperty.Register("Progress", typeof(double), typeof(StatusControl),
            new PropertyMetadata(0.0, ProgressChanged));

    /// <summary>
    ///     Standard constructor.
    /// </summary>
    public StatusControl()
    {
        InitializeComponent();
        SizeChanged += StatusControl_SizeChanged;
    }

    /// <summary>
    ///     The amount of progress that is shown on the control.
    /// </summary>
    public double Progress
    {
        get => (double)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    private static void ProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as StatusControl).UpdateSlices();
    }

    private void StatusControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var control = this;
        var centreX = control.ActualWidth / 2.0;
        Piece1.CentreX = Piece2.CentreX = centreX;
        var actualHeight = control.ActualHeight;
        Piece1.CentreY = Piece2.CentreY = actualHeight / 2.0;
        // The radius is half the smaller side, so the ring fits the control. For example, 200 by
        // 100 gives centre (100, 50), radius 50 and inner radius 15.
        Piece1.Radius = Piece2.Radius = Math.Min(Piece1.CentreX, Piece1.CentreY);
        Piece1.InnerRadius = Piece2.InnerRadius = Piece1.Radius * 0.3;
        UpdateSlices();
    }


    private void UpdateSlices()
    {
        // Converts percent to degrees, so 25 gives 90. Both angles are held below 360: 100 gives
        // 359.999 with a 0.001 remainder, and 0 gives a remainder of 359.999.
        var progressAngle = Progress * 0.01 * 360.0;
        if (progressAngle >= 360.0) {
            progressAngle = 359.999;
        }

        var remainderAngle = 360.0 - progressAngle;
        if (remainderAngle >= 360.0) {
            remainderAngle = 359.999;
        }

        Piece1.RotationAngle = 0.0;
        Piece1.WedgeAngle = progressAngle;
        // Piece2 starts where Piece1 ends, so together they cover the circle.
        Piece2.RotationAngle = Piece1.WedgeAngle;
        Piece2.WedgeAngle = remainderAngle;
        Piece2.Fill = Brushes.LightGray;
        Piece1.StrokeThickness = Piece2.StrokeThickness = 0.0;
    }
}
