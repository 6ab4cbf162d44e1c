/*
 * Option set for a generator run, validated through DataAnnotations. Paths must be legal and must
 * exist, node and cross-section numbers must be positive and distinct, enum arrays must hold
 * accepted values, and parallelism must stay within its bounds. Validate adds the cross-field rule
 * that nodal response runs must name a node source. OutputFormats defaults to both formats and
 * MaxDegreeOfParallelism to 4.
 */
using McMaster.Extensions.CommandLineUtils;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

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

    public bool ExcludeTanks { get; set; }

    public bool IsParallel { get; set; }

    public bool IsFormatted { get; set; }

    /// <summary>
    /// Range 1 to int.MaxValue rejects zero and negative node numbers; a null array passes both
    /// attributes.
    /// </summary>
    [EachElementInRange(1, int.MaxValue)]
    [DistinctElements]
    public int[]? Nodes { get; set; }

    public string? SimaForcePath { get; set; }

    public string? BladedPosPath { get; set; }

    [EachElementInRange(1, int.MaxValue)]
    [DistinctElements]
    public int[]? CrossSectionTypes { get; set; }

    /// <summary>
    /// Null passes; otherwise an array of RunOptions that the enum validator accepts is required.
    /// </summary>
    [EnumDataTypeArray(typeof(RunOptions))]
    public RunOptions[]? RunOptions { get; set; }

    public bool RemoveLoads { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // The null-forgiving operators only silence warnings; ValidateUnitNodalResponse itself
        // treats null arrays and null paths as absent.
        return InputValidatorHelper.ValidateUnitNodalResponse(RunOptions!, Nodes!, CrossSectionTypes!, SimaForcePath!, BladedPosPath!);
    }

    [EnumDataTypeArray(typeof(OutputFormat))]
    public OutputFormat[]? OutputFormats { get; set; } = [OutputFormat.Sesam, OutputFormat.Optimized];

    /// <summary>
    /// The constants are qualified with Options because the bare name would bind to this int
    /// property of the same name.
    /// </summary>
    [Range(Options.MaxDegreeOfParallelism.MinValue, Options.MaxDegreeOfParallelism.MaxValue)]
    public int MaxDegreeOfParallelism { get; set; } = Options.MaxDegreeOfParallelism.Default;
}
