/*
 * Names the RDRESCMB card and exposes the base combination card's Id array and Num count as Iress
 * and Nres, adding no state of its own.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Note this card is never updated.
    /// </summary>
    [Serializable]
    public class Rdrescmb : RCombinationCard
    {
        public Rdrescmb() : base("RDRESCMB")
        {
        }

        public int[] Iress
        {
            get
            {
                return Id;
            }
        }

        public int Nres
        {
            get
            {
                return Num;
            }
        }
    }
}
