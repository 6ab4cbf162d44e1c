/*
 * Models which sections connect to a plate at one finite element node, and how each section is
 * oriented and offset. A plate connection equals another when the node ids match and the section
 * lists match element by element. Each section compares its id exactly, and its orientation and
 * eccentricity with CoordinatesJson's relative tolerance. The explicit interface property exposes
 * the sections as a read-only list of the interface type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json
{
    public class EntPlateConnection : IEntPlateConnection, IEquatable<EntPlateConnection>
    {
        /// <summary>
        /// SNode.Id from ExchangeSif.GeneralModel.NodeItem in FEM-Sif file
        /// </summary>
        [Required]
        public int ConnectionNodeId { get; set; }

        /// <summary>
        /// Connection of ENS plate with section(s)
        /// </summary>
        [Required]
        public List<EntSectionConnection> ConnectedSections { get; set; }


        #region IEquatable

        public bool Equals(EntPlateConnection other)
        {
            if (other == null)
                return false;

            if (this.ConnectionNodeId != other.ConnectionNodeId)
                return false;

            // Two null lists are equal; a single null list is not. The Count check lets lists of
            // different lengths fail before any element is compared.
            if (this.ConnectedSections is null && other.ConnectedSections is null)
                return true;

            if (this.ConnectedSections is null || other.ConnectedSections is null)
                return false;

            if (this.ConnectedSections.Count != other.ConnectedSections.Count)
                return false;

            // SequenceEqual uses the default comparer, which calls EntSectionConnection.Equals
            // through IEquatable, so order matters.
            return this.ConnectedSections.SequenceEqual(other.ConnectedSections);
        }

        public override bool Equals(object? obj) => Equals(obj as EntPlateConnection);

        /// <summary>
        /// Uses only the node id and the list length, both fixed by Equals, so equal connections
        /// hash alike; a null list contributes a null count.
        /// </summary>
        public override int GetHashCode() => (this.ConnectionNodeId, this.ConnectedSections?.Count).GetHashCode();

#endregion

        /// <summary>
        /// Builds a new list on each access; a null ConnectedSections yields null.
        /// </summary>
        IReadOnlyList<IEntSectionConnection> IEntPlateConnection.ConnectedSections => this.ConnectedSections?.Cast<IEntSectionConnection>().ToList();

        /// <summary>
        /// Compares two plate-connections
        /// </summary>
        public static bool AreEqual(EntPlateConnection thisOne, EntPlateConnection other)
        {
            if (thisOne == null) 
                return false;

            return thisOne.Equals(other);
        }
    }

    /// <summary>
    /// Ens section (EntStiffeners) connection.
    /// </summary>
    public class EntSectionConnection : IEntSectionConnection, IEquatable<EntSectionConnection>
    {
        /// <summary>
        /// ESI SCTNO number from Sif-file, EntStiffener.SectionId
        /// </summary>
        [Required]
        public int SectionId { get; set; } = new int();

        /// <summary>
        /// Section direction (model coordinate system).
        /// </summary>
        [Required]
        public SectionOrientation Orientation { get; set; }

        /// <summary>
        /// Eccentricity (model coordinate system).
        /// </summary>
        [Required]
        public SectionEccentricity Eccentricity { get; set; }

#region IEquatable

        public bool Equals(EntSectionConnection other)
        {
            if (other == null)
                return false;

            if (this.SectionId != other.SectionId)
                return false;

            // CoordinatesJson.AreEqual returns false when this Orientation is null, even if the
            // other one is null too.
            if (!CoordinatesJson.AreEqual(this.Orientation, other.Orientation))
                return false;

            if (!CoordinatesJson.AreEqual(this.Eccentricity, other.Eccentricity))
                return false;

            return true;
        }

        public override bool Equals(object? obj) => Equals(obj as EntSectionConnection);

        /// <summary>
        /// Only SectionId feeds the hash. Orientations and eccentricities that Equals treats as
        /// close may still differ bit for bit, so leaving them out keeps equal items hashing alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.SectionId);


        #endregion

        /// <summary>
        /// Compares two section-connections.
        /// </summary>
        /// <param name="thisOne">EntSectionConnection</param>
        /// <param name="other">EntSectionConnection</param>
        public static bool AreEqual(EntSectionConnection thisOne, EntSectionConnection other)
        {
            if (thisOne == null)
                return false;

            return thisOne.Equals(other);
        }
    }
}
