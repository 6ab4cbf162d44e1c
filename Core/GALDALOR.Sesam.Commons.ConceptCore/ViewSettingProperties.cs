using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;
using Color = GALDALOR.Sesam.Commons.ConceptCore.Color;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    ///     ViewSetting allows defining how a concept (and its subtree.
    /// </summary>
    public partial class ViewSetting
    {
        private bool openWhenLoaded;

        /// <summary>
        ///     Indicates whether the 3d view should open right away when a new workspace is open
        /// </summary>
        [DataMember]
        [Scriptable]
        public bool OpenWhenLoaded
        {
            // Read by HandleWorkspaceChanged when a workspace is added.
            get => this.openWhenLoaded;
            set => this.SetValue(ref this.openWhenLoaded, value);
        }
        
        private string viewTitle;
        
        /// <summary>
        ///     Title displayed in the upper left corner.
        /// </summary>
        [DataMember]
        [Scriptable]
        public string ViewTitle
        {
            get => this.viewTitle;
            set => this.SetValue(ref this.viewTitle, value);
        }
        
        private string viewSubtitle;
        
        /// <summary>
        ///     Subtitle displayed in the upper left corner, below the title.
        /// </summary>
        [DataMember]
        [Scriptable]
        public string ViewSubtitle
        {
            get => this.viewSubtitle;
            set => this.SetValue(ref this.viewSubtitle, value);
        }
        
        /// <summary>
        /// Defaults to Automatic.
        /// </summary>
        private Color viewTitleColor;
        
        /// <summary>
        ///     Color of the title and subtitle
        /// </summary>
        [DataMember]
        [NotTransparentColor]
        [NotUndefinedColor]
        [Scriptable]
        public Color ViewTitleColor
        {
            get => this.viewTitleColor;
            set => this.SetValue(ref this.viewTitleColor, value);
        }
        
        private bool backgroundGradient;
        
        /// <summary>
        ///     True if the background is a vertical gradient between the top and bottom colors, else the background is solid color.
        /// </summary>
        [DataMember]
        [Scriptable]
        public bool BackgroundGradient
        {
            get => this.backgroundGradient;
            set
            {
                // The enabled flags depend on this value, so they are raised only on a real
                // change, to refresh the editors.
                var hasChanged = this.SetValue(ref this.backgroundGradient, value);
                if (hasChanged)
                {
                    this.RaisePropertyChanged(nameof(this.IsBackgroundColorEnabled));
                    this.RaisePropertyChanged(nameof(this.IsBackgroundTopColorEnabled));
                    this.RaisePropertyChanged(nameof(this.IsBackgroundBottomColorEnabled));
                }
            }
        }

        /// <summary>
        /// Read by IsBackgroundDark when no gradient is set.
        /// </summary>
        private Color backgroundColor;
        
        /// <summary>
        ///     The solid color of the background. Only applies if BackgroundGradient is false.
        /// </summary>
        [DataMember]
        [Scriptable]
        public Color BackgroundColor
        {
            get => this.backgroundColor;
            set => this.SetValue(ref this.backgroundColor, value);
        }

        /// <summary>
        /// Read by IsBackgroundDark when a gradient is set.
        /// </summary>
        private Color backgroundTopColor;
        
        /// <summary>
        ///     The solid color of the top of the background. Only applies if BackgroundGradient is true.
        /// </summary>
        [DataMember]
        [Scriptable]
        public Color BackgroundTopColor
        {
            get => this.backgroundTopColor;
            set => this.SetValue(ref this.backgroundTopColor, value);
        }

        private Color backgroundBottomColor;
        
        /// <summary>
        ///     The solid color of the bottom of the background. Only applies if BackgroundGradient is true.
        /// </summary>
        [DataMember]
        [Scriptable]
        public Color BackgroundBottomColor
        {
            get => this.backgroundBottomColor;
            set => this.SetValue(ref this.backgroundBottomColor, value);
        }

        private bool showInputCoordinateSystem;

        /// <summary>
        ///     Whether to show the coordinate system for input
        /// </summary>
        [DataMember]
        [Scriptable]
        public bool ShowInputCoordinateSystem
        {
            get => this.showInputCoordinateSystem;
            set => this.SetValue(ref this.showInputCoordinateSystem, value);
        }

        private string inputCoordinateSystemLabel;

        /// <summary>
        ///     Label for the input coordinate system.
        /// </summary>
        [DataMember]
        [Scriptable]
        public string InputCoordinateSystemLabel
        {
            get => this.inputCoordinateSystemLabel;
            set => this.SetValue(ref this.inputCoordinateSystemLabel, value);
        }

        /// <summary>
        /// Defaults to 3 m.
        /// </summary>
        private Length inputCoordinateSystemSize;
        
        /// <summary>
        ///     Size of input coordinate system's axes.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length InputCoordinateSystemSize
        {
            get => this.inputCoordinateSystemSize;
            set => this.SetValue(ref this.inputCoordinateSystemSize, value);
        }
        
        /// <summary>
        /// Defaults to 0.5 m.
        /// </summary>
        private Length inputCoordinateSystemDiameter;
        
        /// <summary>
        ///     Diameter of input coordinate system's axes.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length InputCoordinateSystemDiameter
        {
            get => this.inputCoordinateSystemDiameter;
            set => this.SetValue(ref this.inputCoordinateSystemDiameter, value);
        }
        
        private Color coordinateSystemLabelColor;

        /// <summary>
        ///     Color of the coordinate system labels. If not set, a suitable color is chosen based on colors of the background, the label and the label background color.
        /// </summary>
        [DataMember]
        [NotTransparentColor]
        [NotUndefinedColor]
        [Scriptable]
        public Color CoordinateSystemLabelColor
        {
            get => this.coordinateSystemLabelColor;
            set => this.SetValue(ref this.coordinateSystemLabelColor, value);
        }

        /// <summary>
        /// Defaults to Transparent, which is allowed here because, unlike the label color, only
        /// Undefined is rejected.
        /// </summary>
        private Color coordinateSystemLabelBackground;

        /// <summary>
        ///     Background color for the coordinate system labels. If not set, a suitable color is chosen based on colors of the background, the label color and the view's background color.
        /// </summary>
        [DataMember]
        [NotUndefinedColor]
        [Scriptable]
        public Color CoordinateSystemLabelBackground
        {
            get => this.coordinateSystemLabelBackground;
            set => this.SetValue(ref this.coordinateSystemLabelBackground, value);
        }

        private bool showGrid;
        
        /// <summary>
        ///     Whether the grid should be shown.
        /// </summary>
        [DataMember]
        [Scriptable]
        public bool ShowGrid
        {
            get => this.showGrid;
            set => this.SetValue(ref this.showGrid, value);
        }

        /// <summary>
        /// Defaults to Automatic, which is allowed while Transparent and Undefined are rejected.
        /// </summary>
        private Color gridColor;
        
        /// <summary>
        ///     Color of the grid. If it is not set, a suitable color is chosen based on colors of the background and the grid lines to be overlaid on.
        /// </summary>
        [DataMember]
        [NotTransparentColor]
        [NotUndefinedColor]
        [Scriptable]
        public Color GridColor
        {
            get => this.gridColor;
            set => this.SetValue(ref this.gridColor, value);
        }

        /// <summary>
        /// The default is 100 m, with major lines every 10 m and minor lines every 1 m, so 10 major
        /// and 100 minor intervals across.
        /// </summary>
        private Length gridWidth;
        
        /// <summary>
        ///     Grid width (along x axis) in meters.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length GridWidth
        {
            get => this.gridWidth;
            set => this.SetValue(ref this.gridWidth, value);
        }

        private Length gridLength;
        
        /// <summary>
        ///     Grid length (along y axis) in meters.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length GridLength
        {
            get => this.gridLength;
            set => this.SetValue(ref this.gridLength, value);
        }

        /// <summary>
        /// No rule ties this to GridMinorInterval, so the minor interval may exceed the major one.
        /// </summary>
        private Length gridMajorInterval;

        /// <summary>
        ///     Interval between grid lines major lines given in railway notation (1 = one metre).
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length GridMajorInterval
        {
            get => this.gridMajorInterval;
            set => this.SetValue(ref this.gridMajorInterval, value);
        }

        private Length gridMinorInterval;

        /// <summary>
        ///     Interval between minor grid lines given in railway notation (1 = one metre).
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length GridMinorInterval
        {
            get => this.gridMinorInterval;
            set => this.SetValue(ref this.gridMinorInterval, value);
        }

        private Length gridThickness;
        
        /// <summary>
        ///     Grid thickness.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length GridThickness
        {
            get => this.gridThickness;
            set => this.SetValue(ref this.gridThickness, value);
        }


        private bool showCoordinateSystem;
        
        /// <summary>
        ///     Whether to show the coordinate system.
        /// </summary>
        [DataMember]
        [Scriptable]
        public bool ShowCoordinateSystem
        {
            get => this.showCoordinateSystem;
            set => this.SetValue(ref this.showCoordinateSystem, value);
        }

        private Position3D cameraPosition;
        
        /// <summary>
        ///     Camera position.
        /// </summary>
        [DataMember]
        [Scriptable]
        public Position3D CameraPosition
        {
            get => this.cameraPosition;
            set => this.SetValue(ref this.cameraPosition, value);
        }
        
        /// <summary>
        /// Validated by ValidateLookDirection, which rejects zero and undefined directions. The
        /// constructor sets it from the preference defaults.
        /// </summary>
        private Direction3D lookDirection;

        /// <summary>
        ///     Camera look at direction.
        /// </summary>
        [DataMember]
        [Scriptable]
        [ValidationMethod(nameof(ValidateLookDirection))]
        public Direction3D LookDirection
        {
            get => this.lookDirection;
            set => this.SetValue(ref this.lookDirection, value);
        }
        
        /// <summary>
        /// A raw vector with no unit, unlike LookDirection.
        /// </summary>
        private Vector3D upDirection;

        /// <summary>
        ///     Camera's up direction
        /// </summary>
        [DataMember]
        [Scriptable]
        public Vector3D UpDirection
        {
            get => this.upDirection;
            set => this.SetValue(ref this.upDirection, value);
        }
        
        private CameraType cameraType;

        /// <summary>
        ///     Type of camera
        /// </summary>
        [DataMember]
        [Scriptable]
        public CameraType CameraType
        {
            get => this.cameraType;
            set
            {
                // Changing the camera type switches which of FieldOfView and OrthographicWidth is
                // enabled, so both flags and both values are raised to re-run their conditional
                // validation.
                var hasChanged = this.SetValue(ref this.cameraType, value);

                if (hasChanged)
                {
                    this.RaisePropertyChanged(nameof(this.IsFieldOfViewEnabled));
                    this.RaisePropertyChanged(nameof(this.IsOrthographicWidthEnabled));
                    this.RaisePropertyChanged(nameof(this.OrthographicWidth));
                    this.RaisePropertyChanged(nameof(this.IsFieldOfViewEnabled));
                    this.RaisePropertyChanged(nameof(this.FieldOfView));
                }
            }
        }
        
        private Angle fieldOfView;

        /// <summary>
        ///     Camera field of view angle. Only applies if CameraType is set to Perspective.
        /// </summary>
        [DataMember]
        [QuantityRange(typeof(Angle), "10 deg", "180 deg", nameof(IsFieldOfViewEnabled))]
        [Scriptable]
        public Angle FieldOfView
        {
            get => this.fieldOfView;
            set => this.SetValue(ref this.fieldOfView, value);
        }
        
        private Length orthographicWidth;

        /// <summary>
        ///     Orthogonal width of the visible area. Only applies if CameraType is set to Orthographic.
        /// </summary>
        [DataMember]
        [EnabledAndGreaterThanZero(nameof(IsOrthographicWidthEnabled))]
        [Scriptable]
        public Length OrthographicWidth
        {
            get => this.orthographicWidth;
            set => this.SetValue(ref this.orthographicWidth, value);
        }
        
        /// <summary>
        /// Defaults to 0.1 m, while the far plane defaults to 1,000,000 m.
        /// </summary>
        private Length nearPlaneDistance;

        /// <summary>
        ///     Distance from camera to the near clipping plane
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length NearPlaneDistance
        {
            get => this.nearPlaneDistance;
            set
            {
                var hasChanged = this.SetValue(ref this.nearPlaneDistance, value);

                if (hasChanged)
                {
                    // FarPlaneDistance must stay greater than this value, so it is raised to
                    // re-run that check.
                    this.RaisePropertyChanged(nameof(this.FarPlaneDistance));
                }
            }
        }

        private Length farPlaneDistance;
        
        /// <summary>
        ///     Distance from camera to the far clipping plane. Only objects between the two planes are rendered.
        /// </summary>
        [DataMember]
        [GreaterThanValueOf(nameof(NearPlaneDistance))]
        [GreaterThanZero]
        [Scriptable]
        public Length FarPlaneDistance
        {
            get => this.farPlaneDistance;
            set => this.SetValue(ref this.farPlaneDistance, value);
        }
        
        /// <summary>
        /// Multiplies unitless thicknesses in GetDiameter. For example, the default of 0.1 m times
        /// 2 gives a 0.2 m diameter.
        /// </summary>
        private Length lineThicknessScale;

        /// <summary>
        ///     Scale for possible line thicknesses. The thickness values are multiplied by this value.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public Length LineThicknessScale
        {
            get => this.lineThicknessScale;
            set => this.SetValue(ref this.lineThicknessScale, value, PropertyChangedFlags.AffectsConceptVisualization);
        }
        
        private Color labelColor;

        /// <summary>
        ///     The default color of point labels. If it is not explicitly set, a suitable color is chosen depending on the background color.
        /// </summary>
        [DataMember]
        [ColorRequired]
        [Scriptable]
        public Color LabelColor
        {
            get => this.labelColor;
            set => this.SetValue(ref this.labelColor, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        /// <summary>
        /// Defaults to null, which means no label background.
        /// </summary>
        private Color labelBackground;

        /// <summary>
        ///     The default background color of point labels. Set to <c>null</c> if no background should be used.<br />
        ///     If it is not explicitly set, a suitable color is chosen depending on the background and label colors.
        /// </summary>
        [DataMember]
        [Optional]
        [Scriptable]
        [XmlElement(IsNullable = true)]
        public Color LabelBackground
        {
            get => this.labelBackground;
            set => this.SetValue(ref this.labelBackground, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        private Color labelBorderColor;
        
        /// <summary>
        ///     The default border color of point labels. Set to <c>null</c> if no background should be used.<br />
        ///     If it is not explicitly set, a suitable color is chosen depending on the background and label colors.
        /// </summary>
        [DataMember]
        [Optional]
        [Scriptable]
        [XmlElement(IsNullable = true)]
        public Color LabelBorderColor
        {
            get => this.labelBorderColor;
            set => this.SetValue(ref this.labelBorderColor, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        private Length spatialLabelHeight;

        /// <summary>
        ///     The height of point labels where <see cref="LabelSpatiality" /> is <see cref="Spatiality.SpaceFixed" />.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        [ValidNumber]
        public Length SpatialLabelHeight
        {
            get => this.spatialLabelHeight;
            set => this.SetValue(ref this.spatialLabelHeight, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        /// <summary>
        /// A unitless relative height. It defaults to 10.
        /// </summary>
        private double billboardLabelHeight;

        /// <summary>
        ///     The relative height of point labels where <see cref="LabelSpatiality" /> is <see cref="Spatiality.ViewFixed" />.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        [ValidNumber]
        public double BillboardLabelHeight
        {
            get => this.billboardLabelHeight;
            set => this.SetValue(ref this.billboardLabelHeight, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        /// <summary>
        /// Defaults to 0.1 m. No range check is applied.
        /// </summary>
        private Length billboardLabelDepthOffset;

        /// <summary>
        ///     The offset of the billboard label with respect to the camera.<br />
        ///     By default, in 3D view, when a point has no pin, the label is placed at the point (nodes, underwater nodes, and structure handles are excluded). When
        ///     the default rasterizer state is used (depth is tested and written), the sprite is drawn at a position that is offset a bit in position form the 3D
        ///     position, which prevents z-fighting.
        /// </summary>
        [DataMember]
        [Scriptable]
        public Length BillboardLabelDepthOffset
        {
            get => this.billboardLabelDepthOffset;
            set => this.SetValue(ref this.billboardLabelDepthOffset, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        private Color labelPinColor;
        
        /// <summary>
        ///     Pin color of the point labels.
        /// </summary>
        [DataMember]
        [Optional]
        [Scriptable]
        [XmlElement(IsNullable = true)]
        public Color LabelPinColor
        {
            get => this.labelPinColor;
            set => this.SetValue(ref this.labelPinColor, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        /// <summary>
        /// Defaults to 10000.
        /// </summary>
        private int maxNumberOfLabels;

        /// <summary>
        ///     The maximum number of point labels automatically generated for a visualization view. See also
        ///     <see cref="PointLabelPlacementSettings.MaxNumberOfLabels" />.
        /// </summary>
        [DataMember]
        [GreaterThanZero]
        [Scriptable]
        public int MaxNumberOfLabels
        {
            get => this.maxNumberOfLabels;
            set => this.SetValue(ref this.maxNumberOfLabels, value, PropertyChangedFlags.AffectsConceptVisualization);
        }
    }
}
