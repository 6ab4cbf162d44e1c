/*
 * A base class for unit response databases that wraps an IDataSource. The constructor takes a
 * snapshot of the node, element and dof counts and of the list of nodes with reactions. Protected
 * helpers read one node's displacement or reaction, or one result case's load sum. They size
 * buffers at 6 values for real reads and 12 for complex reads. A derived class sets
 * numberOfResultCases, and CacheUnitLoadSumsReal and GetNumberOfResultCases depend on that value.
 * Dispose passes on to the data source only if the source is disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase;

public class SifUnitResponseDatabaseBase : IDisposable
{
    protected IDataSource dataSource;
    protected int numberOfResultCases;

    private readonly List<int> nodesWithReactions = new();
    private double[] cachedLoadSumReal;

    public int NumberOfNodes { get; private set; }
    public int NumberOfElements { get; private set; }

    public SifUnitResponseDatabaseBase(IDataSource dataSource)
    {
        this.dataSource = dataSource;
        this.NumberOfElements = dataSource.NumberOfElements;
        NumberOfNodes = dataSource.NumberOfNodes;
        NumberOfDofsPerNode = dataSource.NumberOfDofsPerNode;
        // ToList copies the node list once, so the counts and lists returned later do not query
        // the source again.
        nodesWithReactions = dataSource.GetNodesInternalWithReactionForces().ToList();
    }

    public int GetNumberOfResultCases()
    {
        return numberOfResultCases;
    }

    public int NumberOfDofsPerNode { get; private set; }

    public int GetNumberOfNodesWithReactionForces()
    {
        return nodesWithReactions.Count;
    }

    public IEnumerable<int> GetNodesInternalWithReactionForces()
    {
        return nodesWithReactions;
    }

    public void Dispose()
    {
        if (dataSource is IDisposable d)
        {
            d.Dispose();
        }
    }

    protected double[] ReadReaction(int resultCase, int nodeNumber, bool complex)
    {
        // A complex read takes twice the real size.
        var reactionForce = new double[complex ? 12 : 6];
        if (!dataSource.TryGetNodalReactionForce(resultCase, nodeNumber, reactionForce))
        {
            throw new Exception("Could not read reaction force for result case " + resultCase + " and node " + nodeNumber);
        }

        return reactionForce;
    }

    protected bool TryReadLoadSum(int resultCase, bool complex, out double[] loadSum)
    {
        var size = complex ? 12 : 6;
        loadSum = new double[size];

        // On failure the caller still receives the allocated array, but the method returns false.
        if (!dataSource.TryGetLoadSum(resultCase, loadSum))
        {
            return false;
        }

        return true;
    }
    protected double[] ReadDisplacementReal(int resultCase, int nodeNumber)
    {
        // The buffer length follows NumberOfDofsPerNode, unlike the fixed sizes used for reactions
        // and load sums.
        var displacements = new double[NumberOfDofsPerNode];
        if (!dataSource.TryGetNodalDisplacement(resultCase, nodeNumber, displacements))
        {
            throw new Exception("Could not read displacement for result case " + resultCase + " and node " + nodeNumber);
        }

        return displacements;
    }

    /// <summary>
    /// Internal type, used to generate relevant error messages when reading responses from the data source fails.
    /// </summary>
    protected enum CacheTypeForErrorMessage
    {
        Displacement,
        Reactionforce,
    }

    /// <summary>
    /// Centralised - and consistent - error handling when trying to allocate arrays to read data into.
    /// This in particular improves and makes the usage of .bin files better understood.
    /// </summary>
    /// <exception cref="InvalidOperationException">If the size of cached data is too large to fit in an array of the specified type.</exception>
    protected T[] GetArrayWithBoundCheck<T>(long sizeOfCachedResponse, CacheTypeForErrorMessage type)
    {
        // The enum value only picks the wording of the error message; an unknown value throws.
        string cacheTypeDescription = type switch
        {
            CacheTypeForErrorMessage.Displacement => ("displacement"),
            CacheTypeForErrorMessage.Reactionforce => ("reaction force"),
            _ => throw new ArgumentOutOfRangeException(nameof(type), $"Unsupported cache type: {type}"),
        };

         var cacheTypeDescriptionLower = cacheTypeDescription;

        // The string pattern matches only a non-null file name; null falls through to the generic
        // wording.
        var dataSourceName = dataSource.FileName switch
        {
            string sifFile => $"'{sifFile}'",
             _ => "the provided data source"
        };

        // The size is checked before allocation, so an oversized request fails with an explanatory
        // message rather than a failure inside the runtime.
        if (sizeOfCachedResponse > Array.MaxLength)
        {
            throw new InvalidOperationException(
                $"The requested size of a unit response database is too large: {dataSourceName} results in {sizeOfCachedResponse} doubles for {cacheTypeDescriptionLower} cache, exceeding the maximum array length ({Array.MaxLength}). If possible, please use optimised binary files (.bin) instead.");
        }

        return new T[sizeOfCachedResponse];
    }

    protected void CacheUnitLoadSumsReal()
    {
        int numberOfDofs = NumberOfDofsPerNode;
        // Result case r (counted from 1) sits at offset (r - 1) * numberOfDofs. With 3 cases and 6
        // dofs the array holds 18 values, and case 2 fills slots 6 to 11.
        cachedLoadSumReal = new double[GetNumberOfResultCases() * numberOfDofs];
        for (int r = 0; r < GetNumberOfResultCases(); r++)
        {
            // Result cases are numbered from 1 in the data source, hence r + 1. A case whose load
            // sum cannot be read keeps zeros in its slots.
            if (TryReadLoadSum(r + 1, false, out var sum))
            {
                Array.ConstrainedCopy(sum, 0, cachedLoadSumReal, numberOfDofs * r, numberOfDofs);
            }
        }
    }

    protected ReadOnlySpan<double> GetCachedUnitLoadSumReal()
    {
        // If CacheUnitLoadSumsReal has not run, the array is null and the span is empty.
        return new ReadOnlySpan<double>(cachedLoadSumReal);
    }
}
