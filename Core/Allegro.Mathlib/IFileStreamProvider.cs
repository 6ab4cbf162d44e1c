/*
 * Contract for opening readable and writable streams for a given path.
 */
namespace Allegro.Mathlib;

using System.IO;

public interface IFileStreamProvider
{
    Stream OpenReadableFile( string path );

    Stream OpenWritableFile( string path, bool replaceIfNotExists = true );
}
