namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// <see cref="IExceptionHandler"/> extension methods.
/// </summary>
public static class ExceptionHandlerExtensions
{
    /// <summary>
    /// Handles any <see cref="Exception"/> thrown by an <see cref="Action"/>. If an <see cref="Exception"/> does occur it will be chained.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="action">The action to invoke.</param>
    /// <returns><c>true</c> if the action was invoked successfully.</returns>
    public static bool Handle(this IExceptionHandler handler, Action action)
    {
        // A null handler is allowed: the action then runs unguarded, any exception reaches the
        // caller, and true is returned only if it did not throw.
        if (handler != null)
        {
            return handler.HandleException(action);
        }

        action();
        return true;
    }

    /// <summary>
    /// Handles file related exceptions thrown by an <see cref="Action"/>. Relevant file related exceptions are not chained. If an <see cref="Exception"/> does occur it will be chained.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="fileName">The name of the file that was being manipulated.</param>
    /// <param name="action">The action to invoke.</param>
    /// <returns><c>true</c> if the action was invoked successfully.</returns>
    public static bool Handle(this IExceptionHandler handler, string fileName, Action action)
    {
        // As above, without a handler the file name is ignored and exceptions are not caught.
        if (handler != null)
        {
            return handler.HandleFileException(fileName, action);
        }

        action();
        return true;
    }
}
