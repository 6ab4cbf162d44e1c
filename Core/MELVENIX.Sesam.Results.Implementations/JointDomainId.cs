/*
 * Holds a joint domain id as two names and writes its '|'-separated string form.
 */
namespace MELVENIX.Sesam.Results.Implementations
{
    public class JointDomainId : IDomainId
    {
        #region Properties

        public string JointName { get; set; }
        public string BeamName { get; set; }

        #endregion

        #region Others

        public string GetPrimaryConceptName()
        {
            // Joins both names with '|', so J1 and B2 give J1|B2, the id without its JOINT prefix.
            return $"{JointName}|{BeamName}";
        }

        public DomainIdTypes GetDomainIdType()
        {
            return DomainIdTypes.JOINT;
        }

        #endregion

        /// <summary>
        /// Creates the DomainId from a joint name
        /// </summary>
        public static string CreateId(string jointName, string beamName)
        {
            return $"{DomainIdTypes.JOINT}|{jointName}|{beamName}";
        }
    }


}
