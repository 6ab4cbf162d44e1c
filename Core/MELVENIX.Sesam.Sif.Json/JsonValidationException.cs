/*
 * Exception for failed JSON validation. It has a default message and an optional init-only
 * ErrorOutputFilePath string that is set through an object initializer.
 */
namespace MELVENIX.Sesam.Sif.Json;

public class JsonValidationException : Exception
{
    public string? ErrorOutputFilePath { get; init; }
    public JsonValidationException() : base("Json validation failed.")
    {
    }
    public JsonValidationException(string message) : base(message)
    {
    }
    public JsonValidationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
