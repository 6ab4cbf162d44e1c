/*
 * Describes a structural geometry and connectivity model made of plates, stiffeners and
 * connections, with a capacity model type and a flag for the simplified check. Validate adds rules
 * that data annotations alone cannot express: the capacity model type decides whether each
 * connection must carry girder fields or must leave GirderStiffener empty. Equality walks the
 * three lists in order and delegates to the per-item AreEqual helpers. The hash uses only the
 * scalar fields, which are compared first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// Ens Structural Geometry and Connectivity model.
    /// </summary>
    public class EntSGCMn : IEquatable<EntSGCMn>, IValidatableObject
    {
        [Required]
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public EntCapacityModelType Type { get; set; } = new EntCapacityModelType();

        [Required]
        public List<EntPlate> Plates { get; set; }

        [Required]
        public List<EntStiffener> Stiffeners { get; set; }

        [Required]
        public List<EntConnection> Connections { get; set; }

        /// <summary>
        /// Turn off shell verification
        /// </summary>
        [Required]
        public bool SimplifiedCheck { get; set; }

        /// <summary>
        /// Lazy iterator: results are produced only as the caller enumerates them. Each result
        /// carries its member path, such as Connections[2].TensionField, so several problems on one
        /// connection all appear. A null Connections list yields nothing.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (Connections is not null && Type.IsGirderModel())
            {
                for (var index = 0; index < Connections.Count; index++)
                {
                    // A missing stiffener yields exactly one result for that connection, because
                    // the three checks below all require GirderStiffener to be non-null first.
                    if (Connections[index].GirderStiffener == null)
                    {
                        yield return new ValidationResult(
                            $"GirderStiffener is required on connection '{Connections[index].Name}' (index {index}) for girder capacity model type '{Type}'.",
                            new[] { $"Connections[{index}].GirderStiffener" });
                    }
                    // Reads the WasSet flag rather than the value, so a
                    // LateralTorsionalBucklingLength explicitly set to 0 passes while an omitted
                    // one fails.
                    if (Connections[index].GirderStiffener != null && !Connections[index].LateralTorsionalBucklingLengthWasSet)
                    {
                        yield return new ValidationResult(
                            $"LateralTorsionalBucklingLength is required on connection '{Connections[index].Name}' (index {index}) for girder capacity model type '{Type}'.",
                            new[] { $"Connections[{index}].LateralTorsionalBucklingLength" });
                    }
                    if (Connections[index].GirderStiffener != null && !Connections[index].TensionFieldWasSet)
                    {
                        yield return new ValidationResult(
                            $"TensionField is required on connection '{Connections[index].Name}' (index {index}) for girder capacity model type '{Type}'.",
                            new[] {$"Connections[{index}].TensionField" });
                    }
                    // OffsetType needs both an assignment and a non-null value, since assigning
                    // null still sets OffsetTypeWasSet.
                    if (Connections[index].GirderStiffener != null && (!Connections[index].OffsetTypeWasSet || Connections[index].OffsetType == null))
                    {
                        yield return new ValidationResult(
                            $"OffsetType is required on connection '{Connections[index].Name}' (index {index}) for girder capacity model type '{Type}'.",
                            new[] { $"Connections[{index}].OffsetType" });
                    }

                }
            }

            // Example: a non-girder type with connections 0 and 1, where only connection 1 has a
            // stiffener, yields one result, for Connections[1].GirderStiffener. The other girder
            // fields are not checked in this branch.
            if (Connections is not null && Type.IsGirderModel() == false)
            {
                for (var index = 0; index < Connections.Count; index++)
                {
                    if (Connections[index].GirderStiffener != null)
                    {
                        yield return new ValidationResult(
                            $"GirderStiffener must be null on connection '{Connections[index].Name}' (index {index}) for stiffener capacity model type '{Type}'.",
                            new[] { $"Connections[{index}].GirderStiffener" });
                    }
                }
            }
        }

        /// <summary>
        /// Lists connections, then stiffeners, then plates, each on its own indented line.
        /// Stiffeners use their instance ToString, while connections and plates use the static
        /// helpers.
        /// </summary>
        public static string ToString(EntSGCMn thisOne)
        {
            string s = string.Empty;
            s += $"   Id: " + thisOne.Id.ToString(CultureInfo.InvariantCulture);
            s += $",   Name: " + thisOne.Name.ToString(CultureInfo.InvariantCulture);
            s += $",   Type: " + thisOne.Type.ToString() + System.Environment.NewLine;

            s += $"   Connections:" + System.Environment.NewLine;
            foreach (var n in thisOne.Connections)
            {
                s += $"      Connection: " + EntConnection.ToString(n) + System.Environment.NewLine;
            }
            s += $"   Stiffeners:" + System.Environment.NewLine;
            foreach (var n in thisOne.Stiffeners)
            {
                s += $"      Stiffener: " + n.ToString() + System.Environment.NewLine;
            }
            s += $"   Plates:" + System.Environment.NewLine;
            foreach (var n in thisOne.Plates)
            {
                s += $"      Plate: " + EntPlate.ToString(n) + System.Environment.NewLine;
            }
            return s;
        }

        /// <summary>
        /// Compares two sets of Structural Geometry and Connectivity data -- How similar are they?
        /// </summary>
        /// <param name="other">Other set of SGCM-data</param>
        public bool Equals(EntSGCMn other)
        {
            // Scalar fields are checked before the lists, so most mismatches return without
            // walking them. All three lists are read through Count directly on both sides.
            if (other == null)
                return false;

            if (Id != other.Id) return false;
            if (Name != other.Name) return false;
            if (Type != other.Type) return false;
            if (SimplifiedCheck != other.SimplifiedCheck) return false;

            #region Discipline : Connections list
            {
                // Comparison is positional: the same connections in a different order make the
                // models unequal.
                if (this.Connections.Count != other.Connections.Count) return false;
                for (int c = 0; c < this.Connections.Count; c++)
                {
                    // EntConnection.AreEqual returns false for a null entry in this list, even if
                    // the matching entry is also null.
                    if (EntConnection.AreEqual(this.Connections[c], other.Connections[c]) == false)
                        return false;
                }
            }
            #endregion

            #region Discipline : Stiffeners list
            {
                if (this.Stiffeners.Count != other.Stiffeners.Count) return false;
                for (int s = 0; s < this.Stiffeners.Count; s++)
                {
                    if (EntStiffener.AreEqual(this.Stiffeners[s], other.Stiffeners[s]) == false)
                        return false;
                }
            }
            #endregion

            #region Discipline : Plates list
            {
                if (this.Plates.Count != other.Plates.Count) return false;
                for (int p = 0; p < this.Plates.Count; p++)
                {
                    // Uses EntPlate.AreEqual with its default 1e-15 tolerance; no other tolerance
                    // can be passed through here.
                    if (EntPlate.AreEqual(this.Plates[p], other.Plates[p]) == false)
                        return false;
                }
            }
            #endregion

            return true;
        }

        public override bool Equals(object obj) => Equals(obj as EntSGCMn);

        /// <summary>
        /// Built from the four fields Equals checks exactly, so equal models always share a hash.
        /// </summary>
        public override int GetHashCode() => (this.Id, this.Name, this.Type, this.SimplifiedCheck).GetHashCode();
        

        public static bool AreEqual(EntSGCMn a, EntSGCMn b)
        {
            // Two nulls are equal here, unlike in EntConnection.AreEqual and EntPlate.AreEqual.
            if (a is null && b is null) return true;
            if (a is null || b is null) return false;

            return a.Equals(b);
        }
    }
}
