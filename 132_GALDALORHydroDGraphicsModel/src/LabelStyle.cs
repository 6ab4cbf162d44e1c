using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GALDALOR.HydroD.GraphicsModel
{
    /// <summary>
    /// Defines a label's style.
    /// </summary>
    /// <seealso cref="NodeStyle.LabelStyle"/>
    public class LabelStyle
    {
        /// <summary>
        /// Nullable colours (background, border) use null to mean no colour has been set, unlike
        /// the foreground and pin colours, which always hold a value.
        /// </summary>
        private Color? background;
        private double depthOffset;
        private double worldDepthOffset;
        private double offset;
        /// <summary>
        /// Used together with renderAsBillboard; the other offsets are along or across the primary
        /// normal at the label position.
        /// </summary>
        private Vector billboardOffset;
        private Color foreground;
        private Color pinColor;
        private Color? borderColor;
        private double size;
        private bool renderAsBillboard;
        private bool isDoubleSided;
        private int maxNumberOfLabels;

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelStyle"/> class.
        /// </summary>
        public LabelStyle()
        {
            // Labels start with no background and no border colour; callers opt in by assigning a
            // value.
            background = null;
            depthOffset = 0.0;
            worldDepthOffset = 0.0;
            offset = 0.0;
            billboardOffset = Vector.Zero;
            // Default text and pin colours. Any caller that assigns Foreground or PinColor
            // replaces these outright.
            foreground = new Color(200, 255, 255, 255);
            pinColor = new Color(250, 255, 0, 0);
            borderColor = null;
            // Font size is in points, per the Size property.
            size = 12.0;
            // Billboard rendering is on by default, so labels turn to face the camera unless a
            // caller switches it off.
            renderAsBillboard = true;
            // Single-sided by default, which matches the IsDoubleSided description: a label is
            // legible from one side only.
            isDoubleSided = false;
            // Caps how many labels are rendered at once. The setter accepts any int, including
            // zero or negative values, without checking.
            maxNumberOfLabels = 30;
        }

        /// <summary>
        /// Color to serve as the label background.
        /// </summary>
        public Color? Background
        {
            get => background;
            set => background = value;
        }

        /// <summary>
        /// Offset along the primary normal at the position.
        /// </summary>
        public double DepthOffset
        {
            get => depthOffset;
            set => depthOffset = value;
        }

        /// <summary>
        /// Offset along the primary normal at the position 
        /// from <see cref="Rendering.RenderObject.Position"/> at which the pin will be rendered.
        /// </summary>
        public double WorldDepthOffset
        {
            get => worldDepthOffset;
            set => worldDepthOffset = value;
        }

        /// <summary>
        /// Offset perpendicular to the primary normal from <see cref="Rendering.RenderObject.Position"/> 
        /// at which the pin will be rendered.
        /// </summary>
        public double Offset
        {
            get => offset;
            set => offset = value;
        }

        /// <summary>
        /// Offset in billboard coordinate system from <see cref="Rendering.RenderObject.Position"/> 
        /// at which the pin will be rendered.
        /// </summary>
        public Vector BillboardOffset
        {
            get => billboardOffset;
            set => billboardOffset = value;
        }

        /// <summary>
        /// Color of the label text.
        /// </summary>
        public Color Foreground
        {
            get => foreground;
            set => foreground = value;
        }

        /// <summary>
        /// Color of the pin.
        /// </summary>
        public Color PinColor
        {
            get => pinColor;
            set => pinColor = value;
        }

        /// <inheritdoc cref="OBBEBEX.One.Graphics.Text.BorderColor"/>
        public Color? BorderColor
        {
            get => borderColor;
            set => borderColor = value;
        }

        /// <summary>
        /// Font size, in points.
        /// </summary>
        public double Size
        {
            // Not validated; zero or negative sizes pass straight through.
            get => size;
            set => size = value;
        }

        /// <summary>
        /// Indicates if the text plane should be rotated automatically to face the camera.
        /// </summary>
        /// <value>A value indicating if the text plane will be rotated automatically to face the camera.</value>
        public bool RenderAsBillboard
        {
            get => renderAsBillboard;
            set => renderAsBillboard = value;
        }

        /// <summary>
        /// Indicates if the main normal of the text plane should render double sided.
        /// This implies that the labels can be legible from <b>both sides</b> of the display.
        /// </summary>
        /// <value><see langword="true"/> if double sided; <see langword="false"/> otherwise.</value>
        public bool IsDoubleSided
        {
            get => isDoubleSided;
            set => isDoubleSided = value;
        }

        /// <summary>
        /// The maximum number of labels being rendered.
        /// </summary>
        /// <value>The maximum number of labels being rendered.</value>
        public int MaxNumberOfLabels
        {
            // Not validated; whatever is stored here is the limit the renderer receives.
            get => maxNumberOfLabels;
            set => maxNumberOfLabels = value;
        }
    }
}
