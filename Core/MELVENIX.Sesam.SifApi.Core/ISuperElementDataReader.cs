/*
 * Combines ISifDataReader with disposal and adds access to the super element hierarchy.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System;

    public interface ISuperElementDataReader : ISifDataReader, IDisposable
    {
        ISuperElementHierarchy Hierarchy { get; }
    }
}
