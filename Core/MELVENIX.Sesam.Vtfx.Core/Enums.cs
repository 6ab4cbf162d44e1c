using System;

namespace MELVENIX.Sesam.Vtfx.Core
{
    internal enum Origin
    {
        //dont change the order of the items

        Undefined,
        Point,
        LineOrCurve,
        Surface,
        Body,
    }

    /// <summary>
    /// Flag values are powers of two so nodes and elements can be combined in one set.
    /// </summary>
    [Flags]
    public enum SetType
    {
        Nodes = 1,
        Elements = 2,
    }
}
