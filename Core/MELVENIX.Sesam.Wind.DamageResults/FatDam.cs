/*
 * Collects per-hotspot fatigue damage records for the selected wave/wind combinations under a
 * project folder and merges them into one list. CalculateSummaryOfResults splits the combination
 * index range into halves recursively, and each leaf range runs GetResultsForSubSetOfCombinations
 * on the thread pool, then raises ResultsCalculated with the size of its range. For each
 * combination the records come from a cached ".fatdam.zip" holding an XML-serialized List<FatDam>
 * in one entry, and the cache is rebuilt from the framework SIN output when it is missing, older
 * than the SIN file, empty or has no FWBeam. Lists are combined by hotspot identity (Beam, Side,
 * Joint, RelPos, Hotsp) by appending the Damages of matching entries. Problems are reported as
 * strings added to a shared ConcurrentBag instead of being thrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using MELVENIX.Sesam.Wind.Helpers.Core;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.DamageResults
{
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using SesamWindModel;

	public class FatDam
	{
		private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(typeof(FatDam));

		/// <summary>
		/// Carries the number of combinations one leaf range covered, so subscribers can add up
		/// progress toward the total count.
		/// </summary>
		public class FatDamResultsCalculatedEventArgs
		{
			public FatDamResultsCalculatedEventArgs(int resultsCalculated)
			{
				ResultsCalculated = resultsCalculated;
			}

			public int ResultsCalculated { get; }
		}

		/// <summary>
		/// The pattern is used with Directory.GetFiles to find a cached zip, while the plain suffix
		/// builds the file name and is compared against lowercased file names.
		/// </summary>
		public const string FileSuffixPattern = "*.fatdam.zip";
		private const string FileSuffix = ".fatdam.zip";

		/// <summary>
		/// Raised once per leaf range, so when every leaf completes the reported counts add up to
		/// the number of selected combinations.
		/// </summary>
		public static event EventHandler<FatDamResultsCalculatedEventArgs> ResultsCalculated;
		/// <summary>
		/// A deserialized list whose first entry has a null FWBeam is treated as unusable, and its
		/// zip is rebuilt.
		/// </summary>
		public string FWBeam { get; set; }
		public string Beam { get; set; }
		public string Side { get; set; }
		public string Joint { get; set; }
		public int Pos { get; set; }
		public double RelPos { get; set; }
		public int Hotsp { get; set; }
		public double DamSum { get; set; }
		public List<double> RunSum { get; set; }
		/// <summary>
		/// Merging grows this list: damages for the same hotspot from other combinations or
		/// framework runs are appended here.
		/// </summary>
		public List<Damage> Damages { get; set; }

		/// <summary>
		/// Blocks on the recursive task for the range [0, dlcCount) and returns its list, or an
		/// empty list when setup throws; the result is null when the recursion itself fails.
		/// </summary>
		public static List<FatDam> CalculateSummaryOfResults(SesamWindExtensionSetUp model,
			string projectFolderPath, ref ConcurrentBag<string> messages)
		{
			var list = new List<FatDam>();
			try
			{
				var allDirectories = Helpers.GetDirectoriesInFolder(projectFolderPath);
				var (filteredWaveWindCombinations, dlcCount, frameworkRuns) = model.GetSelectedCombinationsInfo();
				
				list = GetFlatResultListDivideAndConquer(
					0, dlcCount,
					filteredWaveWindCombinations,
					allDirectories, frameworkRuns,
					messages,
					model.ProjectSettings.WorkspaceType).Result;
			}
			catch (Exception)
			{
				DamageMessage.AddMessage("Exception: CalculateSummaryOfResults", ref messages);
			}

			return list;
		}

		/// <summary>
		/// Converts the first SIN file in the folder to FatDam records and writes them as
		/// Result_&lt;loadCaseId&gt;.fatdam.zip, replacing any existing file of that name; returns
		/// true only when at least one record was written.
		/// </summary>
		public static bool CreateFatDamZipFileFromFrameworkOutput(string actualWaveWindCombinationFolder,
			string loadCaseId, int run, ConcurrentBag<string> messages)
		{
			try
			{
				var filename = GetSinFile(actualWaveWindCombinationFolder);
				if (string.IsNullOrEmpty(filename))
				{
					DamageMessage.AddFwFolderNoResultsFoundMessage(actualWaveWindCombinationFolder, ref messages);
					return false;
				}

				var flatResultList = DamageResultsManager
					.ReadResultsInFatDamFormat(actualWaveWindCombinationFolder, filename, loadCaseId, run, out _)
					.ToList();
				if (flatResultList.Any())
				{
					// The using declarations dispose in reverse order (entry stream, archive, file
					// stream), so the archive finishes writing before the file is closed.
					using var zipFileStream = new FileStream(
						Helpers.GetLongPathIfNeeded(
							actualWaveWindCombinationFolder.GetValidatedPathUnderRoot("Result_" + loadCaseId + FileSuffix)),
						FileMode.Create);
					using var fatDamArchive = new ZipArchive(zipFileStream, ZipArchiveMode.Create);
					// For loadCaseId "7" the file is "Result_7.fatdam.zip" and the entry is
					// "Result_7.fatdam", since only the final ".zip" counts as the extension.
					using var fatDamInputStream = fatDamArchive.CreateEntry(
							Path.GetFileNameWithoutExtension("Result_" + loadCaseId + FileSuffix),
							CompressionLevel.Fastest)
						.Open();
					var serialize = new XmlSerializer(typeof(List<FatDam>));
					serialize.Serialize(fatDamInputStream, flatResultList);
					return true;
				}

				DamageMessage.AddFwFolderNoResultsFoundMessage(actualWaveWindCombinationFolder, ref messages);
				return false;
			}
			catch (Exception)
			{
				Log.DevDebug(
					$"Exception in: {MethodBase.GetCurrentMethod()?.Name} folder: {actualWaveWindCombinationFolder}, loadCaseID: {loadCaseId}");
				DamageMessage.AddMessage("Could not create result file in folder " + actualWaveWindCombinationFolder,
					ref messages);
				return false;
			}
		}

		/// <summary>
		/// Picks the first file matching "*_F*1.SIN"; Directory.GetFiles gives no guaranteed order,
		/// so which one is used is unspecified when several match.
		/// </summary>
		private static string GetSinFile(string actualWaveWindCombinationFolder)
		{
			var filename = Helpers.GetLongPathIfNeeded(Directory.GetFiles(actualWaveWindCombinationFolder, "*_F*1.SIN")
				.FirstOrDefault());
			return filename;
		}

		/// <summary>
		/// Splits [startDlcNumber, endDlcNumber) at its midpoint until the helper reports the depth
		/// or size limit, then processes that leaf range on the thread pool. Both halves get the
		/// same incremented depth.
		/// </summary>
		private static async Task<List<FatDam>> GetFlatResultListDivideAndConquer(
			int startDlcNumber,
			int endDlcNumber,
			List<SesamWindExtensionSetUpWaveWindCombination> combinations,
			HashSet<string> directoriesInProjectFolder,
			int noOfFrameworkRuns,
			ConcurrentBag<string> messages,
			WorkspaceType workspaceType,
			int recursionDepth = 0)
		{
			List<FatDam> fatDamResults;
			try
			{
				if (DamageResultGenerationHelper.MaximumRecursionLevelReached(startDlcNumber, endDlcNumber,
					    recursionDepth))
				{
					fatDamResults = null;
					fatDamResults = await Task.Run(() => GetResultsForSubSetOfCombinations(startDlcNumber, endDlcNumber,
						combinations,
						directoriesInProjectFolder, noOfFrameworkRuns, messages, workspaceType));
					OnResultsCalculated(endDlcNumber - startDlcNumber);
					return fatDamResults;
				}

				recursionDepth++;
				// For start 5 and end 10 the split is 5 + 5/2 = 7, giving [5,7) and [7,10);
				// integer division gives any odd index to the second half.
				var splitCount = startDlcNumber + (endDlcNumber - startDlcNumber) / 2;
				// Each call runs synchronously up to its first await, so both halves are started
				// before either Result is waited on and the two run concurrently.
				var task1 = GetFlatResultListDivideAndConquer(startDlcNumber, splitCount,
					combinations, directoriesInProjectFolder, noOfFrameworkRuns, messages, workspaceType,
					recursionDepth);
				var task2 = GetFlatResultListDivideAndConquer(splitCount, endDlcNumber,
					combinations, directoriesInProjectFolder, noOfFrameworkRuns, messages, workspaceType,
					recursionDepth);

				DamageResultGenerationHelper.AddMessageIfListEmpty(task1.Result, startDlcNumber, splitCount,
					ref messages);
				DamageResultGenerationHelper.AddMessageIfListEmpty(task2.Result, splitCount, endDlcNumber,
					ref messages);

				// Damages from the second half are appended into the first half's entries, so
				// task1's list becomes the combined result, or task2's when task1 has none. Hotspots
				// only present in the second half are appended.
				var firstHasResults = task1.Result != null && task1.Result.Any();
				if (firstHasResults && !MergeLists(task1.Result, task2.Result))
					DamageMessage.AddMessage(
						$"Could not merge {startDlcNumber} - {splitCount} - {endDlcNumber}",
						ref messages);
				fatDamResults = firstHasResults ? task1.Result : task2.Result;
			}
			catch (Exception)
			{
				DamageMessage.AddMessage("Exception: GetFlatResultListDivideAndConquer", ref messages);
				return null;
			}

			return fatDamResults;
		}


		/// <summary>
		/// Appends second-list damages onto matching first-list hotspots in place, and hotspots
		/// with no match to the list. Returns true if at least one hotspot matched or was added.
		/// </summary>
		internal static bool MergeLists(List<FatDam> firstList, List<FatDam> secondList)
		{
			bool foundMatch = false;
			try
			{
				// Without a second list nothing changes and false is returned.
				if (secondList is null)
					return false;

				if (firstList is null)
				{
					firstList = new List<FatDam>();
					firstList.AddRange(secondList);
					return false;
				}

				// Groups second-list entries by their rounded hotspot key, so each first-list
				// entry is compared only with entries in its own group.
				var secondListLookup = secondList.ToLookup(
					d => GetHotspotKey(d), d => d);

				// Each iteration appends only to the Damages of its own first-list entry, so
				// entries with equal hotspots in the second list all add their damages to that
				// entry.
				Parallel.For(0, firstList.Count, index =>
				{
					var key = GetHotspotKey(firstList[index]);

					foreach (var fatDam in secondListLookup[key])
					{
						if (IsSameHotspot(firstList[index], fatDam))
						{
							firstList[index].Damages.AddRange(fatDam.Damages);
							foundMatch = true;
						}
					}
				});
				// The lookup is rebuilt after appending, and second-list entries with no matching
				// hotspot in the first list are added as the same objects, not as copies.
				var firstListLookup = firstList.ToLookup(d => GetHotspotKey(d), d => d);
				var unmatched = secondList.Where(d => !firstListLookup[GetHotspotKey(d)].Any(f => IsSameHotspot(f, d))).ToList();
				firstList.AddRange(unmatched);
				foundMatch |= unmatched.Count > 0;
			}
			catch (Exception)
			{
			}

			return foundMatch;
		}

		/// <summary>
		/// Tuple equality on this key drives ToLookup, with RelPos rounded to 10 decimals so that
		/// values differing only in later digits, such as 0.30000000000000004 and 0.3, share a key.
		/// </summary>
		private static (string Beam, string Side, string Joint, double RelPos, int Hotsp) GetHotspotKey(
			FatDam fatDam)
		{
			const int precisionDecimalPlaces = 10; // Adjust precision as needed
			return (fatDam.Beam, fatDam.Side, fatDam.Joint, Math.Round(fatDam.RelPos, precisionDecimalPlaces),
				fatDam.Hotsp);
		}

		/// <summary>
		/// Strings are compared by ordinal equality, and RelPos uses the tolerance of
		/// MathBasics.NearlyEqual instead of exact equality.
		/// </summary>
		internal static bool IsSameHotspot(FatDam first, FatDam second)=> first.Beam == second.Beam &&
		                                                                   first.Side == second.Side &&
		                                                                   first.Joint == second.Joint &&
		                                                                   MathBasics.NearlyEqual(first.RelPos,
			                                                                   second.RelPos) &&
		                                                                   first.Hotsp == second.Hotsp;

		/// <summary>
		/// Walks combinations[startIndex..endIndex) and finds each one's folder by its generated
		/// directory name or UniqueId. A folder is read directly or through its per-run
		/// post-processing subfolders, and the results are accumulated in one list. An exception
		/// ends only the current combination, adds a message and moves on to the next index.
		/// </summary>
		public static List<FatDam> GetResultsForSubSetOfCombinations(int startIndex, int endIndex,
			List<SesamWindExtensionSetUpWaveWindCombination> combinations, HashSet<string> directoriesInProjectFolder,
			int noOfFrameworkRuns, ConcurrentBag<string> messages,
			WorkspaceType workspaceType = WorkspaceType.ComputingWorkspace)
		{
			var results = new List<FatDam>();
			for (var i = startIndex; i < endIndex; i++)
			{
				var combination = combinations[i];
				try
				{
					var folderForWwCombination = Helpers.ThatContainsOneOfTheseTexts(directoriesInProjectFolder,
						combination.GenerateDirectoryNameForWaveWindCombination(), combination.UniqueId);

					if (string.IsNullOrEmpty(folderForWwCombination))
					{
						DamageMessage.AddDlcFolderNoResultsFoundMessage(combination.Name, combination.UniqueId,
							ref messages);
						continue;
					}

					//if there is a fatdam.zip on this level, use it, otherwise take the post-processed ones from subfolders
					if (Directory.GetFiles(folderForWwCombination)
					    .Any(x => x.ToLowerInvariant().EndsWith(FileSuffix, StringComparison.InvariantCulture) ||
					              x.ToUpperInvariant()
						              .EndsWith("F1.SIN", StringComparison.InvariantCulture))) // case 1
					{
						results = MergeNewListIntoFatDamResults(
							GetFatDamResultsFromFileOfThisCombinationAndCreateZipIfNotThere(
								folderForWwCombination, combination.UniqueId, 0, messages), results, i, combination,
							messages);
					}
					else // the post-processed ones in subfolders
					{
						// following factors are extracted from model, for results previously were re-calculated and saved back to model
						var hasNoDirectResultInputFile = combination.HasNoDirectResultInputFile();

						// In a results workspace all three factors are 1.0. Otherwise gravity and
						// buoyancy come from the first model entry only when the combination has
						// no direct result input file, and FirstOrDefault gives 0.0 for an empty
						// list. These factors select the subfolder name.
						var lff = workspaceType == WorkspaceType.ResultsWorkspace ? 1.0
							: hasNoDirectResultInputFile
								? combination.LoadFactorGravity.GetListOfEntriesAsDouble(1).FirstOrDefault()
								: 1.0;

						var bf = workspaceType == WorkspaceType.ResultsWorkspace ? 1.0
							: hasNoDirectResultInputFile
								? combination.LoadFactorBuoyancy.GetListOfEntriesAsDouble(1).FirstOrDefault()
								: 1.0;

						var ef = workspaceType == WorkspaceType.ResultsWorkspace ? 1.0 : combination.LoadFactorEnvironment;

						var postProcessingSubFolderWithoutRunIndex = new List<string>();

						// Each run index from 0 to noOfFrameworkRuns-1 has its own subfolder;
						// missing ones are collected for reporting instead of stopping the loop.
						for (var frameworkRunIndex = 0; frameworkRunIndex < noOfFrameworkRuns; frameworkRunIndex++)
						{
							// Get result folder post-processed
							var postProcessingSubFolder = Helpers.GetPostProcessingSubFolder(folderForWwCombination,
								frameworkRunIndex, ef, lff, bf, false);

							if (Directory.Exists(postProcessingSubFolder))
							{
								var prOfThisCombination = GetFatDamResultsFromFileOfThisCombinationAndCreateZipIfNotThere(
									postProcessingSubFolder, combination.UniqueId, frameworkRunIndex, messages);
								if (prOfThisCombination != null && prOfThisCombination.Any())
								{
									results = MergeNewListIntoFatDamResults(prOfThisCombination, results, i, combination,
										messages);
								}
							}
							else
							{
								postProcessingSubFolderWithoutRunIndex.Add(postProcessingSubFolder);
							}
						}

						// if there are folders without run index, it says if the dlc folder has no result file or there is a fw folder without result file

						if (postProcessingSubFolderWithoutRunIndex.Any())
						{
							// When every run folder is missing, one combination-level message is
							// added; otherwise one message per missing folder, for example a
							// single message when 1 of 3 is missing.
							if (postProcessingSubFolderWithoutRunIndex.Count == noOfFrameworkRuns)
							{
								DamageMessage.AddDlcFolderNoResultsFoundMessage(combination.Name, combination.UniqueId,
									ref messages);
							}
							else
							{
								foreach (string postProcessingSubFolder in postProcessingSubFolderWithoutRunIndex)
								{
									DamageMessage.AddFwFolderNoResultsFoundMessage(postProcessingSubFolder,
										ref messages);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					DamageMessage.AddMessage("Exception: GetResultsForSubSetOfCombinations", ref messages);
				}
			}

			return results;
		}

		/// <summary>
		/// Returns the same accumulated list instance on every path, changed in place. An empty new
		/// list only adds a message, an empty accumulator takes all new records, and otherwise they
		/// are merged, with a message when MergeLists reports no match or addition.
		/// </summary>
		private static List<FatDam> MergeNewListIntoFatDamResults(List<FatDam> newFlatList,
			List<FatDam> fatDamResults, int index,
			SesamWindExtensionSetUpWaveWindCombination combination, ConcurrentBag<string> messages)
		{
			try
			{
				if (newFlatList is null || !newFlatList.Any())
				{
					DamageMessage.AddDlcFolderNoResultsFoundMessage(combination.Name, combination.UniqueId, ref messages);
					return fatDamResults;
				}

				if (!fatDamResults.Any())
				{
					fatDamResults.AddRange(newFlatList);
					return fatDamResults;
				}

				if (MergeLists(fatDamResults, newFlatList))
					return fatDamResults;

				DamageMessage.AddMessage(
					$"Could not merge with {combination.Name}-{combination.UniqueId}, #{index}",
					ref messages);
				return fatDamResults;
			}
			catch (Exception)
			{
				DamageMessage.AddMessage("Exception: MergeNewListIntoFatDamResults", ref messages);
			}

			return fatDamResults;
		}

		/// <summary>
		/// Refreshes the zip when the SIN file is newer, then returns the cached records if they
		/// deserialize to a non-empty list with FWBeam set. Otherwise it regenerates and rereads,
		/// returning null when no usable zip exists.
		/// </summary>
		private static List<FatDam> GetFatDamResultsFromFileOfThisCombinationAndCreateZipIfNotThere(string folder,
			string loadCaseId, int run, ConcurrentBag<string> messages)
		{
			try
			{
				if (FrameworkOutputIsNewerThanFatDamZip(folder))
					CreateFatDamZipFileFromFrameworkOutput(folder, loadCaseId, run, messages);

				var fatDamZip = GetFatDamZipFile(folder);
				if (fatDamZip != null)
				{
					var fatDamList = FatDamResultsFromZip(fatDamZip, messages);
					if (fatDamList is null || !fatDamList.Any() || fatDamList.FirstOrDefault()?.FWBeam is null)
						CreateFatDamZipFileFromFrameworkOutput(folder, loadCaseId, run, messages);
					else
						return fatDamList;
				}

				CreateFatDamZipFileFromFrameworkOutput(folder, loadCaseId, run, messages);
				fatDamZip = GetFatDamZipFile(folder);
				if (fatDamZip != null)
					return FatDamResultsFromZip(fatDamZip, messages);
			}
			catch (Exception)
			{
				DamageMessage.AddMessage(
					"Problems creating results in folder: " + folder + " for load case ID: " + loadCaseId,
					ref messages);
			}

			return null;
		}

		/// <summary>
		/// Compares UTC last-write times; returns false when either file is absent or any call
		/// throws, leaving a missing zip to the caller's own regeneration path.
		/// </summary>
		private static bool FrameworkOutputIsNewerThanFatDamZip(string actualWaveWindCombinationFolder)
		{
			try
			{
				var sinFile = GetSinFile(actualWaveWindCombinationFolder);
				var fatDamZipFile = GetFatDamZipFile(actualWaveWindCombinationFolder);

				if (sinFile != null && fatDamZipFile != null)
				{
					var lastChangedSin = File.GetLastWriteTimeUtc(sinFile);
					var lastChangedFatdamzip = File.GetLastWriteTimeUtc(fatDamZipFile);

					return lastChangedSin > lastChangedFatdamzip;
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

		private static string GetFatDamZipFile(string actualWaveWindCombinationFolder)
		{
			var filename = Helpers.GetLongPathIfNeeded(
				Directory.GetFiles(actualWaveWindCombinationFolder, FileSuffixPattern)
					.FirstOrDefault());
			return filename;
		}

		/// <summary>
		/// Deserializes only the first archive entry; an empty archive, a read failure or bad XML
		/// all end in a message and a null return.
		/// </summary>
		private static List<FatDam> FatDamResultsFromZip(string fatDamZipFile, ConcurrentBag<string> messages)
		{
			try
			{
				using var zipFileStream = new FileStream(Helpers.GetLongPathIfNeeded(fatDamZipFile),
					FileMode.Open);
				using var fatDamInputArchive = new ZipArchive(zipFileStream);
				using var streamReader = new StreamReader(fatDamInputArchive.Entries.First().Open());
				return XmlSerialization<List<FatDam>>.Serializer.Deserialize(streamReader) as List<FatDam>;
			}
			catch (Exception)
			{
				Log.DevDebug($"Exception in: {MethodBase.GetCurrentMethod()?.Name} " +
				             $"zipFile: {fatDamZipFile}");
				DamageMessage.AddMessage("Cannot read from " + fatDamZipFile + ".", ref messages);
			}

			return null;
		}

		/// <summary>
		/// Static event, so the sender is null; with no subscribers the null-conditional call does
		/// nothing.
		/// </summary>
		private static void OnResultsCalculated(int resultsCalculated)
		{
			ResultsCalculated?.Invoke(null, new FatDamResultsCalculatedEventArgs(resultsCalculated));
		}
	}
}
