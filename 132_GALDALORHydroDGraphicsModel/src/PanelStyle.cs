/*
 * Holds the display settings for a panel: face, edge and vertex colors, sizes, segment counts,
 * visibility switches and optional front and back materials, each starting at the value set in the
 * constructor. The properties only store and return their fields, with no range or null checks.
 * ApplyTo then pushes most of these settings onto a PolygonModel in one pass, so a style can be
 * built or changed first and applied when the model needs it. ApplyTo keeps no reference to the
 * model.
 */
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class PanelStyle : ElementStyle
    {
        private Color faceColor;
        private Color faceBackColor;
        private Color edgeColor;
        private double edgeDiameter;
        private int edgeDivisions;
        private double edgeThickness;
        private bool showOnlySharpEdges;
        private bool showFaces;
        private bool showEdges;
        private bool showEdgeCaps;
        private bool showVertices;
        private double sharpEdgeLimit;
        private Material? material;
        private Material? backMaterial;
        private double faceShrinkFactor;
        private Color selectionColor;
        private Color vertexColor;
        private double vertexDiameter;
        private int vertexDivisions;
        private double vertexSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelStyle"/> class.
        /// </summary>
        public PanelStyle()
        {
            faceColor = new Color(255, 211, 211, 211);
            // FaceBackColor starts at the default value of Color rather than a chosen color, and
            // ApplyTo never copies it to the model.
            faceBackColor = default;
            edgeColor = new Color(255, 0, 0, 0);
            edgeDiameter = 0.5;
            edgeDivisions = 10;
            edgeThickness = 20;
            showOnlySharpEdges = true;
            showFaces = true;
            showEdges = true;
            showEdgeCaps = true;
            showVertices = true;
            sharpEdgeLimit = 1e-05;
            // Both materials start as null, so unless they are set, ApplyTo assigns null to the
            // model's Material and BackMaterial.
            material = null;
            backMaterial = null;
            // FaceShrinkFactor and SelectionColor are kept only on this style; ApplyTo does not
            // pass either of them to the model.
            faceShrinkFactor = 0.98;
            selectionColor = new Color(200, 0, 0, 0);
            vertexColor = new Color(255, 255, 0, 0);
            vertexDiameter = 0.2;
            vertexDivisions = 10;
            vertexSize = 0.3;
        }

        public Color FaceColor
        {
            get => faceColor;
            set => faceColor = value;
        }

        public Color FaceBackColor
        {
            get => faceBackColor;
            set => faceBackColor = value;
        }

        public Color EdgeColor
        {
            get => edgeColor;
            set => edgeColor = value;
        }

        public double EdgeDiameter
        {
            get => edgeDiameter;
            set => edgeDiameter = value;
        }

        public int EdgeDivisions
        {
            get => edgeDivisions;
            set => edgeDivisions = value;
        }

        public double EdgeThickness
        {
            get => edgeThickness;
            set => edgeThickness = value;
        }

        public bool ShowOnlySharpEdges
        {
            get => showOnlySharpEdges;
            set => showOnlySharpEdges = value;
        }

        public bool ShowFaces
        {
            get => showFaces;
            set => showFaces = value;
        }

        public bool ShowEdges
        {
            get => showEdges;
            set => showEdges = value;
        }

        public bool ShowEdgeCaps
        {
            get => showEdgeCaps;
            set => showEdgeCaps = value;
        }

        public bool ShowVertices
        {
            get => showVertices;
            set => showVertices = value;
        }

        public double SharpEdgeLimit
        {
            get => sharpEdgeLimit;
            set => sharpEdgeLimit = value;
        }

        public Material? Material
        {
            get => material;
            set => material = value;
        }

        public Material? BackMaterial
        {
            get => backMaterial;
            set => backMaterial = value;
        }

        public double FaceShrinkFactor
        {
            get => faceShrinkFactor;
            set => faceShrinkFactor = value;
        }

        public Color SelectionColor
        {
            get => selectionColor;
            set => selectionColor = value;
        }

        public Color VertexColor
        {
            get => vertexColor;
            set => vertexColor = value;
        }

        public double VertexDiameter
        {
            get => vertexDiameter;
            set => vertexDiameter = value;
        }

        public int VertexDivisions
        {
            get => vertexDivisions;
            set => vertexDivisions = value;
        }

        public double VertexSize
        {
            get => vertexSize;
            set => vertexSize = value;
        }

        /// <summary>
        /// Copies seventeen of the twenty settings onto pm by plain assignment, overwriting
        /// whatever the model held. FaceBackColor, FaceShrinkFactor and SelectionColor are left
        /// out. pm must not be null, since the first assignment dereferences it.
        /// </summary>
        public void ApplyTo(PolygonModel pm)
        {
            pm.Material = Material;
            pm.BackMaterial = BackMaterial;
            pm.FaceColor = FaceColor;
            pm.EdgeColor = EdgeColor;
            pm.VertexColor = VertexColor;
            pm.SharpEdgeLimit = SharpEdgeLimit;
            pm.EdgeDiameter = EdgeDiameter;
            pm.EdgeDivisions = EdgeDivisions;
            pm.EdgeThickness = EdgeThickness;
            pm.VertexDiameter = VertexDiameter;
            pm.VertexDivisions = VertexDivisions;
            pm.VertexSize = VertexSize;
            pm.ShowOnlySharpEdges = ShowOnlySharpEdges;
            pm.ShowFaces = ShowFaces;
            pm.ShowEdges = ShowEdges;
            pm.ShowEdgeCaps = ShowEdgeCaps;
            pm.ShowVertices = ShowVertices;
        }
    }
}
