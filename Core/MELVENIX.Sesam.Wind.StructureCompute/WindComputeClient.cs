/*
 * Sends analysis load cases through a remote compute platform and brings the results back. Each
 * load case becomes a work unit that carries its input and output file-transfer specifications,
 * and all work units are submitted together as one parallel job. The job is then polled, and the
 * results of each finished work unit are downloaded into the local project folder. Submission and
 * reconnection both fill jobLookup, which maps platform work-item ids to local analysis jobs, and
 * both start a MonitorJobAsync loop that reads jobLookup to update statuses or trigger downloads.
 * Most platform calls are preceded by AuthenticateForCloudComputeAsync, and steps that build blob
 * paths need EnsureUserContainerAsync to have set userContainer. When all client-credential fields
 * are set, a service token replaces interactive sign-in, and the same mode offers clean-up of old
 * jobs, input folders and job logs.
 */
using Azure.Storage.Blobs.Models;
using MELVENIX.One.Compute.Core;
using MELVENIX.One.Compute.Core.DataTransfer;
using MELVENIX.One.Compute.Core.Extensions;
using MELVENIX.One.Compute.Core.FlowModel;
using MELVENIX.One.Compute.Core.FlowModel.DataTransfer;
using MELVENIX.One.Compute.Core.JobProperties;
using MELVENIX.One.Compute.Core.PlatformClient;
using MELVENIX.One.Compute.Core.Scheduling;
using MELVENIX.One.Compute.StorageLibrary.Azure.FileTransfer;
using MELVENIX.One.Compute.StorageLibrary.Azure.Utilities;
using MELVENIX.Sesam.Wind.Cloud.Shared;
using MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using SesamWindModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Platform.Client;
using MELVENIX.One.Compute.Platform.Client.Exceptions;
using MELVENIX.One.Compute.Platform.Client.Extensions;
using Task = System.Threading.Tasks.Task;
using TimeZone = MELVENIX.Sesam.Wind.Helpers.Date.TimeZone;
using TaskExecutionJobState = MELVENIX.One.Compute.Core.Scheduling.JobStatus;
using WorkStatus = MELVENIX.One.Compute.Core.Scheduling.JobStatus;

namespace MELVENIX.Sesam.Wind.StructureCompute
{
	public partial class WindComputeClient : IDisposable
	{
		/// <summary>
		/// Command run for each work unit; CreateWorkUnit sets it on every WorkUnit it builds.
		/// </summary>
		private const string WindWorkerHostName = "OBBEBEX.Sesam.Wind.WorkerHost.exe";
		/// <summary>
		/// One token shared by every monitoring loop started by this instance; Dispose releases it.
		/// </summary>
		private readonly CancellationTokenSource cancellationTokenSource;
		/// <summary>
		/// Platform client. It stays null until AuthenticateForCloudComputeAsync creates it, and
		/// LogOut resets it so that the next authentication builds a new one.
		/// </summary>
		private IOneComputePlatformClient client;
		/// <summary>
		/// Name of the user's storage container, taken as the first container the platform returns.
		/// It stays null until EnsureUserContainerAsync fills it, and it is combined into the blob
		/// path of every load-case working directory.
		/// </summary>
		private string userContainer = null;
		/// <summary>
		/// Expected result file path per load case, keyed by the load case's UniqueId parsed as a
		/// Guid. SetSinFileNames clears and rebuilds it on every submit or connect.
		/// </summary>
		private readonly Dictionary<Guid, string> sinFilesNames = new();
		/// <summary>
		/// Running MonitorJobAsync task per job id. The dictionary object is also the lock that
		/// guards both this map and every replacement of jobLookup.
		/// </summary>
		private readonly Dictionary<string, Task> jobMonitoringTasks = new();
		/// <summary>
		/// Maps a platform work-item id to its local analysis job. The map is replaced as a whole
		/// and never edited in place, so the polling code can read it without taking the lock.
		/// </summary>
		private Dictionary<string, WindAnalysisJob> jobLookup;
		/// <summary>
		/// Download failures from every download of this instance, each tagged with a combination
		/// id. OnWorkItemCompletedAsync compares the counts before and after a download to find out
		/// whether that download added any failures.
		/// </summary>
		private ConcurrentBag<(string localFileName, string combinationId)> listOfFilesThatWereNotCorrectlyDownloaded = [];
		/// <summary>
		/// Per-key exclusion names, lowercased by SetDownloadFilters, and passed along with that
		/// key's patterns when a file is matched.
		/// </summary>
		private Dictionary<string, List<string>> excludeFiles;
		/// <summary>
		/// Per-key regular expressions built by SetDownloadFilters. While this is null,
		/// FileShallBeDownloaded rejects every path that no configured folder name accepts.
		/// </summary>
		private Dictionary<string, List<Regex>> filePatterns;
		/// <summary>
		/// Per-key folder names. A path whose direct parent folder equals one of these is
		/// downloaded without any pattern check.
		/// </summary>
		private Dictionary<string, List<string>> folderNames;
		/// <summary>
		/// Interactive authenticator. EnsureOneComputePlatformClientAuthenticator creates it once,
		/// and it is handed to the platform client.
		/// </summary>
		private OneComputePlatformClientAuthenticatorNativeAutoRefresh ocpClientAuthenticator;
		/// <summary>
		/// Client-credentials application used in regression test mode. It is built on the first
		/// token request and reused afterwards, so its token cache is kept.
		/// </summary>
		private IConfidentialClientApplication confidentialClientAuthenticator;
		public ICloudComputeEnvironmentSettings CurrentCloudComputeEnvironment { get; set; }
		public int MaxNumberOfRequestRetries { get; set; } = 40;
		public int InitialRequestRetryIntervalSeconds { get; set; } = 5;
		/// <summary>
		/// Stores the environment used for interactive sign-in and sets polling to 10 seconds; no
		/// platform call is made until a method authenticates.
		/// </summary>
		public WindComputeClient(ICloudComputeEnvironmentSettings currentCloudComputeEnvironment)
		{
			this.CurrentCloudComputeEnvironment = currentCloudComputeEnvironment;
			this.cancellationTokenSource = new CancellationTokenSource();

			// Read once at the start of each MonitorJobAsync run, so a later change only affects
			// jobs that are monitored afterwards.
			PollingIntervalSeconds = 10;
		}
		private static readonly ISWiMLog Log 
			= LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		/// <summary>
		/// Shared by every platform client created here, so jobs go through the queue submission
		/// method whichever authentication path built the client.
		/// </summary>
		private static readonly OneComputePlatformClient.ClientOptions OneComputeClientOptions =
			new OneComputePlatformClient.ClientOptions { JobSubmissionMethod = JobSubmissionMethods.Queue };

		/// <summary>
		/// Platform service name per workflow; CreateJobFromLoadCasesAsync picks the floating or
		/// the fixed entry from its floatingWorkflowOn flag.
		/// </summary>
		private static readonly
			Dictionary<WindWorkers, string> WindWorkersMap = new Dictionary<WindWorkers, string>()
				{ { WindWorkers.Fixed, "SWiMFixedWorker" }, { WindWorkers.Floating, "SWiMFloatingWorker" } };

		private enum WindWorkers
		{
			Fixed,
			Floating
		}

		public event EventHandler<LogStatusUpdateEventArgs> LogStatusUpdated;

		public int PollingIntervalSeconds { get; set; }

		public IOneComputePlatformClient OneComputeClient => client;

		public bool DeveloperModeEnabled { get; set; }

		public bool KeepLocalFiles { get; set; }

		/// <summary>
		/// Only the cancellation source is released; the client and the authenticators are left as
		/// they are.
		/// </summary>
		public void Dispose()
		{
			cancellationTokenSource?.Dispose();
		}

		/// <summary>
		/// Regression-mode client built from a base URL and a ready token, so each call replaces
		/// the client with one that carries the newest token.
		/// </summary>
		private void SetOneComputePlatformClient(string uri, string accessToken)
		{
			this.client = new OneComputePlatformClient(uri, accessToken)
				{ Options = OneComputeClientOptions };
		}

		/// <summary>
		/// Interactive-mode client bound to the authenticator; AuthenticateForCloudComputeAsync
		/// calls this only while client is null.
		/// </summary>
		private void SetOneComputePlatformClient()
		{
			this.client = new OneComputePlatformClient(ocpClientAuthenticator)
				{ Options = OneComputeClientOptions };
			if (DeveloperModeEnabled)
			{
				OnLogStatusUpdated("DEV DEBUG: OneCompute platform client created");
			}
		}

		/// <summary>
		/// Raises LogStatusUpdated before writing the same text to the info log, so listeners get
		/// the status even when info logging is off.
		/// </summary>
		private void OnLogStatusUpdated(string status)
		{
			// Notify any listeners
			this.LogStatusUpdated?.Invoke(this, new LogStatusUpdateEventArgs(status));
			if (Log.IsInfoEnabled) Log.Info(status);
		}
		/// <summary>
		/// Submits Sesam Wind analysis jobs to the cloud compute platform
		/// </summary>
		/// <param name="loadCases"></param>
		/// <returns>Job ID</returns>
		public async Task<string> SubmitJobAsync(bool floatingWorkflowOn, string workspaceNameTimeStamped, string workspaceId, string description,
			JobInfo selectedInputJob,
			List<FileInformation> inputFiles,
			List<SesamWindLoadcase> loadCases,
			IEnumerable<WindAnalysisJob> placeholderJobs,
			List<SesamWindLoadcase> excludedLoadCases)
		{
			if (Log.IsInfoEnabled) Log.Info($"{nameof(SubmitJobAsync)} -- loadCase.Count = {loadCases.Count}");
			// Clears the stored result-file paths and rebuilds them for exactly these load cases.
			SetSinFileNames(loadCases);
			
			// Comes before job creation, because CreateJobFromLoadCasesAsync calls the platform
			// client and resolves the container URI.
			await AuthenticateForCloudComputeAsync();

			// Besides building the job, this rewrites every load case's directory fields and
			// analysis id. Rerun load cases without earlier results are appended to
			// excludedLoadCases and get no work unit.
			var job = await CreateJobFromLoadCasesAsync(floatingWorkflowOn, workspaceNameTimeStamped, workspaceId, description, selectedInputJob, inputFiles, loadCases, excludedLoadCases);

			// Collects the tagged work units at any depth of the work tree; each tag holds the
			// load-case directory name used to match placeholders.
			var workUnits = job.Work.FindItems(wi => wi is WorkUnit && !string.IsNullOrEmpty(wi.Tag), true).Cast<WorkUnit>().ToArray();

			// Only work units whose tag equals some placeholder's load-case directory name are
			// added; an entry with an existing work-item id overrides the old one.
			AddToJobLookup(CorrelateWorkUnitsWithWindAnalysisJobs(workUnits, placeholderJobs));
			if (Log.IsInfoEnabled) Log.Info($"Job created for workspace {workspaceNameTimeStamped}. Submitting job ({job.JobId}).");

			// Only auth exceptions are rethrown, all others cause a retry
			try
			{
				// Authorization-type exceptions come out of this call unchanged after the first
				// failure; other failures come out as an AggregateException once all attempts are
				// used.
				await SubmitJobWithRetryingAsync(job, maxAttemptCount: 10);
			}
			catch (Exception exception) when (exception is UnauthorizedAccessException || exception is ForbiddenException ||
											  exception is global::System.AccessViolationException || exception is PaymentRequiredException)
			{
				// Both catch blocks log and rethrow. The filter only chooses the message, so the
				// caller sees every submission failure.
				Log.Error("Exception while submitting job. Exception information: ", exception);
				throw;
			}
			catch (Exception exception)
			{
				// The logged count is a fixed 10 that matches the maxAttemptCount passed above, so
				// the two values have to change together.
				const int attemptedTriesToSubmitJob = 10;
				Log.Error($"Exception while submitting job after {attemptedTriesToSubmitJob} retries. Exception information: ", exception);
				throw;
			}

			if (Log.IsInfoEnabled) Log.Info("Job submitted. Start monitoring job execution.");

			// Start monitoring this job to get notifications when workunits complete. 
			lock (jobMonitoringTasks)
				jobMonitoringTasks[job.JobId] = MonitorJobAsync(job.JobId, cancellationTokenSource.Token);

			if (Log.IsInfoEnabled) Log.Info("Job monitoring started.");

			// The platform job id, which is also this job's key in jobMonitoringTasks.
			return job.JobId;
		}

		/// <summary>
		/// Tries the submission up to maxAttemptCount times, blocking the thread for n seconds
		/// before retry n. With 10 attempts the waits are 1+2+…+9 = 45 seconds in total.
		/// Unauthorized, forbidden, access-violation and payment-required exceptions end the loop
		/// at once. Any other exception is kept, and after the last attempt it is wrapped in an
		/// AggregateException.
		/// </summary>
		private async Task SubmitJobWithRetryingAsync(Job job, int maxAttemptCount = 10)
		{
			Exception catchedException = null;
			const int secondsToWaitPerAttemptBeforeSubmitItself = 1;
			for (int attempted = 0; attempted < maxAttemptCount; attempted++)
			{
				try
				{
					if (attempted > 0)
					{
						Console.WriteLine($"Submitting job. Retry #{attempted}");

						Thread.Sleep(TimeSpan.FromSeconds(secondsToWaitPerAttemptBeforeSubmitItself * attempted));
					}

					await client.SubmitJobAsync(job, CancellationToken.None);

					// Returns on the first success; the remaining attempts are not used.
					return;
				}
				catch (Exception ex)
				{
					Log.Error("Exception while submitting job. Exception information: ", ex);

					if (ex is UnauthorizedAccessException or ForbiddenException or global::System.AccessViolationException or PaymentRequiredException)
					{
						throw;
					}

					catchedException = ex;
				}
			}

			// Only the last exception is wrapped; the earlier ones appear only in the log.
			throw new AggregateException(catchedException);
		}

		/// <summary>
		/// Attaches this instance to an existing job by id. The load cases get the same directory
		/// layout that CreateWorkUnit gives new jobs, the job's work items are joined to the
		/// placeholders, and monitoring starts.
		/// </summary>
		public async Task ConnectJobAsync(string jobId, List<SesamWindLoadcase> loadCases, IEnumerable<WindAnalysisJob> placeholderJobs)
		{
			// Rebuilds each placeholder's load-case paths from the job's stored workspace name,
			// mirroring CreateWorkUnit so that downloads land in the same places. It reads
			// userContainer, so the container must be known before this runs.
			async Task ApplyWorkspaceToLoadCasesAsync()
			{
				var jobProperties = await client.GetJobPropertiesAsync(jobId);

				// Written by CreateJobFromLoadCasesAsync when the job was built, and read back
				// here to locate the job's blobs.
				var timeStampedWorkspaceName = jobProperties.Properties["TimeStampedWorkspaceName"];

				foreach (var job in placeholderJobs)
				{
					var loadCase = job.Loadcase;
					var loadCaseDirectoryName = GetLoadCaseDirectoryName(loadCase);
					// Relative path made of "." plus the platform separator plus the directory
					// name, e.g. "./name" where the separator is '/'.
					var loadCaseWorkingDirectory = "." + System.IO.Path.DirectorySeparatorChar + loadCaseDirectoryName;
					var ucWorkingDirectoryBlob = Path.Combine(userContainer, timeStampedWorkspaceName, loadCaseDirectoryName);

					loadCase.WorkingDirectoryBlob = ucWorkingDirectoryBlob;

					// The local working directory is saved before WorkingDirectory is switched to
					// the relative form.
					loadCase.ClientWorkingDirectory = loadCase.WorkingDirectory;
					loadCase.ProjectDirectory = ".";
					loadCase.WorkingDirectory = loadCaseWorkingDirectory;
					loadCase.InitialWorkingDirectory = loadCaseWorkingDirectory;
					loadCase.StaticLoadCaseWorkingDirectory = Path.Combine(loadCaseDirectoryName, "PermanentLoads");
					loadCase.FrameworkWorkingDirectories ??= new List<string>();
					// The flag decides which count of extra runs applies: additional core files
					// when it is set, additional framework files otherwise.
					bool useCodeCheckWithSesamCoreConvention = loadCase.Model?.ProjectSettings?.CodeCheckWithSesamCore == true;
					int? additionalRunCount = useCodeCheckWithSesamCoreConvention ?
						loadCase.Model?.ProjectSettings?.NumberOfAdditionalSesamCoreFiles
						: loadCase.Model?.ProjectSettings?.NumberOfAdditionalFrameworkFiles;

					// Runs from 0 up to and including the count, so a count of 2 gives three runs.
					// A null count makes the lifted comparison false, and then no folders are
					// added.
					for (int runNumber = 0; runNumber <= additionalRunCount; runNumber++)
					{
						// The subfolders of each run are derived from the combination's
						// environment, gravity and buoyancy load factors and the initial working
						// directory.
						var iterationSubFolders = FindFolder.GetListOfPostProcessingSubFolders(true,
							loadCase.Combination.LoadFactorEnvironment,
							loadCase.Combination.LoadFactorGravity,
							loadCase.Combination.LoadFactorBuoyancy,
							loadCase.InitialWorkingDirectory, runNumber, false, useCodeCheckWithSesamCoreConvention);
						foreach (var (_, _, subFolder) in iterationSubFolders)
						{
							loadCase.FrameworkWorkingDirectories.Add(subFolder);
						}
					}
				}
			}

			// Authenticates first, because the nested function and every later step use the
			// client.
			await AuthenticateForCloudComputeAsync();

			if (Log.IsInfoEnabled) Log.Info($"{nameof(ConnectJobAsync)} -- loadCase.Count = {loadCases.Count}");
			SetSinFileNames(loadCases);

			// Must run before ApplyWorkspaceToLoadCasesAsync, which combines userContainer into
			// each blob path.
			await EnsureUserContainerAsync();
			await ApplyWorkspaceToLoadCasesAsync();

			// The existing job's work items carry the tags that CreateWorkUnit set, so they can be
			// joined to placeholders just like newly created work units.
			var workItemPropertiesList = (await client.GetWorkItemPropertiesAsync(jobId)).ToList();

			AddToJobLookup(CorrelateWorkUnitsWithWindAnalysisJobs(workItemPropertiesList, placeholderJobs));

			// Replaces any monitoring task already stored under this job id.
			lock (jobMonitoringTasks)
				jobMonitoringTasks[jobId] = MonitorJobAsync(jobId, cancellationTokenSource.Token);
		}

		/// <summary>
		/// Uploads the given files into the user container. The files go into a folder named after
		/// the first file's timestamped workspace name, with paths relative to the first file's
		/// workspace directory. Every file should therefore belong to that first file's workspace.
		/// </summary>
		public async Task UploadInputFilesToUserBlobAsync(List<FileInformation> inputFiles,
			EventHandler<DataTransferEventArgs> fileTransferredEventHandler,
			EventHandler<DataTransferEventArgs> fileFailedEventHandler)
		{
			await AuthenticateForCloudComputeAsync();

			await EnsureUserContainerAsync();
			// The container URI is fetched before the empty-list check, so an empty list still
			// costs these platform calls.
			var containerUri = await GetContainerUriAsync();

			var firstInputFile = inputFiles.FirstOrDefault();
			if (firstInputFile == null)
			{
				//consider this case (some databricks input, rerun with local files)
				//that means the last inputfiles might be empty.
				return;
			}

			var directory = firstInputFile.WorkspaceDirectory;
			// Each file is selected by its relative upload path under the source directory.
			var selectedFilesForUploadToUserBlob = new List<string>(inputFiles.Select(i => i.GetRelativeFilePathForUploadToCloud()));
			var sourceSpec = new FileSystemDirectorySpecification() { Directory = directory };
			var destinationSpec = new BlobDirectorySpecification()
				{ ContainerUrl = containerUri.ToString(), Directory = firstInputFile.WorkspaceNameTimeStamped };
			var fileTransferSpecification = new FileTransferSpecification()
			{
				SourceSpecification = sourceSpec,
				DestinationSpecification = destinationSpec,
				SelectedFiles = selectedFilesForUploadToUserBlob.ToArray(),
			};

			// A new transfer service is created per call, so the caller's handlers receive the
			// per-file success and failure events of this upload only.
			var fileTransferService = new BlobStorageFileTransferService();
			fileTransferService.FileTransferred += fileTransferredEventHandler;
			fileTransferService.FileFailed += fileFailedEventHandler;
			await fileTransferService.UploadFilesAsync(new[] { fileTransferSpecification });
		}

		/// <summary>
		/// Resolves the URI of userContainer with up to maxAttemptCount attempts, blocking n
		/// seconds before retry n. A null URI moves straight to the next attempt without recording
		/// an exception. If every attempt ends that way, the final throw expression raises
		/// NullReferenceException instead of an AggregateException. Authorization-type exceptions
		/// are rethrown at once.
		/// </summary>
		private async Task<Uri> GetContainerUriAsync(int maxAttemptCount = 10)
		{
			Exception lastException = null;

			// This check only logs; the loop below still runs, and the platform call receives the
			// empty name.
			if (string.IsNullOrEmpty(this.userContainer))
			{
				const string errorMessage = $"Cannot get container URI. User Container null or empty.";
				Log.Error(errorMessage);
			}

			for (int attempted = 0; attempted < maxAttemptCount; attempted++)
			{
				try
				{
					if (attempted > 0)
					{
						if (Log.IsDebugEnabled) Log.Debug($"Getting URI for user container {userContainer}. Retry #{attempted}");

						Thread.Sleep(TimeSpan.FromSeconds(attempted));
					}

					var containerUri = await client.GetContainerUriAsync(userContainer);
					if (containerUri == null) continue;
					return containerUri;
				}
				catch (Exception ex)
				{
					if (Log.IsDebugEnabled) Log.Debug(ex);
					if (ex is UnauthorizedAccessException or ForbiddenException or global::System.AccessViolationException or PaymentRequiredException)
					{
						throw;
					}

					lastException = ex;
				}
			}

			throw new AggregateException(lastException ?? throw new NullReferenceException());
		}

		/// <summary>
		/// Authenticates first so that the cancel request carries a current token.
		/// </summary>
		public async Task CancelJobAsync(string jobId)
		{
			await AuthenticateForCloudComputeAsync();
			await client.CancelJobAsync(jobId);
		}

		/// <summary>
		/// Downloads one work item's blob directory into targetDirectory. When no includeFilter is
		/// given, the configured FileShallBeDownloaded filter applies. No combination is passed, so
		/// failures reach only the log and the shared failure list.
		/// </summary>
		public async Task DownloadFilesAsync(string jobId, string workUnitId, string blobDirectoryName, string targetDirectory, Action<long> progressCallback, Func<string, bool> includeFilter = null)
		{
			await AuthenticateForCloudComputeAsync();

			await EnsureUserContainerAsync();
			// Uses the storage container of this specific work item, not the workspace container.
			var containerUri = await GetContainerUriForDownloadAsync(jobId, workUnitId);

			await DownloadFilesForCombinationAndRetryInCaseOfFailureAsync(containerUri.ToString(), blobDirectoryName, targetDirectory, null, progressCallback, includeFilter);
		}

		/// <summary>
		/// Pairs the work item's storage container with the relative directory "jobId/workItemId";
		/// the download needs both.
		/// </summary>
		private async Task<(string ContainerUri, string BlobDirectoryRef)> GetCloudBlobDirectoryPathForThisWorkingDirectoryAsync(
			WorkItemInfo workItemEvent)
		{
			Uri containerUri = await GetContainerUriForDownloadAsync(workItemEvent.JobId, workItemEvent.Id);
			string blobDirectoryRef = GetRelativeBlobDirectoryPathWithinUserContainer(jobId: workItemEvent.JobId,
				workItemId: workItemEvent.Id);
			return (containerUri.ToString(), blobDirectoryRef);
		}

		/// <summary>
		/// Result location of a work item inside the user container; job "J" and work item "W" give
		/// "J/W".
		/// </summary>
		public static string GetRelativeBlobDirectoryPathWithinUserContainer(string jobId, string workItemId)
		{
			return GetResultLakeLoadcaseDirectoryPathWithinUserContainer(jobId: jobId, workItemId: workItemId);
		}

		/// <summary>
		/// Directory name derived from the combination. It becomes the work-unit tag and the key
		/// that matches work items back to load cases. The rerun lookup builds a dictionary keyed
		/// by these names, and that dictionary throws on duplicates.
		/// </summary>
		private static string GetLoadCaseDirectoryName(SesamWindLoadcase loadCase)
		{
			return FileUtils.GenerateDirectoryNameForWaveWindCombination(loadCase.Combination);
		}

		private static string GetResultLakeLoadcaseDirectoryPathWithinUserContainer(string jobId, string workItemId)
		{
			return jobId + "/" + workItemId;
		}

		/// <summary>
		/// Inner join of work items and placeholders on tag equals load-case directory name,
		/// producing work-item id → placeholder. Items or placeholders without a partner are
		/// dropped, and two work items with the same id make ToDictionary throw. Example: a work
		/// item tagged with the name derived from placeholder P's combination yields the entry
		/// (that item's id, P).
		/// </summary>
		private static Dictionary<string, WindAnalysisJob> CorrelateWorkUnitsWithWindAnalysisJobs(IEnumerable<IFlowModelItem> workUnits, IEnumerable<WindAnalysisJob> placeholderJobs)
		{
			return workUnits.Join(placeholderJobs,
				wu => wu.Tag, wjob =>
				{
					var loadCaseDirectoryName = GetLoadCaseDirectoryName(wjob.Loadcase);
					return loadCaseDirectoryName;
				},
				(wu, wjob) =>
				{
					return new KeyValuePair<string, WindAnalysisJob>(wu.Id, wjob);
				}).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
		}

		/// <summary>
		/// Copy-on-write merge: a new dictionary is built from the old entries plus the new ones,
		/// where a new entry wins on an equal id, and is then swapped in. A reader holding the old
		/// reference never sees a half-updated map.
		/// </summary>
		private void AddToJobLookup(Dictionary<string, WindAnalysisJob> newEntries)
		{
			lock (jobMonitoringTasks)
			{
				var merged = jobLookup == null ? new Dictionary<string, WindAnalysisJob>() : new Dictionary<string, WindAnalysisJob>(jobLookup);
				foreach (var (id, job) in newEntries)
				{
					merged[id] = job;
				}
				jobLookup = merged;
			}
		}

		/// <summary>
		/// Polls one job until it reaches a terminal state or the token is cancelled. Each round
		/// refreshes authentication, reads the job status and the work-item infos, hands them to
		/// ProcessWorkItemEventsAsync, and then waits out the rest of the polling interval. An
		/// exception in a round is logged and the loop carries on. When the loop ends, the job's
		/// entry is removed from jobMonitoringTasks.
		/// </summary>
		private async Task MonitorJobAsync(string jobId, CancellationToken cancellationToken)
		{
			DateTimeOffset lastPollingTime = DateTimeOffset.UtcNow;
			TimeSpan pollingInterval = TimeSpan.FromSeconds(PollingIntervalSeconds);

			// Waits only for the part of the interval not yet spent. With a 10-second interval and
			// 3 seconds since the last poll it delays 7 seconds; with 12 seconds elapsed it does
			// not wait. The timestamp is reset in both cases.
			async Task WaitForPollingIntervalAsync()
			{
				// Wait if necessary if the polling interval for jobs has not passed since last polling time
				TimeSpan pollingTimeSpan = DateTimeOffset.UtcNow - lastPollingTime;

				if (pollingTimeSpan < pollingInterval)
				{
					await Task.Delay((pollingInterval - pollingTimeSpan), cancellationTokenSource.Token);
					lastPollingTime = DateTimeOffset.UtcNow;
				}
				else
				{
					lastPollingTime = DateTimeOffset.UtcNow;
				}
			}

			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					await AuthenticateForCloudComputeAsync(); // NB! We need the latest access token from the auhentication library....it might become outdated over time!

					if (Log.IsInfoEnabled) Log.Info("Getting job status for jobId:             " + jobId);
					var jobStatus = await client.GetJobStatusAsync(jobId);

					// A null status or a null item list skips processing for this round, but the
					// loop still waits before the next poll.
					if (jobStatus == null)
					{
						await WaitForPollingIntervalAsync();
						continue;
					}

					var status = jobStatus.Status;
					var jobIsTerminated = status.IsTerminal();

					if (Log.IsDebugEnabled) Log.Debug("Getting work item info for jobId:        " + jobId);
					var workItemEvents = await client.GetWorkItemInfoAsync(jobId);

					if (workItemEvents == null)
					{
						await WaitForPollingIntervalAsync();
						continue;
					}

					if (jobIsTerminated)
					{
						// This job is complete. 
						if (Log.IsInfoEnabled) Log.Info("Job is terminated:                   " + jobId);

						// Once the job is terminal, every work item that is not Completed takes
						// the job's final status. Items that never reported an end state are then
						// still handled as finished, either downloaded or marked Canceled.
						foreach (var workItemEvent in workItemEvents)
						{
							if (workItemEvent.Status != WorkStatus.Completed)
								workItemEvent.Status = status;
						}
					}
					// Processing runs before the break, so the final statuses set above are
					// applied in the last round.
					await ProcessWorkItemEventsAsync(workItemEvents);

					if (jobIsTerminated) break;
				}
				catch (Exception ex)
				{
					Log.Warn("Exception received while monitoring job: ", ex);
					// But do not return. We can still try polling
				}

				// Also reached after an exception, so a failing round still waits before the next
				// attempt.
				await WaitForPollingIntervalAsync();
			}

			// Removed under the same lock that is held when tasks are stored.
			lock (jobMonitoringTasks)
				jobMonitoringTasks.Remove(jobId);
		}

		/// <summary>
		/// Fetches the user's containers with up to maxAttemptCount attempts, blocking n seconds
		/// before retry n, and keeps the first container. An empty result leaves userContainer
		/// null, so EnsureUserContainerAsync tries again on its next call. Authorization-type
		/// exceptions are rethrown at once.
		/// </summary>
		private async Task InitializeUserContainerAsync(int maxAttemptCount = 5)
		{
			Exception caughtException = null;

			for (int attempted = 0; attempted < maxAttemptCount; attempted++)
			{
				try
				{
					if (attempted > 0)
					{
						if (Log.IsDebugEnabled) Log.Debug($"Initializing user container. Retry #{attempted}");
						Thread.Sleep(TimeSpan.FromSeconds(attempted));
					}

					var containers = await client.GetContainersAsync();
					userContainer = containers.FirstOrDefault();
					return;
				}
				catch (Exception ex)
				{
					if (Log.IsDebugEnabled) Log.Debug(ex);
					if (ex is UnauthorizedAccessException or ForbiddenException or global::System.AccessViolationException or PaymentRequiredException)
					{
						throw;
					}

					caughtException = ex;
				}
			}

			// Reached only when every attempt threw; the last exception is wrapped.
			throw new AggregateException(caughtException ?? throw new NullReferenceException());
		}

		/// <summary>
		/// Builds, but does not submit, one job with a work unit per load case. Load cases that
		/// only run post-processing against a selected input job fetch their earlier results from
		/// that job's work-item storage. When those results cannot be found, the load case is moved
		/// to excludedLoadCases. The worker service follows the workflow, unscheduled items stop
		/// after a failure, and tasks are not retried.
		/// </summary>
		private async Task<Job> CreateJobFromLoadCasesAsync(bool floatingWorkflowOn, 
			string workspaceNameTimeStamped, 
			string workspaceId, 
			string description, 
			JobInfo selectedInputJob,
			IReadOnlyCollection<FileInformation> inputFiles,
			IReadOnlyCollection<SesamWindLoadcase> loadCases, 
			List<SesamWindLoadcase> excludedLoadCases)
		{
			// The input job's work-item properties are requested here and awaited later, so the
			// request overlaps the local file classification below.
			Task<IEnumerable<WorkItemProperties>> workItemPropertiesTask = null;
			if (selectedInputJob != null)
			{
				workItemPropertiesTask = client.GetWorkItemPropertiesAsync(selectedInputJob.JobId);
			}
			// Splits the input blobs into files shared by all load cases and files that belong to
			// single load cases.
			IdentifyLoadCaseInputFiles(floatingWorkflowOn, inputFiles, loadCases, out var loadCaseFileTable, out var sharedInputFileUris);
			if (Log.IsDebugEnabled)
			{
				foreach (var sharedInputFileUri in sharedInputFileUris)
				{
					Log.Debug($"{nameof(CreateJobFromLoadCasesAsync)} - {nameof(sharedInputFileUri)}: {sharedInputFileUri}");
				}
			}
			
			// Reads userContainer, so the user container must already be known when a job is
			// created.
			var containerUri = await GetContainerUriAsync();
			// One id shared by all load cases of this job.
			var analysisId = Guid.NewGuid();
			var analysisIdString = analysisId.ToString();
			foreach (var loadCase in loadCases)
			{
				loadCase.FatigueAnalysisId = analysisIdString;
			}

			var workUnits = new List<WorkItem>();
			var workItemProperties = workItemPropertiesTask == null ?
				Enumerable.Empty<WorkItemProperties>() : await workItemPropertiesTask;
			// Keyed by tag, which is the load-case directory name. Items without a tag are
			// ignored, and two items with the same tag make ToDictionary throw.
			var inputJobWorkItemPropertiesByLoadCaseDirectory = workItemProperties.Where(wip => wip.Tag != null).ToDictionary(wip => wip.Tag, wip => wip);

			Dictionary<string, Uri> workUnitIdToContainerUris = null;
			// Storage locations are fetched only when a rerun job is selected and at least one
			// load case is post-processing only.
			if (selectedInputJob != null)
			{
				var anyLoadCaseRunPostProcessingOnly = loadCases.Any(RunPostProcessingOnly);
				if (anyLoadCaseRunPostProcessingOnly)
				{
					var workItemStorageInfoSegment = await client.GetWorkItemStorageInfoAsync(selectedInputJob.JobId, userContainer);
					workUnitIdToContainerUris = workItemStorageInfoSegment.ToDictionary(si => si.WorkItemId, si => new Uri(si.ContainerUri));
				}
			}

			foreach (var loadCase in loadCases)
			{
				Uri inputWorkItemContainerUri = null;
				IEnumerable<string> filesFromInputWorkspace = Enumerable.Empty<string>();
				// A load case with no specific files gets an empty sequence.
				var loadCaseFiles = loadCaseFileTable.TryGetValue(loadCase, out var files) ? files : Enumerable.Empty<string>();
				// Default source folder for rerun files; it is replaced by the matching work
				// item's own directory when one is found.
				var inputWorkspaceDirectory = selectedInputJob?.ClientReference;
				bool loadCaseRunsPostProcessingOnly = RunPostProcessingOnly(loadCase);
				if (loadCaseRunsPostProcessingOnly && selectedInputJob != null)
				{
					// Identify rerun input data
					var loadCaseDirectoryName = GetLoadCaseDirectoryName(loadCase);

					// Looks for the earlier work item that ran the same load-case directory.
					if (inputJobWorkItemPropertiesByLoadCaseDirectory.TryGetValue(loadCaseDirectoryName, out var inputWorkItemProperties))
					{
						workUnitIdToContainerUris.TryGetValue(inputWorkItemProperties.Id, out inputWorkItemContainerUri);
						inputWorkspaceDirectory = inputWorkItemProperties.WorkItemDirectory;
					}
					else
					{
						// Lists every available tag, so the log shows why no match was found.
						var errorText = new StringBuilder().Append($"No input job ({selectedInputJob.JobId}) work item properties could be located for load case with directory '{loadCaseDirectoryName}'")
							.Append($", # of available properties: {inputJobWorkItemPropertiesByLoadCaseDirectory.Count}");
						var index = 1;
						foreach (var (availableLoadCaseDirectory, availableProperties) in inputJobWorkItemPropertiesByLoadCaseDirectory)
						{
							errorText.Append($"{Environment.NewLine}#{index}; {nameof(WorkItemProperties.Tag)} (load case): {availableLoadCaseDirectory}, {nameof(WorkItemProperties.JobId)}: {availableProperties.JobId}")
								.Append($", {nameof(WorkItemProperties.Id)}: {availableProperties.Id}, {nameof(WorkItemProperties.ParentId)}: {availableProperties.ParentId}, {nameof(WorkItemProperties.ResultStorageType)}: {availableProperties.ResultStorageType}")
								.Append($", {nameof(WorkItemProperties.WorkItemDirectory)}: {availableProperties.WorkItemDirectory}");
							index++;
						}
						Log.Warn(errorText);
					}

					// Covers both a missing work item and a work item without a stored container;
					// either way this load case gets no work unit.
					if (inputWorkItemContainerUri == null)
					{
						Log.Error(
							$"The input job ({selectedInputJob.JobId}) selected for re-run had no work item corresponding to load case with directory '{loadCaseDirectoryName}'.");
						excludedLoadCases.Add(loadCase);
						continue;
					}

					var actualLoadCaseDirectory = inputWorkspaceDirectory;
					filesFromInputWorkspace = floatingWorkflowOn
						? GetPostprocessingFilesForFloatingWorkspace(loadCase, actualLoadCaseDirectory)
						: GetPostprocessingFilesForFixedWorkspace(loadCase, inputWorkspaceDirectory, actualLoadCaseDirectory, inputFiles);
					// Materialized once, because CreateWorkUnit reads the sequence with both Any
					// and ToArray.
					filesFromInputWorkspace = filesFromInputWorkspace.ToArray();
				}

				// CreateWorkUnit also rewrites this load case's directory fields.
				var workUnit = CreateWorkUnit(workspaceNameTimeStamped, inputWorkspaceDirectory, loadCase, containerUri.ToString(), inputWorkItemContainerUri?.ToString(), sharedInputFileUris, loadCaseFiles, filesFromInputWorkspace);
				workUnits.Add(workUnit);
			}
			// Chooses between the two service names in WindWorkersMap.
			var serviceName = floatingWorkflowOn ?  WindWorkersMap[WindWorkers.Floating] : WindWorkersMap[WindWorkers.Fixed];
			var job = new Job
			{
				ClientReference = workspaceNameTimeStamped,
				ServiceName = serviceName,
				SchedulingOptions = new SchedulingOptions { FailureStrategy = FailureStrategy.StopAllUnscheduledWorkItems, MaxTaskRetryCount = 0 },
				Work = new ParallelWork(workUnits)
			};
			// ConnectJobAsync reads this property back to rebuild the load-case blob paths.
			job.Properties.Add("TimeStampedWorkspaceName", workspaceNameTimeStamped);
			job.Properties.Add("UseResultLake", true.ToString());
			// Added only when the value parses as a Guid; any other value is dropped without a
			// message.
			if (!string.IsNullOrEmpty(workspaceId) && Guid.TryParse(workspaceId, out var workspaceIdGuid))
			{
				job.Properties.Add("WorkspaceId", workspaceId);
			}
			if (!string.IsNullOrEmpty(description))
			{
				job.Properties.Add("JobDescription", description);
			}


			// Double negative: this runs only in regression test mode, when all client-credential
			// fields are set, and then pins the job to the configured pool.
			if (!IsNotRegressionTestMode())
			{
				job.PoolId = ClientCredentials.AzureBatchPoolId;
			}
			return job;
		}

		/// <summary>
		/// Floating rerun inputs are the results interface file and the structure file, both as
		/// paths under the earlier load-case directory. Example: directory "d" and structure file
		/// "s.fem" give "d/s.fem", plus "d/" followed by the interface file name that FileNames
		/// derives from "s.fem".
		/// </summary>
		private static List<string> GetPostprocessingFilesForFloatingWorkspace(SesamWindLoadcase lc, string actualLoadCaseDirectory)
		{
			var preprocessingFiles = new List<string>();
			var resultInterfaceFilePath = actualLoadCaseDirectory + "/" +
										  FileNames.GetResultsInterfaceFile(lc.Model.ProjectSettings.StructureFile);
			if (!string.IsNullOrWhiteSpace(resultInterfaceFilePath))
			{
				preprocessingFiles.Add(resultInterfaceFilePath);
			}
			var strusolStructureFile = actualLoadCaseDirectory + "/" + lc.Model.ProjectSettings.StructureFile;
			if (!string.IsNullOrWhiteSpace(strusolStructureFile))
			{
				preprocessingFiles.Add(strusolStructureFile);
			}
			return preprocessingFiles;
		}

		/// <summary>
		/// Fixed rerun inputs are the result files from
		/// GetResultFilesForPostprocessingInFixedWorkspace, plus every .jnl input file by name
		/// under inputWorkspaceDirectory. ToLower makes the extension test case-insensitive.
		/// </summary>
		private static List<string> GetPostprocessingFilesForFixedWorkspace(SesamWindLoadcase lc,
			string inputWorkspaceDirectory, string actualLoadCaseDirectory, IEnumerable<FileInformation> inputFiles)
		{
			var preprocessingFiles = GetResultFilesForPostprocessingInFixedWorkspace(lc, actualLoadCaseDirectory);


			var jnlInputFiles = inputFiles.Where(f => Path.GetExtension(f.FileName)?.ToLower() == ".jnl");
			foreach (var jnlFile in jnlInputFiles)
			{
				var jnlFileName = Path.GetFileName(jnlFile.FileName);
				preprocessingFiles.Add(inputWorkspaceDirectory + "/" + jnlFileName);
			}

			return preprocessingFiles;
		}

		/// <summary>
		/// Collects up to three paths under the load-case directory. These are the result file with
		/// the new suffix, the superelement file made of results prefix, FileSymbol.R, superelement
		/// number and ".SIN", and the combination's direct result input file when it has one.
		/// </summary>
		private static List<string> GetResultFilesForPostprocessingInFixedWorkspace(SesamWindLoadcase lc, string actualLoadCaseDirectory)
		{
			var preprocessingFiles = new List<string>();
			var sinResultFilePath = actualLoadCaseDirectory + "/" +
									System.IO.Path.GetFileName(ExecutionFileHelper.GetSinResultFileWithNewSuffix(lc));
			if (!string.IsNullOrEmpty(sinResultFilePath))
			{
				preprocessingFiles.Add(sinResultFilePath);
			}
			var sestraInputPrefixesModel = TasksHelper.GetNewSestraInputPrefixes(lc);
			var superelementNumber = FileNames.GetSuperelementNumberFromStructureFileName(lc?.Model?.ProjectSettings?.StructureFile);
			var sinFileWithReactionsAndDisplacements = $"{sestraInputPrefixesModel.ResultsPrefix}{FileSymbol.R}{superelementNumber}{".SIN"}";
			var sinFileWithReactionsAndDisplacementsPath = actualLoadCaseDirectory + "/" +
														   System.IO.Path.GetFileName(sinFileWithReactionsAndDisplacements);
			if (!string.IsNullOrEmpty(sinFileWithReactionsAndDisplacementsPath))
			{
				preprocessingFiles.Add(sinFileWithReactionsAndDisplacementsPath);
			}

			// Only added when the combination names a direct result input file.
			if (lc.Combination.HasDirectResultInputFile())
			{
				var sinFileWithForcesOnly = lc.Combination.ResultInputFile;
				var sinFileWithForcesOnlyPath = actualLoadCaseDirectory + "/" + sinFileWithForcesOnly;
				preprocessingFiles.Add(sinFileWithForcesOnlyPath ?? "");
			}

			return preprocessingFiles;
		}

		/// <summary>
		/// Classifies input blobs. In the fixed workflow, relevant blobs are indexed by file name
		/// and matched to the named files of each load case's combination. In the floating
		/// workflow, blobs under the combination's output folder and name prefix are matched
		/// instead, and a ReconstructionInput.json is matched by the same folder. Relevant blobs
		/// are finally removed from the shared list, so each load case receives them only through
		/// loadCaseFileTable.
		/// </summary>
		private void IdentifyLoadCaseInputFiles(bool floatingWorkflowOn, IReadOnlyCollection<FileInformation> inputFiles,
			IReadOnlyCollection<SesamWindLoadcase> loadCases, out Dictionary<SesamWindLoadcase, List<string>> loadCaseFileTable, out List<string> sharedInputFileUris)
		{
			// The extension set is chosen from the first load case only. For a floating structure
			// with response reconstruction, .SIN files are not load-case specific and stay in the
			// shared list.
			bool IsWorkspaceFileRelevant(string filePath)
			{
				var extension = Path.GetExtension(filePath);
				bool isInputFileExtension;
				var firstLoadCase = loadCases.FirstOrDefault();
				if (firstLoadCase != null && firstLoadCase.Model.FloatingOwtStructureType()
					&& (firstLoadCase.Model.General?.ShallRunResponseReconstruction ?? false))
				{
					isInputFileExtension = extension.IsOneOf(new[] { ".wind", ".interface", ".zip", ".quakeAcc", ".quakeDisp", ".interfaceDisp" });
				}
				else
				{
					isInputFileExtension = extension.IsOneOf(new[] { ".wind", ".interface", ".zip", ".quakeAcc", ".quakeDisp", ".interfaceDisp", ".SIN" });
				}
				bool isBladedFileExtension = extension.IsOneOf(CommonConstants.CoupledAnalysisBladedFileExtensions.ToArray());
				bool isSimaFileExtension = extension.IsOneOf(CommonConstants.CoupledAnalysisSimaFileExtensions.ToArray());
				return isInputFileExtension | isBladedFileExtension | isSimaFileExtension;
			}

			loadCaseFileTable = new Dictionary<SesamWindLoadcase, List<string>>();
			// Starts out as every input blob name and is filtered at the end.
			sharedInputFileUris = inputFiles.Select(f => f.GetBlobName()).ToList();
			if (Log.IsDebugEnabled)
			{
				foreach (var inputBlob in sharedInputFileUris)
				{
					Log.Debug($"{nameof(IdentifyLoadCaseInputFiles)} - {nameof(inputBlob)}: {inputBlob}");
				}
			}
			

			Dictionary<string, string> inputFileTable = new Dictionary<string, string>();
			if (!floatingWorkflowOn)
			{
				var fixedInputFiles = sharedInputFileUris.Where(IsWorkspaceFileRelevant).ToList();
				foreach (var fixedInputFile in fixedInputFiles)
				{
					var fileName = Path.GetFileName(fixedInputFile);
					if (!string.IsNullOrEmpty(fileName))
					{
						// Add throws if two relevant blobs in different folders have the same file
						// name.
						inputFileTable.Add(fileName, fixedInputFile);
					}
				}
			}
			foreach (var lc in loadCases)
			{
				// Copies this instance's KeepLocalFiles setting onto each load case.
				lc.KeepLocalFiles = KeepLocalFiles;
				if (!floatingWorkflowOn)
				{

					AddLoadCaseSpecificFixedFile(loadCaseFileTable, lc.Combination.WindInputFile, inputFileTable, lc);
					AddLoadCaseSpecificFixedFile(loadCaseFileTable, lc.Combination.InterfaceDisplacementFile, inputFileTable, lc);
					AddLoadCaseSpecificFixedFile(loadCaseFileTable, lc.Combination.SeismicAccelerationInputFile, inputFileTable, lc);
					AddLoadCaseSpecificFixedFile(loadCaseFileTable, lc.Combination.SeismicDisplacementInputFile, inputFileTable, lc);
					AddLoadCaseSpecificFixedFile(loadCaseFileTable, lc.Combination.ResultInputFile, inputFileTable, lc);
				}
				else
				{

					AddLoadCaseSpecificFloatingFiles(loadCaseFileTable, lc.Combination.BladedOutputFilesFolder, lc.Combination.BladedOutputFilesName, sharedInputFileUris, lc);
					AddLoadCaseSpecificFloatingFiles(loadCaseFileTable, lc.Combination.SimaOutputFilesFolder, lc.Combination.SimaOutputFilesName, sharedInputFileUris, lc);
					// The json file is matched by the simulation output folder, whatever the
					// output file name is.
					AddLoadCaseSpecificFloatingFiles(loadCaseFileTable, lc.Combination.SimaOutputFilesFolder, "ReconstructionInput.json", sharedInputFileUris, lc);
				}
			}

			//Remove reconstructionInput.json as shared input file, and remove unneeded files
			//There are cases where only some load cases has reconstructionfile, and can be stepping on 
			//the toes of other load cases
			sharedInputFileUris = sharedInputFileUris.Where(f => !IsWorkspaceFileRelevant(f)).ToList();
		}

		/// <summary>
		/// Adds the blob whose file name equals inputFile's file name, so only names are compared.
		/// Empty names and names missing from the table are ignored, and the load case's list is
		/// created on first use.
		/// </summary>
		private static void AddLoadCaseSpecificFixedFile(IDictionary<SesamWindLoadcase, List<string>> loadCaseFileTable, string inputFile,
			IReadOnlyDictionary<string, string> inputFileTable, SesamWindLoadcase lc)
		{
			if (string.IsNullOrEmpty(inputFile)) return;

			string fileName = Path.GetFileName(inputFile);
			if (!inputFileTable.ContainsKey(fileName)) return;

			var fileUri = inputFileTable[fileName];
			if (!loadCaseFileTable.ContainsKey(lc))
			{
				loadCaseFileTable.Add(lc, new List<string>() { fileUri });
			}
			else
			{
				loadCaseFileTable[lc].Add(fileUri);
			}
		}
		/// <summary>
		/// Matches by substring: folder "A\B" with name "run" gives "A/B/run", which matches any
		/// blob name containing it, such as "ws/A/B/run_1.out". Each match is added to the load
		/// case's list, which is created on first use. An empty folder or name adds nothing.
		/// </summary>
		private static void AddLoadCaseSpecificFloatingFiles(IDictionary<SesamWindLoadcase, List<string>> loadCaseFileTable, string outputFilesFolder,
			string outputFilesName, IEnumerable<string> sharedInputFileUris, SesamWindLoadcase lc)
		{
			if (string.IsNullOrEmpty(outputFilesFolder) || string.IsNullOrEmpty(outputFilesName))
			{
				return;
			}
			outputFilesFolder = outputFilesFolder.Replace("\\", "/");
			var inputFileNamePrefix = outputFilesFolder + "/" + outputFilesName;

			foreach (var inputBlob in sharedInputFileUris.Where(i => i.Contains(inputFileNamePrefix)))
			{
				if (!loadCaseFileTable.ContainsKey(lc))
				{
					loadCaseFileTable.Add(lc, new List<string>() { inputBlob });
				}
				else
				{
					loadCaseFileTable[lc].Add(inputBlob);
				}
			}
		}

		/// <summary>
		/// Turns a load case into a work unit and rewrites the load case's directories to the
		/// relative layout. Inputs come from the workspace folder of the user container; for
		/// reruns, further inputs come from the earlier work item's container into the load-case
		/// directory. One output transfer copies the whole load-case directory to result-lake
		/// storage, minus exclusions. The tag is the load-case directory name, which later joins
		/// work items back to placeholder jobs.
		/// </summary>
		private WorkUnit CreateWorkUnit(string timeStampedWorkspaceName, string inputWorkspaceDirectory, SesamWindLoadcase loadCase,
			string containerUri, string rerunInputWorkItemContainerUri, IEnumerable<string> sharedInputFiles, IEnumerable<string> loadCaseFiles, IEnumerable<string> filesFromInputWorkspace)
		{
			loadCase.ClientWorkingDirectory = loadCase.WorkingDirectory;
			var loadCaseDirectoryName = GetLoadCaseDirectoryName(loadCase);
			char separator = '.';
			var loadCaseWorkingDirectory = separator + System.IO.Path.DirectorySeparatorChar + loadCaseDirectoryName;
			var project = loadCase;

			project.ProjectDirectory = separator.ToString();

			project.WorkingDirectory = loadCaseWorkingDirectory;
			// Path.Combine uses the platform separator, so container "c", workspace "w" and
			// directory "d" give "c\w\d" on Windows.
			project.WorkingDirectoryBlob = System.IO.Path.Combine(userContainer, timeStampedWorkspaceName, loadCaseDirectoryName);

			// Project working directory and initial working directory are identical
			project.InitialWorkingDirectory = loadCaseWorkingDirectory;
			project.StaticLoadCaseWorkingDirectory = Path.Combine(loadCaseDirectoryName, "PermanentLoads");

			var outputFilePatternsToInclude = new List<string> { "**/*.*" };
			var outputFilePatternsToExclude = new List<string>();
			outputFilePatternsToExclude.AddRange(GetFilePatternsForGloballyExcludingFiles());
			// Post-processing-only runs receive these result files as inputs, so they are left out
			// of the upload.
			if (RunPostProcessingOnly(loadCase))
			{
				outputFilePatternsToExclude.Add("**/" + Path.GetFileName(ExecutionFileHelper.GetSinResultFileWithNewSuffix(loadCase)));
				outputFilePatternsToExclude.Add("**/" + Path.GetFileName(ExecutionFileHelper.GetSinResultFile(loadCase)));
			}

			// Input (immutable) blob files: .wind, .quake etc
			var loadcaseInputFiles =
				sharedInputFiles.Where(f => IncludeFileFilter(loadCase, f)).ToArray().Union(loadCaseFiles).ToArray();
			var selectedFilesForDownloadToClient = loadcaseInputFiles;

			var fileTransferSpecifications = new List<FileTransferSpecification>()
			{
				new FileTransferSpecification()
				{
					SourceSpecification = new BlobDirectorySpecification() { ContainerUrl = containerUri, Directory = timeStampedWorkspaceName },
					DestinationSpecification = new FileSystemDirectorySpecification(),
					SelectedFiles = selectedFilesForDownloadToClient
				}
			};
			// Only reruns have files from an earlier workspace, and their source is the earlier
			// work item's container.
			if (filesFromInputWorkspace.Any())
			{
				fileTransferSpecifications.Add(new FileTransferSpecification()
				{
					SourceSpecification = new BlobDirectorySpecification()
						{ ContainerUrl = rerunInputWorkItemContainerUri, Directory = inputWorkspaceDirectory },
					DestinationSpecification =
						new FileSystemDirectorySpecification() { Directory = loadCaseDirectoryName },
					SelectedFiles = filesFromInputWorkspace.ToArray()
				});
			}

			var workUnit = new WorkUnit(loadCase)
			{
				Tag = loadCaseDirectoryName,
				InputFileSpecifications = fileTransferSpecifications.ToArray(),
				OutputFileSpecifications =
					new[]
					{
					new FileTransferSpecification()
					{
						SourceSpecification = new FileSystemDirectorySpecification()
						{
							Directory = loadCaseDirectoryName
						},
						DestinationSpecification = new ResultLakeStorageSpecification(),
						SelectedFiles = outputFilePatternsToInclude.ToArray(),
						ExcludedFiles = outputFilePatternsToExclude.ToArray()
					}
					},
				Command = WindWorkerHostName
			};
			return workUnit;
		}

		/// <summary>
		/// Patterns excluded from every work unit's upload, at any directory depth.
		/// </summary>
		private static IEnumerable<string> GetFilePatternsForGloballyExcludingFiles()
		{
			return new List<string>
					{
						"**/*.srs",
						"**/_azbatchtask_*",
						"**/PoolNonAdmin*",
						"**/_SuperElementFiles_*",
					};
		}

		private static IEnumerable<string> GetFilePatternsForExcludingFilesInCurrentFolder()
		{
			return new List<string>
						{
							"*.inp",
							"*.xml",
							"*.jnl",
							"*.FEM",
							"*.txt",
							"*.wind",
							"*.zip",
							"*.interface",
							"*.quake",
							"*.quakeAcc",
							"*.quakeDisp",
							"*.interfaceDisp",
							"*.sin",
							"*.js",
							"fort.20"
					};
		}

		/// <summary>
		/// Decides whether a shared input blob goes to this load case. The checks run in order and
		/// the first decisive one wins. They cover floating reconstruction .SIN files, all files
		/// for floating post-processing, only .jnl files for other post-processing, and every file
		/// when the converter flag is set. Next come the load case's own .inp file, the calm-sea
		/// file, and name matches against the combination's files. A blob that none of these decide
		/// falls through to the final extension switch.
		/// </summary>
		private static bool IncludeFileFilter(SesamWindLoadcase loadCase, string resourceFileUri)
		{
			if (loadCase.Model.ProjectSettings.StructureType == StructureType.Floating
				&& (loadCase.Model.General?.ShallRunResponseReconstruction ?? false)
				&& Path.GetExtension(resourceFileUri).ToUpperInvariant() == ".SIN")
			{
				//NOTE: This is a floating case, and we already have a SIN file, and SWiM will not 
				//run reconstrunction on this SIN file, but on the one generated by hydro calc.
				//as a result, we need the SIN file from the GUI to transfer to where we do the 
				//scaling of the SIN file. This is neccesary because the scaling of the SIN file
				//msut take place after hydro calc - and the SIN file form the GUI is not available then.
				return true;
			}
			if (RunPostProcessingOnly(loadCase) && loadCase.Model.ProjectSettings.StructureType == StructureType.Floating)
			{
				//post processing on a floating case will copy the needed files in PreparePostprocessingAsync()
				return true;
			}
			if (RunPostProcessingOnly(loadCase))
			{
				// Example: "x/job.JNL" is kept and "x/a.wind" is not.
				return Path.GetExtension(resourceFileUri).ToLower() == ".jnl";
			}
			// Numbered input file name for this sea state, lowercased for the comparisons below.
			var inputFileName = loadCase.WajacInpAppendixFile.GenerateInputFileNameWithNumber(loadCase.Combination.SeaStateFileNumber, false).ToLower();
			var resourceFileUriLower = resourceFileUri.ToLower();
			if (loadCase.RunBladedToSinConverter)
			{
				return true;
			}
			if (resourceFileUriLower.Contains("/" + inputFileName)) // Original inp file. Not present if it was copied on start page
			{
				return true;
			}
			if (resourceFileUriLower.ToLowerInvariant().Contains("WAJAC_CalmSea.INP".ToLowerInvariant())) // Wave system required and thus calm sea inp file
			{
				return true;
			}
			// Other .inp files with the same name prefix belong to other sea states and are left
			// out.
			if (Path.GetFileNameWithoutExtension(resourceFileUriLower).ToLower().StartsWith("wajac") && Path.GetExtension(resourceFileUriLower).ToLower() == ".inp")
			{
				return false; // Not needed
			}
			if (CanBeIntegratedWorkspace(loadCase) && loadCase.Combination.HasDirectResultInputFile() && resourceFileUriLower.Contains(Path.GetFileName(loadCase.Combination.ResultInputFile).ToLower())) // Wind displacement files caused by SCR motions (integrated workspace)
			{
				return true;
			}
			if (!string.IsNullOrEmpty(loadCase.Combination.WindInputFile) &&
				resourceFileUriLower.Contains(Path.GetFileName(loadCase.Combination.WindInputFile).ToLower()))
			{
				return true;
			}
			// Also compared in unescaped form, so a blob name with escaped characters such as %20
			// still matches the wind file name.
			string unescapedFileName = Uri.UnescapeDataString(resourceFileUriLower);
			if (Log.IsDebugEnabled) { Log.Debug($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name} - {nameof(resourceFileUriLower)}: {resourceFileUriLower}, {nameof(loadCase.Combination.WindInputFile)}: {loadCase.Combination.WindInputFile}, {nameof(unescapedFileName)}: {unescapedFileName}"); }
			if (!string.IsNullOrEmpty(loadCase.Combination.WindInputFile) &&
				unescapedFileName.Contains(Path.GetFileName(loadCase.Combination.WindInputFile).ToLower()))
			{
				return true;
			}


			if (!string.IsNullOrEmpty(loadCase.Combination.SeismicAccelerationInputFile))
			{
				// Seismic files are included only when one of the three seismic application
				// settings is on.
				if (loadCase.Model.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes
					|| loadCase.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode
					|| loadCase.Model.ProjectSettings.UseSeismicApplicationPerZLevel)
				{
					if (resourceFileUriLower.Contains(Path.GetFileName(loadCase.Combination.SeismicAccelerationInputFile).ToLower()))
					{
						return true;
					}
				}
			}

			if (!string.IsNullOrEmpty(loadCase.Combination.SeismicDisplacementInputFile))
			{
				if (loadCase.Model.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes
					|| loadCase.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode
					|| loadCase.Model.ProjectSettings.UseSeismicApplicationPerZLevel)
				{
					if (resourceFileUriLower.Contains(Path.GetFileName(loadCase.Combination.SeismicDisplacementInputFile).ToLower()))
					{
						return true;
					}
				}
			}

			// The interface displacement file is included only for displacement-controlled
			// analyses.
			if (!string.IsNullOrEmpty(loadCase.Combination.InterfaceDisplacementFile) &&
				(loadCase.Model.ProjectSettings.DisplacementControlledAnalysis) && resourceFileUriLower.Contains(Path.GetFileName(loadCase.Combination.InterfaceDisplacementFile).ToLower()))
			{
				return true;
			}

			// Remaining data files of these types belong to other load cases and are excluded,
			// while any other extension is kept. The extension is lowercase here, so ".quakeAcc"
			// is matched as ".quakeacc".
			var extension = Path.GetExtension(resourceFileUriLower);
			return extension switch
			{
				".wind" or ".quake" or ".quakeacc" or ".quakedisp" or ".interfacedisp" or ".sin" or ".interface" => false,
				_ => true
			};
		}

		/// <summary>
		/// True when post-processing is on and every calculation-stage flag is off. Example:
		/// RunPostProcessing true with RunSestra and all the other stage flags false gives true.
		/// </summary>
		private static bool RunPostProcessingOnly(SesamWindLoadcase loadCase)
		{
			bool calculationStageRun = loadCase.RunFloatingWasimSetup || loadCase.RunFloatingWasimSnapshots
				|| loadCase.RunFloatingWasimSolve || loadCase.RunFloatingWasimStru || loadCase.RunWajac
				|| loadCase.RunMerger || loadCase.RunSestra;
			return loadCase.RunPostProcessing && !calculationStageRun;
		}

		/// <summary>
		/// Rebuilds sinFilesNames for the given load cases. An integrated-workspace load case with
		/// a direct result input file derives the name from that file; every other load case uses
		/// the results prefix and superelement number. UniqueId must be a Guid string, and a
		/// repeated id makes Add throw.
		/// </summary>
		private void SetSinFileNames(IEnumerable<SesamWindLoadcase> loadCases)
		{
			if (Log.IsDebugEnabled) Log.Debug(nameof(SetSinFileNames));
			sinFilesNames.Clear();
			foreach (var loadCase in loadCases)
			{
				if (loadCase?.Combination != null && loadCase.Combination.HasDirectResultInputFile() && CanBeIntegratedWorkspace(loadCase))
				{
					// Example: "ABC_R1.SIN" gives r1 = "ABC_", with the R-number-.SIN tail
					// removed, and r2 = "1.SIN", with everything up to the last R removed. The
					// stored name is then "ABC_" + FileSymbol.T + "1.SIN" inside the working
					// directory.
					var r1 = Regex.Replace(loadCase.Combination.ResultInputFile, "R\\d+\\.SIN", "",
						RegexOptions.IgnoreCase);
					var r2 = Regex.Replace(loadCase.Combination.ResultInputFile, ".*R", "", RegexOptions.IgnoreCase);
					sinFilesNames.Add(Guid.Parse(loadCase.UniqueId), Path.Combine(loadCase.WorkingDirectory, $"{r1}{FileSymbol.T}{r2}"));
				}
				else
				{
					var sestraInputPrefixesModel = TasksHelper.GetNewSestraInputPrefixes(loadCase);
					var superelementNumber = FileNames.GetSuperelementNumberFromStructureFileName(loadCase.Model.ProjectSettings.StructureFile);
					sinFilesNames.Add(Guid.Parse(loadCase.UniqueId),
						Path.Combine(loadCase.WorkingDirectory, $"{sestraInputPrefixesModel.ResultsPrefix}{FileSymbol.R}{superelementNumber}{".SIN"}"));
				}
			}
			if (Log.IsDebugEnabled) Log.Debug($"{nameof(SetSinFileNames)} -- Ending up with: {sinFilesNames.Count} SinFilesNames");
		}

		/// <summary>
		/// Only the two constant-wave workflows qualify; a null model, null settings or null
		/// workflow type gives false.
		/// </summary>
		private static bool CanBeIntegratedWorkspace(SesamWindLoadcase lc)
		{
			switch (lc.Model?.ProjectSettings?.WorkflowType)
			{
				case WorkflowType.ConstantWaveConstantWind or WorkflowType.ConstantWave:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Passes each work item to ProcessEventsForWindAnalysisJobsAsync with a concurrency
		/// argument of 10, so several result downloads can run at once.
		/// </summary>
		private async Task ProcessWorkItemEventsAsync(IEnumerable<WorkItemInfo> workItemEvents)
		{
			const int downloadConcurrency = 10;

			if (IsNotRegressionTestMode() && Log.IsInfoEnabled) Log.Info($"Processing {workItemEvents.Count()} work item(s)");
			await ParallelProcessingHelper.Process(workItemEvents, ProcessEventsForWindAnalysisJobsAsync,
				downloadConcurrency);
        }

		/// <summary>
		/// Updates the matching local job from a work-item event; unknown ids and null jobs are
		/// ignored. A non-terminal event copies state, progress and message, and a terminal event
		/// triggers OnWorkItemCompletedAsync. Once the stored state is Faulted, Completed or
		/// Canceled, later polls skip the job, so its results are not downloaded again.
		/// </summary>
		private async Task ProcessEventsForWindAnalysisJobsAsync(
			WorkItemInfo workItemEvent)
		{
			// Reads the current jobLookup reference without locking. AddToJobLookup swaps in whole
			// dictionaries, so this code sees either the old map or the new one.
			if (jobLookup != null && jobLookup.Count > 0)
			{
				if (Log.IsDebugEnabled) Log.Debug($"{nameof(jobLookup)}.{nameof(jobLookup.Count)} == {jobLookup.Count}");
				if (jobLookup.ContainsKey(workItemEvent.Id))
				{
					var job = jobLookup[workItemEvent.Id];
					if (job == null)
					{
						if (Log.IsDebugEnabled) Log.Debug($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name} -- {nameof(job)} == null");
					}
					else
					{
						var justFinishedJob = (job.JobState != TaskExecutionJobState.Faulted &&
											   job.JobState != TaskExecutionJobState.Completed &&
											   job.JobState != TaskExecutionJobState.Canceled);

						if (justFinishedJob)
						{
							if (workItemEvent.Status.IsTerminal())
							{
								await OnWorkItemCompletedAsync(job, workItemEvent);
							}
							else
							{
								job.JobState = workItemEvent.Status;
								job.Progress = workItemEvent.Progress;
								job.StatusMessage = workItemEvent.Message;
								if (Log.IsDebugEnabled) Log.Debug($"TaskId: {workItemEvent.Id}, ProjectFolderPath: {job.ProjectFolderPath}, RunConversionToBHawC: {job.Loadcase.RunConversionToBHawC}");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finishes one work unit. Unless it was canceled, its results are downloaded into the
		/// project folder plus the load-case directory, and it becomes Faulted if that download
		/// added failures for its combination. The final state is then stored, a status text is
		/// written for faulted or canceled units, and any version warning is appended.
		/// </summary>
		private async Task OnWorkItemCompletedAsync(WindAnalysisJob task, WorkItemInfo workItemEvent)
		{
			var directoryPath = GetLoadCaseDirectoryName(task.Loadcase);
			var targetDirectory = Path.Combine(task.ProjectFolderPath, directoryPath);

			var taskState = workItemEvent.Status;
			var combination = task.Loadcase.Combination;
			if (taskState != TaskExecutionJobState.Canceled)
			{
				await AuthenticateForCloudComputeAsync();

				combination.JobStatus = "Downloading result files...";
				// Failures are counted per combination id before and after the download, because
				// the shared list also holds entries from other downloads running in parallel.
				var failedCombinationId = combination?.UniqueId ?? String.Empty;
				var failuresBefore = listOfFilesThatWereNotCorrectlyDownloaded.Count(f => f.combinationId == failedCombinationId);
				var (containerUri, blobDirectoryRef) = await GetCloudBlobDirectoryPathForThisWorkingDirectoryAsync(workItemEvent);
				Action<long> progressCallback = progress =>
				{
					if (Log.IsDebugEnabled) Log.Debug($"Download Progress: {progress}");
				};
				await DownloadFilesForCombinationAndRetryInCaseOfFailureAsync(containerUri, blobDirectoryRef, targetDirectory, combination, progressCallback);

				if (listOfFilesThatWereNotCorrectlyDownloaded.Count(f => f.combinationId == failedCombinationId) > failuresBefore)
				{
					// A work unit reported as completed becomes Faulted here when any of its files
					// failed.
					taskState = TaskExecutionJobState.Faulted;
					workItemEvent.Message = "Download of files failed.";
				}
			}
			task.JobState = taskState;

			var displayTime = TimeZone.GetLocalTimeAsString(TimeZone.GetLocalTime(DateTime.UtcNow, true), true);

			// Completed units keep the status text left by the download step.
			switch (task.JobState)
			{
				case TaskExecutionJobState.Faulted:
					{
						Log.Error($"Faulted TaskId: {workItemEvent.Id}, ProjectFolderPath: {task.ProjectFolderPath}, RunConversionToBHawC: {task.Loadcase.RunConversionToBHawC}");
						string msg = $"Faulted{task.Loadcase.ConvertFormat.GetTypeInfo(" for superelement ")}at {displayTime}. {FileUtils.RemoveKeywordsFromErrorMessage(Log.Debug(workItemEvent.Message))}";
						combination.JobStatus = msg;
						break;
					}
				case TaskExecutionJobState.Canceled:
					{
						if (Log.IsDebugEnabled) Log.Debug($"Aborted TaskId: {workItemEvent.Id}, ProjectFolderPath: {task.ProjectFolderPath}, RunConversionToBHawC: {task.Loadcase.RunConversionToBHawC}");
						string msg = $"Aborted at {displayTime}. Details: {workItemEvent.Message}";
						combination.JobStatus = msg;
						break;
					}
			}
			if (IsCloudVersionMismatch(task))
			{
				combination.JobStatus += " " + VersionMismatchWarning;
			}
		}

		/// <summary>
		/// Regression clean-up. It deletes jobs, then root input folders, then job-log folders that
		/// are past the seven-day threshold, and finally logs one combined summary. Log output is
		/// redirected before anything else.
		/// </summary>
		public async Task DeleteRegressionTestDataAsync(string logOverrideDirectory)
		{
			LoggerFactory.SetLogOutputDirectory(logOverrideDirectory);

			DateTime startTime = DateTime.Now;
			// Starting on day D gives threshold D−7, and anything dated D−7 or earlier is deleted.
			DateOnly dateThreshold = CalculateDateThresholdForKeepingData(startTime);

			var combinedLogSummary = new StringBuilder();

			await DeleteJobsAsync(startTime, dateThreshold, combinedLogSummary);
			// Input folders and log folders both live in the user container, so one helper serves
			// both passes. The input pass skips "_joblogs/", and the log pass starts from it.
			var blobContainerHelper = await GetContainerHelperAsync();
			await DeleteInputDataAsync(startTime, dateThreshold, blobContainerHelper, "_joblogs/", combinedLogSummary);
			await DeleteJobLogsAsync(startTime, dateThreshold, blobContainerHelper, "_joblogs/", combinedLogSummary);

			if (Log.IsInfoEnabled)
			{
				Log.Info(combinedLogSummary.ToString());
			}
		}

		private static DateOnly CalculateDateThresholdForKeepingData(DateTime startTime)
		{
			//NOTE: Change value here to keep data shorter/longer
			const int numberOfDaysToKeepData = 7;
			return DateOnly.FromDateTime(startTime.AddDays(-1 * numberOfDaysToKeepData));
		}

		/// <summary>
		/// Pages through all job properties using continuation tokens and deletes jobs older than
		/// the threshold. Jobs missing from the user's job list count as inconsistent and are
		/// skipped. Any exception ends the whole pass and logs the job being handled at the time.
		/// </summary>
		private async Task DeleteJobsAsync(DateTime startTime, DateOnly dateThreshold, StringBuilder combinedLogSummary)
		{
			string currentJobId = null;

			async Task<ILookup<string, string>> GetUserJobIdLookupAsync()
			{
				if (Log.IsInfoEnabled) Log.Info("* Retrieving jobs (for the currently authenticated user)...");
				// Lookup keyed by job id, used only to test membership.
				var userJobIdLookup = (await client.GetJobsAsync()).Select(j => j.JobId).ToLookup(jobId => jobId);
				if (Log.IsInfoEnabled) Log.Info($" - Retrieved {userJobIdLookup.Count} jobs");
				return userJobIdLookup;
			}

			try
			{
				string jobDataRetrievalContinuationToken = string.Empty;
				// Starts at 1 and grows after each job, so it is one more than the number of jobs
				// processed; the summary code subtracts that one.
				int totalCount = 1;
				int skipDueToInconsistencyCount = 0;
				int keepDateCount = 0;
				int deleteCount = 0;

				SortedDictionary<DateOnly, int> datesKeptTracker = new SortedDictionary<DateOnly, int>();
				SortedDictionary<DateOnly, int> datesDeletedTracker = new SortedDictionary<DateOnly, int>();

				ILookup<string, string> userJobIdLookup = await GetUserJobIdLookupAsync();

				bool ShouldSkipInconsistentJob()
				{
					if (userJobIdLookup.Contains(currentJobId))
					{
						return false;
					}

					if (Log.IsInfoEnabled)
					{
						var msg = $"#{totalCount}; Skipping job ({currentJobId}), due to data inconsistency (unable to get job status)";
						Log.Info(msg);
					}
					skipDueToInconsistencyCount++;
					return true;
				}

				// A timeout while deleting is only logged, and the job is still counted as
				// deleted.
				async Task DeleteJobAndTrack(DateOnly jobDate)
				{
					try
					{
						await client.DeleteJobAsync(currentJobId);
					}
					catch (TaskCanceledException)
					{
						if (Log.IsInfoEnabled)
						{
							var msg = $"#{totalCount}; Deleting job ({currentJobId}) timed out (actual deletion may have completed nonetheless)";
							Log.Info(msg);
						}
					}
					deleteCount++;
					datesDeletedTracker.TryAdd(jobDate, 0);
					datesDeletedTracker[jobDate]++;
				}

				bool hasMore;
				do
				{
					Log.Info($"* Retrieving job properties (for the currently authenticated user)...");
					var segment = await client.GetJobPropertiesInSegmentsAsync(jobDataRetrievalContinuationToken);
					int totalJobsCount = segment.JobProperties.Length;
					Log.Info($" - Retrieved {totalJobsCount} job properties");

					for (int i = 0; i < totalJobsCount; i++, totalCount++)
					{
						LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker, skipDueToInconsistencyCount);
						// Refreshed for every job to keep the token current during long passes.
						await AuthenticateForCloudComputeAsync();

						var jobProperties = segment.JobProperties[i];
						currentJobId = jobProperties.JobId;

						if (ShouldSkipInconsistentJob())
						{
							continue;
						}

						var jobDate = jobProperties.CreationTimestamp;
						var jobDateStamp = DateOnly.FromDateTime(jobDate);

						if (Log.IsInfoEnabled)
						{
							var logText = $"#{totalCount}; '{currentJobId}', created: {jobDate} (UTC)";
							Log.Info(logText);
						}

						if (!DataShouldBeKeptForMoreDays(jobDateStamp, dateThreshold, datesKeptTracker, ref keepDateCount))
						{
							await DeleteJobAndTrack(jobDateStamp);
						}
					}

					// An empty or null token ends the paging.
					hasMore = HasMoreJobs(segment, out jobDataRetrievalContinuationToken);
				} while (hasMore);

				LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker, skipDueToInconsistencyCount, true, combinedLogSummary, "JOB DELETION");
			}
			catch (Exception ex)
			{
				Log.Error("ERROR: An error occurred while deleting job (" + currentJobId + "): ", ex);
			}
		}

		/// <summary>
		/// Deletes root folders of the user container whose date is on or before the threshold. The
		/// date is the LastModified value of the first blob directly inside the folder; when that
		/// value is absent the minimum date is used, which leads to deletion. A folder with no blob
		/// at its top level makes First throw, and the catch below then ends the pass.
		/// </summary>
		private static async Task DeleteInputDataAsync(DateTime startTime, DateOnly dateThreshold, BlobContainerHelper blobContainerHelper, string jobLogsFolder, StringBuilder combinedLogSummary)
		{
			string directoryPath = null;
			try
			{
				if (Log.IsInfoEnabled) Log.Info("* Retrieving BLOB container root (virtual) folders (for the currently authenticated user)...");
				var blobHierarchyItems = (await blobContainerHelper.GetBlobHierarchyItemsAsync()).ToList();
				int rootFolderCount = blobHierarchyItems.Count;
				if (Log.IsInfoEnabled) Log.Info($" - Retrieved {rootFolderCount} root (virtual) folders");

				SortedDictionary<DateOnly, int> datesKeptTracker = new SortedDictionary<DateOnly, int>();
				SortedDictionary<DateOnly, int> datesDeletedTracker = new SortedDictionary<DateOnly, int>();
				int totalCount = 1;
				int keepDateCount = 0;
				int deleteCount = 0;

				async Task DeleteDirectoryAndTrack(DateOnly lastModifiedDate)
				{
					await blobContainerHelper.DeleteDirectoryAsync(directoryPath);
					deleteCount++;
					datesDeletedTracker.TryAdd(lastModifiedDate, 0);
					datesDeletedTracker[lastModifiedDate]++;
				}

				for (int i = 0; i < rootFolderCount; i++, totalCount++)
				{
					var blobHierarchyItem = blobHierarchyItems[i];
					LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker);

					// Only virtual folders are considered; blobs at the root are skipped.
					if (!blobHierarchyItem.IsPrefix) continue;

					directoryPath = blobHierarchyItem.Prefix;
					if (directoryPath.Equals(jobLogsFolder))
					{
						if (Log.IsInfoEnabled) Log.Info("Skipping; Encountered special '" + jobLogsFolder + "' folder");
						continue;
					}
					var lastModifiedValue = (await blobContainerHelper.GetBlobHierarchyItemsAsync(directoryPath)).First(b => b.IsBlob).Blob.Properties.LastModified;
					var directoryDate = lastModifiedValue.HasValue ? lastModifiedValue.Value.DateTime : DateTime.MinValue;
					var directoryDateStamp = DateOnly.FromDateTime(directoryDate);

					if (Log.IsInfoEnabled)
					{
						var logText = $"#{totalCount}/{rootFolderCount}; '{directoryPath}', created: {directoryDate} (UTC)";
						Log.Info(logText);
					}

					if (!DataShouldBeKeptForMoreDays(directoryDateStamp, dateThreshold, datesKeptTracker, ref keepDateCount))
					{
						await DeleteDirectoryAndTrack(directoryDateStamp);
					}
				}

				LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker, null, true, combinedLogSummary, "INPUT DATA DELETION");
			}
			catch (Exception ex)
			{
				Log.Error("ERROR: An error occurred while deleting input data ('" + directoryPath + "'): ", ex);
			}
		}

		/// <summary>
		/// Deletes date folders under the job-logs root that are on or before the threshold.
		/// deleteCount counts folders, while the per-date tracker adds up the job folders they
		/// contained. A folder name that is not a date makes parsing throw, which ends the pass.
		/// </summary>
		private static async Task DeleteJobLogsAsync(DateTime startTime, DateOnly dateThreshold, BlobContainerHelper blobContainerHelper, string jobLogsFolder, StringBuilder combinedLogSummary)
		{
			string directoryPath = null;

			async Task<int> CountJobFoldersAsync()
			{
				return (await blobContainerHelper.GetBlobHierarchyItemsAsync(directoryPath)).Count(f => f.IsPrefix);
			}

			DateOnly ParseDateStamp()
			{
				// Takes the second '/'-separated segment of the prefix, which is the date folder
				// under the job-logs root.
				return DateOnly.Parse(directoryPath.Split(Path.AltDirectorySeparatorChar)[1]);
			}

			try
			{
				if (Log.IsInfoEnabled) Log.Info("* Retrieving BLOB container job logs root (virtual) folders (for the currently authenticated user)...");
				var blobHierarchyItems = (await blobContainerHelper.GetBlobHierarchyItemsAsync(jobLogsFolder)).ToList();
				int jobLogsRootFolderCount = blobHierarchyItems.Count;
				if (Log.IsInfoEnabled) Log.Info($" - Retrieved {jobLogsRootFolderCount} job logs root (virtual) folders");

				SortedDictionary<DateOnly, int> datesKeptTracker = new SortedDictionary<DateOnly, int>();
				SortedDictionary<DateOnly, int> datesDeletedTracker = new SortedDictionary<DateOnly, int>();
				int totalCount = 1;
				int keepDateCount = 0;
				int deleteCount = 0;

				async Task DeleteJobLogFolderAndTrack(DateOnly dateStamp, int jobFolderCount)
				{
					await blobContainerHelper.DeleteDirectoryAsync(directoryPath);
					deleteCount++;
					datesDeletedTracker.TryAdd(dateStamp, 0);
					datesDeletedTracker[dateStamp] += jobFolderCount;
				}

				for (int i = 0; i < jobLogsRootFolderCount; i++, totalCount++)
				{
					var blobHierarchyItem = blobHierarchyItems[i];
					LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker);

					if (!blobHierarchyItem.IsPrefix) continue;

					directoryPath = blobHierarchyItem.Prefix;
					var jobFolderCount = await CountJobFoldersAsync();

					if (Log.IsInfoEnabled)
					{
						var logText = $"#{totalCount}/{jobLogsRootFolderCount}; '{directoryPath}'; #jobs: {jobFolderCount}";
						Log.Info(logText);
					}

					var directoryDateStamp = ParseDateStamp(); //E.g. _joblogs/2024-02-25

					if (!DataShouldBeKeptForMoreDays(directoryDateStamp, dateThreshold, datesKeptTracker, ref keepDateCount))
					{
						await DeleteJobLogFolderAndTrack(directoryDateStamp, jobFolderCount);
					}
				}

				LogSummaryIfApplicable(ref totalCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker, null, true, combinedLogSummary, "JOB LOGS DELETION");
			}
			catch (Exception ex)
			{
				Log.Error("ERROR: An error occurred while deleting input data ('" + directoryPath + "'): ", ex);
			}
		}

		/// <summary>
		/// Dates on or before the threshold return false, which means delete. Newer dates are
		/// counted as kept, both per date and overall, and return true.
		/// </summary>
		private static bool DataShouldBeKeptForMoreDays(DateOnly date, DateOnly dateThreshold, SortedDictionary<DateOnly, int> datesKeptTracker, ref int keepDateCount)
		{
			if (date <= dateThreshold)
			{
				return false;
			}

			if (Log.IsInfoEnabled) Log.Info(" - Skipping; Too new");
			datesKeptTracker.TryAdd(date, 0);
			datesKeptTracker[date]++;
			keepDateCount++;
			return true;
		}

		/// <summary>
		/// Hands the segment's token to the next page request; an empty or null token marks the
		/// last page.
		/// </summary>
		private static bool HasMoreJobs(JobPropertiesSegment jobPropertiesSegment, out string jobDataRetrievalContinuationToken)
		{
			jobDataRetrievalContinuationToken = jobPropertiesSegment.ContinuationToken;
			return !string.IsNullOrEmpty(jobDataRetrievalContinuationToken);
		}

		/// <summary>
		/// Logs a progress summary every 100 items while running and a final summary at the end,
		/// and only when info logging is on. While running, totalCount is one ahead, so it is
		/// reduced by one here; for the final call DoTheSummaryLogging makes that reduction
		/// instead. The ref value itself is not changed.
		/// </summary>
		private static void LogSummaryIfApplicable(ref int totalCount, DateTime startTime, DateOnly dateThreshold, int keepDateCount, SortedDictionary<DateOnly, int> datesKeptTracker, int deleteCount, SortedDictionary<DateOnly, int> datesDeletedTracker, int? skipDueToInconsistencyCount = null, bool done = false, StringBuilder combinedLogSummary = null, string finalSummaryTitle = null)
		{
			if (!Log.IsInfoEnabled) return;

			var effectiveCount = totalCount;
			if (!done)
			{
				effectiveCount--;
			}

			DoTheSummaryLogging(effectiveCount, startTime, dateThreshold, keepDateCount, datesKeptTracker, deleteCount, datesDeletedTracker, done, skipDueToInconsistencyCount, combinedLogSummary, finalSummaryTitle);
		}

		private static void DoTheSummaryLogging(int totalCount, DateTime startTime, DateOnly dateThreshold,
			int keepDateCount, SortedDictionary<DateOnly, int> datesKeptTracker, int deleteCount,
			SortedDictionary<DateOnly, int> datesDeletedTracker, bool done, int? skipDueToInconsistencyCount,
			StringBuilder combinedLogSummary, string finalSummaryTitle)
		{
			if (done)
			{
				totalCount--;
			}
			var effectiveCount = totalCount;

			// Example: at the start of the 101st item, totalCount is 101 and is reduced to 100, so
			// a summary is logged; at 150 nothing is logged. A final call with totalCount 1,
			// meaning nothing was processed, logs nothing.
			if (totalCount <= 0 || (!done && (totalCount % 100 != 0)))
			{
				return;
			}

			string horizontalLine = new string('*', 50);
			var logSummary = new StringBuilder()
				.AppendLine()
				.AppendLine(horizontalLine)
				.AppendLine($"{(done ? "FINAL " : string.Empty)}SUMMARY after {effectiveCount} iterations:")
				.AppendLine($" Started at {startTime}")
				.AppendLine($" - Date threshold: {dateThreshold}")
				.AppendLine($" # Skipped due to date threshold:     {keepDateCount}");

			void LogDateCount(SortedDictionary<DateOnly, int> dateTracker)
			{
				foreach (var (dateOnlyKeys, count) in dateTracker)
				{
					logSummary.AppendLine($"  - {dateOnlyKeys}: {count}");
				}
			}

			LogDateCount(datesKeptTracker);


			if (skipDueToInconsistencyCount != null)
			{
				logSummary.AppendLine($" # Skipped due to data inconsistency: {skipDueToInconsistencyCount}");
			}

			logSummary.AppendLine($" # Deleted:                           {deleteCount}");

			LogDateCount(datesDeletedTracker);

			logSummary.AppendLine(horizontalLine);

			if (Log.IsInfoEnabled)
			{
				var summaryLogText = logSummary.ToString();
				Log.Info(summaryLogText);

				// Only the final summary is copied into the combined text, under the given title.
				if (done && combinedLogSummary != null)
				{
					combinedLogSummary.AppendLine();
					combinedLogSummary.AppendLine(horizontalLine);
					combinedLogSummary.Append($"Final summary for {finalSummaryTitle}:");
					combinedLogSummary.Append(logSummary);
				}
			}
		}

		public event EventHandler<AuthenticationStateChangedEventArgs> AuthenticationStateChanged;

		/// <summary>
		/// In interactive mode, this ensures the authenticator exists and creates the client and
		/// fetches a token only while no client exists, so later calls reuse that client. In
		/// regression mode, it fetches a client-credentials token and replaces the client on every
		/// call. Interactive failures are logged, reported through LogStatusUpdated and rethrown as
		/// ApplicationException.
		/// </summary>
		public async Task AuthenticateForCloudComputeAsync()
		{
			if (IsNotRegressionTestMode())
			{
				EnsureOneComputePlatformClientAuthenticator();
				try
				{
					if (client == null)
					{
						SetOneComputePlatformClient();
						// The token is fetched here only to read the user name and report the
						// sign-in; the client itself works through the authenticator.
						var accessToken = await ocpClientAuthenticator.GetAccessTokenAsync();
						string userName = null;
						try
						{
							userName = MELVENIX.Sesam.Wind.Helpers.Web.Cloud.UserNameFromToken(accessToken);
							OnLogStatusUpdated("User '" + userName + "' authenticated.");
						}
						catch
						{
							OnLogStatusUpdated("User authenticated, but retrieving the username from the access token failed.");
						}
						finally
						{
							// Raised whether or not the name could be read; userName stays null
							// when reading failed.
							OnAuthenticationStateChanged(userName, true);
						}
					}
				}
				catch (Exception ex)
				{
					string exceptionMessage = Log.Debug(ex);
					Log.Error($"Exception during user authentication: {exceptionMessage}");
					const string statusMessageIntroduction = "User authentication failed: ";
					string statusMessage = statusMessageIntroduction + exceptionMessage;
					OnLogStatusUpdated(statusMessage);
					throw new ApplicationException(statusMessage, ex);
				}
			}
			else
			{
				var accessToken = await GetClientCredentialsTokenAsync();
				SetOneComputePlatformClient(ClientCredentials.OneComputeBaseUrl, accessToken);
			}
		}
		/// <summary>
		/// True when any of the five checked credential fields is empty, so regression test mode
		/// needs all five; AzureBatchPoolId is not checked.
		/// </summary>
		private bool IsNotRegressionTestMode() => string.IsNullOrEmpty(ClientCredentials.Tenant)
												  || string.IsNullOrEmpty(ClientCredentials.ClientId)
												  || string.IsNullOrEmpty(ClientCredentials.ClientSecret)
												  || string.IsNullOrEmpty(ClientCredentials.OneComputeApiId)
												  || string.IsNullOrEmpty(ClientCredentials.OneComputeBaseUrl);

		/// <summary>
		/// Makes up to five attempts, with delays of 1 to 4 seconds before retries 1 to 4. The
		/// confidential application is built on first use and kept. A null result throws
		/// AuthenticationException, which is retried like any other error, and after the last
		/// attempt the final exception is wrapped in an AggregateException.
		/// </summary>
		public async Task<string> GetClientCredentialsTokenAsync()
		{
			if (Log.IsDebugEnabled) Log.Debug("Starting: GetClientCredentialsTokenAsync");
			Exception caughtException = null;

			const int getAccessTokenMaxRetries = 5;
			for (int attempted = 0; attempted < getAccessTokenMaxRetries; attempted++)
			{
				try
				{
					if (attempted > 0)
					{
						if (Log.IsDebugEnabled)
						{
							Log.Debug($"Getting client credentials access token. Retry #{attempted}");
						}
						await Task.Delay(TimeSpan.FromSeconds(attempted));
					}

				    confidentialClientAuthenticator ??= await CreateConfidentialClientAuthenticatorAsync();
				    var scopes = new[] { ClientCredentials.OneComputeApiId };
				    var accessToken = (await confidentialClientAuthenticator.AcquireTokenForClient(scopes).ExecuteAsync() ?? 
                        throw new AuthenticationException("Unable to obtain authentication token using client credentials (using client ID '" + ClientCredentials.ClientId + "')")).AccessToken;
				    if (Log.IsDebugEnabled)
				    {
				        // Only the first 10 characters of the token are logged.
				        Log.Debug($"Client credentials access token received: {accessToken.Substring(0, 10)}..., valid to: {MELVENIX.Sesam.Wind.Helpers.Web.Cloud.ValidToDateFromToken(accessToken)} (UTC)");
				    }
				    return accessToken;
				}
				catch (Exception ex)
				{
					if (Log.IsDebugEnabled) Log.Debug("Could not obtain authentication token using client credentials. ", ex);
					caughtException = ex;
				}
			}

			throw new AggregateException(caughtException);
		}

		/// <summary>
		/// Builds the confidential client with its secret and authority, then attaches a persistent
		/// token cache file to its app token cache so tokens can be reused across runs.
		/// </summary>
		private async Task<IConfidentialClientApplication> CreateConfidentialClientAuthenticatorAsync()
		{
			IConfidentialClientApplication confidentialClientAuthenticator = ConfidentialClientApplicationBuilder.Create(ClientCredentials.ClientId)
				.WithClientSecret(ClientCredentials.ClientSecret)
				.WithAuthority(new Uri(ClientCredentials.Tenant), validateAuthority: true)
				.Build();
			var localTokenCacheAppPath = ConstructLocalTokenCacheAppPath();
			var storageProperties = new StorageCreationPropertiesBuilder("clientcred.msalcache.bin", localTokenCacheAppPath).Build();
			var msalCacheHelper = await MsalCacheHelper.CreateAsync(storageProperties);
			msalCacheHelper.RegisterCache(confidentialClientAuthenticator.AppTokenCache);
			return confidentialClientAuthenticator;
		}

		/// <summary>
		/// Cache folder under the local application data folder, with a separate folder per
		/// executing-assembly version, so each version keeps its own cache.
		/// </summary>
		private static string ConstructLocalTokenCacheAppPath()
		{
			var applicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			string versionFromAssembly = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			return Path.Combine(
				applicationDataFolder,
				"MELVENIX_AS",
				"SWiM",
				$"{versionFromAssembly}");
		}

		/// <summary>
		/// Creates the interactive authenticator once from the environment settings. Errors,
		/// including a missing environment, are logged and reported but not thrown, and the
		/// authenticator is set back to null so that a later call tries again.
		/// </summary>
		private void EnsureOneComputePlatformClientAuthenticator()
		{
			try
			{
				var cloud = CurrentCloudComputeEnvironment;
				if (cloud == null) throw new ApplicationException("Cloud compute environment is not configured properly");

				if (ocpClientAuthenticator == null)
				{
					ocpClientAuthenticator = new OneComputePlatformClientAuthenticatorNativeAutoRefresh(
							cloud.ServiceBaseUrl, cloud.ApiId, cloud.AuthenticationClientId)
						{ ClientAuthenticationRedirectUri = cloud.AuthenticationReplyUrl };

					if (DeveloperModeEnabled)
					{
						OnLogStatusUpdated("DEV DEBUG: OC Platform client authenticator created (should happen only once)");
					}
				}
			}
			catch (Exception ex)
			{
				string message = $"Error during authentication to '{CurrentCloudComputeEnvironment}' and '{CurrentCloudComputeEnvironment.ServiceBaseUrl}'. Exception: {Log.Debug(ex)}";
				Log.Error(message);
				OnLogStatusUpdated(message);
				ocpClientAuthenticator = null;// Allow new attempt to authenticate through client
			}
		}

		/// <summary>
		/// Clears the authenticator and the client, so the next AuthenticateForCloudComputeAsync
		/// builds both again. Listeners are notified with an empty user name.
		/// </summary>
		public void LogOut()
		{
			ocpClientAuthenticator = null;
			OnAuthenticationStateChanged(string.Empty, false);
			client = null;
		}

        /// <summary>
        /// Credentials for regression test mode; they can only be set during initialization.
        /// </summary>
        public (string Tenant, string ClientId, string ClientSecret, string OneComputeApiId, string OneComputeBaseUrl, string AzureBatchPoolId) ClientCredentials { get; init; }

		private void OnAuthenticationStateChanged(string userName, bool loggedIn)
		{
			AuthenticationStateChanged?.Invoke(this, new(userName, loggedIn));
			if (Log.IsInfoEnabled) Log.Info($"Authentication state changed for user '{userName}', logged in: {loggedIn}");
		}

		/// <summary>
		/// Clears the cached result, so the next finished work unit compares versions again.
		/// </summary>
		public void InitializeCloudVersionChecking()
		{
			VersionMismatchWarning = null;
			VersionsHaveBeenChecked = false;
		}

		private string VersionMismatchWarning { get; set; }
		private bool VersionsHaveBeenChecked { get; set; }

		/// <summary>
		/// Compares the local version with the cloud version recorded in the applications XML of
		/// the job's client working directory, at most once per check cycle. A stored warning makes
		/// every later call return true without reading again. Development builds and a missing
		/// cloud version count as no mismatch.
		/// </summary>
		private bool IsCloudVersionMismatch(WindAnalysisJob job)
		{
			if (!string.IsNullOrEmpty(VersionMismatchWarning))
			{
				return true;
			}
			if (VersionsHaveBeenChecked || string.IsNullOrEmpty(job.ExecutableContext.ClientWorkingDirectory))
			{
				return false;
			}
			if (BackwardCompatibility.IsDevelopmentBuild)
			{
				VersionsHaveBeenChecked = true;
				return false;
			}
			var version = BackwardCompatibility.CurrentVersion;
			var cloudVersion = XmlUtil.GetCloudVersionFromApplicationsXml(job.ExecutableContext.ClientWorkingDirectory);
			VersionsHaveBeenChecked = true;
			if (cloudVersion == null)
			{
				return false;
			}
			if (version == cloudVersion)
			{
				VersionMismatchWarning = null;
				return false;
			}
			if (version < cloudVersion)
			{
				VersionMismatchWarning = $"Warning: local version ({version}) is older than that in cloud ({cloudVersion}).";
				return true;
			}
			if (version > cloudVersion)
			{
				VersionMismatchWarning = $"Warning: local version ({version}) is newer than that in cloud ({cloudVersion}).";
				return true;
			}
			return false;
		}

		/// <summary>
		/// The container is fetched only while userContainer is null.
		/// </summary>
		private async Task EnsureUserContainerAsync()
		{
			if (userContainer == null)
			{
				await InitializeUserContainerAsync();
			}
		}

		/// <summary>
		/// Does not authenticate, so the client must already exist.
		/// </summary>
		public async Task<IEnumerable<WorkItemProperties>> GetWorkItemPropertiesAsync(string jobId)
		{
			return await client.GetWorkItemPropertiesAsync(jobId);
		}

		// Retry may be needed for example right after a job has completed. Then blob storage may not yet be available.
		private async Task<Uri> GetContainerUriForDownloadAsync(string jobId, string workItemId, int maxAttemptCount = 10)
		{
			// Same retry pattern as GetContainerUriAsync, but with non-blocking delays; a null URI
			// moves to the next attempt, and authorization-type exceptions are rethrown at once.
			Exception lastException = null;

			for (int attempted = 0; attempted < maxAttemptCount; attempted++)
			{
				try
				{
					if (attempted > 0)
					{
						if (Log.IsDebugEnabled) Log.Debug($"Getting URI for user container. Retry #{attempted}");
						await Task.Delay(TimeSpan.FromSeconds(attempted));
					}

					var containerUri = await client.GetWorkItemStorageContainerUriAsync(jobId, workItemId, userContainer);
					if (containerUri == null) continue;
					return containerUri;
				}
				catch (Exception ex)
				{
					if (Log.IsDebugEnabled) Log.Debug(ex);
					if (ex is UnauthorizedAccessException or ForbiddenException or global::System.AccessViolationException or PaymentRequiredException)
					{
						throw;
					}

					lastException = ex;
				}
			}

			throw new AggregateException(lastException ?? throw new NullReferenceException());
		}

		/// <summary>
		/// Helper bound to the user container's URI; authentication must happen before this is
		/// called.
		/// </summary>
		private async Task<BlobContainerHelper> GetContainerHelperAsync()
		{
			await EnsureUserContainerAsync();
			var containerUri = await GetContainerUriAsync();
			var blobContainerHelper = new BlobContainerHelper(null, containerUri);
			return blobContainerHelper;
		}

		/// <summary>
		/// Downloads one blob directory into a local folder and reports any failures. Local
		/// callbacks count transferred files for progressCallback and record failed or skipped
		/// files. Afterwards each recorded failure is logged and appended to an error file in the
		/// target directory. If the transfer returned no result, or any result that is not
		/// completed, the combination's status lists the failures and its state is set to Error.
		/// </summary>
		private async Task DownloadFilesForCombinationAndRetryInCaseOfFailureAsync(
			string containerUri,
			string blobDirectoryRef,
			string targetDirectory, SesamWindExtensionSetUpWaveWindCombination combination, Action<long> progressCallback, Func<string, bool> includeFilter = null)
		{
			long numberOfFilesTransferred = 0;
			var filesNotCorrectlyDownloaded = new ConcurrentBag<(string localFileName, string combinationId)>();
            IEnumerable<FileTransferResult> downloadResults = null;
			void OnFileTransferred(object o, DataTransferEventArgs e)
			{
				// Interlocked keeps the count correct when transfer events arrive on several
				// threads; the callback receives the running count 1, 2, 3 and so on.
				progressCallback?.Invoke(Interlocked.Increment(ref numberOfFilesTransferred));

				var fileLocal = GetLocalDestinationPath(e);
				if (Log.IsDebugEnabled) Log.Debug($"'{fileLocal}' downloaded.");
			}
			void OnFileFailed(object o, DataTransferEventArgs e)
			{
				var fileLocal = GetLocalDestinationPath(e);
				var msg = "Download failed for one or more files (see log for details)";
				RecordFailedFile(fileLocal, msg);
			}
			// Skipped files are recorded in the same way as failed ones.
			void OnFileSkipped(object o, DataTransferEventArgs e)
			{
				var fileLocal = GetLocalDestinationPath(e);
				var msg = "Download skipped for: " + System.IO.Path.GetFileName(fileLocal);
				RecordFailedFile(fileLocal, msg);
			}

			void RecordFailedFile(string localFileName, string message)
			{
				if (combination != null) combination.JobStatus = message;
				Log.Error(message + " File: " + localFileName);
				(string localFileName, string combinationId) entry = new(localFileName, combination?.UniqueId ?? String.Empty);
				filesNotCorrectlyDownloaded.Add(entry);
				listOfFilesThatWereNotCorrectlyDownloaded.Add(entry);
			}

			if (Log.IsDebugEnabled) Log.Debug($"Downloading files from [{blobDirectoryRef}] to [{targetDirectory}]");

			// Failures of this download are collected in a local bag, and are also added to the
			// shared field tagged with the combination id, which OnWorkItemCompletedAsync reads.
			try
			{
				// Without an explicit filter, FileShallBeDownloaded decides which files are taken,
				// so the extension rules in DownloadFilesInParallelAsync are not reached from
				// here.
				downloadResults = await DownloadFilesInParallelAsync(
					containerUri: containerUri, blobDirectory: blobDirectoryRef, targetDirectory: targetDirectory,
					includeLogFile: false,
					fileTransferCallback: OnFileTransferred, fileFailedCallback: OnFileFailed,
					fileSkippedCallback: OnFileSkipped,
					includeFilter: includeFilter ?? FileShallBeDownloaded);
			}
			catch (Exception ex)
			{
				// downloadResults stays null after an exception, and the check below treats that
				// as a failed download.
				Log.Error($"Exception in [await {nameof(DownloadFilesInParallelAsync)}]. DLC: {combination?.UniqueId} | ", ex);
			}
			
			foreach (var needingHandling in filesNotCorrectlyDownloaded)
			{
				var localFileName = needingHandling.localFileName;
				var combinationId = needingHandling.combinationId;
				var errorText = $"The file '{localFileName}' from combination '{combinationId}' was not correctly downloaded.";
				Log.Error(errorText);
				WriteErrorLogFileToDisk(targetDirectory, errorText);
			}
			// The block below runs when the transfer returned no results or any result that is not
			// completed.
			if (downloadResults == null || downloadResults.Any(dr => dr.TransferStatus != WorkStatus.Completed))
			{
				// Null when there were no results, so the message then starts with an empty count.
				var fileTransferStatus = downloadResults?.Count(dr => dr.TransferStatus != WorkStatus.Completed);
				var failedDownloadText = $"{fileTransferStatus} file(s) were not downloaded correctly";
				Log.Error(failedDownloadText);
				foreach (var notDownloadedCorrectly in (downloadResults ?? Enumerable.Empty<FileTransferResult>()).Where(dr => dr.TransferStatus != WorkStatus.Completed))
				{
					Log.Error($"Not downloaded correctly: [{notDownloadedCorrectly.SourceFile}]. Transfer status: {notDownloadedCorrectly.TransferStatus}. Message: {notDownloadedCorrectly.Message}");
				}

				foreach (var needingHandling in filesNotCorrectlyDownloaded)
				{
					var localFileName = needingHandling.localFileName;
					try
					{
						// Appends each failed file's name in brackets, e.g. "2 file(s) were not
						// downloaded correctly [a.lis] [b.mlg]".
						failedDownloadText = failedDownloadText + " [" + Path.GetFileName(localFileName) + "]";
					}
					catch (Exception)
					{
						failedDownloadText = failedDownloadText + " [N/A]";
					}
				}
				if (combination != null)
				{
					combination.JobStatus = failedDownloadText;
					combination.AnalysisState = AnalysisState.Error;
				}
				else
				{
					Log.Error("Combination is null and status cannot be set.");
				}
			}
		}

		/// <summary>
		/// Appends one line of the form "HH:MM:SS:ms | text" to ErrorsDuringDownloadOfFilesLog.txt
		/// in the target directory. A failure to write is logged and swallowed.
		/// </summary>
		private static void WriteErrorLogFileToDisk(string targetDirectory, string errorText)
		{
			try
			{
				var errorFileName = Path.Combine(targetDirectory, "ErrorsDuringDownloadOfFilesLog.txt");
				var lines = new List<string>
				{
					$"{DateTime.Now.Hour:00}:{DateTime.Now.Minute:00}:{DateTime.Now.Second:00}:{DateTime.Now.Millisecond} | {errorText}"
				};
				File.AppendAllLines(errorFileName, lines);
			}
			catch (Exception exception)
			{
				Log.Error("WriteErrorLogFileToDisk ", exception);
			}
		}

		/// <summary>
		/// Destination of a transfer event as a local path, converted to a long path when FileUtils
		/// finds that one is needed.
		/// </summary>
		internal static string GetLocalDestinationPath(DataTransferEventArgs e)
		{
			return FileUtils.GetLongPathIfNeeded((string)e.Destination, false);
		}

		/// <summary>
		/// Prepares the filters used by FileShallBeDownloaded and replaces any earlier settings.
		/// For each key, lines starting with folderKeyword become folder names with the keyword
		/// removed and trimmed, and all other lines become regular expressions. Example: keyword
		/// "FOLDER:" and line "FOLDER: Results" give folder "Results". Exclusion entries are
		/// lowercased per key.
		/// </summary>
		public void SetDownloadFilters(Dictionary<string, List<string>> filePatternsInput, Dictionary<string, List<string>> excludeFilesInput, string folderKeyword)
		{
			filePatterns = new Dictionary<string, List<Regex>>();
			folderNames = new Dictionary<string, List<string>>();
			foreach (var filePatternInput in filePatternsInput)
			{
				var patterns = new List<Regex>();
				var folders = new List<string>();
				foreach (var inputLine in filePatternInput.Value)
				{
					if (!string.IsNullOrEmpty(folderKeyword) && inputLine.StartsWith(folderKeyword))
					{
						folders.Add(inputLine.Replace(folderKeyword, string.Empty).Trim());
					}
					else
					{
						patterns.Add(ExecutionFileHelper.ConvertFilePatternToRegex(inputLine));
					}
				}
				filePatterns.Add(filePatternInput.Key, patterns);
				folderNames.Add(filePatternInput.Key, folders);
			}
			excludeFiles = new Dictionary<string, List<string>>();

			if (excludeFilesInput != null)
			{
				foreach (var excludeFilesEntry in excludeFilesInput)
				{
					var files = new List<string>();
					foreach (var inputLine in excludeFilesEntry.Value)
					{
						files.Add(inputLine.ToLower());
					}
					excludeFiles.Add(excludeFilesEntry.Key, files);
				}
			}
		}

		/// <summary>
		/// Decides whether to download one local path. A path whose direct parent folder matches
		/// any configured folder is accepted at once. Otherwise the file name must match some key's
		/// patterns without being excluded by that key's list. Before SetDownloadFilters runs, the
		/// null checks answer false.
		/// </summary>
		public bool FileShallBeDownloaded(string path)
		{
			var segments = path.Split('\\');
			if (folderNames != null && segments.Length > 1)
			{
				foreach (var folders in folderNames.Values)
				{
					foreach (var folder in folders)
					{
						// segments[^2] is the parent folder: for "a\Results\x.txt" it is
						// "Results". Only '\' is used to split, so a '/'-separated path yields one
						// segment and skips this check.
						if (segments[^2] == folder)
						{
							return true;
						}
					}
				}
			}


			if (filePatterns == null)
			{
				Log.Error("_filePatterns is null");
				return false;
			}
			if (excludeFiles == null)
			{
				Log.Error("_excludeFiles is null");
				return false;
			}

			var fileName = Path.GetFileName(path);
			foreach (var key in filePatterns.Keys)
			{
				excludeFiles.TryGetValue(key, out var excludeFileTexts);
				var matches = ExecutionFileHelper.FileMatchesPattern(fileName, filePatterns[key], excludeFileTexts);
				if (matches)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs one blob-directory download. For each event, the caller's callback runs before the
		/// class's logging callback. includeFilter decides which files transfer when it is given;
		/// otherwise the extension rules below decide. Any exception is logged and null is
		/// returned.
		/// </summary>
		private async Task<IEnumerable<FileTransferResult>> DownloadFilesInParallelAsync(
			string containerUri,
			string blobDirectory,
			string targetDirectory,
			bool includeLogFile,
			EventHandler<DataTransferEventArgs> fileTransferCallback = null,
			EventHandler<DataTransferEventArgs> fileFailedCallback = null,
			EventHandler<DataTransferEventArgs> fileSkippedCallback = null,
			Func<string, bool> includeFilter = null
		)
		{
			try
			{
				var fileTransferService = new BlobStorageFileTransferService();

				fileTransferService.FileTransferred += (source, e) =>
				{
					fileTransferCallback?.Invoke(source, e);
					FileTransferredCallback(source, e);
				};
				fileTransferService.FileFailed += (source, e) =>
				{
					fileFailedCallback?.Invoke(source, e);
					FileFailedCallback(source, e);
				};
				fileTransferService.FileSkipped += (source, e) =>
				{
					fileSkippedCallback?.Invoke(source, e);
					FileSkippedCallback(source, e);
				};
				fileTransferService.ShouldTransfer += (source, target) =>
				{
					var targetPath = target as string;
					if (targetPath == null) return false;

					//Allow override, e.g. to use this in SWiM's UI
					if (includeFilter != null)
					{
						// The filter receives the local target path, not the blob name.
						var download = includeFilter(targetPath);
						if (Log.IsDebugEnabled) Log.Debug($"Download {targetPath}? == {download}");
						return download;
					}

					// Default rules accept .LIS, .MLG, selected .SIN files, ApplicationsUsed.xml,
					// .DAT, .SES, .ZIP and .CSV files, and oc_output.txt when log files are
					// requested; everything else is rejected.
					var fileName = Path.GetFileName(targetPath);
					var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(targetPath).ToUpper();
					var extension = Path.GetExtension(targetPath);
					if (extension.Is(".LIS")) return true;
					if (extension.Is(".MLG")) return true;
					// Only .SIN files whose upper-cased name ends in F1 or F21 are taken; other
					// .SIN files are not downloaded.
					if (extension.Is(".SIN"))
					{
						if (fileNameWithoutExtension.EndsWith("F1") ||
							fileNameWithoutExtension.EndsWith("F21"))
						{//Download both SIN result files as the new SIN file may be scaled by Hydro calc
							return true;
						}
					}
					if (fileName.Is("ApplicationsUsed.xml")) return true;
					// The oc_output.txt log is taken only when includeLogFile is true.
					if (includeLogFile)
					{
						if (extension.Is(".txt")
							&& fileNameWithoutExtension.Is("oc_output"))
						{
							return true;
						}
					}
					if (extension.Is(".DAT") || extension.Is(".SES"))
					{
						return true;
					}
					if (extension.Is(".ZIP"))
					{
						return true;
					}
					if (extension.Is(".CSV"))
					{
						return true;
					}
					return false;
				};

				// Converted before the checks and before the specification is built, so both use
				// the long form.
				targetDirectory = FileUtils.GetLongPathIfNeeded(targetDirectory, true);

				// These checks only log; the download goes ahead regardless.
				if (string.IsNullOrEmpty( containerUri))
				{
					Log.Error("containerUri is null or empty");
				}
				if( string.IsNullOrEmpty(blobDirectory))
				{
					Log.Error("blobDirectory is null or empty");
				}
				if (string.IsNullOrEmpty(targetDirectory))
				{
					Log.Error("targetDirectory is null or empty");
				}
				var downloadSpecification = new FileTransferSpecification()
				{
					SourceSpecification = new BlobDirectorySpecification() { ContainerUrl = containerUri, Directory = blobDirectory },
					DestinationSpecification = new FileSystemDirectorySpecification() { Directory = targetDirectory }
				};
				if (Log.IsInfoEnabled) Log.Info("Sending download spec.: " + downloadSpecification);
				var result = await fileTransferService.DownloadFilesAsync(new[] { downloadSpecification });
				return result;
			}
			catch (Exception ex)
			{
				Log.Error("Download of file failed with exception in DownloadFilesInParallelAsync: ", ex);
				return null;
			}
		}

		/// <summary>
		/// Debug logging only; nothing is recorded for the caller.
		/// </summary>
		private static void FileTransferredCallback(object sender, DataTransferEventArgs e)
		{
			var uriAbsolutePath = GetUriAbsolutePath(e);
			if (Log.IsDebugEnabled) Log.Debug($"File transferred: {uriAbsolutePath} to {e.Destination}");
		}
		/// <summary>
		/// Logs every skipped file as an error, in addition to any skip callback the caller
		/// supplied.
		/// </summary>
		private static void FileSkippedCallback(object sender, DataTransferEventArgs e)
		{
			Log.Error($"File not transferred: {e.Destination}");
		}

		private static void FileFailedCallback(object sender, DataTransferEventArgs e)
		{
			var uriAbsolutePath = GetUriAbsolutePath(e);
			Log.Warn($"File transfer failed: Source: {uriAbsolutePath}. Destination: {e.Destination}");
		}
    }
}
