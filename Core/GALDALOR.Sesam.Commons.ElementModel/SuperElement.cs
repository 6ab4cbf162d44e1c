using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;
using GALDALOR.Belvara.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// What the model loading reports to: read progress, errors in the cards, and whether an error stops the load.
    /// </summary>
    public class SuperElementLoadingOptions
    {
        public EventHandler<SifReader.ReadProgressEventArgs> ProgressChanged { get; set; }

        public EventHandler<ErrorArgs> ErrorHandler { get; set; }

        public bool ThrowExceptionOnError { get; set; }
    }

    /// <summary>
    /// One entry of the super element hierarchy (HIERARCH card): the super element type placed here, its placement
    /// relative to the parent (HSUPTRAN card) and the entries placed inside it.
    /// </summary>
    public class SuperElementHierarchyNode
    {
        public SuperElementHierarchyNode(int? superElement, Matrix3D transformation)
        {
            SuperElement = superElement;
            Transformation = transformation;
        }

        public int? SuperElement { get; }

        /// <summary>True when a super element model (file) stands behind this entry.</summary>
        public bool Model => SuperElement.HasValue;

        /// <summary>Placement in the parent's coordinates; null for none.</summary>
        public Matrix3D Transformation { get; }

        public List<SuperElementHierarchyNode> Nodes { get; } = new List<SuperElementHierarchyNode>();
    }

    /// <summary>
    /// The finite element model of one super element type: nodes, elements and their properties, read from one FEM file.
    /// </summary>
    public class SuperElement
    {
        public SuperElement(int typeNumber)
        {
            TypeNumber = typeNumber;
        }

        /// <summary>
        /// A super element of the given nodes (positions and external numbers) and elements; the elements' nodes are
        /// joined by their external numbers.
        /// </summary>
        public SuperElement(int typeNumber, Version sesamVersion, OrderedModelSize modelSize, Point3D[] nodePositions, int[] nodeNumbers,
            List<Element> elements, int[] loadCaseNumbers, IEnumerable<Material> materialsOnElements, IEnumerable<double> thicknessValues)
            : this(typeNumber)
        {
            SesamVersion = sesamVersion;
            ModelSize = modelSize;
            for (int i = 0; i < nodePositions.Length; i++)
                Nodes.Add(new Node { ExternalNodeNumber = nodeNumbers[i], NodeNumber = i + 1, Position = nodePositions[i] });
            var index = Enumerable.Range(0, Nodes.Count).ToDictionary(i => Nodes[i].ExternalNodeNumber);
            foreach (var e in elements)
            {
                e.NodeIndices = e.Nodes.Select(n => index[n]).ToArray();
                e.Nodes = e.NodeIndices.Select(i => Nodes[i]).ToArray();
                e.Points = e.Nodes.Select(n => n.Position).ToArray();
                e.InternalNumber = Elements.Count + 1;
                if (e.Number == 0)
                    e.Number = e.InternalNumber;
                Elements.Add(e);
            }

            LoadCases.AddRange(loadCaseNumbers.Select(n => new LoadCase { LoadCaseNumber = n }));
            Materials.AddRange(materialsOnElements);
            Thicknesses.AddRange(thicknessValues.Select(t => new Thickness(t, 0)));
        }

        /// <summary>The same, cut from the super element of type <paramref name="sourceTypeNumber"/> and named.</summary>
        public SuperElement(int sourceTypeNumber, string name, int typeNumber, Version sesamVersion, OrderedModelSize modelSize, Point3D[] nodePositions,
            int[] nodeNumbers, List<Element> elements, int[] loadCaseNumbers, IEnumerable<Material> materialsOnElements, IEnumerable<double> thicknessValues)
            : this(typeNumber, sesamVersion, modelSize, nodePositions, nodeNumbers, elements, loadCaseNumbers, materialsOnElements, thicknessValues)
        {
            SourceTypeNumber = sourceTypeNumber;
            Name = name;
        }

        public int TypeNumber { get; }

        public int? SourceTypeNumber { get; }

        public string Name { get; set; }

        /// <summary>The version of the Sesam interface format the model follows.</summary>
        public Version SesamVersion { get; } = GetSesamVersion(1);

        public static Version GetSesamVersion(int major) => new Version(major, 0);

        /// <summary>The units of the model's values.</summary>
        public OrderedModelSize ModelSize { get; } = OrderedModelSize.Create();

        public Point3D[] NodePositions => Nodes.Select(n => n.Position).ToArray();

        public int[] NodeNumbers => Nodes.Select(n => n.ExternalNodeNumber).ToArray();

        public Point3D[] GetNodePositions(IEnumerable<Node> nodes) => nodes.Select(n => n.Position).ToArray();

        /// <summary>The materials that elements refer to, each once.</summary>
        public IEnumerable<Material> MaterialsOnElements => Elements.Select(e => e.Material).Where(m => m != null).Distinct();

        public IEnumerable<Thickness> ThicknessesOfElements => Thicknesses;

        public int[] LoadCaseNumbers => LoadCases.Select(l => l.LoadCaseNumber).ToArray();

        public List<Node> Nodes { get; private set; } = new List<Node>();

        public List<Element> Elements { get; private set; } = new List<Element>();

        public List<Material> Materials { get; private set; } = new List<Material>();

        public List<Thickness> Thicknesses { get; private set; } = new List<Thickness>();

        public List<Set> Sets { get; private set; } = new List<Set>();

        public List<LoadCase> LoadCases { get; private set; } = new List<LoadCase>();

        public IEnumerable<Beam> Beams => Elements.OfType<Beam>();

        public IEnumerable<GroundSpring> GroundSprings => Elements.OfType<GroundSpring>();

        /// <summary>The node masses (BNMASS) by node index; null for a node without one.</summary>
        public List<double[]> NodeMasses => Nodes.Select(n => n.Mass).ToList();

        /// <summary>The nodes' boundary conditions (BNBCD cards).</summary>
        public List<NodeBoundaryCondition> BoundaryConditonNodes { get; private set; } = new List<NodeBoundaryCondition>();

        /// <summary>The super element's own coordinate system in global coordinates.</summary>
        public Matrix3D BaseCoordinateSystem { get; set; } = Matrix3D.Identity;

        /// <summary>Node positions of the given elements' nodes.</summary>
        public Point3D GetPosition(int nodeIndex) => Nodes[nodeIndex].Position;

        /// <summary>A copy that may be changed without changing this one (lists copied, nodes and elements shared).</summary>
        public SuperElement CloneWithChildren()
        {
            var clone = (SuperElement)MemberwiseClone();
            clone.Nodes = new List<Node>(Nodes);
            clone.Elements = new List<Element>(Elements);
            clone.Materials = new List<Material>(Materials);
            clone.Thicknesses = new List<Thickness>(Thicknesses);
            clone.Sets = new List<Set>(Sets);
            clone.LoadCases = new List<LoadCase>(LoadCases);
            clone.BoundaryConditonNodes = new List<NodeBoundaryCondition>(BoundaryConditonNodes);
            return clone;
        }

        /// <summary>Makes sure the node list exists.</summary>
        public void Initialize()
        {
            Nodes ??= new List<Node>();
        }

        public MassMatrix CalculateMassMatrix(Plane? crossSection)
        {
            return CalculateMassMatrix(crossSection.HasValue ? new[] { crossSection.Value } : Array.Empty<Plane>());
        }

        /// <summary>
        /// Lumped mass of the elements (see Element.GetMassMatrix) and of the node masses; with cross sections, only what lies on the positive side of every plane.
        /// </summary>
        public MassMatrix CalculateMassMatrix(IList<Plane> crossSections)
        {
            var massMatrix = new MassMatrix();
            foreach (var e in Elements)
            {
                var m = e.GetMassMatrix(this, crossSections);
                massMatrix.Add(m.CalculateCenterOfGravity(), m.Mass);
            }

            foreach (var n in Nodes.Where(n => n.Mass != null && n.Mass.Length > 0))
                if (!crossSections.Any(plane => plane.GetSignedDistanceToPoint(n.Position) < 0))
                    massMatrix.Add(n.Position, n.Mass[0]);
            return massMatrix;
        }

        public TriangulatedModel Triangulate(int loadCase)
        {
            var model = SuperElementModel.Create(TypeNumber);
            model.SuperElements[TypeNumber] = this;
            return new TriangulatedModel(model, loadCase);
        }

        /// <summary>
        /// Scales positions by the length factor, and densities and thicknesses by the density factor.
        /// </summary>
        public void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            foreach (var n in Nodes)
                n.Position = new Point3D(n.Position.X * lengthScaleFactor, n.Position.Y * lengthScaleFactor, n.Position.Z * lengthScaleFactor);
            foreach (var e in Elements)
                e.Points = e.Nodes.Select(n => n.Position).ToArray();
            foreach (var m in Materials)
                m.Density *= densityScaleFactor;
            foreach (var t in Thicknesses)
                t.Scale(densityScaleFactor);
        }

        public override string ToString() => $"Super element {TypeNumber}";
    }

    internal static class CoordinateSystemExtensions
    {
        /// <summary>The coordinate system whose placement the matrix holds.</summary>
        public static Xyz ToXyz(this Matrix3D matrix) => new Xyz(matrix);
    }
}
