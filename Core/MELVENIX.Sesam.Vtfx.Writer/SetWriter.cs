/*
 * Builds named groups of element ids from a model's set-membership and set-name tables and writes
 * them as set blocks into the core database. `GetSetsData` turns each GSETMEMB card into a
 * `SetModel`, finds its name in the TDSETNAM cards, and merges cards that describe the same set.
 * Member numbers are translated through the element id map supplied at construction. `WriteSets`
 * keeps only the requested set types and hands each set to the `DatabaseManager` as a core block.
 */
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Core;
using System.Collections.Generic;
using System.Linq;
using Block = Ceetron.CeetronEnvision.VTFx.Block;
using Origin = MELVENIX.Sesam.Vtfx.Core.Origin;
using SetModel = MELVENIX.Sesam.Vtfx.Core.SetModel;
using SetType = MELVENIX.Sesam.Vtfx.Core.SetType;

namespace MELVENIX.Sesam.Vtfx.Writer;

using Ceetron.CeetronEnvision;
using MELVENIX.Sesam.Vtfx.Writers;
using System;

internal class SetWriter
{
    /// <summary>
    /// Maps element numbers as they appear in the set cards to internal element ids; a member with
    /// no entry here is silently left out of its set.
    /// </summary>
    private readonly IDictionary<int, int> elementInternalIdMap;
    private readonly DatabaseManager manager;

    public SetWriter(IDictionary<int, int> elementInternalIdMap, DatabaseManager manager)
    {
        this.elementInternalIdMap = elementInternalIdMap;
        this.manager = manager;
    }

    internal IEnumerable<SetModel> GetSetsData(ISifDataReader sifDataReader)
    {
        var gSetMembers = sifDataReader.ReadAllCards("GSETMEMB")
                                        .Select(e => new Gsetmemb(e.Data, true)).ToList();

        var tdSetsNames = sifDataReader.ReadAllCards("TDSETNAM");
        var setModels = new HashSet<SetModel>(new SetEqualityComparer());

        foreach (var set in gSetMembers)
        {
            // The name card whose second data value equals the set's `Isref` supplies the first
            // text line; a set with no matching name card, or one with no text, gets the
            // placeholder name.
            var setName = tdSetsNames.FirstOrDefault(sn => sn.Data[1] == set.Isref)?.TextList.FirstOrDefault() ?? "unknown set name";
            SetType setType = (SetType)set.Istype;

            if (setType == SetType.Nodes)
            {
                continue; //We do not have nodes, support
            }

            var currentSet = new SetModel(
                                    set.Isref,
                                    setType,
                                    setName,
                                    (Origin)set.Isorig);

            // Several cards can describe the same set, so a card that the comparer treats as equal
            // to an already stored set adds its members to that stored instance instead of
            // creating a second entry.
            if (!setModels.TryGetValue(currentSet, out var hashedSet))
            {
                setModels.Add(currentSet);
                hashedSet = currentSet;
            }

            // Example: members 5 and 7 with a map of {5→0} add only internal id 0.
            hashedSet.Items.AddRange(set.Irmemb.Where(id => elementInternalIdMap.ContainsKey(id)).Select(id => elementInternalIdMap[id]));
        }

        return setModels;
    }

    public void WriteSets(ISifDataReader sifDataReader, SetType requiredSetTypes)
    {
        // `HasFlag` treats `requiredSetTypes` as a bit mask, so several set types can be requested
        // together in one call.
        var sets = GetSetsData(sifDataReader).Where(s => requiredSetTypes.HasFlag(s.Type));

        foreach (var newset in sets)
        {
            var set = new Ceetron.CeetronEnvision.VTFx.SetBlock(newset.InternalId, false)
            {
                SetItemType = newset.Type == MELVENIX.Sesam.Vtfx.Core.SetType.Elements ? Ceetron.CeetronEnvision.VTFx.SetBlock.ItemType.SET_ELEMENTS : Ceetron.CeetronEnvision.VTFx.SetBlock.ItemType.SET_NODAL_ELEMENTS,
                SetName = new Ceetron.CeetronEnvision.Str(newset.Name),
                SetId = newset.InternalId
            };

            // All items are placed in one group against element block 1, so the internal ids must
            // refer to elements in that block.
            var newSetGroup = new SetItemGroup
            {
                BlockId = 1,
                BlockType = Block.BlockType.BT_ELEMENT
            };


            newSetGroup.addItems(new IntArr(newset.Items));
            set.addItemGroup(newSetGroup);
            // Written as a core block so that databases cloned later receive the same set as well.
            manager.WriteCoreBlock(set);
        }
    }
}
