namespace Allegro.Mathlib;

/// <summary>
/// Settings an IODESolver integrates with (the callers use it as a type only).
/// </summary>
public class IntegrationSettings
{
}
