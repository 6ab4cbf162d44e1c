/*
 * Inherits every field, layout and method of Brigac and adds nothing; the only difference is the
 * type itself.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   ModelNode = {ModelNode}   Complx = {Complx}   Xcoord = {Xcoord}   Ycoord = {Ycoord}   Zcoord = {Zcoord}")]
    public class Brigdi : Brigac
    {
        #region Constructors

        public Brigdi() { }

        #endregion Constructors
    }
}
