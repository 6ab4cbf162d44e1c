/*
 * Bit flags that choose which unit response runs to perform; each value is a distinct power of
 * two, so options combine with bitwise OR.
 */
using System;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Flags]
    public enum RunOptions
    {
        StaticAndUnitWaveResponse = 1,
        UnitNodalResponse = 2,
        UnitMotionResponseTx = 4,
        UnitMotionResponseTy = 8,
        UnitMotionResponseTz = 16,
        UnitMotionResponseRx = 32,
        UnitMotionResponseRy = 64,
        UnitMotionResponseRz = 128,
        /// <summary>
        /// All sets all eight low bits, so its value is 255.
        /// </summary>
        All =
            StaticAndUnitWaveResponse |
            UnitNodalResponse |
            UnitMotionResponseTx |
            UnitMotionResponseTy |
            UnitMotionResponseTz |
            UnitMotionResponseRx |
            UnitMotionResponseRy |
            UnitMotionResponseRz
    }
}
