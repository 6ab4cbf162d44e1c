/*
 * Exposes a model's Gcoord records as an enumerable sequence for callers to iterate.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Vtfx.Interfaces;

public interface INodeModel
{
    IEnumerable<Gcoord> GetGcoords();
}
