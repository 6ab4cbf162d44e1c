#nullable disable

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx;

/// <summary>
/// 3 dimensional vector
/// </summary>
/// <param name="X">X coordinate</param>
/// <param name="Y">Y coordinate</param>
/// <param name="Z">Z coordinate</param>
public record Vec(float X, float Y, float Z);
