/*
 * Holds a pose as rotations about x, y and z (heel, trim, yaw) plus a position, each readable and
 * settable through its own property.
 */
using System.Runtime.InteropServices;

namespace GALDALOR.Sesam.Commons;

/// <summary>
/// Sequential layout keeps the fields in declared order in memory, so reordering them changes the
/// struct's layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SpatialConfiguration
{
    internal double heel;
    internal double trim;
    private double yaw;
    private double x;
    private double y;
    private double z;

    /// <summary>The rotations (radians) about x, y and z, and the position.</summary>
    public SpatialConfiguration(double heel, double trim, double rotz, double x = 0, double y = 0, double z = 0)
    {
        (this.heel, this.trim, yaw, this.x, this.y, this.z) = (heel, trim, rotz, x, y, z);
    }

    /// <summary>The rotation about z.</summary>
    internal readonly double rotz => yaw;

    // Properties

    public double Heel
    {
        // Readonly getters let reads on readonly instances happen without defensive copies of the
        // struct.
        readonly get => heel;
        set => heel = value;
    }

    public double Trim
    {
        readonly get => trim;
        set => trim = value;
    }

    public double Yaw
    {
        readonly get => yaw;
        set => yaw = value;
    }

    public double X
    {
        readonly get => x;
        set => x = value;
    }

    public double Y
    {
        readonly get => y;
        set => y = value;
    }

    public double Z
    {
        readonly get => z;
        set => z = value;
    }
}
