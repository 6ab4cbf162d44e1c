using System.Runtime.InteropServices;

namespace MELVENIX.One.Licensing.Thales;

public static class LockingCodeUtils
{
    public enum LockingCode
    {
        /// <summary>Get the list of IP addresses that the client system has.</summary>
        IPAddress = 2,                    // 0x2

        /// <summary>Get the Disk ID for the client system.</summary>
        DiskID = 4,                       // 0x4

        /// <summary>Get the host name for the client system.</summary>
        Hostname = 8,                     // 0x8

        /// <summary>Get the list of Ethernet addresses the client system has.</summary>
        EthernetAddress = 16,             // 0x10

        /// <summary>Get the Hard Disk Serial Number for the client system.</summary>
        HardDiskSerial = 2048,            // 0x800

        /// <summary>Get the CPU Model, CPU Type, and Vendor for the client system.</summary>
        CPUInfoString = 4096,             // 0x1000

        /// <summary>Ignored under Linux. Get a unique identifier for the client system.</summary>
        UUID = 8192                       // 0x2000
    }

    private static readonly List<LockingCode> AllLockingCodesExceptUUID =
    [
        LockingCode.IPAddress,
        LockingCode.DiskID,
        LockingCode.Hostname,
        LockingCode.EthernetAddress,
        LockingCode.HardDiskSerial,
        LockingCode.CPUInfoString
    ];

    private static readonly List<LockingCode> AllLockingCodes =
    [
        .. AllLockingCodesExceptUUID,
        LockingCode.UUID
    ];

    /// <summary>
    /// On Linux UUID is left out, so the mask is 2|4|8|16|2048|4096 = 6174. Elsewhere it is 14366.
    /// </summary>
    public static string GetPlatformLockingCode() => GetLockingCode(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? AllLockingCodesExceptUUID : AllLockingCodes);

    /// <summary>
    /// Always includes UUID, even on Linux, giving 14366.
    /// </summary>
    public static string GetAllLockingCodes() => GetLockingCode(AllLockingCodes);

    /// <summary>
    /// ORs the flag values into one bitmask and returns it as a decimal string. An empty sequence
    /// would make Aggregate throw, but both lists here are non-empty.
    /// </summary>
    private static string GetLockingCode(IEnumerable<LockingCode> lockingCodes) => 
        (lockingCodes.Select(lc => (int)lc).Aggregate((x, y) => x | y)).ToString();
}
