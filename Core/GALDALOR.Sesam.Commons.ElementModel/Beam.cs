using System.Linq;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// A beam element (BEAS, BTSS): a line through its nodes.
    /// </summary>
    public class Beam : Element
    {
        /// <summary>Node index pairs of the beam's segments, end to end.</summary>
        public override int[] GetLines(int llc = 0) =>
            Enumerable.Range(0, System.Math.Max(0, NodeIndices.Length - 1)).SelectMany(i => new[] { i, i + 1 }).ToArray();

        /// <summary>The hydro pressure of the beam by load case, as the list written with it.</summary>
        public System.Collections.Generic.Dictionary<int, string> HydroPressures { get; } = new System.Collections.Generic.Dictionary<int, string>();

        public bool HasHydro(int llc) => HydroPressures.ContainsKey(llc);

        public string GetHydroPressureString(int llc) => HydroPressures[llc];

        /// <summary>The beam's section (GELREF1 GEONO: GPIPE, ...); null for a section the model does not hold.</summary>
        public BeamSection Section { get; set; }

        /// <summary>The local Z directions of the beam (GELREF1 TRANSNO: GUNIVEC); empty without one.</summary>
        public System.Collections.Generic.List<OBBEBEX.One.Geometry.Vector3D> LocalZ { get; } = new System.Collections.Generic.List<OBBEBEX.One.Geometry.Vector3D>();

        internal override void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData)
        {
            base.SetReferences(elref, temporaryData);
            Section = temporaryData.GetSection(elref.GeometryNumber);
            if (temporaryData.GetUnitVector(elref.TransformationNumber) is { } z)
                LocalZ.Add(z);
        }
    }
}
