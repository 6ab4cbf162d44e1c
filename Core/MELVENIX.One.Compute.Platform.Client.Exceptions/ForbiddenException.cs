namespace MELVENIX.One.Compute.Platform.Client.Exceptions
{
    using System;
    using System.Net;
    using MELVENIX.One.Compute.Core.PlatformClient.ApiErrors;

    /// <summary>
    /// Exception type that is thrown by calls to the OneCompute Platform web API when a "Forbidden" status is returned
    /// from the web API.
    /// </summary>
    public class ForbiddenException : ApiException<ForbiddenErrorInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForbiddenException"/> class.
        /// </summary>
        /// <param name="innerException">
        /// The inner exception, i.e. the exception that triggered this exception to be thrown; <see langword="null"/> when 
        /// this exception was not triggered by any other exception.
        /// </param>
        public ForbiddenException(ForbiddenErrorInfo errorInfo, Exception innerException = null)
            : base(errorInfo, HttpStatusCode.Forbidden, innerException)
        {
        }
    }
}
