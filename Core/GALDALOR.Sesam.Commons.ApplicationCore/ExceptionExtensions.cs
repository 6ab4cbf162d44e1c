namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Provides extension methods for the <see cref="Exception"/> class.
/// </summary>
public static class ExceptionExtensions
{
    /// <summary>
    /// Indicates whether an <see cref="Exception"/> is considered fatal.
    /// </summary>
    /// <param name="exception">The <see cref="Exception"/>.</param>
    /// <returns><c>true</c> if the <see cref="Exception"/> is considered fatal, otherwise <c>false</c>.</returns>
    public static bool IsFatal(this Exception exception)
    {
        // SecurityException is treated as fatal alongside the runtime failures, so the handlers in
        // this library rethrow it rather than trace and swallow it.
        return exception is StackOverflowException
               || exception is OutOfMemoryException
               || exception is ThreadAbortException
               || exception is System.Security.SecurityException;
    }

    /// <summary>
    /// Flattens an <see cref="Exception"/> with its <see cref="Exception.InnerException"/>.
    /// </summary>
    /// <param name="exception">The <see cref="Exception"/>.</param>
    /// <param name="includeOriginalException"><c>true</c> to include the original <see cref="Exception"/> in the <see cref="IEnumerable{Exception}"/>.</param>
    /// <returns>All exceptions regardless of depth.</returns>
    public static IEnumerable<Exception> Flatten(this Exception exception, bool includeOriginalException = true)
    {
        var exceptionList = new List<Exception>();
        // With includeOriginalException false the outermost exception is skipped only when it has
        // an inner one; a lone exception is still returned, so the result is never empty for a
        // non-null input.
        if (exception.InnerException != null && !includeOriginalException)
        {
            exception = exception.InnerException;
        }

        // Walks InnerException only; inner exceptions held by an AggregateException's collection
        // are not visited.
        while (exception != null)
        {
            exceptionList.Add(exception);
            exception = exception.InnerException;
        }

        return exceptionList;
    }
}
