namespace MELVENIX.One.Compute.Platform.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using Azure.Storage.Blobs;
    using MELVENIX.One.Compute.Core.FlowModel;
    using MELVENIX.One.Compute.Core.JobProperties;
    using MELVENIX.One.Compute.Core.PlatformClient;
    using MELVENIX.One.Compute.Core.PlatformClient.ApiErrors;
    using MELVENIX.One.Compute.Core.Scheduling;
    using MELVENIX.One.Compute.Core.SignalR;
    using MELVENIX.One.Compute.Core.UserData;
    using MELVENIX.One.Compute.Core.Utilities;
    using MELVENIX.One.Compute.Platform.Client.Exceptions;
    using MELVENIX.One.Compute.RestClient;
    using MELVENIX.One.Compute.StorageLibrary.Azure.WorkerStorage;
    using Newtonsoft.Json;

    /// <summary>
    /// To create an instance of a <see cref="IOneComputePlatformClient"/> user must call one of the constructors of <see cref="OneComputePlatformClient"/>, else it will not work.
    /// </summary>
    public partial class OneComputePlatformClient : RestClientBase, IOneComputePlatformClient
    {
        /// <summary>
        /// OneComputeWebApiBaseAddressMustBeGivenErrorMessage
        /// </summary>
        public const string OneComputeWebApiBaseAddressMustBeGivenErrorMessage = "A OneCompute web API base address must be given";
        /// <summary>
        /// Cached after the first successful fetch and never cleared, so later changes to worker
        /// storage on the server are not seen by this instance.
        /// </summary>
        private WorkerStorageConnectionStringInfo workerStorageConnectionStringInfo = null;
        private const string ApiVersion = "v1";

        /// <summary>
        /// Only set by the authenticator constructor; it stays null when the token constructor is
        /// used.
        /// </summary>
        private readonly IOneComputePlatformClientAuthenticator authenticator;
        /// <summary>
        /// Never assigned, so UploadJobAsync serializes with null settings and relies on whatever
        /// default StreamHelper.Serialize uses for null.
        /// </summary>
        private JsonSerializerSettings jsonSerializerSettings = null;

        /// <summary>
        /// Client options
        /// </summary>
        public class ClientOptions
        {
            /// <summary>
            /// The job submission method. Choose embed the job in the request content or submit by uploading data to blob storage first. 
            /// </summary>
            public JobSubmissionMethods JobSubmissionMethod { get; set; }

            /// <summary>
            /// Gets or sets the maximum number of request retries.
            /// </summary>
            /// <value>
            /// The maximum number of request retries. Default is 40.
            /// </value>
            public int MaxNumberOfRequestRetries { get; set; } = 40;

            /// <summary>
            /// Gets or sets the initial request retry interval in seconds.
            /// </summary>
            /// <value>
            /// The initial request retry interval in seconds. Default is 5 seconds.
            /// </value>
            public int InitialRequestRetryIntervalSeconds { get; set; } = 5;
        }

        /// <summary>
        /// Gets or sets the polling interval in seconds. Default is IJobMonitor.DefaultPollingIntervalSeconds.
        /// </summary>
        /// <value>
        /// The polling interval in seconds.
        /// </value>
        public int PollingIntervalSeconds { get; set; }

        /// <summary>
        /// Client options
        /// </summary>
        public ClientOptions Options { get; set; }

        /// <summary>
        /// Constructor to use a token set as "Bearer token" in the request header.
        /// </summary>
        /// <param name="baseAddress">Web API base address on the form https://localhost:44309/api/</param>
        /// <param name="token">An optional token</param>
        /// <exception cref="ArgumentNullException"></exception>
        public OneComputePlatformClient(string baseAddress, string token = null) : base()
        {
            // Empty is rejected as well as null, though the exception type is
            // ArgumentNullException in both cases.
            if (string.IsNullOrEmpty(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress), OneComputeWebApiBaseAddressMustBeGivenErrorMessage);
            }

            // Initialize the HTTP client.
            Initialize(baseAddress);

            // Add the token to the request header if it is set.
            if (!string.IsNullOrEmpty(token))
            {
                // Set on the default headers, so the bearer token goes with every request this
                // client sends.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        /// <summary>
        /// Constructor to customize the http client by using a authenticator.
        /// </summary>
        /// <param name="authenticator">The <see cref="IOneComputePlatformClientAuthenticator"/> to use.</param>
        public OneComputePlatformClient(IOneComputePlatformClientAuthenticator authenticator) : base()
        {
            // May be null; nothing here checks it before Initialize runs.
            this.authenticator = authenticator;

            // Initialize the client is the handler provides a base address.
            Initialize();
        }

        #region IOneComputePlatformClient implementation
        /// <summary>
        /// Submit a <see cref="Job"/> to the OneCompute Platform service. The job will be routed to the service node where the <see cref="Job.ServiceName"/> service is registered.
        /// </summary>
        /// <param name="job">The job</param>
        /// <returns>The submitted job's id</returns>
        /// <exception cref="UnauthorizedAccessException">Reading the response when status code OK fails.</exception>
        /// <exception cref="InvalidOperationException">Other unexpected exceptions.</exception>
        public async Task<string> SubmitJobAsync(Job job, CancellationToken cancellationToken)
        {
            // Checked before any network call, so a null job never triggers the container lookup
            // below.
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            // Job is submitted to blob storage by the client, so no container name need to be given.
            // When OneCompute job.Container is removed; no need to fetch the storage Uri here. 
            if (String.IsNullOrEmpty(job.Properties["ContainerUri"]))
            {
                // Fills in ContainerUri only when it is missing. The first container the server
                // lists is used, and if the list is empty the property stays empty and submission
                // goes on.
                var containers = await GetContainersAsync();
                var containerName = containers.FirstOrDefault();
                if (!string.IsNullOrEmpty(containerName))
                {
                    // The container URI is written into the caller's job object, so the caller's
                    // job is changed as a side effect of submitting.
                    var storageUri = await GetContainerUriAsync(containerName);
                    job.Properties["ContainerUri"] = storageUri.ToString();
                }
            }

            HttpResponseMessage response;

            // A null Options, or any method other than SubmitJobByReference, sends the whole job
            // in the request body.
            if (Options?.JobSubmissionMethod == JobSubmissionMethods.SubmitJobByReference)
            {
                // First, request a blob storage URI from compute service 
                var storageUri = await this.GetAsync<string>($"jobs/{job.JobId}/jobstorage", cancellationToken);

                // Then, upload this job to blob storage before bring sent to compute service.
                await UploadJobAsync(job, storageUri, cancellationToken);

                // Finally, send a  request that only contain the job id and the blob storage URI.
                response = await PostAsync($"jobs/{job.JobId}/service/{job.ServiceName}", null,  cancellationToken);
            }
            else
            {
                response = await PostAsync(WebApiEndpoints.Jobs, job, cancellationToken);
            }
            // The body is read before the status is checked because the error branches parse it
            // into ApiErrorInfo objects.
            var responseMessage = await response.Content.ReadAsStringAsync();

            // Any exception thrown inside this block, including the PaymentRequired and Forbidden
            // exceptions and JSON or FormatException errors, is wrapped in
            // UnauthorizedAccessException. Only InvalidOperationException passes through
            // unchanged.
            try
            {
                // Connection authorized.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // On OK the body is a JSON string literal, so deserializing it removes the
                        // quotes and returns the bare job id.
                        return (string)JsonConvert.DeserializeObject(responseMessage);
                    case HttpStatusCode.PaymentRequired:
                        throw new PaymentRequiredException(GetApiErrorInfo<PaymentRequiredErrorInfo>(responseMessage));
                    case HttpStatusCode.Forbidden:
                        throw new ForbiddenException(GetApiErrorInfo<ForbiddenErrorInfo>(responseMessage));
                    default:
                        // Any other status leaves the try block and reaches the
                        // InvalidOperationException below.
                        break;
                }
            }
            catch (Exception exception)
            {
                if (exception is InvalidOperationException)
                {
                    throw;
                }
                throw new UnauthorizedAccessException("An error occurred with this API request. Please see the inner-exception to know the reason for the failure.", exception);
            }

            // Reached for every status other than OK, 402 and 403, including other 2xx codes.
            throw new InvalidOperationException($"Could not submit job. Status code = {response.StatusCode}");
        }

        /// <inheritdoc/>
        public async Task<IJobMonitor> SubmitJobAsync(Job job)
        {
            // This overload cannot be cancelled. Both the submission and the monitoring use
            // CancellationToken.None.
            var cancellationToken = CancellationToken.None;
            await SubmitJobAsync(job, cancellationToken);
            var monitor = GetJobMonitor();
            // Monitoring starts only after submission has returned successfully; a failed submit
            // throws before any monitor is created.
            monitor.BeginMonitorJob(job.JobId, cancellationToken);
            return monitor;
        }

        /// <inheritdoc/>
        public string SubmitJob(Job job)
        {
            // Blocks the calling thread on the async call. Exceptions come out unwrapped through
            // GetAwaiter().GetResult(), not as AggregateException.
            return SubmitJobAsync(job, CancellationToken.None).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Get a SignalR token for a workitem.
        /// </summary>
        /// <param name="jobId">Job ID for which the token is to be fetched</param>
        /// <param name="userId">User id for which the token is to be fetched</param>
        /// <returns>Task containing the SignalR token</returns>
        public async Task<string> GetSignalRWorkerTokenAsync(string jobId, string userId)
        {
            return await GetSignalRTokenAsync(jobId, userId, SignalRTokenTypes.worker);
        }

        /// <summary>
        /// Get a SignalR token for a workitem.
        /// </summary>
        /// <param name="jobId">Job ID for which the token is to be fetched</param>
        /// <param name="userId">User id for which the token is to be fetched</param>
        /// <returns>SignalR token for a workitem</returns>
        public string GetSignalRWorkerToken(string jobId, string userId)
        {
            return GetSignalRWorkerTokenAsync(jobId, userId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Get a SignalR token for an application.
        /// </summary>
        /// <param name="jobId">Job ID for which the token is to be fetched</param>
        /// <param name="userId">User id for which the token is to be fetched</param>
        /// <returns>Task containing the SignalR token</returns>
        public async Task<string> GetSignalRUserTokenAsync(string jobId, string userId)
        {
            return await GetSignalRTokenAsync(jobId, userId, SignalRTokenTypes.user);
        }

        /// <summary>
        /// Get a SignalR token for an application.
        /// </summary>
        /// <param name="jobId">Job ID for which the token is to be fetched</param>
        /// <param name="userId">User id for which the token is to be fetched</param>
        /// <returns>SignalR token for an application</returns>
        public string GetSignalRUserToken(string jobId, string userId)
        {
            return GetSignalRUserTokenAsync(jobId, userId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Cancels a job asynchronously and any work currently being executed will be cancelled as soon as possible. That is, the
        /// job status will be immediately set to <see cref="JobStatus.Cancelled"/>. However, any OneComputeNode running on behalf
        /// of the job must detect the change to "Cancelled" quickly in order to actually cease the work, which is up to the platform 
        /// implementation. This method returns immediately, not awaiting completion of the cancelling of the work.
        /// </summary>
        /// <param name="jobId">The unique identifier of the job to cancel.</param>
        /// <exception cref="InvalidOperationException">Activating the cancel job request fails.</exception>
        public async Task CancelJobAsync(string jobId)
        {
            // Any non-success status throws. A 2xx only means the cancel request was accepted, not
            // that the work has stopped.
            var response = await PostAsync($"jobs/{jobId}/cancel");
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Could not cancel job. Status code = {response.StatusCode}");
            }
        }

        /// <summary>
        /// Cancels a job and any work currently being executed will be cancelled as soon as possible. That is, the
        /// job status will be immediately set to <see cref="JobStatus.Cancelled"/>. However, any OneComputeNode running on behalf
        /// of the job must detect the change to "Cancelled" quickly in order to actually cease the work, which is up to the platform 
        /// implementation. This method returns immediately, not awaiting completion of the cancelling of the work.
        /// </summary>
        /// <param name="jobId">The unique identifier of the job to cancel.</param>
        /// <exception cref="InvalidOperationException">Activating the cancel job request fails.</exception>
        public void CancelJob(string jobId)
        {
            CancelJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes a job asynchronously. In addition to deleting the job in the OneCompute service, all data stored for this job 
        /// in a Azure table Storage data will also be deleted.
        /// </summary>
        /// <remarks>
        /// A job cannot be deleted if it has any work item in a <see cref="WorkItemStatus.Begun"/> status. When any
        /// work item is in <see cref="WorkItemStatus.Begun"/> status, call <see cref="CancelJobAsync(string)"/> and give some time for node(s) to do
        /// the cleanup of the working item after cancelling.
        /// </remarks>
        /// <param name="jobId">The unique identifier of the job to delete.</param>
        /// <exception cref="InvalidOperationException">Activating the delete job request fails.</exception>
        public async Task DeleteJobAsync(string jobId)
        {
            // The server decides whether deletion is allowed; here a refusal only shows up as a
            // non-success status and an InvalidOperationException.
            var response = await PostAsync($"jobs/{jobId}/delete");
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Could not delete job. Status code = {response.StatusCode}");
            }
        }

        /// <summary>
        /// Deletes a job. In addition to deleting the job in the OneCompute service, all data stored for this job
        /// in a Azure table Storage data will also be deleted.
        /// </summary>
        /// <remarks>
        /// A job cannot be deleted if it has any work item in a <see cref="WorkItemStatus.Begun"/> status. When any
        /// work item is in <see cref="WorkItemStatus.Begun"/> status, call <see cref="CancelJobAsync(string)"/> and give some time for node(s) to do
        /// the cleanup of the working item after cancelling.
        /// </remarks>
        /// <param name="jobId">The unique identifier of the job to delete.</param>
        /// <exception cref="InvalidOperationException">Activating the delete job request fails.</exception>
        public void DeleteJob(string jobId)
        {
            DeleteJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the id and the current status of each submitted job asynchronously.
        /// </summary>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see the information of other jobs submitted to the service.
        /// </remarks>
        /// <returns>An IEnumerable of JobInfo</returns>
        public async Task<IEnumerable<JobInfo>> GetJobsAsync()
        {
            return await this.GetAsync<JobInfo[]>("jobs");
        }

        /// <summary>
        /// Gets the id and the current status of each submitted job.
        /// </summary>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see the information of other jobs submitted to the service.
        /// </remarks>
        /// <returns>An IEnumerable of JobInfo</returns>
        public IEnumerable<JobInfo> GetJobs()
        {
            return GetJobsAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the status of the job asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get the status of.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see the information of other jobs submitted to the service.
        /// </remarks>
        /// <returns>The status of the job; null if no job with the given id exist.</returns>
        public async Task<JobInfo> GetJobStatusAsync(string jobId)
        {
            return await this.GetAsync<JobInfo>($"jobs/{jobId}");
        }

        /// <summary>
        /// Gets the status of the job.
        /// </summary>
        /// <param name="jobId">The id of the job to get the status of.</param>
        /// <returns>The status of the job; null if no job with the given id exist.</returns>
        public JobInfo GetJobStatus(string jobId)
        {
            return GetJobStatusAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the status of each work item of the given job.
        /// </summary>
        /// <param name="jobId">The id of the job to get the status of each work item of.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see the information of the work items of the given job.
        /// </remarks>
        /// <returns>An enumerable of each work item of the job; empty if there are no work item in the job.</returns>
        public async Task<IEnumerable<WorkItemInfo>> GetWorkItemInfoAsync(string jobId)
        {
            return (await this.GetAsync<WorkItemInfo[]>($"{WebApiEndpoints.Jobs}/{jobId}/workitems"));
        }

        /// <summary>
        /// Gets the status of each work item of the given job.
        /// </summary>
        /// <param name="jobId">The id of the job to get the status of each work item of.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see the information of the work items of the given job.
        /// </remarks>
        /// <returns>An enumerable of each work item of the job; empty if there are no work item in the job.</returns>
        public IEnumerable<WorkItemInfo> GetWorkItemInfo(string jobId)
        {
            return GetWorkItemInfoAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets all JobProperties in the configured table associated with the web API asynchronously.
        /// </summary>
        /// <returns>An enumerable of job properties.</returns>
        public async Task<IEnumerable<JobProperties>> GetJobPropertiesAsync()
        {
            return await this.GetAsync<JobProperties[]>($"{WebApiEndpoints.Jobs}/jobproperties");
        }

        /// <summary>
        /// Gets a subset of JobProperties in the configured table associated with the web API asynchronously. The size of the subset is set on the web api.
        /// </summary>
        /// <param name="continuationToken">Continuation token received from the last call to this API (as <see cref="JobProperties.ContinuationToken"/>). Must be
        /// <see langword="null"/> when fetching the first chunk.</param>
        /// <exception cref="InvalidOperationException">Thrown when the given continuation token is not valid. The URI associated with platform client may also be
        /// invalid which will cause this exception.</exception>
        /// <exception cref="SerializationException">Thrown when a serialization error occurred.</exception>
        /// <returns>A segment containing a subset of <see cref="JobProperties"/>. The segment also contains a next continuation token; When this is null no more segments are available.</returns>
        public async Task<JobPropertiesSegment> GetJobPropertiesInSegmentsAsync(string? continuationToken)
        {
            // The token is sent as the POST body, and null is sent as-is to ask for the first
            // segment.
            var response = await PostAsync("jobs/jobPropertiesInSegments", continuationToken);
            // Only 200 is accepted here; other 2xx codes are also treated as failures.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException("Operation failed due to an invalid continuation token or API crash.");
            }

            var jpsAsJsonData = await response.Content.ReadAsStringAsync();
            try
            {
                return JsonConvert.DeserializeObject<JobPropertiesSegment>(jpsAsJsonData);
            }
            catch (Exception)
            {
                // The original deserialization exception is dropped, not attached as an inner
                // exception.
                throw new SerializationException("Failed to deserialize response.");
            }
        }

        /// <summary>
        /// Gets all JobProperties in the configured table associated with the web API.
        /// </summary>
        /// <returns>An enumerable of job properties.</returns>
        public IEnumerable<JobProperties> GetJobProperties()
        {
            return GetJobPropertiesAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets a subset of JobProperties in the configured table associated with the web API. The size of the subset is set on the web api.
        /// </summary>
        /// <param name="continuationToken">Continuation token received from the last call to this API (as <see cref="JobProperties.ContinuationToken"/>). Must be
        /// <see langword="null"/> when fetching the first chunk.</param>
        /// <exception cref="InvalidOperationException">Thrown when the given continuation token is not valid. The URI associated with platform client may also be
        /// invalid which will cause this exception.</exception>
        /// <exception cref="SerializationException">Thrown when a serialization error occurred.</exception>
        /// <returns>A segment containing a subset of <see cref="JobProperties"/>. The segment also contains a next continuation token; When this is null no more segments are available.</returns>
        public JobPropertiesSegment GetJobPropertiesInSegments(string? continuationToken)
        {
            return GetJobPropertiesInSegmentsAsync(continuationToken).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the JobProperties in the configured table associated with the web API asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <returns>A job properties instance.</returns>
        public async Task<JobProperties?> GetJobPropertiesAsync(string jobId)
        {
            return await this.GetAsync<JobProperties>($"{WebApiEndpoints.Jobs}/{jobId}/jobproperties");
        }

        /// <summary>
        /// Gets the JobProperties in the configured table associated with the web API.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <returns>A job properties instance.</returns>
        public JobProperties? GetJobProperties(string jobId)
        {
            return GetJobPropertiesAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the WorkItemProperties for each work item of the given job asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <returns>An enumerable of work item properties.</returns>
        public async Task<IEnumerable<WorkItemProperties>> GetWorkItemPropertiesAsync(string jobId)
        {
            return await this.GetAsync<WorkItemProperties[]>($"{WebApiEndpoints.Jobs}/{jobId}/workitemproperties");
        }

        /// <summary>
        /// Gets the WorkItemProperties for each work item of the given job.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <returns>An enumerable of work item properties.</returns>
        public IEnumerable<WorkItemProperties> GetWorkItemProperties(string jobId)
        {
            return GetWorkItemPropertiesAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the WorkItemProperties for the work item of the given job asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <param name="workItemId">The id of the work item within the job to get.</param>
        /// <returns>A work item property instance.</returns>
        public async Task<WorkItemProperties> GetWorkItemPropertiesAsync(string jobId, string workItemId)
        {
            return await this.GetAsync<WorkItemProperties>($"{WebApiEndpoints.Jobs}/{jobId}/workitemproperties/{workItemId}");
        }

        /// <summary>
        /// Gets the WorkItemProperties for the work item of the given job.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <param name="workItemId">The id of the work item within the job to get.</param>
        /// <returns>A work item property instance.</returns>
        public WorkItemProperties GetWorkItemProperties(string jobId, string workItemId)
        {
            return GetWorkItemPropertiesAsync(jobId, workItemId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the WorkItemInfo for the work item of the given job asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <param name="workItemId">The id of the work item within the job to get.</param>
        /// <returns>A work item info instance.</returns>
        public async Task<WorkItemInfo> GetWorkItemInfoAsync(string jobId, string workItemId)
        {
            return await this.GetAsync<WorkItemInfo>($"{WebApiEndpoints.Jobs}/{jobId}/workitems/{workItemId}");
        }

        /// <summary>
        /// Gets the WorkItemInfo for the work item of the given job.
        /// </summary>
        /// <param name="jobId">The id of the job to get.</param>
        /// <param name="workItemId">The id of the work item within the job to get.</param>
        /// <returns>A work item info instance.</returns>
        public WorkItemInfo GetWorkItemInfo(string jobId, string workItemId)
        {
            return GetWorkItemInfoAsync(jobId, workItemId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets a list of the containers the current identity got access to. If the user has write access, the
        /// user will get the name of the container. When the user only has read access to the container, the 
        /// container name will be the name of the container + ".readonly".
        /// </summary>
        /// <returns>An enumerable of container names</returns>
        public async Task<IEnumerable<string>> GetContainersAsync()
        {
            return await this.GetAsync<string[]>("containers");
        }

        /// <summary>
        /// Gets a list of the containers the current identity got access to. If the user has write access, the
        /// user will get the name of the container. When the user only has read access to the container, the 
        /// container name will be the name of the container + ".readonly".
        /// </summary>
        /// <returns>An enumerable of container names</returns>
        public IEnumerable<string> GetContainers()
        {
            return GetContainersAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets an URI to access the given container name. The given identity must 
        /// have write permissions to the container for this call to succeed.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URI can be used to access the container; Azure storage API will be able to directly 
        /// use the returned container URI. If no container exist with the given 
        /// identity and container name <see langword="null"/> is returned.
        /// </returns>
        public async Task<Uri> GetContainerUriAsync(string containerName, int? days = null)
        {
            // Throws if the server returns a null or non-absolute string. The null return
            // described in the summary never happens here.
            return new Uri(await this.GetAsync<string>(GetContainersEndpoint(containerName, days)));
        }

        /// <summary>
        /// Gets a URI to access the given container name. The given identity must 
        /// have write permissions to the container for this call to succeed.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URI can be used to access the container; Azure storage API will be able to directly 
        /// use the returned container URI. If no container exist with the given 
        /// identity and container name <see langword="null"/> is returned.
        /// </returns>
        public Uri GetContainerUri(string containerName, int? days = null)
        {
            return GetContainerUriAsync(containerName, days).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets an read-only URI to access the given container name. The given identity 
        /// must have read or write permissions to the container for this call to succeed.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URI will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URI will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URI can be used to access the container in read-only mode; Azure storage API 
        /// will be able to directly use the returned container URI. If no container exist with the 
        /// given identity and container name <see langword="null"/> is returned.
        /// </returns>
        public async Task<Uri> GetContainerUriReadOnlyAsync(string containerName, int? days = null)
        {
            // Same conversion as the writable version: there is no null handling before the Uri
            // constructor.
            return new Uri(await this.GetAsync<string>(GetContainersEndpoint(containerName, days, true)));
        }

        /// <summary>
        /// Gets a read-only URI to access the given container name. The given identity 
        /// must have read or write permissions to the container for this call to succeed.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URI will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URI can be used to access the container in read-only mode; Azure storage API 
        /// will be able to directly use the returned container URI. If no container exist with the 
        /// given identity and container name <see langword="null"/> is returned.
        /// </returns>
        public Uri GetContainerUriReadOnly(string containerName, int? days = null)
        {
            return GetContainerUriReadOnlyAsync(containerName, days).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets URIs to access blobs in the given container.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="blobPaths">
        /// The full paths to the blobs to create URIs for (potentially including directory names).
        /// The blob paths may contain directory names but must not start with "./"
        /// </param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URIs to access the given blobs;
        /// Azure storage API will be able to directly use the returned blob URIs.
        /// </returns>
        public async Task<IEnumerable<Uri>> GetBlobUrisAsync(string containerName, IEnumerable<string> blobPaths, int? days = null)
        {
            // blobPaths is read in full here; a null sequence throws before any request is sent.
            var response = await PostAsync(GetBlobsEndpoint(containerName, days), blobPaths.ToArray());
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException($"Could not create blob URIs. Status code = {response.StatusCode}");
            }
            var content = await response.Content.ReadAsStringAsync();
            // A JSON null body gives an empty sequence. The Select runs lazily, so a malformed URI
            // only throws when the caller enumerates the result.
            return (JsonConvert.DeserializeObject<string[]>(content) ?? Array.Empty<string>()).Select((uri) => new Uri(uri));
        }

        /// <summary>
        /// Gets URIs to access blobs in the given container.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="blobPaths">
        /// The full paths to the blobs to create URIs for (potentially including directory names).
        /// The blob paths may contain directory names but must not start with "./"
        /// </param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URIs to access the given blobs;
        /// Azure storage API will be able to directly use the returned blob URIs.
        /// </returns>
        public IEnumerable<Uri> GetBlobUris(string containerName, IEnumerable<string> blobPaths, int? days = null)
        {
            return GetBlobUrisAsync(containerName, blobPaths, days).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets URIs in read-only mode to access blobs in the given container.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="blobPaths">
        /// The full paths to the blobs to create URIs for (potentially including directory names).
        /// The blob paths may contain directory names but must not start with "./"
        /// </param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URIs to access the given blobs; Azure storage API will be able to directly use the 
        /// returned blob URIs.
        /// </returns>
        public async Task<IEnumerable<Uri>> GetBlobUrisReadOnlyAsync(string containerName, IEnumerable<string> blobPaths, int? days = null)
        {
            var response = await PostAsync(GetBlobsEndpoint(containerName, days, true), blobPaths.ToArray());
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException($"Could not create blob URIs. Status code = {response.StatusCode}");
            }
            var content = await response.Content.ReadAsStringAsync();
            // Lazy like the writable version: bad URIs throw when enumerated, not when awaited.
            return (JsonConvert.DeserializeObject<string[]>(content) ?? Array.Empty<string>()).Select((uri) => new Uri(uri));
        }

        /// <summary>
        /// Gets URIs in read-only mode to access blobs in the given container.
        /// </summary>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <param name="blobPaths">
        /// The full paths to the blobs to create URIs for (potentially including directory names).
        /// The blob paths may contain directory names but must not start with "./"
        /// </param>
        /// <param name="days">
        /// Optional parameter. Indicate how many days the URIs will be valid for. If not 
        /// set will default to 14 days; a value of zero indicate that the URIs will immediately 
        /// expire.
        /// </param>
        /// <returns>
        /// The URIs to access the given blobs; Azure storage API will be able to directly use the 
        /// returned blob URIs.
        /// </returns>
        public IEnumerable<Uri> GetBlobUrisReadOnly(string containerName, IEnumerable<string> blobPaths, int? days = null)
        {
            return GetBlobUrisReadOnlyAsync(containerName, blobPaths, days).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the work item results of the job asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get result for.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see this information.
        /// </remarks>
        /// <returns>An IEnumerable of Result</returns>
        public async Task<IEnumerable<Result>> GetWorkItemResultsAsync(string jobId)
        {
            return await this.GetAsync<Result[]>($"{WebApiEndpoints.Jobs}/{jobId}/workitemresults");
        }

        /// <summary>
        /// Gets the work item results of the job.
        /// </summary>
        /// <param name="jobId">The id of the job to get result for.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see this information.
        /// </remarks>
        /// <returns>An IEnumerable of Result</returns>
        public IEnumerable<Result> GetWorkItemResults(string jobId)
        {
            return GetWorkItemResultsAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the result of a work item asynchronously.
        /// </summary>
        /// <param name="jobId">The id of the job to get the specific work item for.</param>
        /// <param name="workItemId">The id of the work item to get the result for.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see this information.
        /// </remarks>
        /// <returns>An Result</returns>
        public async Task<Result> GetWorkItemResultAsync(string jobId, string workItemId)
        {
            return await this.GetAsync<Result>($"{WebApiEndpoints.Jobs}/{jobId}/workitemresults/{workItemId}");
        }

        /// <summary>
        /// Gets the result of a work item.
        /// </summary>
        /// <param name="jobId">The id of the job to get the specific work item for.</param>
        /// <param name="workItemId">The id of the work item to get the result for.</param>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to 
        /// see this information.
        /// </remarks>
        /// <returns>An Result</returns>
        public Result GetWorkItemResult(string jobId, string workItemId)
        {
            return GetWorkItemResultAsync(jobId, workItemId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the application information associated with this service asynchronously. This can be a version number, the service name, etc.
        /// as the information is determined by the service running on the platform.
        /// </summary>
        /// <remarks>
        /// The web API is expected to handle any security requests, if required application by application.
        /// </remarks>
        /// <returns>The application info string</returns>
        public async Task<string> GetAppInfo()
        {
            return await this.GetAsync<string>("appinfo");
        }

        /// <summary>
        /// Get the simple authentication information for the identity used to connect to the OneCompute service; Typical, the name (user id) and authentication 
        /// type.
        /// </summary>
        /// <returns>The authentication info</returns>
        public async Task<string> GetAuthInfo()
        {
            return await this.GetAsync<string>($"{WebApiEndpoints.AppInfo}/auth");
        }

        /// <summary>
        /// Gets the user roles that the connected identity belongs to.
        /// </summary>
        /// <returns>The user roles, if any, the connected identity belongs to.</returns>
        public async Task<IEnumerable<string>> GetRoles()
        {
            return await this.GetAsync<string[]>($"{WebApiEndpoints.AppInfo}/auth/roles");
        }

        /// <summary>
        /// Gets the user's identity names (claim types from the authentication response) for the connected identity. 
        /// Typically user id, email, phone number, etc.
        /// </summary>
        /// <returns>User identity names.</returns>
        public async Task<IEnumerable<string>> GetIdentityNames()
        {
            return await this.GetAsync<string[]>($"{WebApiEndpoints.AppInfo}/auth/identitynames");
        }
        #endregion

        #region IJobScheduler implementation
        /// <inheritdoc/>
        public async Task<IJobMonitor> BeginMonitorJobAsync(string jobId)
        {
            var cancellationToken = CancellationToken.None;
            var monitor = GetJobMonitor();
            monitor.BeginMonitorJob(jobId, cancellationToken);
            // The method has no real asynchronous work. The await only satisfies the async
            // signature, and monitoring runs in the background after it returns.
            await Task.CompletedTask;
            return monitor;
        }

        /// <summary>
        /// Get URI to store data that will be passed to the compute node(s) during execution.
        /// </summary>
        /// <param name="jobId">Associate the uri to a specific job</param>
        /// <param name="workUnitId">The specific worker unit that the data will be passed to </param>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <returns>An URI that is used to store workitem data</returns>
        public async Task<Uri?> GetWorkItemStorageContainerUriAsync(string jobId, string workUnitId, string containerName)
        {
            var uriString = await this.GetAsync<string>($"jobs/{jobId}/{workUnitId}/{containerName}");
            // Unlike GetContainerUriAsync, an empty or null reply maps to null here instead of
            // throwing.
            return string.IsNullOrEmpty(uriString) ? null : new Uri(uriString);
        }

        /// <summary>
        /// Get URI to store data that will be passed to the compute node(s) during execution.
        /// </summary>
        /// <param name="jobId">Associate the uri to a specific job</param>
        /// <param name="workUnitId">The specific worker unit that the data will be passed to </param>
        /// <param name="containerName">The name of the container to get a URI for.</param>
        /// <returns>An URI that is used to store workitem data</returns>
        public Uri? GetWorkItemStorageContainerUri(string jobId, string workUnitId, string containerName)
        {
            return GetWorkItemStorageContainerUriAsync(jobId, workUnitId, containerName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the storage info for every work item of the job in the given container, taken
        /// straight from the server's array.
        /// </summary>
        public async Task<IEnumerable<WorkItemStorageInfo>> GetWorkItemStorageInfoAsync(string jobId, string containerName)
        {
            return await this.GetAsync< WorkItemStorageInfo[]>($"jobs/job/{jobId}/container/{containerName}");
        }

        /// <summary>
        /// Blocking wrapper around GetWorkItemStorageInfoAsync.
        /// </summary>
        public IEnumerable<WorkItemStorageInfo> GetWorkItemStorageInfo(string jobId, string containerName)
        {
            return GetWorkItemStorageInfoAsync(jobId, containerName).GetAwaiter().GetResult();
        }
        #endregion

        #region Jobs user data
        /// <summary>
        /// Gets information about all available job tables asynchronously.
        /// </summary>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to
        /// see the information of other tables.
        /// </remarks>
        /// <returns>An IEnumerable of TableInfo</returns>
        public async Task<IEnumerable<TableInfo>> GetTablesAsync()
        {
            return await this.GetAsync<TableInfo[]>("tables");
        }

        /// <summary>
        /// Gets information about all available job tables.
        /// </summary>
        /// <remarks>
        /// The web API is expected to handle any security requests; Meaning a user must have the right permissions to
        /// see the information of other tables.
        /// </remarks>
        /// <returns>An IEnumerable of TableInfo</returns>
        public IEnumerable<TableInfo> GetTables()
        {
            return GetTablesAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Requests the URI of a storage table to be used from within the call to Submit. The URI has write permissions.
        /// </summary>
        /// <param name="tableProperties">Table properties for which the URI is to be fetched</param>
        /// <returns>URI object of a storage table.</returns>
        public async Task<Uri> GetTableUriAsync(TableProperties tableProperties)
        {
            var response = await PostAsync(WebApiEndpoints.Tables, tableProperties);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException($"Could not create table URI. Status code = {response.StatusCode}");
            }
            // The body is a JSON string literal; deserializing removes the quotes before building
            // the Uri. A JSON null makes the Uri constructor throw.
            return new Uri(JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// Requests the URI of a storage table to be used from within the call to Submit. The URI has write permissions.
        /// </summary>
        /// <param name="tableProperties">Table properties for which the URI is to be fetched</param>
        /// <returns>URI object of a storage table.</returns>		
        public Uri GetTableUri(TableProperties tableProperties)
        {
            return GetTableUriAsync(tableProperties).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Request deletion of a storage table.
        /// </summary>
        /// <param name="tableName">Table name to be deleted</param>
        /// <returns>A Task object which can be used to wait for deletion to be scheduled.</returns>
        public async Task DeleteTableAsync(string tableName)
        {
            // Only the name is sent, wrapped in a TableProperties. A success status means the
            // deletion was accepted, as the summary says.
            var response = await PostAsync($"{WebApiEndpoints.Tables}/delete", new TableProperties(tableName));
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Could not delete table. Status code = {response.StatusCode}");
            }
        }

        /// <summary>
        /// Request deletion of a storage table.
        /// </summary>
        /// <param name="tableName">Table name to be deleted</param>
        public void DeleteTable(string tableName)
        {
            DeleteTableAsync(tableName).GetAwaiter().GetResult();
        }
        #endregion

        /// <summary>
        /// Gets information about worker storage, if any is configured
        /// </summary>
        /// <returns>Asynchronous task which may return worker storage connection string, or empty string if no worker storage is configured</returns>
        public async Task<string> GetWorkerStorageAsync()
        {
            // Shares the cached info with GetWorkerGlobalStorageAsync, so only the first of either
            // call reaches the server.
            return (await GetWorkerStorageConnectionStringInfoAsync()).StorageConnectionString;
        }

        /// <summary>
        /// Gets information about worker storage, if any is configured
        /// </summary>
        /// <returns>An IEnumerable of WorkerStorageConnectionStringInfo</returns>
        public string GetWorkerStorage()
        {
            return GetWorkerStorageAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets information about worker storage, if any is configured
        /// </summary>
        /// <returns>Asynchronous task which may return worker storage connection string, or empty if no worker storage is configured</returns>
        public async Task<string> GetWorkerGlobalStorageAsync()
        {
            return (await GetWorkerStorageConnectionStringInfoAsync()).GlobalStorageConnectionString;
        }

        /// <summary>
        /// Gets information about worker storage, if any is configured
        /// </summary>
        /// <returns>An IEnumerable of WorkerStorageConnectionStringInfo</returns>
        public string GetWorkerGlobalStorage()
        {
            return GetWorkerGlobalStorageAsync().GetAwaiter().GetResult();
        }

        /// <summary>
		/// Serialized the provided <see cref="Job"/> to a stream and uploads to the provided Azure storage Uri.
		/// </summary>
		/// <param name="job">The job to be serialized.</param>
		/// <param name="storageUri">The Azure storage Uri to upload to.</param>
		/// <param name="cancellationToken">A cancellation token</param>
		/// <returns>An asynchronous task</returns>
		internal async Task UploadJobAsync(Job job, string storageUri, CancellationToken cancellationToken)
        {
            // The fallbacks match the ClientOptions defaults, so a null Options behaves the same
            // as default options.
            int initialRequestRetryInterval = Options?.InitialRequestRetryIntervalSeconds ?? 5;
            int maxNumberOfRequestRetries = Options?.MaxNumberOfRequestRetries ?? 40;

            // Exponential retry starts from the initial interval. With the defaults that is 5 s,
            // then about 10 s, 20 s and so on, for up to 40 retries. The two-hour network timeout
            // allows large job uploads.
            var blobClientOptions = new BlobClientOptions()
            {
                Retry = {
                    Mode = Azure.Core.RetryMode.Exponential,
                    MaxRetries = maxNumberOfRequestRetries,
                    Delay = TimeSpan.FromSeconds(initialRequestRetryInterval),
                    NetworkTimeout = TimeSpan.FromHours(2)
                }
            };
            // The whole serialized job is held in memory before upload; the using disposes it once
            // the upload finishes.
            using var stream = new MemoryStream();
            StreamHelper.Serialize(job, stream, true, jsonSerializerSettings);
            // The stream must be rewound after writing, or the upload would start at the end and
            // send nothing.
            stream.Position = 0;
            var blobClient = new BlobClient(new Uri(storageUri), blobClientOptions);
            // Passing true for overwrite replaces any existing blob at this URI, so resubmitting
            // the same job id overwrites the earlier upload.
            await blobClient.UploadAsync(stream, true, cancellationToken);
        }

        /// <summary>
        /// Converts the given error message to an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="message">The error message to be converted.</param>
        /// <returns>
        /// The object of type <typeparamref name="T"/> from the given <paramref name="message"/>. If <paramref name="message"/> is empty or cannot be converted, the method returns <see langword="null"/>.
        /// </returns>
        private static T GetApiErrorInfo<T>(string message)
            where T : ApiErrorInfo
        {
            // Turns the null-on-failure result into a FormatException. In SubmitJobAsync that
            // exception is then wrapped in UnauthorizedAccessException.
            T apiError = ApiException<T>.GetApiErrorInfo(message);
            if (apiError == null)
            {
                throw new FormatException($"Failed to convert the message {message} to a {typeof(T)} object.");
            }

            return apiError;
        }

        /// <summary>
        /// Gets the full URI off a request to get container(s) from OneCompute service, either associated to a specific service or all containers for a given user.
        /// </summary>
        /// <param name="containerName">Name of container</param>
        /// <param name="days">Number of days the the SAS uri should remain valid</param>
        /// <param name="readOnly">Flag indicating if the SAS uri should be read only permissions or read/write permissions</param>
        /// <returns>URI string</returns>
        private static string GetContainersEndpoint(string containerName, int? days = null, bool readOnly = false)
        {
            // Path segments are added in a fixed order of container, days, then readOnly. For
            // example, ("c", 7, true) gives "containers/c/7/readOnly", and ("c", null, false)
            // gives "containers/c".
            return $"{WebApiEndpoints.Containers}/{containerName}" +
                   (days.HasValue ? $"/{days}" : string.Empty) +
                   (readOnly ? $"/readOnly" : string.Empty);
        }

        /// <summary>
        /// Gets the full URI off a request to get blob(s) from OneCompute service, either associated to a specific service or all blobs for a given user.
        /// </summary>
        /// <param name="containerName">Name of container</param>
        /// <param name="days">Number of days the the SAS uri should remain valid</param>
        /// <param name="readOnly">Flag indicating if the SAS uri should be read only permissions or read/write permissions</param>
        /// <returns>URI string</returns>
        private static string GetBlobsEndpoint(string containerName, int? days = null, bool readOnly = false)
        {
            // Same layout as the containers endpoint: ("c", 3, false) gives "blobs/c/3".
            return $"{WebApiEndpoints.Blobs}/{containerName}" +
                   (days.HasValue ? $"/{days}" : string.Empty) +
                   (readOnly ? $"/readOnly" : string.Empty);
        }

        /// <summary>
        /// Gets a job monitor that polling for the job status to be updated periodically. When the monitor finds the job having reached 
        /// <see cref="JobStatus.Completed"/>, <see cref="JobStatus.Failed"/>, or <see cref="JobStatus.Cancelled"/> the appropriate events will be fired. Polling 
        /// can be cancelled by a cancellation token.
        /// </summary>
        /// <returns>A job monitor.</returns>
        private JobMonitor GetJobMonitor()
        {
            // Each call creates a new monitor that polls through this client;
            // PollingIntervalSeconds is read at creation, so changing it later does not affect
            // running monitors.
            return new JobMonitor(PollingIntervalSeconds, this);
        }

        private async Task<string> GetSignalRTokenAsync(string jobId, string userId, SignalRTokenTypes tokenType)
        {
            var response = await PostAsync($"{WebApiEndpoints.Jobs}/{jobId}/SignalRToken/{userId}/{tokenType}");
            if (!response.IsSuccessStatusCode)
            {
                // nameof(tokenType) always inserts the literal word "tokenType", not the value
                // worker or user.
                throw new InvalidOperationException($"Could not get a {nameof(tokenType)} SignalR token. Status code = {response.StatusCode}");
            }
            // The body is a JSON string, so the surrounding quotes are stripped by hand. Escaped
            // characters inside the token are not unescaped.
            return (await response.Content.ReadAsStringAsync()).Trim(new char[] { '\"' });
        }

        private async Task<WorkerStorageConnectionStringInfo> GetWorkerStorageConnectionStringInfoAsync()
        {
            // This check and assignment are not synchronized, so concurrent first calls can each
            // make a request. The last result to arrive is the one kept.
            if (workerStorageConnectionStringInfo != null)
            {
                return workerStorageConnectionStringInfo;
            }
            workerStorageConnectionStringInfo = await this.GetAsync<WorkerStorageConnectionStringInfo>($"{WebApiEndpoints.Worker}/storage");
            return workerStorageConnectionStringInfo;
        }

        /// <summary>
        /// The "api/" relative URIs in web API service for various actions.
        /// </summary>
        private static class WebApiEndpoints
        {
            /// <summary>
            /// Relative paths joined onto the base address given at initialization, for example
            /// "jobs/{id}/workitems".
            /// </summary>
            public const string AppInfo = "appinfo";
            public const string Jobs = "jobs";
            public const string Containers = "containers";
            public const string Blobs = "blobs";
            public const string Tables = "tables";
            public const string Worker = "worker";
        }
    }
}
