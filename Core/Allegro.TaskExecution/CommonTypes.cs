namespace Allegro.TaskExecution;

using System;

/// <summary>
/// Resolves an assembly-qualified type name that travels with task or attachment XML.
/// </summary>
public static class CommonTypes
{
    public static Type TryResolve( string typeId )
    {
        return string.IsNullOrWhiteSpace( typeId ) ? null : Type.GetType( typeId, false );
    }
}
