/*
 * Base for ULS check nodes that decides when processing may start and which result cases count.
 * When a ResultCaseLookupMessage arrives, it builds an explicit result case filter from CheckInput
 * and stores the message. ReadyForProcessing is true only after that message is stored and once no
 * element lacks properties. ShouldIncludeResultCase uses the explicit filter if one was built, and
 * otherwise the time window. ReceiveTimeSeriesCompleted stores the completion message and then
 * calls the subclass hook.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public abstract class UlsCheckNodeBase : AnalysisNetworkNode, IProvideWorkProgressInfo
{
    protected int FirstIncludedResultCaseId { get; private set; } = -1;
    private HashSet<int> includedResultCases;
    /// <summary>
    /// Relative tolerance that widens the time window at each end.
    /// </summary>
    private const double Epsilon = 1e-11;

    protected UlsCheckNodeBase()
        : base(false)
    {
        ElementsWithoutProperties = new ConcurrentDictionary<int, byte>();
        DefineAction<ResultCaseLookupMessage>(ReceiveResultCaseNamesMessage);
    }

    private void ReceiveResultCaseNamesMessage(ResultCaseLookupMessage message)
    {
        // Filtering is configured before the message is stored, and ReadyForProcessing only
        // becomes true once the message is stored.
        ConfigureLoadCaseFiltering(message);
        ResultCaseNamesMessage = message;
    }

    protected bool ReadyForProcessing(DisplacementTimeStep _) =>
        ModelIsCompleteForProcessing && ResultCaseNamesMessage is not null;

    /// <summary>
    /// Stays int.MaxValue until a TimeSeriesCompletedMessage arrives.
    /// </summary>
    protected int NumberOfResultCasesInTimeSeries =>
        timeSeriesCompletedMessage?.NumberOfTimeSteps ?? int.MaxValue;
    protected ConcurrentDictionary<int, byte> ElementsWithoutProperties { get; set; }
    /// <summary>
    /// An empty dictionary means every element has its properties.
    /// </summary>
    protected bool ModelIsCompleteForProcessing => ElementsWithoutProperties.IsEmpty;

    protected abstract IUlsRunCheckInput CheckInput { get; }

    public WorkProgressInfo GetWorkProgress() =>
        new()
        {
            Message = string.Empty,
            Progress = progress,
            WorkItemId = string.Empty
        };

    protected int numberOfCompletedTimeSteps;
    protected int numberOfProcessedTimeSteps;
    protected TimeSeriesCompletedMessage timeSeriesCompletedMessage;
    protected double progress;
    protected ResultCaseLookupMessage ResultCaseNamesMessage;
    protected bool IsConfiguredForResultCases { get; private set; } = false;
    protected bool IsInInterval(double time)
    {
        var start = CheckInput.TimeStart;
        var end = CheckInput.TimeEnd;

        // With start 10 and end 20, times from 10 - 1e-10 to 20 + 2e-10 are accepted.
        if (time < start - start * Epsilon || time > end + end * Epsilon)
        {
            return false;
        }

        return true;
    }

    protected void ConfigureLoadCaseFiltering(ResultCaseLookupMessage message)
    {
        var loadCases = CheckInput.LoadCasesExternal;
        // A null or empty list leaves filtering off, so inclusion falls back to the time window.
        if (loadCases is null || !loadCases.Any())
            return;

        includedResultCases = [];
        foreach (var loadCase in loadCases)
        {
            // Duplicate load cases map to the same internal id and collapse in the set.
            includedResultCases.Add(
                ResultCaseLookupMessage.GetResultCaseIdInternal(loadCase, message)
            );
        }
        FirstIncludedResultCaseId = includedResultCases.Min();
        IsConfiguredForResultCases = true;
    }

    protected bool ShouldIncludeResultCase(double time, int resultCaseId)
    {
        // if Configure was run, and LoadCasesExternal was given:
        if (IsConfiguredForResultCases) // the loadCases are explicitly given
        {
            // Once configured, the time argument is ignored.
            return includedResultCases.Contains(resultCaseId);
        }
        return IsInInterval(time);
    }

    protected void ReceiveTimeSeriesCompleted(TimeSeriesCompletedMessage message)
    {
        // The message is stored before the hook runs, so OnTimeSeriesCompleted already sees the
        // real time step count.
        timeSeriesCompletedMessage = message;
        OnTimeSeriesCompleted();
    }
    protected abstract void OnTimeSeriesCompleted();
}
