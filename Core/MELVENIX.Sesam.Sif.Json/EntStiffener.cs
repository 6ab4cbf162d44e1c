/*
 * JSON model of a stiffener, holding its SIF attributes plus an optional BucklingData block that
 * SIF does not define. It exposes its lists to IEntStiffener through explicit interface members.
 * It also offers a ToString that prints a summary line followed by the element ids. Equality
 * compares every attribute deeply, while the hash uses only id, name and type.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStiffener : IEntStiffener, IEquatable<EntStiffener>
    {
        /// <summary>
        /// Sif attribute: SCID
        /// </summary>
        [Required] public int Id { get; set; }

        /// <summary>
        /// Sif attribute: CID
        /// </summary>
        [Required] public string Name { get; set; }

        /// <summary>
        /// Sif attribute: Always Stiffener 
        /// </summary>
        [Required] public EntEntityType Type { get; set; } = EntEntityType.Stiffener;

        /// <summary>
        /// Sif attribute: C
        /// </summary>
        [Required] public EntStiffenerType StiffenerType { get; set; }

        /// <summary>
        /// Sif attribute: CO
        /// </summary>
        [Required] public EntStiffenerFunction StiffenerFunction { get; set; }

        /// <summary>
        /// Sif attribute: CONN
        /// </summary>
        [Required] public EntStiffenerConnection StiffenerConnection { get; set; }

        /// <summary>
        /// Sif attribute: SUPF
        /// </summary>
        [Required] public EntSupportType SupportAtFirstCrossSection { get; set; }

        /// <summary>
        /// Sif attribute: SUPS
        /// </summary>
        [Required] public EntSupportType SupportAtSecondCrossSection { get; set; }

        /// <summary>
        /// Sif attribute: In beam element
        /// </summary>
        [Required] public Material Material { get; set; }

        /// <summary>
        /// Sif attribute: BEAMTYPE
        /// </summary>
        [Required] public List<EntPlateConnection> StiffenerSections { get; set; }

        /// <summary>
        /// Sif attribute: In beam elements
        /// </summary>
        [Required] public List<EntSection> Sections { get; set; }

        /// <summary>
        /// Sif attribute: IDNF
        /// </summary>
        [Required]
        public List<int> FiniteElements { get; set; }

        /// <summary>
        /// Additional attribute not defined in SIF
        /// </summary>
        public EntStiffenerBucklingData? BucklingData { get; set; } = null;

        /// <summary>
        /// Each access to Sections or StiffenerSections builds a new list by casting every element,
        /// so callers get a snapshot rather than the backing list. A null list yields null.
        /// </summary>
        IReadOnlyList<IEntSection>? IEntStiffener.Sections => Sections?.Cast<IEntSection>().ToList();
        IReadOnlyList<IEntPlateConnection>? IEntStiffener.StiffenerSections => StiffenerSections?.Cast<IEntPlateConnection>().ToList();
        /// <summary>
        /// Returns the backing List&lt;int&gt; itself, typed as read-only, so later changes to
        /// FiniteElements show through it.
        /// </summary>
        IReadOnlyList<int> IEntStiffener.FiniteElements => FiniteElements;

        /// <summary>
        /// FiniteElements must be set, because its count and each id are read. For elements 10 and
        /// 11, the first line ends with ",   NumberOfElements: 2" followed by a newline, and the
        /// second line reads "         FiniteElements: 10 11". Numbers are formatted with the
        /// invariant culture.
        /// </summary>
        public override string ToString()
        {
            string output = "   Id: " + Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            output += ",   Name: " + Name;
            output += ",   Type: " + Type.ToString();
            output += ",   StiffenerType: " + StiffenerType.ToString();
            output += ",   NumberOfElements: " + this.FiniteElements.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine;

            output += "         FiniteElements:";
            foreach (var finiteElement in this.FiniteElements)
            {
                output += " " + finiteElement.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return output;
        }

        /// <summary>
        /// Scalar and enum attributes are compared exactly, and the material through
        /// Material.AreEqual with 1e-15. The section and plate-connection lists go through
        /// CollectionComparer.SequenceEquals and the element ids through CompareVector.Compare. The
        /// buckling data goes through EntStiffenerBucklingData.AreEqual, which treats two nulls as
        /// equal. The chain stops at the first difference.
        /// </summary>
        public bool Equals(EntStiffener? other)
        {
            if (other == null)
            {
                return false;
            }

            return
                Id == other.Id &&
                Name == other.Name &&
                Type == other.Type &&
                StiffenerType == other.StiffenerType &&
                StiffenerFunction == other.StiffenerFunction &&
                StiffenerConnection == other.StiffenerConnection &&
                SupportAtFirstCrossSection == other.SupportAtFirstCrossSection &&
                SupportAtSecondCrossSection == other.SupportAtSecondCrossSection &&
                Json.Material.AreEqual(this.Material, other.Material, 1e-15) &&
                CollectionComparer.SequenceEquals(this.Sections, other.Sections) &&
                CollectionComparer.SequenceEquals(this.StiffenerSections, other.StiffenerSections) &&
                CompareVector.Compare(FiniteElements, other.FiniteElements) &&
                EntStiffenerBucklingData.AreEqual(BucklingData, other.BucklingData);
        }
        public override bool Equals(object? other)
        {
            return Equals(other as EntStiffener);
        }

        /// <summary>
        /// Hashes only Id, Name and Type, which Equals compares exactly, so equal stiffeners always
        /// share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Id, Name, Type);
        }

        /// <summary>
        /// Two nulls are equal; a null and a non-null are not.
        /// </summary>
        public static bool AreEqual(EntStiffener? thisOne, EntStiffener? other)
        {
            return (thisOne == null) ? other == null : thisOne.Equals(other);
        }
    }
}
