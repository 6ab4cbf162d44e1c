/*
 * Holds the generator's command-line settings and declares their checks. Attributes from
 * DataAnnotations and McMaster.Extensions.CommandLineUtils cover paths, ranges, distinct positive
 * ids and enum arrays. Validate adds the cross-field rule from InputValidatorHelper. The required
 * paths must name an existing FEM file and existing input, output and execute directories.
 */
using System.ComponentModel.DataAnnotations;
using McMaster.Extensions.CommandLineUtils;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

public sealed class UnitResponseGeneratorOptions : IValidatableObject
{
    [Required]
    [FileExists]
    [LegalFilePath]
    public required string FemPath { get; set; }

    [Required]
    [DirectoryExists]
    [LegalFilePath]
    public required string InputPath { get; set; }

    [Required]
    [DirectoryExists]
    [LegalFilePath]
    public required string OutputPath { get; set; }

    [Required]
    [DirectoryExists]
    [LegalFilePath]
    public required string ExecutePath { get; set; }

    /// <summary>
    /// The global:: prefix is needed because this property has the same name as the class that
    /// holds the bounds; values outside 1 to 8 fail.
    /// </summary>
    [Range(global::MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI.MaxDegreeOfParallelism.MinValue, global::MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI.MaxDegreeOfParallelism.MaxValue)]
    public int MaxDegreeOfParallelism { get; set; } = global::MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI.MaxDegreeOfParallelism.Default;

    public bool ExcludeTanks { get; set; }

    public bool IsParallel { get; set; }

    public bool IsFormatted { get; set; }

    /// <summary>
    /// Ids must be at least 1 and unique; null passes both checks.
    /// </summary>
    [EachElementInRange(1, int.MaxValue)]
    [DistinctElements]
    public int[]? Nodes { get; set; }

    /// <summary>
    /// Either path, if not blank, is enough on its own to meet the nodal-response target rule.
    /// </summary>
    public string? SimaForcePath { get; set; }

    public string? BladedPosPath { get; set; }

    [EachElementInRange(1, int.MaxValue)]
    [DistinctElements]
    public int[]? CrossSectionTypes { get; set; }

    /// <summary>
    /// Null passes; otherwise it must be a RunOptions[] whose values are all defined.
    /// </summary>
    [EnumDataTypeArray(typeof(RunOptions))]
    public RunOptions[]? RunOptions { get; set; }

    public bool RemoveLoads { get; set; } = false;

    /// <summary>
    /// Runs after the attribute checks and adds the rule that links run options to node,
    /// cross-section, SIMA force or Bladed position targets.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        return InputValidatorHelper.ValidateUnitNodalResponse(
            RunOptions,
            Nodes,
            CrossSectionTypes,
            SimaForcePath,
            BladedPosPath);
    }
}
