namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
/// Holds one pixel as four separate byte channels, in Bgra32 memory order.
/// </summary>
public struct Bgra32Pixel
{
    public byte Blue;
    public byte Green;
    public byte Red;
    public byte Alpha;
}
