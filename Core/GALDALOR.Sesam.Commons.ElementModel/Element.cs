using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;
using GALDALOR.Belvara.Commons.ElementModel;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Something placed by the positions of its nodes.
    /// </summary>
    public abstract class PositionedElement
    {
        /// <summary>The positions of the nodes, in node order.</summary>
        public Point3D[] Points { get; set; } = Array.Empty<Point3D>();

        public IEnumerable<Point3D> GetPoints() => Points;
    }

    /// <summary>
    /// A finite element of a super element (GELMNT1 card) with its references (GELREF1 card).
    /// </summary>
    public abstract class Element : PositionedElement, IElement
    {
        /// <summary>External element number (ELNOX).</summary>
        public int Number { get; set; }

        /// <summary>Internal element number (ELNO).</summary>
        public int InternalNumber { get; set; }

        /// <summary>Element type number (ELTYP).</summary>
        public int ElementType { get; set; }

        /// <summary>Indices of the element's nodes in the super element's node list.</summary>
        public int[] NodeIndices { get; set; } = Array.Empty<int>();

        /// <summary>The element's nodes, in node order.</summary>
        public Node[] Nodes { get; set; } = Array.Empty<Node>();

        /// <summary>Node index pairs (or triples for curved edges) of the element's edges.</summary>
        public virtual IEnumerable<int[]> Lines => Enumerable.Empty<int[]>();

        public Material Material { get; set; }

        public Thickness Thickness { get; set; }

        /// <summary>
        /// Lumped mass of the element at its centre: density times thickness times area for a shell, zero for the
        /// others (their mass comes through node masses). With a cross section, only an element whose centre lies on
        /// the positive side counts.
        /// </summary>
        public virtual MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, double? inputDensity = null)
        {
            return GetMassMatrix(parent, crossSection.HasValue ? new[] { crossSection.Value } : Array.Empty<Plane>(), inputDensity);
        }

        public virtual MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, double? inputDensity = null)
        {
            var massMatrix = new MassMatrix();
            double density = inputDensity ?? Material?.Density ?? 0;
            if (Thickness == null || Points.Length < 3)
                return massMatrix;
            var centre = new Point3D(Points.Average(p => p.X), Points.Average(p => p.Y), Points.Average(p => p.Z));
            if (crossSections.Any(plane => plane.GetSignedDistanceToPoint(centre) < 0))
                return massMatrix;
            var area = 0.0;
            for (int i = 1; i + 1 < Points.Length; i++)
                area += Vector3D.CrossProduct(Points[i] - Points[0], Points[i + 1] - Points[0]).Length / 2;
            massMatrix.Add(centre, density * Thickness.Value * area);
            return massMatrix;
        }

        public virtual int[] GetLines(int llc = 0) => Array.Empty<int>();

        public virtual int[] GetTriangles(int llc = 0) => Array.Empty<int>();

        public virtual bool IsContainedInLoadCase(int llc) => true;

        public virtual void GetFaces(int llc, IList<int[]> faces) { }

        public virtual void AddDummyHydroPressure(int llc, int side, double load) { }

        public virtual IList<Ray3D> GetHydroPressureArrows(SuperElement parent, int lc) => new List<Ray3D>();

        public virtual void GetHydroPressureSideNormals(SuperElement parent, int loadCaseNo, out Point3D[] centers, out Vector3D[] normals)
        {
            centers = Array.Empty<Point3D>();
            normals = Array.Empty<Vector3D>();
        }

        public virtual IEnumerable<LabelPosition> GetLabelPositions(SuperElement parent, int loadCase) => Enumerable.Empty<LabelPosition>();

        /// <summary>Takes the material and thickness that the element's GELREF1 card refers to.</summary>
        internal virtual void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData)
        {
            Material = temporaryData.GetMaterial(elref.MaterialNumber);
            Thickness = temporaryData.GetThickness(elref.GeometryNumber);
        }

        /// <summary>
        /// Writes the element (GELMNT1: ELNOX, ELNO, ELTYP, ELTYAD, its nodes; a plate of no type number by its node count)
        /// and its references (GELREF1: ELNO, MATNO, ..., GEONO as the place of its thickness in the written thicknesses).
        /// </summary>
        public void Write(IO.SifWriter w, Material[] materials, Thickness[] thicknesses)
        {
            int type = ElementType != 0 ? ElementType : (int)(Nodes.Length == 3 ? ElementModel.ElementType.FTRS : ElementModel.ElementType.FQUS);
            w.WriteCard("GELMNT1", new double[] { Number, InternalNumber, type, 0 }.Concat(Nodes.Select(n => (double)n.ExternalNodeNumber)));
            int geometry = Thickness == null ? 0 : thicknesses.IndexOf(t => t.Value == Thickness.Value) + 1;
            w.WriteCard("GELREF1", InternalNumber, Material?.MaterialNumber ?? 0, 0, 0, 0, 0, 0, 0, geometry, 0, 0, 0);
        }

        public override string ToString() => $"Element {Number} (type {ElementType})";
    }

    /// <summary>
    /// The references of one element (GELREF1 card: ELNO, MATNO, ADDNO, INTNO, MINTNO, STRANO, STRENO, STREPONO,
    /// GEONO-OPT, ...).
    /// </summary>
    internal class ElementDataReference
    {
        public ElementDataReference(IO.SifCard card)
        {
            ElementNumber = (int)card[0];
            MaterialNumber = (int)card[1];
            GeometryNumber = card.Length > 8 ? (int)card[8] : 0;
            TransformationNumber = card.Length > 11 ? (int)card[11] : 0;
        }

        public int TransformationNumber { get; }

        public int ElementNumber { get; }

        public int MaterialNumber { get; }

        public int GeometryNumber { get; }
    }

    /// <summary>A label text and where it sits.</summary>
    public class LabelPosition
    {
        public string text;

        public Point3D offset;
    }
}
