using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// SCONMESH card: the finite element representations of a concept.
    /// <para>
    /// The datafields are:
    /// 0 NFIELD, 1 IRCON, 2 NUMFER, then for each representation TYPREP, NUMBEY and NUMBEY
    /// node (TYPREP 1) or element (TYPREP 2) numbers.
    /// </para>
    /// </summary>
    [Serializable]
    public class Sconmesh : Card
    {
        public Sconmesh()
            : base("SCONMESH")
        {
        }

        /// <summary>
        /// Concept reference number.
        /// </summary>
        public int Ircon { get; private set; }

        public List<FeRep> ListOfFeRep { get; private set; } = [];

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ircon = (int)dataArray[1];
            int numfer = (int)dataArray[2];
            ListOfFeRep = new List<FeRep>(numfer);
            int index = 3;
            for (int i = 0; i < numfer; i++)
            {
                int typrep = (int)dataArray[index];
                int numbey = (int)dataArray[index + 1];
                var ferep = new int[numbey];
                for (int j = 0; j < numbey; j++)
                    ferep[j] = (int)dataArray[index + 2 + j];
                ListOfFeRep.Add(new FeRep(typrep, ferep));
                index += 2 + numbey;
            }
        }
    }

    /// <summary>
    /// One finite element representation of a SCONMESH card: TYPREP 1 lists node numbers,
    /// TYPREP 2 element numbers.
    /// </summary>
    [Serializable]
    public class FeRep
    {
        public FeRep(int typrep, int[] ferep)
        {
            Typrep = typrep;
            Ferep = ferep;
        }

        public int Typrep { get; }

        public int[] Ferep { get; }
    }
}
