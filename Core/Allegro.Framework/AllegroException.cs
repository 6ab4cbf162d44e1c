namespace Allegro.Framework;

using System;

/// <summary>
/// Error raised by the Allegro numerics when an algorithm cannot proceed (bad arguments, no
/// convergence, a sampler without data).
/// </summary>
public class AllegroException : Exception
{
    public AllegroException( string message ) : base( message )
    {
    }
}
