/*
 * Turns the reader's GNODE and GCOORD cards into lists when it is built, so the two getters hand
 * back the same in-memory lists on every call without reading again.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Interfaces;

namespace MELVENIX.Sesam.Vtfx.Writers;

/// <summary>The nodes (GNODE) and their coordinates (GCOORD) of a model, read once.</summary>
internal class GnodesCache : INodeModel
{
    private readonly List<Gnode> gnodes;
    private readonly List<Gcoord> gcoords;

    public GnodesCache(ISifDataReader sifDataReader, bool isSifData)
    {
        // isSifData goes on to each card's constructor, which decides how the card data is read.
        gnodes = sifDataReader.ReadAllCards("GNODE").Select(c => new Gnode(c.Data, isSifData)).ToList();
        gcoords = sifDataReader.ReadAllCards("GCOORD").Select(c => new Gcoord(c.Data, isSifData)).ToList();
    }

    public IEnumerable<Gcoord> GetGcoords() => gcoords;

    public IEnumerable<Gnode> GetAllGnodes() => gnodes;
}
