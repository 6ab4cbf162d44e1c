/*
 * Bit-flag run modes with one bit per mode. All sets all eight bits (255), so it equals every
 * single mode combined.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

[Flags]
public enum RunOptions
{
    StaticAndUnitWaveResponse = 0b00_00_00_01,
    UnitNodalResponse = 0b00_00_00_10,
    UnitMotionResponseTx = 0b00_00_01_00,
    UnitMotionResponseTy = 0b00_00_10_00,
    UnitMotionResponseTz = 0b00_01_00_00,
    UnitMotionResponseRx = 0b00_10_00_00,
    UnitMotionResponseRy = 0b01_00_00_00,
    UnitMotionResponseRz = 0b10_00_00_00, 
    All = 0b11_11_11_11,
}
