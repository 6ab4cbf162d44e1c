using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Base of the material cards (MISOSEL, MORSMEL, MTRMEL, ...): the material number.
    /// </summary>
    [Serializable]
    public class SifMaterial : Card, ISifMaterial
    {
        public SifMaterial(string name) : base(name) { }

        /// <summary>Material number (MATNO).</summary>
        public int Matno { get; protected set; }
    }
}
