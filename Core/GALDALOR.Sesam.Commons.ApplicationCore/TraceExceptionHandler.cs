namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// An <see cref="IExceptionHandler"/> implementation for Trace.
/// </summary>
public class TraceExceptionHandler : IExceptionHandler, ILocalizable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TraceExceptionHandler"/> class.
    /// </summary>
    /// <param name="localizationService">The localization service.</param>
    public TraceExceptionHandler(ILocalizationService localizationService)
    {
        LocalizationService = localizationService;
    }

    /// <summary>
    /// Enum member names are used as localization keys through ToString, so renaming a member
    /// changes the looked-up resource key.
    /// </summary>
    private enum LocalizationKeys
    {
        DirectoryNotFoundFormatString,
        ExceptionFormatString,
        FileNotFoundFormatString
    }

    /// <summary>
    /// Gets the localization service.
    /// </summary>
    /// <value>The localization service.</value>
    public ILocalizationService LocalizationService { get; private set; }

    /// <summary>
    /// Handles any type of <see cref="Exception"/> thrown by an <see cref="Action" />. Relevant file related exceptions are not chained. If an <see cref="Exception"/> does occur it will be chained.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="action">The action to invoke.</param>
    /// <returns><c>true</c> if the action was invoked successfully.</returns>
    public bool HandleFileException(string fileName, Action action)
    {
        // Returns false for every non-fatal failure after tracing it; fatal exceptions are
        // rethrown with their stack intact.
        try
        {
            action();
            return true;
        }
        catch (FileNotFoundException)
        {
            this.TraceLocalizedLine(LocalizationKeys.FileNotFoundFormatString, fileName);
        }
        catch (DirectoryNotFoundException)
        {
            // Only the directory part is reported, since that is what is missing; for
            // "C:\\data\\model.txt" this is "C:\\data".
            var directoryName = Path.GetDirectoryName(fileName);
            this.TraceLocalizedLine(LocalizationKeys.DirectoryNotFoundFormatString, directoryName);
        }
        catch (Exception exception)
        {
            if (exception.IsFatal())
            {
                throw;
            }

            this.TraceLocalizedLine(LocalizationKeys.ExceptionFormatString, exception.Message);
            // The outer message was already traced by the localized line, so the loop starts at
            // the first inner exception and indents each with two spaces.
            exception = exception.InnerException;
            while (exception != null)
            {
                this.TraceLine("  " + exception.Message);
                exception = exception.InnerException;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles any <see cref="Exception"/> thrown by an <see cref="Action"/>. If an <see cref="Exception"/> does occur it will be chained.
    /// </summary>
    /// <param name="action">The action to invoke.</param>
    /// <returns><c>true</c> if the action was invoked successfully.</returns>
    public bool HandleException(Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception exception)
        {
            if (exception.IsFatal())
            {
                throw;
            }

            // Unlike the file variant, inner exception messages are not traced here.
            this.TraceLocalizedLine(LocalizationKeys.ExceptionFormatString, exception.Message);
        }

        return false;
    }
}
