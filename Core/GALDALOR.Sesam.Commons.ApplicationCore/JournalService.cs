using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Provides methods and properties for managing and appending to a journal.
/// </summary>
[SupportedOSPlatform("windows")]
public class JournalService : IJournalService
{
    private readonly IEventAggregator eventAggregator;
    private readonly StringBuilder journalBuilder;
    private readonly string productName;
    private readonly IScriptBuilder scriptBuilder;
    private readonly string version;
    private string currentJournalPath;
    private string mainJournalPath;
    private StreamWriter stream;
    /// <summary>
    /// Nesting count: appends are skipped while any BeginSuspend lacks a matching EndSuspend.
    /// </summary>
    private int suspensionCounter;

    /// <summary>
    /// Initializes a new instance of the <see cref="JournalService" /> class.
    /// </summary>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="scriptBuilder">The script builder.</param>
    public JournalService(IEventAggregator eventAggregator, IScriptBuilder scriptBuilder)
    {
        this.eventAggregator = eventAggregator;
        this.scriptBuilder = scriptBuilder;
        journalBuilder = new StringBuilder();
        var assemblyPath = Assembly.GetEntryAssembly()
                           ?? Assembly.GetAssembly(GetType());
        version = assemblyPath.GetSesamVersionString();
        productName = assemblyPath.GetProductName();
    }

    /// <summary>
    /// Gets a value indicating whether appending to this journal is suspended.
    /// </summary>
    /// <value><c>true</c> if this instance is suspended; otherwise, <c>false</c>.</value>
    public bool IsSuspended => suspensionCounter > 0;

    /// <summary>
    /// Gets the journal.
    /// </summary>
    /// <value>The journal.</value>
    public string Journal
    {
        get
        {
            lock (journalBuilder)
            {
                return journalBuilder.ToString();
            }
        }
    }

    /// <summary>
    /// Appends a specified command.
    /// </summary>
    /// <param name="command">The command.</param>
    public void Append(string command)
    {
        // Suspended and blank commands are dropped without writing to the file or publishing a
        // change.
        if (IsSuspended)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(command))
        {
            return;
        }

        lock (journalBuilder)
        {
            // The file write and change message happen outside the lock, so a reader may see the
            // new text before it reaches the file.
            AppendToBuilder(command);
        }

        WriteToStream(command);
        PublishChangedMessage();
    }

    /// <summary>
    /// Appends multiple <paramref name="commands" />.
    /// </summary>
    /// <param name="commands">The commands.</param>
    public void Append(IEnumerable<string> commands)
    {
        if (IsSuspended)
        {
            return;
        }

        // Materialized once so the sequence is not enumerated twice; unlike the single-command
        // overload, blank entries are not filtered out.
        var commandList = commands.ToList();
        if (commandList.Count == 0)
        {
            return;
        }

        lock (journalBuilder)
        {
            foreach (var command in commandList)
            {
                AppendToBuilder(command);
                WriteToStream(command);
            }
        }

        PublishChangedMessage();
    }

    /// <summary>
    /// Appends a comment command.
    /// </summary>
    /// <param name="comment">The comment as a single string.</param>
    public void AppendComment(string comment)
    {
        // Splitting on both newline characters with empty entries removed turns a CRLF into a
        // single break; a comment of only newlines yields an empty string, which Append drops.
        var lines = comment.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        // Leading prefix characters are trimmed before one prefix is added, so a line that already
        // starts with the prefix is not doubled.
        var commandList = lines.Select(x => scriptBuilder.CommentPrefix + x.TrimStart(scriptBuilder.CommentPrefix[0]));
        Append(string.Join(Environment.NewLine, commandList));
    }

    /// <summary>
    /// Removes multiple <paramref name="commands" />.
    /// </summary>
    /// <param name="commands">The commands.</param>
    public void Remove(IEnumerable<string> commands)
    {
        var commandArray = commands as string[] ?? commands.ToArray();
        if (commandArray.Length == 0)
        {
            return;
        }

        lock (journalBuilder)
        {
            // Commands are removed in reverse order, each at its last occurrence, so a tail of
            // recently appended commands is undone from the end.
            foreach (var command in commandArray.AsEnumerable().Reverse())
            {
                var index = journalBuilder.ToString()
                    .LastIndexOf(command, StringComparison.Ordinal);
                if (index >= 0)
                {
                    var newLineCommand = command + Environment.NewLine;
                    // Removes the trailing newline too when it fits; at the very end of the text
                    // only the command itself is removed.
                    journalBuilder.Remove(index, journalBuilder.Length < index + newLineCommand.Length ? command.Length : newLineCommand.Length);
                }
            }

            // The journal file is rewritten from the in-memory text so the file matches after
            // removal.
            if (stream != null)
            {
                stream.BaseStream.SetLength(0);
                stream.BaseStream.Position = 0;
                stream.Write(journalBuilder);
            }

            PublishChangedMessage();
        }
    }

    /// <summary>
    /// Suspends appending to this journal.
    /// </summary>
    public void BeginSuspend()
    {
        // Thread safe increment
        Interlocked.Add(ref suspensionCounter, 1);
    }

    /// <summary>
    /// Clears this instance, removing all appended text.
    /// </summary>
    public void Clear()
    {
        // Clear does not touch the journal file, only the in-memory text.
        lock (journalBuilder)
        {
            journalBuilder.Clear();
        }

        eventAggregator.Publish(new JournalChangedMessage());
    }

    /// <summary>
    /// Closes the journal.
    /// </summary>
    public void CloseJournal()
    {
        if (stream != null)
        {
            stream.Close();
            stream = null;
        }

        // The journal file is deleted on close; the paths are reset only when deletion succeeds or
        // is skipped, not when it throws.
        if (!File.Exists(currentJournalPath))
        {
            return;
        }

        try
        {
            File.Delete(currentJournalPath);
        }
        catch (Exception e)
        {
            EventLogFacade.WriteException(e);
        }

        currentJournalPath = string.Empty;
        mainJournalPath = string.Empty;
    }

    /// <summary>
    /// Creates the journal.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="mainFileName">Name of the main file.</param>
    public void CreateJournal(string fileName, string mainFileName = null)
    {
        // Closing first releases and deletes any previous journal file before a new one is opened.
        CloseJournal();
        lock (journalBuilder)
        {
            journalBuilder.Clear();
        }

        PublishChangedMessage();

        // AutoFlush writes each command straight to disk so the file survives a crash.
        stream = new StreamWriter(fileName) { AutoFlush = true };
        currentJournalPath = fileName;
        mainJournalPath = mainFileName;
        if (mainJournalPath != null && File.Exists(mainJournalPath))
        {
            // Earlier content of the main journal is replayed into both the memory text and the
            // new file before the start marker.
            Append(File.ReadAllText(mainJournalPath));
        }

        var timeString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        Append($"{scriptBuilder.CommentPrefix} {productName} {version} started {timeString} {Environment.NewLine}");
    }

    /// <summary>
    /// Ends suspension of appending to this journal.
    /// </summary>
    public void EndSuspend()
    {
        // Thread safe decrement
        Interlocked.Add(ref suspensionCounter, -1);
    }

    /// <summary>
    /// Synchs the current journal file to the main journal.
    /// </summary>
    public void SyncContentToMainJournal()
    {
        // Only works when a main journal was given and the current file still exists.
        if (string.IsNullOrWhiteSpace(mainJournalPath) || !File.Exists(currentJournalPath))
        {
            return;
        }

        try
        {
            var timeString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Append($"{scriptBuilder.CommentPrefix} {productName} {version} ended {timeString} {Environment.NewLine}");
            // The writer is closed so the file can be read in full, then reopened and refilled,
            // since opening a StreamWriter on a path truncates it.
            stream.Close();
            stream = null;
            var content = File.ReadAllText(currentJournalPath);
            File.WriteAllText(mainJournalPath, content);
            stream = new StreamWriter(currentJournalPath) { AutoFlush = true };
            stream.WriteLine(content);
            timeString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Append($"{scriptBuilder.CommentPrefix} {productName} {version} started {timeString} {Environment.NewLine}");
        }
        catch (Exception e)
        {
            EventLogFacade.WriteException(e);
            if (stream == null)
            {
                try
                {
                    // Reopen the current journal in append mode so later commands still reach the file.
                    stream = new StreamWriter(currentJournalPath, true) { AutoFlush = true };
                }
                catch (Exception reopenException)
                {
                    EventLogFacade.WriteException(reopenException);
                }
            }
        }
    }

    private void AppendToBuilder(string command)
    {
        journalBuilder.Append(command);
        // Commands already ending in a newline get no extra line break, keeping memory text and
        // file in step.
        if (!command.EndsWith('\n'))
        {
            journalBuilder.AppendLine();
        }
    }

    private void WriteToStream(string command)
    {
        if (stream == null)
        {
            return;
        }

        stream.Write(command);
        if (!command.EndsWith('\n'))
        {
            // Ensure a newline at the end so commands cannot be merged together.
            stream.WriteLine();
        }
    }

    private void PublishChangedMessage()
    {
        eventAggregator.Publish(new JournalChangedMessage());
    }
}
