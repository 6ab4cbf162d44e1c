using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Superelement transformation matrix of an R-type superelement for a single result case.
    /// Not in modelfile, but in the results file.
    /// </summary>
    [Serializable]
    public class Rsuptran : Hsuptran
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rsuptran"/> class.
        /// </summary>
        public Rsuptran()
            : base(DataDeckTypes.RSUPTRAN)
        {

        }
    }
}
