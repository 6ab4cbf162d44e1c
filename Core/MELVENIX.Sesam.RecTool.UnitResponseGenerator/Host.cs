/*
 * Program name, version and release date, used for file date cards.
 */
using System;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public record Host(string Program, string Version, DateTime ReleaseDate);
}
