using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Interface for fatigue damage data extraction from Sesam fatigue files.
    /// </summary>
    public interface IFatigueDamage
    {
        /// <summary>
        /// Sets fatigue damage data from a parsed Sesam damage file record.
        /// </summary>
        /// <param name="rvfatdam">Parsed Sesam damage record.</param>
        void SetFatigueDamage(Rvfatdam rvfatdam);

        /// <summary>
        /// Sets fatigue damage data from a parsed Sesam damage (deterministic) file record.
        /// </summary>
        /// <param name="rvfatdmg">Parsed Sesam damage (deterministic) record.</param>
        void SetFatigueDamage(Rvfatdmg rvfatdmg);

        /// <summary>
        /// The mother beam name shared across all damage positions.
        /// </summary>
        string MotherBeamName { get; }

        /// <summary>
        /// Element or member name for this fatigue analysis.
        /// </summary>
        string ElementMemberName { get; }

        /// <summary>
        /// Damage positions ordered by damage position number.
        /// </summary>
        SortedDictionary<int, IFatigueDamagePosition> ListOfFatigueDamagePositions { get; }
    }
}
