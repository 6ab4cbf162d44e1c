using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.Vtfx.Core;

namespace MELVENIX.Sesam.Vtfx.Writers;

/// <summary>
/// Keeps one state info block per database; state ids count from 1 in each database. The blocks are
/// written to their databases on Dispose.
/// </summary>
internal class StateManager(DatabaseManager databaseManager)
{
    private readonly Dictionary<int, StateInfoBlock> stateInfoBlocks = [];

    internal StateInfoBlock GetOrCreateStateInfoBlock(int databaseId)
    {
        if (!stateInfoBlocks.TryGetValue(databaseId, out var block))
            stateInfoBlocks.Add(databaseId, block = new StateInfoBlock(1));
        return block;
    }

    /// <summary>A state that is no time step (a static result or the mesh alone), referenced by its number.</summary>
    internal int AddOtherStateInfo(int databaseId, string label)
    {
        var block = GetOrCreateStateInfoBlock(databaseId);
        var stateId = block.States.Count + 1;
        block.addStateInfo(stateId, label, stateId, CaseType.Other.GetReferenceValueType());
        return stateId;
    }

    /// <summary>A time step, referenced by its time.</summary>
    internal int AddTimeResultsStateInfo(int databaseId, string description, float time)
    {
        var block = GetOrCreateStateInfoBlock(databaseId);
        var stateId = block.States.Count + 1;
        block.addStateInfo(stateId, description, time, StateInfoBlock.ReferenceValueType.VALUE_TIME);
        return stateId;
    }

    internal void Dispose()
    {
        foreach (var (databaseId, block) in stateInfoBlocks)
        {
            if (!databaseManager.GetDatabase(databaseId).writeBlock(block))
                throw new ApplicationException("Error saving state info block to the database");
        }
    }
}
