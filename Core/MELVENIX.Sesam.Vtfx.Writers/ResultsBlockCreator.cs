/*
 * Creates VTFx result blocks and their value blocks from SIF results and numbers them separately
 * for each database. Each database id has its own counters for result blocks, result ids and value
 * blocks. CreateResultBlock takes the next block index and result id, and the Create...BlockValues
 * methods fill a values block and link it to the given result blocks, with or without a state.
 * Result names come from the SIF reader and can be given a prefix and a run label.
 */
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Model;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class ResultsBlockCreator
{
    /// <summary>
    /// The counters for block index and result id are only advanced together in CreateResultBlock,
    /// so for a given database they always hold the same number.
    /// </summary>
    private readonly Dictionary<int, int> databaseIdToResultBlockIndex = new Dictionary<int, int>();
    private readonly Dictionary<int, int> databaseIdToResultBlockValueIndex = new Dictionary<int, int>();
    private readonly Dictionary<int, int> databaseIdToResultIndex = new Dictionary<int, int>();

    private readonly SifResultsReader sifReader;
    /// <summary>
    /// When set, every result name is prefixed with its run number so results from several runs can
    /// be told apart.
    /// </summary>
    private bool multipleRuns = false;

    internal ResultsBlockCreator(SifResultsReader sifReader)
    {
        this.sifReader = sifReader;
    }

    internal void SetMultipleRuns(bool multipleRuns)
    {
        this.multipleRuns = multipleRuns;
    }

    /// <summary>
    /// Get next result block index. Index is per part/model. One part has only one result blocks
    /// </summary>
    /// <param name="dbId"></param>
    /// <returns></returns>
    private int GetNextResultBlockIndex(int dbId)
    {
        var nextIndex = 1;
        if (!databaseIdToResultBlockIndex.ContainsKey(dbId))
        {
            databaseIdToResultBlockIndex.Add(dbId, nextIndex);
        }
        else
        {
            nextIndex = ++databaseIdToResultBlockIndex[dbId];
        }
        return nextIndex;
    }

    /// <summary>
    /// Get next result index. Index is per part/model. One part can have multiple results.
    /// </summary>
    /// <param name="dbId"></param>
    /// <returns></returns>
    private int GetNextResultIndex(int dbId)
    {
        var nextIndex = 1;
        if (!databaseIdToResultIndex.ContainsKey(dbId))
        {
            databaseIdToResultIndex.Add(dbId, nextIndex);
        }
        else
        {
            nextIndex = ++databaseIdToResultIndex[dbId];
        }

        return nextIndex;
    }

    /// <summary>
    /// Get next result block value index. Index is per part/model.  
    /// One part can have multiple result block values.
    /// </summary>
    /// <param name="dbId"></param>
    /// <returns></returns>
    private int GetNextResultBlockValueIndex(int dbId)
    {
        var nextIndex = 1;
        if (!databaseIdToResultBlockValueIndex.ContainsKey(dbId))
        {
            databaseIdToResultBlockValueIndex.Add(dbId, nextIndex);
        }
        else
        {
            nextIndex = ++databaseIdToResultBlockValueIndex[dbId];
        }
        return nextIndex;
    }

    internal ResultValuesBlock CreateDisplacementsBlockValues(int dbId,
        int nodeId,
        IList<DisplacementResult> displacements,
        ResultBlock casesBlock,
        ResultBlock vectorResultBlock,
        int stateId)
    {
        var resultValues = new ResultValuesBlock(GetNextResultBlockValueIndex(dbId),
            ResultValuesBlock.ResultValueDimension.Vector3D,
            true);
        resultValues.setMapToBlockId(nodeId, Block.BlockType.BlockType_NODES);
        // Each displacement adds its values in list order, and its NodeIndex is added at the same
        // position, so the floats and the indexes stay aligned.
        var floatArr = new FloatArr(from p in displacements
                                    from value in p.ToDisplacementBlockValues()
                                    select value);

        var intArr = new IntArr(from p in displacements
                                select p.NodeIndex);

        resultValues.setResultValues(floatArr, intArr);

        // A stateId of -1 adds the block without a state id. The same values block is linked to
        // both result blocks, so both share one block id.
        if (stateId == -1)
        {
            casesBlock.addResultValuesBlock(resultValues.blockId());
            vectorResultBlock.addResultValuesBlock(resultValues.blockId());
        }
        else
        {
            casesBlock.addResultValuesBlock(resultValues.blockId(), stateId);
            vectorResultBlock.addResultValuesBlock(resultValues.blockId(), stateId);
        }

        return resultValues;
    }

    internal ResultValuesBlock CreateScalarBlockValues(int dbId, int nodeId, IEnumerable<float> scalars,
        IEnumerable<int> nodeIndexes, ResultBlock resultBlock, int stateId)
    {
        // Uses the same value-block counter as displacements, so scalar and displacement value
        // blocks of one database never get the same id.
        var resultValues = new ResultValuesBlock(GetNextResultBlockValueIndex(dbId),
            ResultValuesBlock.ResultValueDimension.Scalar, true);
        resultValues.setMapToBlockId(nodeId, Block.BlockType.BlockType_NODES);
        resultValues.setResultValues(new FloatArr(scalars), new IntArr(nodeIndexes));

        if (stateId == -1)
        {
            resultBlock.addResultValuesBlock(resultValues.blockId());
        }
        else
        {
            resultBlock.addResultValuesBlock(resultValues.blockId(), stateId);
        }

        return resultValues;
    }

    internal ResultBlock CreateResultBlock(int dbId, Rdresref rdresref, ResultBlock.ResultType resultType,
        string namePrefix = "")
    {
        var resultBlock = new ResultBlock(GetNextResultBlockIndex(dbId), resultType,
            ResultBlock.ResultMapping.PerNode);
        resultBlock.ResultId = GetNextResultIndex(dbId);
        resultBlock.Name = GetResultName(rdresref, namePrefix);
        // Relative vector results are also flagged as relative displacements on the block.
        if (resultType == Ceetron.CeetronEnvision.VTFx.ResultBlock.ResultType.RelativeVector)
            resultBlock.RelativeDisplacementResults = true;
        return resultBlock;
    }

    /// <summary>
    /// Example: a SIF name of "  Stress " becomes "Stress"; with prefix "Max" it becomes "Max
    /// Stress", and with multiple runs and Irno 2 it becomes "Run 2: Max Stress". A blank name
    /// falls back to "Result case" followed by Ieres.
    /// </summary>
    internal string GetResultName(Rdresref rdresref, string namePrefix = "")
    {
        var resultName = sifReader.GetResultName(rdresref.Ires);
        resultName = resultName.Trim();
        if (string.IsNullOrEmpty(resultName))
        {
            resultName = $"Result case {rdresref.Ieres}";
        }

        if (!string.IsNullOrEmpty(namePrefix))
        {
            resultName = namePrefix + " " + resultName;
        }

        if (multipleRuns)
        {
            var runNumber = rdresref.Irno;
            resultName = $"Run {runNumber}: " + resultName;
        }

        return resultName;
    }
}
