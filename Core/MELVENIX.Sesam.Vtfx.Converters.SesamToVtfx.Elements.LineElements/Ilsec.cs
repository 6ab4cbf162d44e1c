/*
 * Exposes four read-only float values plus an integer K, all without setters.
 */
namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements
{
    public interface Ilsec
    {
        float Hz { get; }
        float By { get; }
        float Ty { get; }
        float Tz { get; }
        int K { get; }
    }
}
