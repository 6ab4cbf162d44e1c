namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
/// Holds one pixel as four separate byte channels.
/// </summary>
public struct Bgra32Pixel
{
    public byte Alpha;
    public byte Blue;
    public byte Green;
    public byte Red;
}
