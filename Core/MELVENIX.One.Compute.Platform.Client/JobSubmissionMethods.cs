namespace MELVENIX.One.Compute.Platform.Client
{
    /// <summary>
    /// Different methods to submit a job to OneCompute service 
    /// </summary>
    public enum JobSubmissionMethods
    {
        /// <summary>
        /// Embed the job data in json format into the json body of the submit request. 
        /// </summary>
        /// <remarks>A fully formatted job object is very large. This method is not recommended unless your job is very small. </remarks>
        EmbedJobInSubmitRequest,

        /// <summary>
        /// Upload the job data to cloud blob storage and send a request with the blob storage 
        /// reference to OneCompute service so that OneCompute node can download it from blob storage as needed.
        /// </summary>
        /// <remarks>This method is highly recommended as it reduces the size of each submission dramatically.</remarks>
        SubmitJobByReference,

        /// <summary>
        /// Hand the job to the service's submission queue (the whole job in the request, as EmbedJobInSubmitRequest).
        /// </summary>
        Queue
    }
}
