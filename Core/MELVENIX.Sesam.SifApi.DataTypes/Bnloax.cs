/*
 * Declares the BNLOAX node load card, which adds nothing to its base type.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    public class Bnloax : NodeWithLoadCard
    {
        public Bnloax()
            :base("BNLOAX  ")
        {
        }
    }
}
