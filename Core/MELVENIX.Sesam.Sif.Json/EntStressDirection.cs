/*
 * Pairs a stress-direction type with a coordinate vector: Equals matches the type exactly and
 * leaves the vector comparison to CoordinatesJson.AreEqual, and the static ToString puts both on
 * one line.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStressDirection : IEquatable<EntStressDirection>
    {
        [Required]
        public EntStressDirectionType Type { get; set; }

        [Required]
        public CoordinatesJson Vector { get; set; }

        /// <summary>
        /// Throws if thisOne is null.
        /// </summary>
        public static string ToString(EntStressDirection thisOne)
        {
            string representation = string.Empty;

            representation += " Type: " + thisOne.Type.ToString();
            representation += ",   Direction: " + CoordinatesJson.ToString(thisOne.Vector);

            return representation;
        }

        public bool Equals(EntStressDirection? other)
        {
            // A null other returns false before any member is read, so the vector comparison never
            // gets a null argument.
            return
                other != null &&
                this.Type == other.Type &&
                CoordinatesJson.AreEqual(this.Vector, other.Vector);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as EntStressDirection);
        }

        public override int GetHashCode()
        {
            // Equal objects hash alike only if CoordinatesJson's hash agrees with its AreEqual.
            return HashCode.Combine(Type, Vector);
        }

        /// <summary>
        /// Returns false when the first argument is null, even if both are null.
        /// </summary>
        public static bool AreEqual(EntStressDirection? thisOne, EntStressDirection? other)
        {
            return thisOne != null && thisOne.Equals(other);
        }
    }
}
