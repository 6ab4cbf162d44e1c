/*
 * Writes fixed-structure wind analysis results as plain-text reports of fixed-width columns, in
 * four flavours: fatigue (FLS) summary, ULS summary, detailed FLS and detailed ULS. Each public
 * `*ToFile` method opens the report file through `Helpers.StreamWriterWithRetry`, writes the
 * base-class metadata block, then one header line, then one line per table row, and closes the
 * writer in a `finally`. Header builders and row builders come in pairs and must emit the same
 * columns in the same order and widths. In the detailed reports, the `SesamWindExtensionSetUp`
 * visibility predicates decide which columns appear. Most detailed columns are 21 characters wide,
 * from `GetStandardFormatted`; file-name columns are 41 wide, from `GetTextFileValues`.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.DamageResults.ExportToFile;

/// <summary> Class for writing Fixed wind damage results.</summary>
public class FixedResultsWriter : BaseResultsWriter
{
	/// <summary>
	/// Writes the FLS summary report: one line per row, with the damage of every run appended when
	/// more than zero runs are found. A null list writes nothing and does not even create the file.
	/// </summary>
	public static void FlsToFile(List<DamageResultsTableRow> damageResultsTableRows, string reportFile,
		bool shallShowGuidInFlsReport, List<double> relLifeTimes)
	{
		// Returns before the file is opened, so a null input leaves any existing report untouched.
		if (damageResultsTableRows == null) return;

		TextWriter stream = null;
		try
		{
			var runs = 0;
			// The run count is the largest `Run` among the first row's damages. An empty list
			// (First throws) or an empty `Damages` (Max throws) is swallowed, leaving runs at 0,
			// so no per-run columns are written.
			try {
				runs = damageResultsTableRows.First().Damages.Max(x => x.Run);
			}
			catch (Exception) {
				// ignored
			}
			
			// The second argument is passed as false for every report in this class. The writer is
			// opened only after the run count is known.
			stream = Helpers.StreamWriterWithRetry(reportFile, false)!;

			// The metadata block goes first, then the header, so the column header is always the
			// line just before the data rows.
			var reportInfo = MetaDataInfo("");
			stream.WriteLine(reportInfo);

			// The header receives the same runs value as each row, so that per-run header columns
			// appear exactly when per-run row values do.
			stream.WriteLine(GetFlsResultReportHeader(shallShowGuidInFlsReport, runs, relLifeTimes));

			foreach (var keyValuePair in damageResultsTableRows)
			{
				stream.WriteLine(GetResultReportContent(keyValuePair, shallShowGuidInFlsReport, runs));
			}
		}
		catch (Exception)
		{
			// Rethrows with the original stack trace; the finally below still closes the writer,
			// whether the write succeeded or failed.
			throw;
		}
		finally
		{
			stream?.Close();
		}
	}

	/// <summary>
	/// Writes the ULS summary report from `UlsResultsTableRow` items. Unlike FlsToFile, it has no
	/// null guard on the list, so a null list fails at the foreach after the file and its header
	/// are already written.
	/// </summary>
	public static void UlsToFile(List<UlsResultsTableRow> resultsTable, string reportFile,
		bool shallShowGuidInUlsReport, bool showRunInReport)
	{
		TextWriter stream = null;
		try
		{
			stream = Helpers.StreamWriterWithRetry(reportFile, false)!;

			var reportInfo = MetaDataInfo("");

			stream.WriteLine(reportInfo);

			// The two flags are passed unchanged to both the header and every row, so the optional
			// ID and post-processing-file columns appear in both or in neither.
			stream.WriteLine(GetUlsResultReportHeader(shallShowGuidInUlsReport, showRunInReport));

			foreach (var row in resultsTable)
			{
				stream.WriteLine(GetResultReportContent(row, shallShowGuidInUlsReport, showRunInReport));
			}
		}
		catch (Exception)
		{
			throw;
		}
		finally
		{
			stream?.Close();
		}
	}

	/// <summary>
	/// Builds one FLS summary line: name, optional ID, wind speed, member and location fields,
	/// total damage, then per-run damages. The widths match those in GetFlsResultReportHeader.
	/// </summary>
	private static string GetResultReportContent(DamageResultsTableRow keyValuePair, bool shallShowGuidInFlsReport,
		int runs = 0)
	{
		// PadRight followed by Substring forces the name to exactly NameWidth characters. With a
		// width of 5, "Storm12" becomes "Storm" and "Sea" becomes "Sea" plus two spaces. A null or
		// empty name gives NameWidth spaces.
		var name = !string.IsNullOrEmpty(keyValuePair.LoadCaseName)
			? keyValuePair.LoadCaseName.PadRight(NameWidth).Substring(0, NameWidth)
			: string.Empty.PadRight(NameWidth);

		var loadCaseId = string.Empty;
		if (shallShowGuidInFlsReport)
		{
			// The ID column is NameWidth + 1 wide with no separator after it, matching the
			// header's "ID".PadRight(NameWidth + 1).
			loadCaseId = keyValuePair.LoadCaseId.PadRight(NameWidth + 1).Substring(0, NameWidth + 1);
		}
		var subRunsPart = string.Empty;
		if (runs > 0)
		{
			// Each per-run damage is padded to 30 and followed by a space, giving 31-character
			// cells. These line up with the 31-character cells of GetSubRunsHeaderPart. The values
			// come from DamageLifetime, not from Damages.
			subRunsPart = keyValuePair.DamageLifetime.Aggregate(subRunsPart,
				(current, damagePerRun) =>
					current + (damagePerRun.ToString(CultureInfo.InvariantCulture).PadRight(30)) + " ");
		}

		// Wind speed and the two numbers are right-aligned with PadLeft, while the text fields are
		// left-aligned. Damage uses "G15", i.e. up to 15 significant digits in invariant culture.
		// Text fields are padded but not cut, so a longer member or joint name shifts every later
		// column of that line.
		var line = name + " " +
		           loadCaseId +
		           keyValuePair.WindSpeedData.ToString(CultureInfo.InvariantCulture).PadLeft(11) + " " +
		           keyValuePair.ElementName.PadRight(30) + " " +
		           keyValuePair.FrameworkElementName.PadRight(12) + " " +
		           keyValuePair.PositionNr.ToString().PadLeft(15) + " " +
		           keyValuePair.SideDescription.PadRight(16) + " " +
		           keyValuePair.JointName.PadRight(10) + " " +
		           keyValuePair.HotspotNr.ToString().PadLeft(15) + " " +
		           keyValuePair.DamageData.ToString("G15", CultureInfo.InvariantCulture).PadRight(20) + " " +
		           subRunsPart;

		return line;
	}

	/// <summary>
	/// Builds the FLS summary header, column for column with
	/// GetResultReportContent(DamageResultsTableRow, ...). It is internal rather than private, so
	/// code elsewhere in the assembly can reuse it.
	/// </summary>
	internal static string GetFlsResultReportHeader(bool shallShowGuidInFlsReport, int runs,
		List<double> relLifeTimes)
	{
		var subRunsPart = GetSubRunsHeaderPart(runs, relLifeTimes);

		// Each label is padded to the width its row value uses: NameWidth plus a space, an
		// optional NameWidth + 1 ID, then 11, 30, 12, 15, 16, 10, 15 and 20, each followed by a
		// space.
		var header = "Load Case with most damage".PadRight(NameWidth) + " " +
		             (shallShowGuidInFlsReport ? "ID".PadRight(NameWidth + 1) : string.Empty) +
		             "Wind Speed".PadRight(11) +
		             " " +
		             "Member Name".PadRight(30) + " " +
		             "FW Member".PadRight(12) + " " +
		             "Position number".PadRight(15) + " " +
		             "Side description".PadRight(16) + " " +
		             "Joint name".PadRight(10) + " " +
		             "Hot spot number".PadRight(15) + " " +
		             "Damage".PadRight(20) + " " +
		             subRunsPart;
		return header;
	}

	/// <summary>
	/// Builds the ULS summary header. Each data column is 21 characters wide, matching the 20-wide
	/// values plus a space in the ULS row builder. The "Time Step" column holds the row's LoadCase
	/// value.
	/// </summary>
	private static string GetUlsResultReportHeader(bool shallShowGuidInUlsReport, bool showRunInReport)
	{
		var header = "Load Case with highest utilization".PadRight(NameWidth) + " " +
		             (shallShowGuidInUlsReport ? "ID".PadRight(NameWidth + 1) : string.Empty) +
		             (showRunInReport ? "Post-Processing File".PadRight(NameWidth + 1) : string.Empty) +
		             "Member".PadRight(21) +
		             "Position".PadRight(21) +
		             "Section Name".PadRight(21) +
		             "Joint".PadRight(21) +
		             "Brace".PadRight(21) +
		             "Chord".PadRight(21) +
		             "Time Step".PadRight(21) +
		             "Outcome".PadRight(21) +
		             "f Env.".PadRight(21) +
		             "f Grav.".PadRight(21) +
		             "f Buo.".PadRight(21) +
		             "Utilization".PadRight(20);
		return header;
	}

	/// <summary>
	/// Builds one ULS summary line, taking almost every value from row.MaximumUlsOfRuns and only
	/// Member and Joint from the row itself.
	/// </summary>
	private static string GetResultReportContent(UlsResultsTableRow row, bool shallShowGuidInUlsReport,
		bool showRunInReport)
	{
		// Same fixed-width rule as the FLS name: padded, then cut to exactly NameWidth characters,
		// or blank when the run name is null or empty.
		var name = !string.IsNullOrEmpty(row.MaximumUlsOfRuns.RunName)
			? row.MaximumUlsOfRuns.RunName.PadRight(NameWidth).Substring(0, NameWidth)
			: string.Empty.PadRight(NameWidth);

		var runId = string.Empty;
		if (shallShowGuidInUlsReport)
		{
			runId = row.MaximumUlsOfRuns.RunId.PadRight(NameWidth + 1).Substring(0, NameWidth + 1) + " ";
		}

		var frameworkName = string.Empty;
		if (showRunInReport)
		{
			// The framework file name is cut to NameWidth and a space is added, filling the
			// NameWidth + 1 "Post-Processing File" header column.
			frameworkName = row.MaximumUlsOfRuns.FrameworkFileName.PadRight(NameWidth).Substring(0, NameWidth) + " ";
		}

		// Every nullable text field is replaced by 20 spaces when null, so a missing value keeps
		// its 21-character slot and later columns stay aligned. Numbers are written in invariant
		// culture, so the decimal separator does not depend on the machine's locale.
		var line = name + " " +
		           runId +
		           frameworkName +
		           (row.Member == null
			           ? " ".PadRight(20)
			           : row.Member.PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.Position == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.Position.PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.SectionName == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.SectionName.PadRight(20)) + " " +
		           (row.Joint == null
			           ? " ".PadRight(20)
			           : row.Joint.PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.Brace == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.Brace.PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.Chord == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.Chord.PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.LoadCase.ToString()
			           .PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.Outcome == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.Outcome
				           .ToString(CultureInfo.InvariantCulture)
				           .PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.LoadFactorEnvironment
			           .ToString(CultureInfo.InvariantCulture).PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.LoadFactorGravity.ToString(CultureInfo.InvariantCulture)
			           .PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns.LoadFactorBuoyancy.ToString(CultureInfo.InvariantCulture)
			           .PadRight(20)) + " " +
		           (row.MaximumUlsOfRuns == null
			           ? " ".PadRight(20)
			           : row.MaximumUlsOfRuns.UtilizationFactor
				           .ToString(CultureInfo.InvariantCulture)
				           .PadRight(20));
		return line;
	}
	/// <summary>
	/// Writes the detailed FLS report. The caller supplies the run count here, rather than having
	/// it derived from the rows. The model decides which optional columns appear in the header and
	/// in each row.
	/// </summary>
	public static void DetailedFlsToFile(ObservableCollection<DetailedResultsTableRow> damageResultsTableRows,
		string reportFile,
		bool shallShowGuidInReport, int numberOfRuns, List<double> relativeLifeTimes,
		SesamWindExtensionSetUp model)
	{
		TextWriter stream = null;
		try
		{
			stream = Helpers.StreamWriterWithRetry(reportFile, false)!;

			var reportInfo = MetaDataInfo("");
			stream.WriteLine(reportInfo);

			// The header and the rows read the same model predicates, so the two stay consistent
			// only if the model's visibility answers do not change while the file is being
			// written.
			stream.WriteLine(
				GetDetailedFlsResultReportHeader(shallShowGuidInReport, numberOfRuns, relativeLifeTimes, model));

			foreach (var row in damageResultsTableRows)
			{
				stream.WriteLine(GetResultReportContent(row, shallShowGuidInReport, numberOfRuns, model));
			}
		}
		catch (Exception)
		{
			throw;
		}
		finally
		{
			stream?.Close();
		}
	}

	/// <summary>
	/// Builds the detailed FLS header: name, optional ID, the shared middle columns, optional
	/// "Occ./Prob.", "Damage", then one 31-character cell per run.
	/// </summary>
	private static string GetDetailedFlsResultReportHeader(bool shallShowGuidInUlsReport, int runs,
		List<double> relLifeTimes, SesamWindExtensionSetUp model)
	{
		// "Name" plus its separating space takes NameWidth + 1 characters, the same width the
		// detailed FLS row gives its name cell.
		var result = ("Name".PadRight(NameWidth) + " " +
		              (shallShowGuidInUlsReport ? "ID".PadRight(NameWidth + 1) : string.Empty));

		var theCommonPartInTheMiddle = TheCommonPartInTheMiddleForDetailedHeader(model);
		var subRunsPart = GetSubRunsHeaderPart(runs, relLifeTimes);

		// The order here (middle part, occurrences, damage, per-run cells) mirrors the tail of
		// GetResultReportContent(DetailedResultsTableRow, ...), which appends NumberOfOccurrences,
		// DamageData and then the per-run values.
		var resultingHeader = result + theCommonPartInTheMiddle +
		                      ((model.FixedOccProbVisible() ? "Occ./Prob.".PadRight(21) : string.Empty) +
		                       "Damage".PadRight(21) + subRunsPart);

		return resultingHeader;
	}

	/// <summary>
	/// Builds the header columns that both detailed reports share, each switched on by a model
	/// predicate. The labels and their order must match the row builders column for column; adding
	/// or moving one here requires the same change in both detailed row builders.
	/// </summary>
	private static string TheCommonPartInTheMiddleForDetailedHeader(SesamWindExtensionSetUp model)
	{
		// The 41-wide labels sit over values cut to 41 by GetTextFileValues, or over
		// GetStandardFormatted with a factor of 2 ("Rotate Int. Load"). The 21-wide labels sit
		// over GetStandardFormatted values of 20 plus a space. "Start" and "Stop" are not tied to
		// a predicate, so they appear in every detailed report.
		var result = (model.FixedDirectResultsCommonVisible()
			             ? "Direct Results".PadRight(41)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Sea State".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave File #".PadRight(21)
			             : string.Empty) +
		             (model.DepthVisible()
			             ? "Depth +/-".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Direction".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Spectrum".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Height".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Period".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Peak Shape".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Seed".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Direction2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Spectrum2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Height2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Period2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Peak Shape2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialCommonVisible()
			             ? "Wave Seed2".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialConstrainedVisible()
			             ? "Constr. Peak t".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialConstrainedVisible()
			             ? "Constr. Peak H".PadRight(21)
			             : string.Empty) +
		             (model.FixedSequentialConstrainedVisible()
			             ? "Constr. Peak T".PadRight(21)
			             : string.Empty)

		             + (model.FixedSequentialCommonVisible()
			             ? "Current ID".PadRight(21)
			             : string.Empty)
		             + (model.SeismicAccelerationFilesVisible()
			             ? "Seismic Acc".PadRight(41)
			             : string.Empty)
		             + (model.SeismicDisplacementFilesVisible()
			             ? "Seismic Disp.".PadRight(41)
			             : string.Empty)
		             + (model.FixedSequentialCommonVisible()
			             ? "Wind Speed".PadRight(21)
			             : string.Empty)
		             + (model.FixedSequentialCommonVisible()
			             ? "Wind Direction".PadRight(21)
			             : string.Empty)
		             + (model.FixedSequentialCommonVisible()
			             ? "Yaw Error".PadRight(21)
			             : string.Empty)
		             + (model.InterfaceLoadsFilesVisible()
			             ? "Interface Load".PadRight(41)
			             : string.Empty)
		             + (model.InterfaceDisplacementFilesVisible()
			             ? "Interface Disp".PadRight(41)
			             : string.Empty)
		             + (model.InterfaceLoadsFilesVisible()
			             ? "Rotate Int. Load".PadRight(41)
			             : string.Empty)
		             + (model.InterfaceDisplacementFilesVisible()
			             ? "Rotate Int. Data.".PadRight(21)
			             : string.Empty)
		             + (model.FixedFEnvVisible()
			             ? "f Env.".PadRight(21)
			             : string.Empty)
		             + (model.FixedFGravBuoVisible()
			             ? "f Grav.".PadRight(21)
			             : string.Empty)
		             + (model.FixedFGravBuoVisible()
			             ? "f Buo.".PadRight(21)
			             : string.Empty)
		             + (model.SimulationLengthPerLoadCaseVisible()
			             ? "Sim. length".PadRight(21)
			             : string.Empty)
		             + "Start".PadRight(21)
		             + "Stop".PadRight(21);
		return result;
	}

	/// <summary>
	/// Builds one header cell per run, labelled with a numbered input file name and that run's
	/// relative lifetime. Returns an empty string when runs is zero or negative.
	/// </summary>
	private static string GetSubRunsHeaderPart(int runs, List<double> relLifeTimes)
	{
		var subRunsPart = string.Empty;

		if (runs > 0)
		{
			// The bound is inclusive, so runs + 1 cells are made, for indexes 0 through runs. With
			// runs = 2, the loop reads relLifeTimes[0], [1] and [2].
			for (var i = 0; i <= runs; i++)
			{
				try
				{
					// The file name is derived from the fixed base name and the index i.
					// FormattableString.Invariant formats the lifetime with a '.' decimal
					// separator whatever the current culture.
					var run = Helpers.GenerateInputFileNameWithNumber("Framework_const.jnl", i, false);
					subRunsPart +=
						FormattableString.Invariant($"From {run} ({relLifeTimes[i]})")
							.PadRight(31);
				}
				catch (Exception)
				{
					// Any failure for this index, including relLifeTimes being shorter than runs +
					// 1, turns into an error text. The header is then still written and keeps one
					// cell per index. This cell starts with an extra space, so it is one character
					// wider than the normal 31.
					subRunsPart += " " + $"Error Reading Damage Part {i}".PadRight(31);
				}
			}
		}

		return subRunsPart;
	}


	/// <summary>
	/// Builds one detailed FLS line, in the same order as
	/// TheCommonPartInTheMiddleForDetailedHeader, then occurrences, damage and per-run damages.
	/// </summary>
	private static string GetResultReportContent(DetailedResultsTableRow row, bool shallShowGuidInReport, int runs,
		SesamWindExtensionSetUp model)
	{
		// Per-run damages are padded to 31 with no extra space, matching the 31-wide header cells.
		// The number of cells follows the length of DamageDataRuns, not runs.
		var subRunsPart = string.Empty;
		if (runs > 0)
		{
			subRunsPart = row.DamageDataRuns.Aggregate(subRunsPart,
				(current, damagePerRun) =>
					current + (damagePerRun.ToString(CultureInfo.InvariantCulture).PadRight(31)));
		}

		// The name cell is NameWidth + 1 wide with no space after it, so it fills the header's
		// "Name" plus separator.
		var name = !string.IsNullOrEmpty(row.LoadCaseName)
			? row.LoadCaseName.PadRight(NameWidth + 1).Substring(0, NameWidth + 1)
			: string.Empty.PadRight(NameWidth + 1);
		var loadCaseId = string.Empty;
		if (shallShowGuidInReport)
		{
			// When shown, the ID is cut to NameWidth characters and no separator is added.
			loadCaseId = row.LoadCaseId.PadRight(NameWidth).Substring(0, NameWidth);
		}

		// A dash padded to 21 characters stands in for a column that is visible but disabled for
		// this row, so the line keeps the same width as when a value is present.
		var itoDate = "-".PadRight(21);
		// The five file-name cells are prepared once as fixed 41-character strings and are used
		// only when their columns are visible.
		GetTextFileValues(row, out var resultInputFile, out var windInputFile, out var interfaceDisplacementFile,
			out var seismicAccelerationInputFile,
			out var seismicDisplacementInputFile);
		// Each term is gated by the same predicate as its header label. Wave-related terms also
		// check the row's own *Enabled flag, which chooses between the value and the dash.
		// WindDataRotation uses a padding factor of 2 to fill its 41-wide header. OffsetTime and
		// FatigueStopTime are always written, under "Start" and "Stop".
		var line = name +
		           loadCaseId +
		           (model.FixedDirectResultsCommonVisible() ? resultInputFile : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.SeaStateDescription)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.SeaStateFileNumber)
			           : string.Empty) +
		           (model.DepthVisible()
			           ? GetStandardFormatted(row.WaterDepthDifference)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.MainWaveDirectionEnabled
				           ? GetStandardFormatted(row.MainWaveDirection)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible() ? (row.SpectrumEnabled
			           ? GetStandardFormatted(row.WaveSpectrum)
			           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WaveHeightEnabled
				           ? GetStandardFormatted(row.WaveHeight)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WavePeriodEnabled
				           ? GetStandardFormatted(row.ZeroCrossingPeriod)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.PeakShapeEnabled
				           ? GetStandardFormatted(row.Gamma)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.SeedEnabled
				           ? GetStandardFormatted(row.WaveSeed)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.MainWaveDirection2Enabled
				           ? GetStandardFormatted(row.MainWaveDirection2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.Spectrum2Enabled
				           ? GetStandardFormatted(row.WaveSpectrum2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WaveHeight2Enabled
				           ? GetStandardFormatted(row.WaveHeight2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WavePeriod2Enabled
				           ? GetStandardFormatted(row.ZeroCrossingPeriod2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.PeakShape2Enabled
				           ? GetStandardFormatted(row.Gamma2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.Seed2Enabled
				           ? GetStandardFormatted(row.WaveSeed2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? (row.ConstrainedWaveTimeEnabled
				           ? GetStandardFormatted(row.WavePeakTime)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? (row.ConstrainedWaveHeightEnabled
				           ? GetStandardFormatted(row.WavePeakHeight)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? ((row.ConstrainedWavePeriodEnabled
				           ? GetStandardFormatted(row.WavePeakPeriod)
				           : itoDate))
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? ((row.CurrentIdEnabled
				           ? GetStandardFormatted(row.CurrentId)
				           : itoDate))
			           : string.Empty)
		           + (model.SeismicAccelerationFilesVisible()
			           ? (seismicAccelerationInputFile)
			           : string.Empty)
		           + (model.SeismicDisplacementFilesVisible()
			           ? (seismicDisplacementInputFile)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.WindSpeed)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.WindDirection)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.YawError)
			           : string.Empty)
		           + (model.InterfaceLoadsFilesVisible() ? ((windInputFile)) : string.Empty)
		           + (model.InterfaceDisplacementFilesVisible() ? ((interfaceDisplacementFile)) : string.Empty)
		           + (model.InterfaceLoadsFilesVisible()
			           ? GetStandardFormatted(row.WindDataRotation, 2)
			           : string.Empty)
		           + (model.InterfaceDisplacementFilesVisible()
			           ? GetStandardFormatted(row.InterfaceDisplacementRotation)
			           : string.Empty)
		           + (model.FixedFEnvVisible()
			           ? GetStandardFormatted(row.LoadFactorEnvironment)
			           : string.Empty)
		           + (model.FixedFGravBuoVisible()
			           ? GetStandardFormatted(row.LoadFactorGravity)
			           : string.Empty)
		           + (model.FixedFGravBuoVisible()
			           ? GetStandardFormatted(row.LoadFactorBuoyancy)
			           : string.Empty)
		           + (model.SimulationLengthPerLoadCaseVisible()
			           ? GetStandardFormatted(row.SeastatsSimulationLength)
			           : string.Empty)
		           + GetStandardFormatted(row.OffsetTime)
		           + GetStandardFormatted(row.FatigueStopTime)
		           + (model.FixedOccProbVisible()
			           ? GetStandardFormatted(row.NumberOfOccurrences)
			           : string.Empty)
		           + GetStandardFormatted(row.DamageData)
		           + subRunsPart;

		return line;
	}

	/// <summary>
	/// An overloaded method to the other <see cref="GetStandardFormatted(string, short)"/> to wrap an int in a string.
	/// </summary>
	/// <param name="value">The int to be formatted.</param>
	/// <returns><see langword="string"/>.</returns>
	private static string GetStandardFormatted(int value)
	{
		// The int is converted in invariant culture and then padded like a string, giving a
		// 21-character cell.
		return GetStandardFormatted(value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// An overloaded method to the other <see cref="GetStandardFormatted(string, short)"/> to wrap a double in a string.
	/// </summary>
	/// <param name="value">The <see langword="double"/> to be formatted.</param>
	/// <returns><see langword="string"/>.</returns>
	private static string GetStandardFormatted(double value, short paddingFactor = 1)
	{
		// With the default factor of 1 the cell is 20 + 1 = 21 characters; a factor of 2 gives 40
		// + 1 = 41.
		return GetStandardFormatted(value.ToString(CultureInfo.InvariantCulture), paddingFactor);
	}

	/// <summary>
	/// A method to ensure wide enough space in the columns for inputs containing longer texts.
	/// </summary>
	/// <param name="value">The <see langword="string"/>  to be formatted.</param>
	/// <returns><see langword="string"/>.</returns>
	private static string GetStandardFormatted(string value, short paddingFactor = 1)
	{
		// Pads to paddingFactor * 20 and adds a separating space, but never truncates. A
		// 25-character value takes 26 characters and pushes later columns right. A null value
		// would fail here, which is why the ULS row builder passes `?? string.Empty` for its
		// nullable text fields.
		return value
			.ToString(CultureInfo.InvariantCulture)
			.PadRight(paddingFactor * 20) + " ";
	}

	/// <summary>
	/// Writes the detailed ULS report with the same open, metadata, header, rows and close sequence
	/// as the other writers. Each row is formatted by GetUlsResultReportContent.
	/// </summary>
	public static void DetailedUlsToFile(ObservableCollection<DetailedResultsTableRow> damageResultsTableRows,
		string reportFile,
		bool shallShowGuidInReport, bool showRunInReport, SesamWindExtensionSetUp model)
	{
		TextWriter stream = null;
		try
		{
			stream = Helpers.StreamWriterWithRetry(reportFile, false)!;

			var reportInfo = MetaDataInfo("");
			stream.WriteLine(reportInfo);

			// The flag that adds the run column is passed to both the header and the rows, so the
			// "Framework File #" column appears in both or in neither.
			stream.WriteLine(GetDetailedUlsResultReportHeader(shallShowGuidInReport, showRunInReport, model));

			foreach (var row in damageResultsTableRows)
			{
				stream.WriteLine(GetUlsResultReportContent(row, shallShowGuidInReport, showRunInReport, model));
			}
		}
		catch (Exception)
		{
			throw;
		}
		finally
		{
			stream?.Close();
		}
	}

	/// <summary>
	/// Builds the detailed ULS header: name, optional ID, the shared middle columns with
	/// occurrences, an optional run column, then nine ULS columns of 21 characters each.
	/// </summary>
	private static string GetDetailedUlsResultReportHeader(bool shallShowGuidInUlsReport, bool showRunInReport,
		SesamWindExtensionSetUp model)
	{
		var result = ("Name".PadRight(NameWidth) + " " +
		              (shallShowGuidInUlsReport ? "ID".PadRight(NameWidth + 1) : string.Empty));
		// Occurrences are placed in the middle part here, before the run column and the ULS
		// fields, unlike the FLS header where they follow it. This is the position
		// GetUlsResultReportContent writes NumberOfOccurrences in.
		var theCommonPartInTheMiddle = TheCommonPartInTheMiddleForDetailedHeader(model) +
		                               (model.FixedOccProbVisible() ? "Occ./Prob.".PadRight(21) : string.Empty);
		var framework = "Framework File #";
		// NameWidth + 1 wide, matching the run number that the row builder cuts to NameWidth + 1.
		var runName = showRunInReport ? (framework).PadRight(NameWidth + 1) : string.Empty;
		// The final "Utilization Factor" column is filled from the row's DamageData by
		// GetUlsResultReportContent, and "Time Step" from its TimeStep.
		var detailResult = result + theCommonPartInTheMiddle + runName +

		                   "Member".PadRight(20) + " " +
		                   "Position".PadRight(20) + " " +
		                   "Section Name".PadRight(20) + " " +
		                   "Joint".PadRight(20) + " " +
		                   "Brace".PadRight(20) + " " +
		                   "Chord".PadRight(20) + " " +
		                   "Time Step".PadRight(20) + " " +
		                   "Outcome".PadRight(20) + " " +
		                   "Utilization Factor".PadRight(20);
		return detailResult;
	}

	/// <summary>
	/// Builds one detailed ULS line. Its first part is the same sequence as the detailed FLS row;
	/// after the occurrences it adds the run number and the ULS member fields. It has no per-run
	/// damage cells.
	/// </summary>
	private static string GetUlsResultReportContent(DetailedResultsTableRow row, bool shallShowGuidInReport,
		bool showRunInReport, SesamWindExtensionSetUp model)
	{
		// Here the name is NameWidth wide and followed by a space, so together they fill the
		// header's "Name" cell of the same width plus its space.
		var name = !string.IsNullOrEmpty(row.LoadCaseName)
			? row.LoadCaseName.PadRight(NameWidth).Substring(0, NameWidth)
			: string.Empty.PadRight(NameWidth);

		var loadCaseId = string.Empty;
		if (shallShowGuidInReport)
		{
			loadCaseId = row.LoadCaseId.PadRight(NameWidth + 1).Substring(0, NameWidth + 1);
		}

		var postProcessSetupFileId = string.Empty;
		if (showRunInReport)
		{
			// The run number is padded and cut to exactly NameWidth + 1 characters, with no
			// separator after it.
			postProcessSetupFileId = row.Run.ToString().PadRight(NameWidth + 1).Substring(0, NameWidth + 1);
		}

		// Dash placeholder for columns that are visible but disabled for this row; each is 21 wide
		// to keep the line aligned.
		var itoDate = "-".PadRight(21);

		GetTextFileValues(row, out var resultInputFile, out var windInputFile, out var interfaceDisplacementFile,
			out var seismicAccelerationInputFile,
			out var seismicDisplacementInputFile);

		// Member, position, section, joint, brace and chord fall back to an empty string when
		// null, which gives a blank 21-character cell. The last three terms write TimeStep,
		// Outcome and DamageData under the header's "Time Step", "Outcome" and "Utilization
		// Factor".
		var line = name + " " +
		           loadCaseId +
		           (model.FixedDirectResultsCommonVisible() ? resultInputFile : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.SeaStateDescription)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.SeaStateFileNumber)
			           : string.Empty) +
		           (model.DepthVisible()
			           ? GetStandardFormatted(row.WaterDepthDifference)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.MainWaveDirectionEnabled
				           ? GetStandardFormatted(row.MainWaveDirection)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible() ? (row.SpectrumEnabled
			           ? GetStandardFormatted(row.WaveSpectrum)
			           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WaveHeightEnabled
				           ? GetStandardFormatted(row.WaveHeight)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WavePeriodEnabled
				           ? GetStandardFormatted(row.ZeroCrossingPeriod)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.PeakShapeEnabled
				           ? GetStandardFormatted(row.Gamma)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.SeedEnabled
				           ? GetStandardFormatted(row.WaveSeed)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.MainWaveDirection2Enabled
				           ? GetStandardFormatted(row.MainWaveDirection2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.Spectrum2Enabled
				           ? GetStandardFormatted(row.WaveSpectrum2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WaveHeight2Enabled
				           ? GetStandardFormatted(row.WaveHeight2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.WavePeriod2Enabled
				           ? GetStandardFormatted(row.ZeroCrossingPeriod2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.PeakShape2Enabled
				           ? GetStandardFormatted(row.Gamma2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialCommonVisible()
			           ? (row.Seed2Enabled
				           ? GetStandardFormatted(row.WaveSeed2)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? (row.ConstrainedWaveTimeEnabled
				           ? GetStandardFormatted(row.WavePeakTime)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? (row.ConstrainedWaveHeightEnabled
				           ? GetStandardFormatted(row.WavePeakHeight)
				           : itoDate)
			           : string.Empty) +
		           (model.FixedSequentialConstrainedVisible()
			           ? ((row.ConstrainedWavePeriodEnabled
				           ? GetStandardFormatted(row.WavePeakPeriod)
				           : itoDate))
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? ((row.CurrentIdEnabled
				           ? GetStandardFormatted(row.CurrentId)
				           : itoDate))
			           : string.Empty)
		           + (model.SeismicAccelerationFilesVisible()
			           ? (seismicAccelerationInputFile)
			           : string.Empty)
		           + (model.SeismicDisplacementFilesVisible()
			           ? (seismicDisplacementInputFile)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.WindSpeed)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.WindDirection)
			           : string.Empty)
		           + (model.FixedSequentialCommonVisible()
			           ? GetStandardFormatted(row.YawError)
			           : string.Empty)
		           + (model.InterfaceLoadsFilesVisible() ? ((windInputFile)) : string.Empty)
		           + (model.InterfaceDisplacementFilesVisible() ? ((interfaceDisplacementFile)) : string.Empty)
		           + (model.InterfaceLoadsFilesVisible()
			           ? GetStandardFormatted(row.WindDataRotation, 2)
			           : string.Empty)
		           + (model.InterfaceDisplacementFilesVisible()
			           ? GetStandardFormatted(row.InterfaceDisplacementRotation)
			           : string.Empty)
		           + (model.FixedFEnvVisible()
			           ? GetStandardFormatted(row.LoadFactorEnvironment)
			           : string.Empty)
		           + (model.FixedFGravBuoVisible()
			           ? GetStandardFormatted(row.LoadFactorGravity)
			           : string.Empty)
		           + (model.FixedFGravBuoVisible()
			           ? GetStandardFormatted(row.LoadFactorBuoyancy)
			           : string.Empty)
		           + (model.SimulationLengthPerLoadCaseVisible()
			           ? GetStandardFormatted(row.SeastatsSimulationLength)
			           : string.Empty)
		           + GetStandardFormatted(row.OffsetTime)
		           + GetStandardFormatted(row.FatigueStopTime)
		           + (model.FixedOccProbVisible()
			           ? GetStandardFormatted(row.NumberOfOccurrences)
			           : string.Empty)
		           + postProcessSetupFileId
		           + GetStandardFormatted(row.Member ?? string.Empty)
		           + GetStandardFormatted(row.Position ?? string.Empty)
		           + GetStandardFormatted(row.SectionName ?? string.Empty)
		           + GetStandardFormatted(row.Joint ?? string.Empty)
		           + GetStandardFormatted(row.Brace ?? string.Empty)
		           + GetStandardFormatted(row.Chord ?? string.Empty)
		           + GetStandardFormatted(row.TimeStep)
		           + GetStandardFormatted(row.Outcome)
		           + GetStandardFormatted(row.DamageData)
			;

		return line;
	}

	/// <summary>
	/// Turns the five file references of a row into cells of exactly 41 characters each, for use in
	/// both detailed row builders.
	/// </summary>
	private static void GetTextFileValues(DetailedResultsTableRow row, out string resultInputFile,
		out string windInputFile, out string interfaceDisplacementFile,
		out string seismicAccelerationInputFile, out string seismicDisplacementInputFile)
	{
		// PadRight(41) followed by the range [..41] pads short names and cuts long ones to exactly
		// 41 characters. A null reference gives 41 spaces. No separating space is added, so a name
		// of 41 characters or more runs straight into the next column.
		resultInputFile = row.ResultInputFile == null
			? string.Empty.PadRight(41)
			: row.ResultInputFile.ToString(CultureInfo.InvariantCulture).PadRight(41)[..41];
		windInputFile = row.WindInputFile == null
			? string.Empty.PadRight(41)
			: row.WindInputFile.ToString(CultureInfo.InvariantCulture).PadRight(41)[..41];
		interfaceDisplacementFile = row.InterfaceDisplacementFile == null
			? string.Empty.PadRight(41)
			: row.InterfaceDisplacementFile.ToString(CultureInfo.InvariantCulture).PadRight(41)[..41];
		seismicAccelerationInputFile = row.SeismicAccelerationInputFile == null
			? string.Empty.PadRight(41)
			: row.SeismicAccelerationInputFile.ToString(CultureInfo.InvariantCulture).PadRight(41)[..41];
		seismicDisplacementInputFile = row.SeismicDisplacementInputFile == null
			? string.Empty.PadRight(41)
			: row.SeismicDisplacementInputFile.ToString(CultureInfo.InvariantCulture).PadRight(41)[..41];
	}
}
