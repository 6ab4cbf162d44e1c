/*
 * Holds one connection between finite element nodes and entities, plus three optional girder
 * settings whose setters also record that they were assigned. The internal WasSet flags let
 * EntSGCMn.Validate tell an explicit value from the type's default, so a length of 0 set on
 * purpose differs from one never set. Equality compares scalar fields exactly, the id lists in
 * order, offset end vectors component by component, and the girder stiffener through
 * EntStiffenerForGirder.AreEqual. GetHashCode uses only fields that Equals also checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// Connection between finite element model and Ent-entity.
    /// </summary>
    public class EntConnection : IEquatable<EntConnection>
    {
        [Required]
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public EntBoundaryType Type { get; set; }

        [Required]
        public List<int> FiniteElementNodes { get; set; }

        [Required]
        public List<Transformation> FiniteElementNodeTransformations { get; set; }

        [Required]
        public List<int> Entities { get; set; }

        [Required]
        public List<EntEntityType> EntityTypes { get; set; }

        public EntStiffenerForGirder? GirderStiffener { get; set; } = null;
		/// <summary>
		/// Stays false until the setter runs, so a JSON payload that omits the property leaves it
		/// false.
		/// </summary>
		private bool lateralTorsionalBucklingLengthWasSet = false;

		/// <summary>
		/// Distance between tripping brackets for girders.
		/// </summary>
		public double LateralTorsionalBucklingLength
        {
            get
            {
                return addedLateralTorsionalBucklingLength;
            }
            set
            {
                addedLateralTorsionalBucklingLength = value;
                // Any assignment sets the flag, even one of the default 0.0; EntSGCMn.Validate
                // reads the flag through LateralTorsionalBucklingLengthWasSet.
                lateralTorsionalBucklingLengthWasSet = true;
            }
		}

        internal bool LateralTorsionalBucklingLengthWasSet
        {
            get { return lateralTorsionalBucklingLengthWasSet; }
        }
        private double addedLateralTorsionalBucklingLength;

        private bool tensionFieldWasSet = false;
        public TensionFieldType TensionField
        {
            get
            {
                return addedTensionField;
            }
            set
            {
                addedTensionField = value;
                // Same pattern: any assignment, even of the default value, marks TensionField as
                // supplied.
                tensionFieldWasSet = true;
            }
        }

        internal bool TensionFieldWasSet
        {
            get { return tensionFieldWasSet; }
        }
        private TensionFieldType addedTensionField;

        private bool offsetTypeWasSet = false;
        public OffsetType OffsetType
        {
            get
            {
                return addedOffsetType;
            }
            set
            {
                addedOffsetType = value;
                // Assigning null still sets the flag, so Validate also checks OffsetType for null
                // separately.
                offsetTypeWasSet = true;
            }
        }

        internal bool OffsetTypeWasSet
        {
            get { return offsetTypeWasSet; }
        }
        private OffsetType addedOffsetType;

        /// <summary>
        /// Builds a multi-line summary with invariant-culture numbers: a header line, a line of
        /// node ids, a line of entity ids, then a line of entity types with no trailing newline.
        /// For example, nodes 10 and 11 print as "FiniteElementNodes: 10 11".
        /// </summary>
        public static string ToString(EntConnection thisOne)
        {
            string s = string.Empty;
            s += $"   Id: " + thisOne.Id.ToString(CultureInfo.InvariantCulture);
            s += $",   Name: " + thisOne.Name.ToString(CultureInfo.InvariantCulture);
            s += $",   Type: " + thisOne.Type.ToString();
            s += $",   NumberOfNodes: " + thisOne.FiniteElementNodes.Count.ToString(CultureInfo.InvariantCulture);
            s += $",   NumberOfEntities: " + thisOne.Entities.Count.ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine;

            s += $"         FiniteElementNodes:";
            foreach (var n in thisOne.FiniteElementNodes)
            {
                s += $" " + n.ToString(CultureInfo.InvariantCulture);
            }
            s += System.Environment.NewLine;

            s += $"         Entities:";
            s += $"   Ids:";
            foreach (var n in thisOne.Entities)
            {
                s += $" " + n.ToString(CultureInfo.InvariantCulture);
            }
            s += System.Environment.NewLine;

            s += $"         Entities:";
            s += $"   Types:";
            foreach (var n in thisOne.EntityTypes)
            {
                s += $" " + n.ToString();
            }

            return s;
        }

        /// <summary>
        /// Returns at the first difference. The WasSet flags take no part, so a connection whose
        /// buckling length was set to 0 equals one where it was never set.
        /// </summary>
        public bool Equals(EntConnection other)
        {
            if (other == null) return false;

            if (Id != other.Id) return false;
            if (Name != other.Name) return false;
            if (Type != other.Type) return false;
            // CompareVector uses default element equality and keeps order, so nodes [1,2] and
            // [2,1] differ.
            if (!CompareVector.Compare(this.FiniteElementNodes, other.FiniteElementNodes)) return false;
            if (!CompareVector.Compare(this.Entities, other.Entities)) return false;
            if (!CompareVector.Compare(this.EntityTypes, other.EntityTypes)) return false;

            // double.Equals is exact here, unlike the relative tolerance of
            // CoordinatesJson.Equals.
            if (!this.LateralTorsionalBucklingLength.Equals(other.LateralTorsionalBucklingLength)) return false;
            if (this.TensionField != other.TensionField) return false;
            if (!AreOffsetTypesEqual(this.OffsetType, other.OffsetType)) return false;
            if (!EntStiffenerForGirder.AreEqual(this.GirderStiffener, other.GirderStiffener)) return false;

            return true;
        }

        /// <summary>
        /// ReferenceEquals covers both the both-null and the same-instance cases. Otherwise each
        /// end vector is compared exactly through AreCoordinatesEqual.
        /// </summary>
        private static bool AreOffsetTypesEqual(OffsetType? first, OffsetType? second)
        {
            if (ReferenceEquals(first, second)) return true;
            if (first == null || second == null) return false;

            return AreCoordinatesEqual(first.OffsetEnd1, second.OffsetEnd1) &&
                   AreCoordinatesEqual(first.OffsetEnd2, second.OffsetEnd2);
        }

        /// <summary>
        /// Mirrors AreOffsetTypesEqual: a null OffsetType or end contributes 0, and end vectors
        /// hash by their X, Y and Z values, so equal offsets give equal hashes.
        /// </summary>
        private int GetOffsetTypeHashCode()
        {
            if (this.OffsetType is null)
                return 0;

            var end1 = this.OffsetType.OffsetEnd1;
            var end2 = this.OffsetType.OffsetEnd2;

            return HashCode.Combine(
                end1 != null ? end1.GetHashCode() : 0,
                end2 != null ? end2.GetHashCode() : 0);
        }
        private static bool AreCoordinatesEqual(CoordinatesJson first, CoordinatesJson second)
        {
            if (ReferenceEquals(first, second)) return true;
            if (first == null || second == null) return false;
            // Exact component comparison: 1.0 and 1.0000000000000002 are unequal here, although
            // CoordinatesJson.Equals would accept them.
            return first.X == second.X && first.Y == second.Y && first.Z == second.Z;
        }

        public override bool Equals(object obj) => Equals(obj as EntConnection);

        public override int GetHashCode()
        {
            return HashCode.Combine(
                this.Id,
                this.Name,
                this.Type,
                this.LateralTorsionalBucklingLength,
                this.TensionField,
                GetOffsetTypeHashCode(),
                this.GirderStiffener);
        }


        /// <summary>
        /// Compares Ent-connections.
        /// </summary>
        public static bool AreEqual(EntConnection thisOne, EntConnection other)
        {
            // A null first argument gives false even when other is also null; a null other reaches
            // Equals and also gives false.
            if (thisOne == null)
                return false;

            return thisOne.Equals(other);
        }
    }
}
