using System.Runtime.InteropServices;

namespace GALDALOR.Sesam.Commons;

/// <summary>
/// Sequential layout fixes the memory order as heel, trim, yaw, x, y, z. Reordering the fields
/// changes the layout seen by any code that relies on it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SpatialConfiguration
{
    private double heel;
    private double trim;
    private double yaw;
    private double x;
    private double y;
    private double z;

    // Properties

    public double Heel
    {
        // A readonly getter can be read on readonly instances and in parameters without the
        // compiler making a defensive copy of the struct.
        readonly get => 0;
        set { }
    }

    public double Trim
    {
        readonly get => 0;
        set { }
    }

    public double Yaw
    {
        readonly get => 0;
        set { }
    }

    public double X
    {
        readonly get => 0;
        set { }
    }

    public double Y
    {
        readonly get => 0;
        set { }
    }

    public double Z
    {
        readonly get => 0;
        set { }
    }
}
