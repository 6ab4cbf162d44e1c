namespace MELVENIX.One.Compute.Platform.Client.Exceptions
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using MELVENIX.One.Compute.Core.PlatformClient.ApiErrors;
    using Newtonsoft.Json;

    /// <summary>
    /// Exception thrown by calls to the OneCompute Platform web API. Exceptions extended from this class is thrown from 
    /// methods of the <see cref="OneComputePlatformClient"/> class when web API calls return any error status.
    /// </summary>
    /// <seealso cref="ForbiddenException"/>
    /// <seealso cref="PaymentRequiredException"/>
    public abstract class ApiException<T> : Exception
        where T : ApiErrorInfo
    {
        private const string DefaultMessage = "An error occurred with this Web API request.";

        /// <summary>
        /// Gets an <see cref="ApiErrorInfo"/> object filled with information about the error that occurred.
        /// </summary>
        public T ErrorInfo { get; }

        /// <summary>
        /// Gets the errror code of the error that occurred.
        /// </summary>
        public int HttpErrorCode { get; }

        /// <inheritdoc/>
        public override string Message => ErrorInfo?.Message ?? DefaultApiErrorMessage;

        /// <summary>
        /// Gets the default API error message used when the error is not specified.
        /// </summary>
        protected virtual string DefaultApiErrorMessage => DefaultMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException&lt;T&gt;"/> class with the default API error message.
        /// </summary>
        protected ApiException()
            : base(DefaultMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException{T}"/> class
        /// with a short error message and an optional inner Exception.
        /// </summary>
        /// <param name="message">The short error message. This is expected to be a JSON object that can be deserialized to an object of type <typeparamref name="T"/>.</param>
        /// <param name="innerException">
        /// The inner exception, i.e. the exception that triggered this exception to be thrown; <see langword="null"/> when 
        /// this exception was not triggered by any other exception.
        /// </param>
        protected ApiException(string message, Exception innerException = null)
            : this(GetApiErrorInfo(message), default(HttpStatusCode), innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException{T}"/> class with
        /// the specified error information, HTTP status code sent by the server, and inner Exception.
        /// </summary>
        /// <param name="apiError">An object of type <typeparamref name="T"/> that represents the error that occurred.</param>
        /// <param name="httpStatusCode">The HTTP status code received by the client from the server.</param>
        /// <param name="innerException">
        /// The inner exception, i.e. the exception that triggered this exception to be thrown; <see langword="null"/> when 
        /// this exception was not triggered by any other exception.
        /// </param>
        protected ApiException(T apiError, HttpStatusCode httpStatusCode, Exception innerException)
            : base(null, innerException)
        {
            // Message is overridden to read ErrorInfo, so the null passed to the base constructor
            // is never what callers see; with no ErrorInfo they get DefaultApiErrorMessage.
            ErrorInfo = apiError;
            // A zero status code counts as "not given", so the code falls back to the status
            // stored in ErrorInfo, and to 0 when there is none. A Forbidden exception always keeps
            // 403, whatever ErrorInfo holds.
            HttpErrorCode = httpStatusCode == default(HttpStatusCode)
                            ? ErrorInfo?.StatusCode ?? 0
                            : (int)httpStatusCode;
        }

        /// <summary>
        /// Converts the given error message to an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="message">The error message to be converted.</param>
        /// <returns>
        /// The object of type <typeparamref name="T"/> from the given <paramref name="message"/>. If <paramref name="message"/> is empty or cannot be converted, the method returns <see langword="null"/>.
        /// </returns>
        public static T GetApiErrorInfo(string message)
        {
            // Deserialization failures are swallowed and traced, so building an exception from a
            // malformed body never throws a second exception.
            try
            {
                // A null or empty message skips deserialization and falls through to the null
                // return.
                if (!string.IsNullOrEmpty(message))
                {
                    return JsonConvert.DeserializeObject<T>(message);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine($"Failed to deserialize the content: {message}.{Environment.NewLine}" +
                                $"The exception is: {Environment.NewLine} {exception}");
            }

            // Callers must handle null here. OneComputePlatformClient turns a null into a
            // FormatException rather than passing it on.
            return null;
        }
    }
}
