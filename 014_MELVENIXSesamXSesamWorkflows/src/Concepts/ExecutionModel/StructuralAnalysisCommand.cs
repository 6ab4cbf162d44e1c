/*
 * Maps a fixed list of its own properties to named workflow parameters and back through
 * reflection, then packs the values into a StructuralAnalysisContext for StructuralAnalysisTask.
 * GetParameters and AssignParameterValues build the same key for each property, its Display name
 * with an optional Prefix, so a parameter that GetParameters publishes is filled later under the
 * same name. GetTaskInput renames the two load factors for the task context, so
 * EnvironmentalLoadFactor becomes DynamicLoadFactor and PermanentLoadFactor becomes
 * StaticLoadFactor.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;

using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public class StructuralAnalysisCommand : WorkerCommand
{
    /// <summary>
    /// Properties exposed as parameters, in this order; a name that GetProperty can't find on the
    /// runtime type is skipped rather than failing.
    /// </summary>
    private readonly string[] parametrizedProperties =
    [
        nameof(SimaForceFolderPath),
        nameof(EnvironmentalLoadFactor),
        nameof(PermanentLoadFactor),
        nameof(StartTime),
        nameof(EndTime),
        nameof(WorkingDirectory)
    ];


    [Display(Name = "Environmental Load Factor")]
    public double EnvironmentalLoadFactor { get; set; }

    [Display(Name = "End Time")]
    public double EndTime { get; set; }

    [Display(Name = "Sima Force Folder Path")]
    public string? SimaForceFolderPath { get; set; }

    [Display(Name = "Start Time")]
    public double StartTime { get; set; }

    [Display(Name = "Permanent Load Factor")]
    public double PermanentLoadFactor { get; set; }

    public string? Prefix { get; set; }


    public override void AssignParameterValues(IParameterContext parameterContext)
    {
        foreach (var propertyName in parametrizedProperties)
        {
            var prop = GetType().GetProperty(propertyName);
            if (prop == null)
            {
                continue;
            }
            // Key example: with Prefix "Case1", StartTime becomes "Case1.Start Time"; with no
            // Prefix it stays "Start Time"; a property without a DisplayAttribute uses its own
            // name.
            var displayName = prop.GetCustomAttribute<DisplayAttribute>()?.Name ?? propertyName;
            if (!string.IsNullOrEmpty(Prefix))
            {
                displayName = Prefix + "." + displayName;
            }
            // A parameter absent from the context leaves the property at its current value.
            if (!parameterContext.TryGetParameter(displayName, out var value))
            {
                continue;
            }
            prop.SetValue(this, value);
        }
    }

    public override IExecutableTask GetExecutableTask()
    {
        return new StructuralAnalysisTask();
    }

    public override IEnumerable<ParameterDefinition> GetParameters()
    {
        foreach (var propertyName in parametrizedProperties)
        {
            var prop = GetType().GetProperty(propertyName);
            if (prop == null)
            {
                continue;
            }
            var displayName = prop.GetCustomAttribute<DisplayAttribute>()?.Name ?? propertyName;
            if (!string.IsNullOrEmpty(Prefix))
            {
                displayName = Prefix + "." + displayName;
            }
            var value = prop.GetValue(this);
            // The type comes from the current value, not the declared property type, so a null
            // SimaForceFolderPath is published as object while the doubles are published as
            // double.
            var type = value?.GetType() ?? typeof(object);
            yield return new ParameterDefinition(displayName, type);
        }
    }

    public override object GetTaskInput(object? parentInput = null)
    {
        return new StructuralAnalysisContext
        {
            SimaForceFolderPath = SimaForceFolderPath,
            DynamicLoadFactor = EnvironmentalLoadFactor,
            StaticLoadFactor = PermanentLoadFactor,
            StartTime = StartTime,
            EndTime = EndTime
        };
    }

    public override object? GetTaskResult(object? executionContext = null)
    {
        return null;
    }
}
