using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// SCONCEPT card: a concept and the concept it belongs to.
    /// <para>
    /// The datafields read here are: 0 NFIELD, 1 IRCON, 2 IRPARENT (0 for a concept at the top).
    /// </para>
    /// </summary>
    [Serializable]
    public class Sconcept : Card
    {
        public Sconcept()
            : base("SCONCEPT")
        {
        }

        /// <summary>
        /// Concept reference number.
        /// </summary>
        public int Ircon { get; private set; }

        /// <summary>
        /// Concept reference number of the parent concept.
        /// </summary>
        public int Irparent { get; private set; }

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ircon = (int)dataArray[1];
            Irparent = (int)dataArray[2];
        }
    }
}
