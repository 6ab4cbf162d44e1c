/*
 * Exposes six read-only float values, Hz, Bt, Tt, Ty, Tb and Bb, with no setters.
 */
namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements
{
    public interface Iiorh
    {
        float Hz { get; }
        float Bt { get; }
        float Tt { get; }
        float Ty { get; }
        float Tb { get; }
        float Bb { get; }
    }
}
