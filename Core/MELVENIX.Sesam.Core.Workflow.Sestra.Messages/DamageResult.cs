using System.Runtime.Serialization;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// The damage result for one fatigue check point, principal stress component and specified result point
    /// </summary>
    [DataContract]
    public class DamageResult
    {
        /// <summary>
        /// FEM internal check point ID, typically equal to FEM element internal ID.
        /// </summary>
        [DataMember]
        public int CheckPointId { get; set; }

        /// <summary>
        /// Result ID
        /// </summary>
        [DataMember]
        public int ResultId { get; set; }

        /// <summary>
        /// Result point number within the sector and angle
        /// </summary>
        [DataMember]
        public int ResultPointNumber { get; set; }

        /// <summary>
        /// The principal stress component with the highest usage factor for this result point
        /// </summary>
        [DataMember]
        public int PrincipalStressComponent { get; set; }

        /// <summary>
        /// The largest damage excepted for this result point and principal stress component. A damage of 0.0 is no damage, 1.0 is total failuree due to fatigue, 2.0 is failure after two times the design load cycle.
        /// </summary>
        [DataMember]
        public double Damage { get; set; }

        /// <summary>
        /// The number of stress cycles taken for the given result point and principal stress component
        /// </summary>
        [DataMember]
        public int NumberOfCycles { get; set; }

        /// <summary>
        /// The fatigue element entity ID (FatigueElmID) in the Nauticus Model file related to the capacity model being run
        /// </summary>
        [DataMember]
        public int EntityId { get; set; }
    }
}
