using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A factory class that generates results values cards.
    /// </summary>
    public static class ResultValuesFactory
    {
        /// <summary>
        /// Returns a RvValuesBase card based on the passed name, or NULL if it is invalid value name.
        /// </summary>
        /// <param name="name">The result value name.</param>
        /// <returns></returns>
        public static RvValuesBase GetResultValueCard(string name)
        {
            // Names are matched without regard to case and padded to 8 characters, as the card
            // names in DataDeckTypes are compared in their padded form. Null input throws, and
            // names longer than 8 characters never match.
            switch (name.ToUpperInvariant().PadRight(8))
            {
                case DataDeckTypes.RDMLFACT:
                    return new Rdmlfact();
                case DataDeckTypes.RSUMLOAD:
                    return new Rsumload();
                case DataDeckTypes.RSUMREAC:
                    return new Rsumreac();
                case DataDeckTypes.RVELNFOR:
                    return new Rvelnfor();
                case DataDeckTypes.RVFATDAM:
                    return new Rvfatdam();
                case DataDeckTypes.RVFATDMG:
                    return new Rvfatdmg();
                case DataDeckTypes.RVFORCES:
                    return new Rvforces();
                case DataDeckTypes.RVNODACC:
                    return new Rvnodacc();
                case DataDeckTypes.RVNODDIS:
                    return new Rvnoddis();
                case DataDeckTypes.RVNODREA:
                    return new Rvnodrea();
                case DataDeckTypes.RVNODVEL:
                    return new Rvnodvel();
                case DataDeckTypes.RVSTRAIN:
                    return new Rvstrain();
                case DataDeckTypes.RVSTRESS:
                    return new Rvstress();
                default:
                    // Callers must handle null for any name that is not listed here.
                    return null; 
            }
        }
    }
}
