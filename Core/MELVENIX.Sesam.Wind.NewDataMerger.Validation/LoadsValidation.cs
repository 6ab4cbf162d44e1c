/*
 * Checks that per-node time series start at 0, have at least two steps, span the required
 * simulation length and, for loads, end at the same time. It then turns the resulting errors into
 * one user message. The CheckFirstAndLastTimeValues overloads pick which node lists to check,
 * delegate the start and length tests to CheckFirstAndLastValues, and collect LoadsValidationError
 * objects. CreateErrorMessage later chooses the highest-priority error type among them, reads
 * times and node numbers from that group through GetTimeValues, and formats text for that type
 * only.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;
using MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Validation;

/// <summary>
/// Validation logic regarding loads
/// </summary>
public static class LoadsValidation
{
    /// <summary>
    /// Simulation length is shorter than required
    /// </summary>
    /// <param name="start">The first time step in the file</param>
    /// <param name="increment">Increment</param>
    /// <param name="end">The last time step in the file</param>
    /// <param name="simulationLength">The required simulation length.</param>
    /// <param name="notStartingAtZero">The file does not start at 0</param>
    public static bool SimulationLengthIsShorterThanRequired(double start, double increment, double end, double simulationLength, bool notStartingAtZero = false)
    {
        // With notStartingAtZero the span may fall short by one increment: start 0.01, end 10,
        // increment 0.01 and length 10 give 9.99 < 9.99, which passes, whereas without the flag
        // 9.99 < 10 fails.
        if (notStartingAtZero)
        {
            return end - start < simulationLength - increment;
        }

        return end - start < simulationLength;
    }

    /// <summary>
    /// Returns a new list of errors for displacement cards; a null or empty dictionary yields an
    /// empty list.
    /// </summary>
    public static List<LoadsValidationError> CheckFirstAndLastTimeValues(Dictionary<int, List<BNDispl>> bnDisplDict, bool nodeIsInFile, List<int> nodeNumbers, string fileName, double increment, double simulationLength)
    {
        var errorList = new List<LoadsValidationError>();
        if (bnDisplDict == null || !bnDisplDict.Any()) return errorList;
        if (!nodeIsInFile)
        {
            // Without node ids in the file, only the first dictionary entry is checked, and it is
            // reported as node 0 out of 1.
            var bnDisplList = bnDisplDict[bnDisplDict.Keys.First()];
            var firstBnDispl = bnDisplList.First();
            var lastBnDispl = bnDisplList.Last();
            if (bnDisplList.Count < 2)
            {
                // Too few steps is reported, but the start and span checks still run; a single
                // card has zero span, so it is also too short for any positive simulation length.
                errorList.Add(new LoadsValidationError(LoadsValidationErrorType.TooFewTimeSteps, fileName, simulationLength, false, 0, 1));
            }
            CheckFirstAndLastValues(fileName, increment, simulationLength, firstBnDispl, lastBnDispl, false, 0, 1, errorList);
        }
        else
        {
            // There should be nodeIds present in the file
            if (nodeNumbers == null || !nodeNumbers.Any()) return errorList;
            // Only configured node numbers are checked, and nodes absent from the dictionary are
            // skipped; the reported node count is the configured count, not the number found.
            int nodeCount = nodeNumbers.Count;
            foreach (int nodeNumber in nodeNumbers)
            {
                if (!bnDisplDict.TryGetValue(nodeNumber, out var bnDisplList)) continue;
                if (bnDisplList.Count < 2)
                {
                    errorList.Add(new LoadsValidationError(LoadsValidationErrorType.TooFewTimeSteps, fileName, simulationLength, true, nodeNumber, nodeCount));
                }

                var firstBnDispl = bnDisplList.First();
                var lastBnDispl = bnDisplList.Last();
                CheckFirstAndLastValues(fileName, increment, simulationLength, firstBnDispl, lastBnDispl, true, nodeNumber, nodeCount, errorList);
            }
        }

        return errorList;
    }

    /// <summary>
    /// Both tests run independently, so one node can yield both a FirstValueNotZero and a
    /// TooShortSimulationLength error; the cards are stored so the message can show their times.
    /// </summary>
    private static void CheckFirstAndLastValues(string fileName, double increment, double simulationLength, BNDispl firstCard, BNDispl lastCard, bool nodeIsInFile, int nodeNumber, int noOfNodes, List<LoadsValidationError> errorList)
    {
        if (!Basics.IsZero(firstCard.Time, 1e-13))
        {
            errorList.Add(new LoadsValidationError(firstCard, lastCard, LoadsValidationErrorType.FirstValueNotZero, fileName, simulationLength, nodeIsInFile, nodeNumber, noOfNodes));
        }

        // Length is judged from the actual first time, so a series from 0.2 to 10 with required
        // length 10 spans 9.8 and is too short.
        if (SimulationLengthIsShorterThanRequired(firstCard.Time, increment, lastCard.Time, simulationLength))
        {
            errorList.Add(new LoadsValidationError(firstCard, lastCard, LoadsValidationErrorType.TooShortSimulationLength, fileName, simulationLength, nodeIsInFile, nodeNumber, noOfNodes));
        }
    }

    /// <summary>
    /// Runs the same two tests as the displacement overload, for load cards.
    /// </summary>
    private static void CheckFirstAndLastValues(string fileName, double increment, double simulationLength, BNLoad firstCard, BNLoad lastCard, bool nodeIsInFile, int nodeNumber, int noOfNodes, List<LoadsValidationError> errorList)
    {
        if (!Basics.IsZero(firstCard.Time, 1e-13))
        {
            errorList.Add(new LoadsValidationError(firstCard, lastCard, LoadsValidationErrorType.FirstValueNotZero, fileName, simulationLength, nodeIsInFile, nodeNumber, noOfNodes));
        }

        if (SimulationLengthIsShorterThanRequired(firstCard.Time, increment, lastCard.Time, simulationLength))
        {
            errorList.Add(new LoadsValidationError(firstCard, lastCard, LoadsValidationErrorType.TooShortSimulationLength, fileName, simulationLength, nodeIsInFile, nodeNumber, noOfNodes));
        }
    }

    /// <summary>
    /// Unlike the displacement overload, this appends to the caller's list and returns nothing.
    /// </summary>
    public static void CheckFirstAndLastTimeValues(Dictionary<int, List<BNLoad>> bnLoadDict, bool nodeIsInFile, List<int> nodeNumbers, string fileName, double increment, double simulationLength, List<LoadsValidationError> errorList)
    {
        if(bnLoadDict == null || !bnLoadDict.Any()) return;
        if (!nodeIsInFile)
        {
            var bnLoadList = bnLoadDict[bnLoadDict.Keys.First()];
            var firstBnLoad = bnLoadList.First();
            var lastBnLoad = bnLoadList.Last();
            if (bnLoadList.Count < 2)
            {
                errorList.Add(new LoadsValidationError(LoadsValidationErrorType.TooFewTimeSteps, fileName, simulationLength, false, 0, 1));
            }
            CheckFirstAndLastValues(fileName, increment, simulationLength, firstBnLoad, lastBnLoad, false, 0, 1, errorList);
        }
        else
        {
            // There should be nodeIds present in the file
            if (nodeNumbers == null || !nodeNumbers.Any()) return;
            int nodeCount = nodeNumbers.Count;
            // The last time of the first configured node found sets the reference, and each later
            // node whose last time differs adds StartEndMultipleNodesNotEqual; start times are not
            // compared here.
            bool firstTimeForEndTimeCheck = false;
            double firstEndTime = 0.0;
            foreach (int nodeNumber in nodeNumbers)
            {
                if (!bnLoadDict.TryGetValue(nodeNumber, out var bnLoadList)) continue;
                if (bnLoadList.Count < 2)
                {
                    errorList.Add(new LoadsValidationError(LoadsValidationErrorType.TooFewTimeSteps, fileName, simulationLength, true, nodeNumber, nodeCount));
                }

                var firstBnLoad = bnLoadList.First();
                var lastBnLoad = bnLoadList.Last();
                if (firstTimeForEndTimeCheck)
                {
                    if (Basics.NotEqual(firstEndTime, lastBnLoad.Time))
                    {
                        errorList.Add(new LoadsValidationError(firstBnLoad, lastBnLoad, LoadsValidationErrorType.StartEndMultipleNodesNotEqual, fileName, simulationLength, nodeIsInFile, nodeNumber, nodeCount));
                    }
                }
                else
                {
                    firstEndTime = lastBnLoad.Time;
                    firstTimeForEndTimeCheck = true;
                }

                CheckFirstAndLastValues(fileName, increment, simulationLength, firstBnLoad, lastBnLoad, true, nodeNumber, nodeCount, errorList);
            }
        }
    }
}

/// <summary>
/// Object containing information about the error.
/// Values will depend on what the error represents
/// </summary>
public class LoadsValidationError
{
    /// <summary>
    /// Holds only the file name part of the path given to a constructor.
    /// </summary>
    public string FileName { get; set; }
    /// <summary>
    /// Only one start and end pair is filled, chosen by the constructor used; both pairs stay null
    /// for errors built without cards.
    /// </summary>
    public BNDispl StartNodeBNDispl { get; set; }
    public BNLoad StartNodeBNLoad { get; set; }
    public BNDispl EndNodeBNDispl { get; set; }
    public BNLoad EndNodeBNLoad { get; set; }
    public double SimulationLength { get; set; }
    public bool NodeIsInFile { get; set; }
    /// <summary>
    /// Is 0 when node ids are not in the file.
    /// </summary>
    public int NodeNumber { get; set; }
    public int NoOfNodes { get; set; }
    /// <summary>
    /// Set only by the constructors.
    /// </summary>
    public LoadsValidationErrorType ErrorType { get; private set; }

    public LoadsValidationError(LoadsValidationErrorType errorType, string fileName, double simulationLength, bool nodeIsInFile, int nodeNumber, int noOfNodes = 0)
    {
        FileName = System.IO.Path.GetFileName(fileName);
        ErrorType = errorType;
        SimulationLength = simulationLength;
        NodeIsInFile = nodeIsInFile;
        NodeNumber = nodeNumber;
        NoOfNodes = noOfNodes;
    }

    public LoadsValidationError(BNDispl start, BNDispl end, LoadsValidationErrorType errorType, string fileName, double simulationLength, bool nodeIsInFile, int nodeNumber, int noOfNodes)
    {
        FileName = System.IO.Path.GetFileName(fileName);
        StartNodeBNDispl = start;
        EndNodeBNDispl = end;
        ErrorType = errorType;
        SimulationLength = simulationLength;
        NodeIsInFile = nodeIsInFile;
        NodeNumber = nodeNumber;
        NoOfNodes = noOfNodes;
    }

    public LoadsValidationError(BNLoad start, BNLoad end, LoadsValidationErrorType errorType, string fileName, double simulationLength, bool nodeIsInFile, int nodeNumber, int noOfNodes)
    {
        FileName = System.IO.Path.GetFileName(fileName);
        StartNodeBNLoad = start;
        EndNodeBNLoad = end;
        ErrorType = errorType;
        SimulationLength = simulationLength;
        NodeIsInFile = nodeIsInFile;
        NodeNumber = nodeNumber;
        NoOfNodes = noOfNodes;
    }

    /// <summary>
    /// Create an error message based on the errors detected
    /// </summary>
    /// <param name="errors">list of errors detected</param>
    public static string CreateErrorMessage(List<LoadsValidationError> errors)
    {
        // Null or empty input gives null, meaning there is no message.
        if (errors == null || !errors.Any()) return null;
        var errorDataToPresent = GetErrorDataToPresent(errors);
        // A null group means every error had a type outside the priority list, so fixed
        // placeholder text is returned.
        if (errorDataToPresent == null)
        {
            return "Error text to be added";
        }
        // Times, file name and simulation length come from the first error in the chosen group,
        // while node numbers are collected from the whole group.
        GetTimeValues(errorDataToPresent, out var type, out double firstTime, out double lastTime, out bool nodeIsInFile,
            out var nodeNumbers);
        return CreateErrorMessage(type, firstTime, lastTime, errorDataToPresent.First().SimulationLength,
            errorDataToPresent.First().FileName, nodeIsInFile, nodeNumbers);
    }

    /// <summary>
    /// Returns all errors of the first type present in this order: file not found, too few steps,
    /// first value not zero, duplicate steps, unequal end times, too short, undefined. As a result
    /// only one kind of problem is reported at a time.
    /// </summary>
    private static List<LoadsValidationError> GetErrorDataToPresent(List<LoadsValidationError> errors)
    {
        var errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.FileNotFound).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.TooFewTimeSteps).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.FirstValueNotZero).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.DuplicateTimeSteps).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.StartEndMultipleNodesNotEqual).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.TooShortSimulationLength).ToList();
        if (errorData.Any()) return errorData;
        errorData = errors.Where(e => e.ErrorType == LoadsValidationErrorType.Undefined).ToList();
        if (errorData.Any()) return errorData;
        return null;
    }

    public static void GetTimeValues(List<LoadsValidationError> errorData, out LoadsValidationErrorType loadsValidationErrorType, out double startTime, out double endTime, out bool nodeIsInFile, out List<int> nodeNumbers)
    {
        if (errorData == null || !errorData.Any())
        {
            // An empty or null list is rejected with an exception instead of producing defaults.
            throw new Common.WindDataException("No error data to retrieve information from");
        }
        nodeNumbers = null;
        // double.MinValue marks a time that no card supplied.
        startTime = double.MinValue;
        endTime = double.MinValue;
        var error = errorData.FirstOrDefault();
        // Only reached when the first element itself is null.
        if (error == null)
        {
            loadsValidationErrorType = LoadsValidationErrorType.Undefined;
            nodeIsInFile = false;
            return;
        }
        loadsValidationErrorType = error.ErrorType;
        if (error.StartNodeBNDispl != null)
        {
            startTime = error.StartNodeBNDispl.Time;
            if (error.EndNodeBNDispl != null)
            {
                endTime = error.EndNodeBNDispl.Time;
            }
        }

        // If an error held both card kinds, the load times would override the displacement times.
        if (error.StartNodeBNLoad != null)
        {
            startTime = error.StartNodeBNLoad.Time;
            if (error.EndNodeBNLoad != null)
            {
                endTime = error.EndNodeBNLoad.Time;
            }
        }

        nodeIsInFile = error.NodeIsInFile;
        // Distinct node numbers in list order, used to name the nodes in the message.
        nodeNumbers = errorData.Select(s => s.NodeNumber).Distinct().ToList();
    }

    private static string CreateErrorMessage(LoadsValidationErrorType loadsValidationErrorType, double firstTime, double lastTime, double simulationLength, string fileName, bool nodeIsInFile, List<int> nodeNumbers)
    {
        string returnValue;
        switch (loadsValidationErrorType)
        {
            case LoadsValidationErrorType.FileNotFound:
                returnValue = $"Could not find the file {fileName}";
                break;
            case LoadsValidationErrorType.FirstValueNotZero:
                returnValue = nodeIsInFile ? $"The first time step in '{fileName}' for node {GetNodeIdsText(nodeNumbers)} must be 0." : $"The first time step in '{fileName}' must be 0.";
                break;
            case LoadsValidationErrorType.TooFewTimeSteps:
                returnValue = nodeIsInFile ? $"The file '{fileName}' contains too few time steps for node {GetNodeIdsText(nodeNumbers)}." : $"The file '{fileName}' contains too few time steps.";
                break;
            case LoadsValidationErrorType.TooShortSimulationLength:
                // The reported length is last time minus first time; for example, 0 and 9.5 with a
                // required 10 give "of 9.5s" and "of 10s".
                returnValue = $"The simulation length in '{fileName}' of {lastTime - firstTime}s is shorter than the required length of {simulationLength}s.";
                break;
            case LoadsValidationErrorType.StartEndMultipleNodesNotEqual:
                returnValue = $"Not all last time steps are equal for all node IDs in the file '{fileName}'.";
                break;
            case LoadsValidationErrorType.DuplicateTimeSteps:
                returnValue = nodeIsInFile ? $"Duplicate time steps have been specified for node {GetNodeIdsText(nodeNumbers)} in '{fileName}'." : $"Duplicate time steps have been specified in '{fileName}'.";
                break;
            // Undefined and any other unlisted type produce null.
            default:
                returnValue = null;
                break;
        }

        return returnValue;
    }

    private static string GetNodeIdsText(List<int> nodeNumbers)
    {
        // Produces "ID 5" for one node and "IDs 3, 5, 7" for several; an empty list gives an empty
        // string.
        if (!nodeNumbers.Any()) return string.Empty;
        string text = string.Empty;
        foreach(int nodeId in nodeNumbers)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = nodeNumbers.Count > 1 ? "IDs " : "ID ";
            }
            else
            {
                text += ", ";
            }
            text += nodeId;
        }

        return text;
    }
}
