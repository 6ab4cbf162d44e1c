using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    /// <summary>
    /// Defines the style of a node.
    /// </summary>
    public partial class NodeStyle
    {
        /// <summary>
        /// A fixed colour plus two optional runtime schemes: a value function with a range map, and
        /// an index function with an indexed map. Each function is paired with its own map.
        /// </summary>
        private Color color;
        private double diameter;
        private int divisions;
        /// <summary>
        /// All of these fields are nullable and start null, so a new style draws every node in the
        /// single fixed Color with no labels.
        /// </summary>
        private NodeColorFunc? colorFunction;
        private RangeColorMap? colorMap;
        private NodeIndexedColorFunc? indexedColorFunction;
        private IndexedColorMap? indexedColorMap;
        private NodeLabelFunc? labelFunction;
        private LabelStyle? labelStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeStyle"/> class.
        /// </summary>
        public NodeStyle()
        {
            // Float literals are mixed with an integer first argument here; the same Color
            // constructor takes integer arguments elsewhere in these files.
            color = new Color(250, 0f, 0f, 0f);
            // Per the Diameter property, this is a size in pixels, not in model units.
            diameter = 0.6;
            // Sector count for the node symbol; more sectors give a rounder symbol at the cost of
            // more geometry per node.
            divisions = 20;
            colorFunction = null;
            colorMap = null;
            indexedColorFunction = null;
            indexedColorMap = null;
            // A label function on its own comes with no LabelStyle, since labelStyle also defaults
            // to null.
            labelFunction = null;
            labelStyle = null;
        }

        /// <summary>
        /// Gets and sets the node point color.
        /// </summary>
        public Color Color
        {
            get => color;
            set => color = value;
        }

        /// <summary>
        /// The diameter in pixels of the node symbol.
        /// </summary>
        public double Diameter
        {
            get => diameter;
            set => diameter = value;
        }

        /// <summary>
        /// The number of sectors used when drawing the node symbol.
        /// </summary>
        public int Divisions
        {
            get => divisions;
            set => divisions = value;
        }

        /// <summary>
        /// An optional function used to specify the node color value at runtime for the view.
        /// </summary>
        public NodeColorFunc? ColorFunction
        {
            // The setters do not check whether ColorMap is set alongside ColorFunction; the pair
            // has to be configured together by the caller.
            get => colorFunction;
            set => colorFunction = value;
        }

        /// <summary>
        /// The color map associated with the color function.
        /// </summary>
        public RangeColorMap? ColorMap
        {
            get => colorMap;
            set => colorMap = value;
        }

        /// <summary>
        /// An optional function used to specify the node color index at runtime for the view.
        /// </summary>
        public NodeIndexedColorFunc? IndexedColorFunction
        {
            // As with ColorFunction, assigning this leaves IndexedColorMap unchanged.
            get => indexedColorFunction;
            set => indexedColorFunction = value;
        }

        /// <summary>
        /// The color map associated with the <see cref="IndexedColorFunction"/>.
        /// </summary>
        public IndexedColorMap? IndexedColorMap
        {
            get => indexedColorMap;
            set => indexedColorMap = value;
        }

        /// <summary>
        /// An optional function used to specify the label text at runtime for the view.
        /// </summary>
        public NodeLabelFunc? LabelFunction
        {
            get => labelFunction;
            set => labelFunction = value;
        }

        /// <summary>
        /// The style settings instance associated with node labels.
        /// </summary>
        public LabelStyle? LabelStyle
        {
            get => labelStyle;
            set => labelStyle = value;
        }
    }
}
