/*
 * Reads nodal displacement results from a results file and returns them either as per-node time
 * series or as per-result-case displacement records. The reader is opened in a new temporary
 * subfolder of the working directory. The constructor builds the model, counts nodes and calls
 * InitializeResultCases. That method fills parallel arrays indexed by result-case position: case
 * metadata, names, and a combination of basic cases with factors and phase angles. Each retrieval
 * reads the RVNODDIS record for one basic case and node, rotates local values to global ones,
 * reduces complex values to real values at the phase angle, then scales and sums them.
 * TryGetTimeSeries runs under a lock, and ReadPerResultCaseFromFile walks the cases once with a
 * cursor. Dispose releases the reader and deletes the temporary folder.
 */
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.One.Workflow.CommandModel;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;

namespace MELVENIX.Sesam.Core.Sestra.API;

public class DisplacementReader : IDisposable
{
    /// <summary>
    /// Filled only for result cases whose RDRESREF holds a reference of type 10. If several cases
    /// point to the same external load case, the last one read wins.
    /// </summary>
    public Dictionary<int, int> ResultCaseIdInternalByLoadCaseIdExternal { get; private set; }
    /// <summary>
    /// Built from the TDRESREF names and keyed without regard to letter case.
    /// InvertDictionaryAndCheckForDuplicates throws if two cases share a name.
    /// </summary>
    public Dictionary<string, int> ResultCaseIdInternalByResultCaseName { get; private set; }
    public int NumberOfResultCases => resultCaseDataOnResultCaseIndex.Length;
    public long NumberOfNodes => numberOfNodes;

    private ISifDataReader resultsFileReader;
    private long numberOfNodes;
    /// <summary>
    /// Cursor for ReadPerResultCaseFromFile. It is never reset, so a second pass over the same
    /// reader yields no cases.
    /// </summary>
    private int currentResultCaseIndexFromFile;
    private string tempFolderForReader;
    /// <summary>
    /// Maps an internal result-case id to an array position. InitializeResultCases assigns ids 1..N
    /// to positions 0..N-1.
    /// </summary>
    private Dictionary<int, int> resultCaseInternalToResultIndex = [];
    private ResultCombination[] resultCombinationsOnResultCaseIndex;
    private Rdresref[] resultCaseDataOnResultCaseIndex;
    private string[] resultCaseNameOnResultCaseIndex;
    private IDisplacementTransformer displacementTransformer;
    private readonly object lockObject = new();


    public DisplacementReader(ReconstructionInput input, string workingDirectory, IDisplacementTransformer displacementTransformer)
    {
        // A GUID-named subfolder gives each reader its own folder, which Dispose deletes as a
        // whole.
        tempFolderForReader = Path.Combine(workingDirectory, Guid.NewGuid().ToString());
        Directory.CreateDirectory(tempFolderForReader);
        resultsFileReader = SesamDataFactory.CreateReader(tempFolderForReader, input.DisplacementResultFile);

        // CreateModel signals failure with any non-zero return value.
        if (resultsFileReader.CreateModel() != 0)
            throw new Exception("Error creating model from results file " + input.DisplacementResultFile + ". ");

        // The record name is padded with spaces to eight characters, and the count of GNODE
        // records is taken as the node count.
        numberOfNodes = resultsFileReader.GetCount("GNODE   ");
        this.displacementTransformer = displacementTransformer;

        // Must run last, because it reads through the model created above.
        InitializeResultCases(input.SelectedLoadCasesExternal);
    }

    public Rdresref GetRdresref(int ires)
    {
        // Unknown ids throw instead of returning null.
        if (!resultCaseInternalToResultIndex.TryGetValue(ires, out int index))
        {
            throw new Exception($"Error retrieving result case metadata for result case {ires}.");
        }
        return resultCaseDataOnResultCaseIndex[index];
    }

    /// <summary>
    /// Fills timeSeries[t] for every result-case position t by summing the basic cases of that
    /// position's combination for one node. Entries are assigned by index, so the list must already
    /// hold NumberOfResultCases entries. Example: basic cases 1 and 3 with factors 0.5 and 2.0 give
    /// 0.5·u1 + 2.0·u3, each term passed through DisplacementScaler with the length conversion.
    /// Failures throw, so the method returns true whenever it returns.
    /// </summary>
    public bool TryGetTimeSeries(int internalNodeIndex, List<double[]> timeSeries, double lengthConversionFactor)
    {
        // Slot 0 holds the basic case id and is overwritten in each iteration; slot 1 stays the
        // node.
        long[] key = [0, internalNodeIndex];

        lock (lockObject)
        {
            for (int timeIndex = 0; timeIndex < NumberOfResultCases; timeIndex++)
            {
                var resultCombination = resultCombinationsOnResultCaseIndex[timeIndex];
                // The accumulator has six components, and Add sums only these six.
                double[] displacement = new double[6];
                // Zip stops at the shortest array; ValidateAndSortResultCombination has already
                // made all three arrays the same length.
                foreach ((int basicCaseId, double basicCaseFactor, double phaseAngle) in resultCombination.BasicCasesIds.Zip(resultCombination.BasicCasesFactors, resultCombination.PhaseAngleRad))
                {
                    key[0] = basicCaseId;
                    var displacements = GetDisplacementsFromFileAndTransform(key, IsComplexResultCase(basicCaseId));
                    var scaled = GetAsRealValuedGivenPhaseAngle((displacements.real, displacements.imag), phaseAngle, resultCombination.Ires);
                    DisplacementScaler.ScaleTranslationsAndRotations(scaled, basicCaseFactor, lengthConversionFactor);
                    Add(displacement, scaled);
                }
                timeSeries[timeIndex] = displacement;
            }
        }
        return true;
    }

    /// <summary>
    /// For each case not yet read, sends the listener the case's RDRESREF card and then one
    /// RVNODDIS card per requested node, in the order of nodesInternal.
    /// </summary>
    public void ReadPerResultCaseFromFile(SestraStreamingDisplacementListener listener, ReconstructionInput input, int[] nodesInternal)
    {
        while (TryReadNextResultCaseFromFile(input, nodesInternal, out TimeStepData timeStepData))
        {
            int resultCaseIndex = resultCaseInternalToResultIndex[timeStepData.ResultCaseData.Ires];
            var rdresref = timeStepData.ResultCaseData;
            listener.StoreSifCard(rdresref.Name, [rdresref.Ires], rdresref.GetLfData());
            // The combination description is logged only for real combinations, not for plain
            // cases wrapped as identity combinations.
            if (IsResultCombination(resultCombinationsOnResultCaseIndex[resultCaseIndex]))
                Logger.WriteLine(GetResultCaseProcessingString(resultCaseIndex), false);
            foreach (var displacement in timeStepData.NodalDisplacements)
                listener.StoreSifCard(displacement.Name, [displacement.Ires, displacement.Iinod], displacement.GetLfData());
        }
    }

    public void Dispose()
    {
        resultsFileReader?.Dispose();
        resultsFileReader = null;
        tempFolderForReader.DeleteFolder(true);
    }

    private bool IsResultCombination(ResultCombination resultCombination)
    {
        // A plain case built by InitializeResultCases (its own id, factor 1.0, phase 0.0) gives
        // false. A null array counts as "no difference".
        return resultCombination.BasicCasesIds?.Any(id => id != resultCombination.Ires) == true ||
               resultCombination.BasicCasesFactors?.Any(factor => factor != 1.0) == true ||
               resultCombination.PhaseAngleRad?.Any(angle => angle != 0.0) == true;
    }

    private string GetResultCaseProcessingString(int resultCaseIndex)
    {
        ResultCombination resultCombination = resultCombinationsOnResultCaseIndex[resultCaseIndex];
        int ires = resultCaseDataOnResultCaseIndex[resultCaseIndex].Ires;
        string resultCaseName = resultCaseNameOnResultCaseIndex[resultCaseIndex];
        string nameString = string.IsNullOrEmpty(resultCaseName) ? " " : $"(\"{resultCaseName}\") ";

        string text = $"Result case {ires} {nameString}is a result combination: ";

        if (IsResultCombination(resultCombination))
        {
            string items = string.Empty;
            foreach ((int basicCaseId, double basicCaseFactor, double phaseAngle) in resultCombination.BasicCasesIds.Zip(resultCombination.BasicCasesFactors, resultCombination.PhaseAngleRad))
                items += $"(Basic case {basicCaseId}, factor {basicCaseFactor}, phase {phaseAngle}), ";
            // Trims the final ", ". At least one item exists, because validation rejects
            // combinations with no basic cases.
            items = items[..^2]; // Remove trailing comma and space
            text += items + ".";
        }

        return text;
    }

    /// <summary>
    /// Builds one Rvnoddis per requested node for the case at the cursor. The loop runs over basic
    /// cases first and nodes second. The first basic case creates each node's record, and later
    /// ones add into its Real values. Only the combination factor is applied here, with no length
    /// conversion. Records carry the combination's Ires and the irdva of the first basic case.
    /// </summary>
    private bool TryReadNextResultCaseFromFile(ReconstructionInput input, int[] nodesInternal, out TimeStepData timeStepData)
    {
        timeStepData = default;
        if (currentResultCaseIndexFromFile >= NumberOfResultCases)
        {
            return false;
        }

        timeStepData.ResultCaseData = resultCaseDataOnResultCaseIndex[currentResultCaseIndexFromFile];
        int numNodesInternal = nodesInternal.Length;
        timeStepData.NodalDisplacements = new Rvnoddis[numNodesInternal];

        ResultCombination resultCombination = resultCombinationsOnResultCaseIndex[currentResultCaseIndexFromFile];

        long[] key = new long[2];
        foreach ((int ires, double factor, double phaseAngle) in resultCombination.BasicCasesIds.Zip(resultCombination.BasicCasesFactors, resultCombination.PhaseAngleRad))
        {
            key[0] = ires;

            for (int j = 0; j < numNodesInternal; j++)
            {
                key[1] = nodesInternal[j];
                var displacements = GetDisplacementsFromFileAndTransform(key, IsComplexResultCase(ires));
                var scaled = GetAsRealValuedGivenPhaseAngle((displacements.real, displacements.imag), phaseAngle, resultCombination.Ires);
                DisplacementScaler.ScaleTranslationsAndRotations(scaled, factor);

                // A null slot means this is the first basic case for this node.
                if (timeStepData.NodalDisplacements[j] == null)
                    timeStepData.NodalDisplacements[j] = GetRvnoddsFromData(scaled, displacements.irdva, (int)key[1], resultCombination.Ires);
                else
                    AddToRvnoddis(timeStepData.NodalDisplacements[j], scaled);
            }
        }

        // Advances only after the whole case has been read, so an exception leaves the cursor on
        // the failing case.
        currentResultCaseIndexFromFile++;

        return true;
    }

    private void Add(double[] accumulated, double[] toAdd)
    {
        for (int i = 0; i < accumulated.Length; i++)
        {
            accumulated[i] += toAdd[i];
        }
    }

    /// <summary>
    /// Returns the real part of (re + i·im)·e^(iφ), that is re·cosφ − im·sinφ, and overwrites the
    /// real array in place. Example: φ = π/2, re = 3, im = 4 gives −4. With zero phase the real
    /// values come back unchanged, even if imaginary values exist.
    /// </summary>
    private double[] GetAsRealValuedGivenPhaseAngle((double[] real, double[] imag) displacements, double phaseAngleRad, int ires)
    {
        if (phaseAngleRad != 0.0)
        {
            if (displacements.imag == null)
                throw new Exception($"Result combination for result case {ires} contains a basic case with a non-zero phase angle, but the corresponding RVNODDIS record does not contain imaginary values.");
            double c = Math.Cos(phaseAngleRad);
            double s = Math.Sin(phaseAngleRad);
            for (int i = 0; i < displacements.real.Length; i++)
            {
                displacements.real[i] *= c;
                displacements.real[i] -= displacements.imag[i] * s;
            }
        }
        return displacements.real;
    }

    private bool IsComplexResultCase(int resultCasId)
    {
        // The dictionary indexer throws KeyNotFoundException for an id outside 1..N.
        int index = resultCaseInternalToResultIndex[resultCasId];
        return resultCaseDataOnResultCaseIndex[index].Icompl > 0;
    }

    /// <summary>
    /// Packs a real-valued RVNODDIS record: [0] total length, [1] case, [2] node, [3] irdva, [4] 0,
    /// then the values. Six values give a length of 11.
    /// </summary>
    private Rvnoddis GetRvnoddsFromData(double[] real, int irdva, int node, int resultCaseId)
    {
        double[] rvnoddsData = new double[5 + real.Length];
        rvnoddsData[0] = rvnoddsData.Length;
        rvnoddsData[1] = resultCaseId;
        rvnoddsData[2] = node;
        rvnoddsData[3] = irdva;
        rvnoddsData[4] = 0;
        for (int i = 0; i < real.Length; i++)
            rvnoddsData[5 + i] = real[i];
        return new Rvnoddis(false, rvnoddsData);
    }

    /// <summary>
    /// Reads the first RVNODDIS record matching [case, node]. Itrans &gt; 0 marks values given in a
    /// node-local system, which are converted to global through the transformer; such a node
    /// without a transformation throws. The transformed values are copied back into the record's
    /// own arrays, so the returned arrays hold global values.
    /// </summary>
    private (double[] real, double[] imag, int irdva, int ires) GetDisplacementsFromFileAndTransform(long[] key, bool isComplexInternalResultCase)
    {
        var data = resultsFileReader.ReadData("RVNODDIS", key);
        if (data.Count == 0)
            throw new Exception($"Error reading nodal displacement data from results file (RVNODDIS for result case {key[0]} and internal node {key[1]} not found).");

        var rvnoddis = new Rvnoddis(isComplexInternalResultCase, data[0].Data);
        if (rvnoddis.Itrans > 0)
        {
            int iInod = rvnoddis.Iinod;
            if (displacementTransformer.HasTransformation(iInod))
            {
                double[] realTransformed = displacementTransformer.GetDisplacementsInGlobalCoordinates(rvnoddis.Real, iInod);
                Array.Copy(realTransformed, rvnoddis.Real, realTransformed.Length);
                if (rvnoddis.Imag != null)
                {
                    double[] imagTransformed = displacementTransformer.GetDisplacementsInGlobalCoordinates(rvnoddis.Imag, iInod);
                    Array.Copy(imagTransformed, rvnoddis.Imag, imagTransformed.Length);
                }
            }
            else
            {
                throw new Exception($"It is specified that the node with internal id {iInod} has a local coordinate system, but a transformation (BNDOF) was not found.");
            }
        }
        return (rvnoddis.Real, rvnoddis.Imag, rvnoddis.Irdva, 0);
    }

    private void AddToRvnoddis(Rvnoddis dest, double[] realData)
    {
        for (int i = 0; i < dest.Real.Length; i++)
        {
            dest.Real[i] += realData[i];
        }
    }

    private Dictionary<int, string> GetResultCaseNamesOnResultCaseNumbers()
    {
        Dictionary<int, string> resultCaseNames = [];
        // Called before ReadAll on the same record type, and must stay in that order.
        resultsFileReader.SetFirstTimeReadAll("TDRESREF");
        foreach (var data in resultsFileReader.ReadAll("TDRESREF", int.MaxValue))
        {
            if (data.TextList.Count == 0 || data.Data.Length < 2)
                throw new Exception($"Error reading result case names from results file (TDRESREF for result case {data.Data[1]} is missing or invalid).");
            // Data[1] holds the result case number, and the first text line is normalized through
            // StandardResultCaseName. A repeated number overwrites the earlier name.
            resultCaseNames[(int)data.Data[1]] = StandardResultCaseName.GetStandard(data.TextList.First());
        }
        return resultCaseNames;
    }

    private Dictionary<string, int> InvertDictionaryAndCheckForDuplicates(Dictionary<int, string> source)
    {
        // Keys compare without regard to letter case, so names that differ only in case collide.
        Dictionary<string, int> inverted = new(System.StringComparer.OrdinalIgnoreCase);
        foreach (KeyValuePair<int, string> pair in source)
        {
            if (!inverted.TryAdd(pair.Value, pair.Key))
            {
                // Example: "LC1" for case 1 and "lc1" for case 2 give the case-only message; "LC1"
                // for both cases gives the general message.
                if (!string.Equals(pair.Value, source[inverted[pair.Value]], StringComparison.Ordinal))
                    throw new Exception($"Error reading result case names from results file (result case name '{pair.Value}' is used for both result case {pair.Key} and result case {inverted[pair.Value]}). The result case names differ only in case.");
                throw new Exception($"Error reading result case names from results file (result case name '{pair.Value}' is used for both result case {pair.Key} and result case {inverted[pair.Value]}).");
            }
        }
        return inverted;
    }

    /// <summary>
    /// Takes the Idref paired with the first Irefty entry equal to 10; returns −1 and false if
    /// there is none.
    /// </summary>
    private bool TryGetFEMLoadCaseNumber(Rdresref datatype, out int loadCaseIdExternal)
    {
        loadCaseIdExternal = -1;
        for (int i = 0; i < datatype.Irefty.Length; i++)
            if (datatype.Irefty[i] == 10)
            {
                loadCaseIdExternal = datatype.Idref[i];
                return true;
            }
        return false;
    }

    private void InitializeResultCases(IEnumerable<StringOrNumber> selectedLoadCasesExternal)
    {
        // Any requested selection throws; only "all cases" is supported.
        if (selectedLoadCasesExternal.Any())
            throw new NotImplementedException("Selecting specific result cases to read from file is not supported for displacement results.");

        Dictionary<int, string> resultCaseNames = GetResultCaseNamesOnResultCaseNumbers();
        ResultCaseIdInternalByResultCaseName = InvertDictionaryAndCheckForDuplicates(resultCaseNames);

        // Internal ids are assumed to run 1..N, where N is the RDRESREF count. A missing id makes
        // ReadRdresrefFromFile throw.
        long numDataWithIres = resultsFileReader.GetCount("RDRESREF");
        List<int> resultCasesInternalToRead = [];
        for (int resultCase = 1; resultCase <= numDataWithIres; resultCase++)
        {
            resultCasesInternalToRead.Add(resultCase);
            resultCaseInternalToResultIndex[resultCase] = resultCase - 1;
        }

        int count = resultCasesInternalToRead.Count;
        resultCombinationsOnResultCaseIndex = new ResultCombination[count];
        resultCaseDataOnResultCaseIndex = new Rdresref[count];
        resultCaseNameOnResultCaseIndex = new string[count];
        ResultCaseIdInternalByLoadCaseIdExternal = new();

        foreach (int resultCasInternalToRead in resultCasesInternalToRead)
        {
            var resultCombinations = resultsFileReader.ReadData("RDRESCMB", [resultCasInternalToRead]);
            int index = resultCaseInternalToResultIndex[resultCasInternalToRead];
            var currentResultCase = resultCaseDataOnResultCaseIndex[index] = ReadRdresrefFromFile(resultCasInternalToRead);

            if (resultCaseNames.TryGetValue(resultCasInternalToRead, out string name))
                resultCaseNameOnResultCaseIndex[index] = name;

            if (currentResultCase.Icompl > 0)
                Logger.WriteLine($"Warning: Basic result case {resultCasInternalToRead} is complex valued. Complex result cases are currently only supported if analyzed for a specific phase angle as part of a real-valued result combination.", true);

            if (TryGetFEMLoadCaseNumber(currentResultCase, out int loadCaseExternal))
                ResultCaseIdInternalByLoadCaseIdExternal[loadCaseExternal] = resultCasInternalToRead;

            // An RDRESCMB record makes this case a combination; a missing phase array becomes
            // zeros of matching length.
            if (resultCombinations.Count > 0)
            {
                Rdrescmb rdrescmb = new();
                rdrescmb.Initialize(resultCombinations[0].Data);
                resultCombinationsOnResultCaseIndex[index] = ValidateAndSortResultCombination(
                    new ResultCombination()
                    {
                        Ires = rdrescmb.Ires,
                        BasicCasesIds = rdrescmb.Iress,
                        BasicCasesFactors = rdrescmb.Fact,
                        PhaseAngleRad = rdrescmb.Phase ?? new double[rdrescmb.Iress.Length],
                    });
            }
            else
            {
                // A plain case is stored as the identity combination of itself, so every reading
                // path can treat all cases alike.
                resultCombinationsOnResultCaseIndex[index] = ValidateAndSortResultCombination(
                    new ResultCombination()
                    {
                        Ires = resultCasInternalToRead,
                        BasicCasesFactors = [1.0],
                        BasicCasesIds = [resultCasInternalToRead],
                        PhaseAngleRad = new double[1],
                    });
            }
        }
    }

    /// <summary>
    /// Requires the three arrays to have equal, non-zero length, then reorders them together by
    /// ascending basic case id so each triple stays aligned. Example: ids [5, 2] with factors [1.0,
    /// 0.3] become [2, 5] with [0.3, 1.0].
    /// </summary>
    private ResultCombination ValidateAndSortResultCombination(ResultCombination resultCombination)
    {
        if (resultCombination.BasicCasesIds.Length != resultCombination.BasicCasesFactors.Length ||
            resultCombination.BasicCasesIds.Length != resultCombination.PhaseAngleRad.Length)
            throw new Exception($"Result combination for result case {resultCombination.Ires} has inconsistent lengths of basic case IDs, factors, and phase angles.");

        if (resultCombination.BasicCasesIds.Length == 0)
            throw new Exception($"Result combination for result case {resultCombination.Ires} has no basic cases.");

        var sortedIndexes = Enumerable.Range(0, resultCombination.BasicCasesIds.Length).OrderBy(i => resultCombination.BasicCasesIds[i]).ToArray();
        resultCombination.BasicCasesIds = sortedIndexes.Select(i => resultCombination.BasicCasesIds[i]).ToArray();
        resultCombination.BasicCasesFactors = sortedIndexes.Select(i => resultCombination.BasicCasesFactors[i]).ToArray();
        resultCombination.PhaseAngleRad = sortedIndexes.Select(i => resultCombination.PhaseAngleRad[i]).ToArray();

        return resultCombination;
    }

    private Rdresref ReadRdresrefFromFile(int ires)
    {
        // Only the first matching record is used.
        var data = resultsFileReader.ReadData("RDRESREF", [ires]);
        if (data.Count == 0)
            throw new Exception($"Error reading time step data from results file (RDRESREF for result case {ires} not found).");

        return new Rdresref(data[0].Data);
    }

    /// <summary>
    /// This is a value type, so ValidateAndSortResultCombination changes a copy. Only the returned
    /// value stored in the array counts.
    /// </summary>
    private struct ResultCombination
    {
        public int Ires { get; set; }
        public int[] BasicCasesIds { get; set; }
        public double[] BasicCasesFactors { get; set; }
        public double[] PhaseAngleRad { get; set; }
    }
}
