/*
 * Defines two beam cross-sections whose dimensions and integration-point counts live in private
 * fields. Every property setter compares the new value with the stored one. When they differ, it
 * calls a setup method with the full parameter list, passing the current values for every other
 * parameter; an equal value does nothing. Outline areas come straight from the stored fields. The
 * I-section also derives partial areas and an area-weighted origin along its local Z axis.
 */
using System;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public partial class PipeSection : BeamSection
    {
        private double _Outer_diameter;
        private int _nCircum;
        private int _nRad;
        private double _Inner_diameter;
        private double _Thickness;

        public double InnerDiameter
        {
            set
            {
                // This is an exact floating-point comparison, so any change, however small, calls
                // SetupPipe. SetupPipe takes the inner diameter, thickness, outer diameter,
                // circumferential count and radial count in that order.
                if (this._Inner_diameter != value)
                {
                    this.SetupPipe(value, this._Thickness, this._Outer_diameter, this._nCircum, this._nRad);
                }
            }
            get { return this._Inner_diameter; }
        }

        public int NumberOfCircumferentialIntegrationPoints
        {
            set
            {
                if (this._nCircum != value)
                {
                    // The new count replaces only the fourth argument; the diameters, thickness
                    // and radial count are passed as currently stored.
                    this.SetupPipe(this._Inner_diameter, this._Thickness, this._Outer_diameter, value, this._nRad);
                }
            }
            get { return this._nCircum; }
        }

        public int NumberOfRadialIntegrationPoints
        {
            set
            {
                if (this._nRad != value)
                {
                    // The new radial count goes last, after the unchanged circumferential count.
                    this.SetupPipe(this._Inner_diameter, this._Thickness, this._Outer_diameter,
                        this._nCircum, value);
                }
            }
            get { return this._nRad; }
        }

        public double OuterDiameter
        {
            set
            {
                if (this._Outer_diameter != value)
                {
                    // The counts are read through the public getters, which return the same fields
                    // as the other setters use.
                    this.SetupPipe(this._Inner_diameter, this._Thickness, value, this.NumberOfCircumferentialIntegrationPoints,
                        this.NumberOfRadialIntegrationPoints);
                }
            }
            get { return this._Outer_diameter; }
        }

        public double Thickness
        {
            set
            {
                if (this._Thickness != value)
                {
                    this.SetupPipe(this._Inner_diameter, value, this._Outer_diameter, this.NumberOfCircumferentialIntegrationPoints,
                        this.NumberOfRadialIntegrationPoints);
                }
            }
            get { return this._Thickness; }
        }

        public override string TypeName
        {
            get { return "Pipe Section"; }
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            return null;
        }

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
        }

        public override double GetOutlineArea()
        {
            // Annulus area π/4·(D² − d²), computed from the two diameters alone; thickness plays
            // no part. For D = 2 and d = 1 this gives π/4·3 ≈ 2.356.
            return Math.PI / 4 * (Math.Pow(this._Outer_diameter, 2) - Math.Pow(this._Inner_diameter, 2));
        }
    }

    public partial class UnsymmetricalISection : BeamSection
    {
        private double _BottomFlangeHalfWidth;
        private double _BottomFlangeThickness;
        private double _BottomFlangeWidth;
        private double _Height;
        private int _nIntegrationBeam;
        private int _nIntegrationBottom;
        private int _nIntegrationTop;
        private double _TopFlangeHalfWidth;
        private double _TopFlangeThickness;
        private double _TopFlangeWidth;
        private double _WebThickness;

        public double BottomFlangeHalfWidth
        {
            set
            {
                // Setup takes bottom half width, bottom width, top half width, top width, height,
                // bottom thickness, top thickness and web thickness, then the top, bottom and web
                // integration counts. Each setter passes the stored values and puts its own value
                // in its position.
                if (this._BottomFlangeHalfWidth != value)
                {
                    this.Setup(value, this._BottomFlangeWidth, this._TopFlangeHalfWidth, this._TopFlangeWidth, this._Height,
                        this._BottomFlangeThickness, this._TopFlangeThickness, this._WebThickness,
                        this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._BottomFlangeHalfWidth; }
        }

        public double BottomFlangeThickness
        {
            set
            {
                if (this._BottomFlangeThickness != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height, value, this._TopFlangeThickness, this._WebThickness, this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._BottomFlangeThickness; }
        }

        public double BottomFlangeWidth
        {
            set
            {
                if (this._BottomFlangeWidth != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, value, this._TopFlangeHalfWidth, this._TopFlangeWidth, this._Height,
                        this._BottomFlangeThickness, this._TopFlangeThickness, this._WebThickness,
                        this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._BottomFlangeWidth; }
        }

        public double Height
        {
            set
            {
                if (this._Height != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, value,
                        this._BottomFlangeThickness, this._TopFlangeThickness, this._WebThickness, this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._Height; }
        }

        public int NumberOfIntegrationPointsBeam
        {
            set
            {
                // Integer counts are compared exactly, so only a real change calls Setup.
                if (this._nIntegrationBeam != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height, this._BottomFlangeThickness,
                        this._TopFlangeThickness, this._WebThickness, this._nIntegrationTop, this._nIntegrationBottom, value);
                }
            }
            get { return this._nIntegrationBeam; }
        }

        public int NumberOfIntegrationPointsBottom
        {
            set
            {
                if (this._nIntegrationBottom != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height, this._BottomFlangeThickness,
                        this._TopFlangeThickness, this._WebThickness, this._nIntegrationTop, value, this._nIntegrationBeam);
                }
            }
            get { return this._nIntegrationBottom; }
        }

        public int NumberOfIntegrationPointsTop
        {
            set
            {
                if (this._nIntegrationTop != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height, this._BottomFlangeThickness,
                        this._TopFlangeThickness, this._WebThickness, value, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._nIntegrationTop; }
        }

        public double TopFlangeHalfWidth
        {
            set
            {
                if (this._TopFlangeHalfWidth != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, value, this._TopFlangeWidth, this._Height,
                        this._BottomFlangeThickness, this._TopFlangeThickness, this._WebThickness,
                        this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._TopFlangeHalfWidth; }
        }

        public double TopFlangeThickness
        {
            set
            {
                if (this._TopFlangeThickness != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height, this._BottomFlangeThickness, value, this._WebThickness, this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._TopFlangeThickness; }
        }

        public double TopFlangeWidth
        {
            set
            {
                if (this._TopFlangeWidth != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth, value, this._Height, this._BottomFlangeThickness, this._TopFlangeThickness, this._WebThickness, this._nIntegrationTop, this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._TopFlangeWidth; }
        }

        public override string TypeName
        {
            get { return "Unsymmetrical I-Section"; }
        }

        public double WebThickness
        {
            set
            {
                if (this._WebThickness != value)
                {
                    this.Setup(this._BottomFlangeHalfWidth, this._BottomFlangeWidth, this._TopFlangeHalfWidth,
                        this._TopFlangeWidth, this._Height,
                        this._BottomFlangeThickness, this._TopFlangeThickness, value, this._nIntegrationTop,
                        this._nIntegrationBottom, this._nIntegrationBeam);
                }
            }
            get { return this._WebThickness; }
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            return null;
        }

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
        }

        public override double GetOutlineArea()
        {
            // Sums full width times thickness for each flange plus the web between them. For
            // widths 6 and 4, flange thicknesses 1, height 10 and web thickness 0.5, this gives 6
            // + 8·0.5 + 4 = 14.
            return _TopFlangeWidth * _TopFlangeThickness +
                   (_Height - _TopFlangeThickness - _BottomFlangeThickness) * _WebThickness +
                   _BottomFlangeWidth * _BottomFlangeThickness;
        }

        /// <summary>
        /// Web height between the flanges, obtained by taking both flange thicknesses off the total
        /// height; for height 10 and flanges of 1 it is 8.
        /// </summary>
        private double EffectiveWebHeight
        {
            get { return this._Height - this._TopFlangeThickness - this._BottomFlangeThickness; }
        }

        private double AreaWeb
        {
            get { return this.EffectiveWebHeight * this._WebThickness; }
        }

        /// <summary>
        /// AreaTop and AreaBottom serve only as weights in GetOrigin.
        /// </summary>
        private double AreaTop
        {
            get { return this._TopFlangeHalfWidth * this._TopFlangeThickness; }
        }

        private double AreaBottom
        {
            get { return this._BottomFlangeHalfWidth * this._BottomFlangeThickness; }
        }

        /// <summary>
        /// Area-weighted centroid of the web and both flanges along the local Z axis. The web
        /// centre sits half the web height above the axis origin. Each flange centre sits half the
        /// web height plus half its own thickness beyond the web centre.
        /// </summary>
        private Point GetOrigin()
        {
            Point midWeb = this._localAxis.Origin + this.EffectiveWebHeight / 2 * this._localAxis.AxisZ;
            // Example: a web height of 8 and flange thicknesses of 1 place the web centre at z =
            // 4, the bottom flange at z = −0.5 and the top flange at z = 8.5 from the axis origin.
            Point midBottom = midWeb + (this.EffectiveWebHeight + this._BottomFlangeThickness) / 2 * (-this._localAxis.AxisZ);
            Point midTop = midWeb + (this.EffectiveWebHeight + this._TopFlangeThickness) / 2 * this._localAxis.AxisZ;

            // Each area is read once into a local, so the property chain runs a single time per
            // piece.
            double areaWeb = this.AreaWeb;
            double areaTop = this.AreaTop;
            double areaBottom = this.AreaBottom;
            double combinedArea = areaWeb + areaTop + areaBottom;

            // Each centre is weighted by its area and the sum is divided by the total, so the
            // larger flange pulls the origin toward its side.
            Point origin = (midWeb * areaWeb + midBottom * areaBottom + midTop * areaTop) / combinedArea;

            return origin;
        }
    }
}
