namespace Allegro.Mathlib;

/// <summary>
/// Binds a named variable of a task map or resultset to its position in the integration vectors
/// (the callers use it as a type only).
/// </summary>
public class VariableBinding
{
}
