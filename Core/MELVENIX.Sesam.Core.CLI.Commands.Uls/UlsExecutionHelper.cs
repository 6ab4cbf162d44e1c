using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using Sesam.Connector.Interfaces.exceptions;
using System;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;

/// <summary>
/// Provides shared utilities for buckling analysis command execution.
/// </summary>
internal static class UlsExecutionHelper
{
	/// <summary>
	/// Validates and reads the JSON input file and sets up logging.
	/// Returns both the input content and the root directory for file path resolution.
	/// </summary>
	/// <param name="inputFilePath">Path to the input JSON file.</param>
	/// <param name="analysisDescription">Description of the analysis (e.g., "buckling analysis", "element yield check").</param>
	/// <returns>Tuple of (input content, root directory).</returns>
	/// <exception cref="ExceptionWithErrorCode">When input file path is null or empty.</exception>
	public static (string Content, string RootDirectory) ValidateAndReadInput(string inputFilePath, string analysisDescription)
	{
		if (string.IsNullOrEmpty(inputFilePath))
		{
			// The null inner exception marks this as a validation failure rather than a wrapped
			// error.
			throw new ExceptionWithErrorCode(null, -100, "No input file given");
		}

		Logger.WriteLine($"Running {analysisDescription} with input from {inputFilePath}:");

		var content = File.ReadAllText(inputFilePath);
		// The whole input is echoed to the log, so its size determines the log size.
		Logger.WriteLine(content);

		// Relative paths in the input are resolved against the input file's directory.
		var rootDirectory = Path.GetDirectoryName(inputFilePath);

		return (content, rootDirectory);
	}

	/// <summary>
	/// Builds result output configuration from command-line options.
	/// </summary>
	/// <param name="usageFactorsOnly">Value of the usage factors switch.</param>
	/// <param name="ufThresholdValue">Value of the usage factor threshold argument.</param>
	public static ResultOutputConfiguration BuildResultOutputConfiguration(bool usageFactorsOnly, string ufThresholdValue)
	{
		return new ResultOutputConfiguration
		{
			UsageFactorsOnly = usageFactorsOnly,
			ResultOutputUfThreshold = ParseResultOutputUfThreshold(ufThresholdValue),
			MaxResult = ufThresholdValue?.ToLower() == "max"
		};
	}

	/// <summary>
	/// Parses degree of parallelism from command-line option.
	/// </summary>
	/// <param name="value">The value of the parallel tasks.</param>
	/// <returns>Parallel task value or default for undefined input.</returns>
	public static int ParseDegreeOfParallelism(string value)
	{
		// Unparsable or missing input gives 2 parallel tasks; zero and negative numbers are passed
		// on unchanged.
		return int.TryParse(value, out var degreeOfParallelism) ? degreeOfParallelism : 2;
	}

	/// <summary>
	/// Parses result output UF threshold from command-line option.
	/// </summary>
	/// <param name="value">The value of the result output uf threshold (max or a number).</param>
	/// <returns>Threshold value or infinity for "max", or default (0) for undefined input.</returns>
	public static double ParseResultOutputUfThreshold(string value)
	{
		// Invariant culture makes "1.5" mean 1.5 on any system locale. Non-numeric text other than
		// "max" becomes 0.
		if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
		{
			return result;
		}

		return value?.ToLower() == "max" ? double.PositiveInfinity : 0;
	}

	/// <summary>
	/// Determines the working directory.
	/// </summary>
	public static string ResolveWorkingDirectory(string optionValue)
	{
		// Only a null value falls back to the current directory; an empty string is returned
		// as-is.
		return optionValue ?? Environment.CurrentDirectory;
	}
}
