using System;
using System.IO;
using System.Text;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// LoggerTextWriter is a class that extends the TextWriter abstract class to write output to a logger.
/// It buffers the written characters and logs them as a complete line when a newline character is encountered.
/// </summary>
public class LoggerTextWriter : TextWriter
{
    private ILogger logger;
    private LogLevel logLevel;
    private readonly StringBuilder buffer;
    private readonly char newLine;

    /// <summary>
    /// Initializes a new instance of the LoggerTextWriter class with the specified logger and log level.
    /// </summary>
    /// <param name="logger">The logger to which the written lines are logged.</param>
    /// <param name="logLevel">The log level to use when logging the written lines.</param>
    public LoggerTextWriter(ILogger logger, LogLevel logLevel)
    {
        this.logger = logger;
        this.logLevel = logLevel;
        buffer = new StringBuilder();
        // Only the first newline character is matched; on Windows, for example, the '\r' of "\r\n"
        // flushes the buffer and the following '\n' falls into the empty-buffer branch.
        newLine = Environment.NewLine[0];
    }

    /// <summary>
    /// Writes a character to the buffer. If the character is a newline, the buffered content is logged
    /// as a complete line and the buffer is cleared.
    /// </summary>
    /// <param name="value">The character to write.</param>
    public override void Write(char value)
    {
        if (value == newLine)
        {
            // Blank lines are never logged, because an empty buffer produces no log entry.
            if (buffer.Length > 0)
            {
                // Trim removes any '\r' or whitespace left in the text, so entries carry no stray
                // control characters.
                logger.Log(logLevel, buffer.ToString().Trim());
                buffer.Clear();
            }
        }
        else
        {
            buffer.Append(value);
        }
    }

    /// <summary>
    /// Gets the encoding in which the output is written.
    /// </summary>
    public override Encoding Encoding => Encoding.Default;
}
