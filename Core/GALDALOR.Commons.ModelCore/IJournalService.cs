namespace GALDALOR.Commons.ModelCore
{
    using System.Collections.Generic;

    /// <summary>
    /// The journal service of FE.
    /// </summary>
    public interface IJournalService
    {
        /// <summary>
        /// Indicates whether the journal is suspended.
        /// The journal can be suspended by other components such as upgrade service
        /// to avoid intermediate updates to be added to the journal.
        /// </summary>
        bool IsSuspended { get; }
        
        /// <summary>
        /// Gets the journal script.
        /// </summary>
        string Journal { get; }

        /// <summary>
        /// Appends the given command to this journal service.
        /// </summary>
        /// <param name="command">The command to append to the journal</param>
        void Append(string command);

        /// <summary>
        /// Appends the given command enumerable to this journal service.
        /// </summary>
        /// <param name="commands">The commands to append to the journal</param>
        void Append(IEnumerable<string> commands);

        /// <summary>
        /// Appends the given comment to this journal service.
        /// </summary>
        /// <param name="comment">Comment to append to the journal</param>
        void AppendComment(string comment);

        /// <summary>
        /// Remove the given command collection from this journal service.
        /// </summary>
        /// <param name="commands">The commands to be removed from journal</param>
        void Remove(IEnumerable<string> commands);

        /// <summary>
        /// Suspends the journal.
        /// <remarks>Use When Make Batch Changes</remarks>
        /// </summary>
        void BeginSuspend();

        /// <summary>
        /// Clears the journal.
        /// </summary>
        void Clear();

        /// <summary>
        /// Closes the main journal file.
        /// <remarks>Use In the Dispose Method While Closing the Client</remarks>
        /// </summary>
        void CloseJournal();

        /// <summary>
        /// Creates the journal.
        /// </summary>
        /// <param name="fileName">The file name for temporary journal file.</param>
        /// <param name="mainFileName">The file name for the actual journal file in repository.</param>
        /// <remarks><para>In this method, one thing we need to control is: 1. If there is already one InstantiateTem, create a new InstantiateTempXX for current new one and leave the first one as InstantiateTemp;</para></remarks>
        void CreateJournal(string fileName, string mainFileName = null);

        /// <summary>
        /// Resumes the journal.
        /// <remarks>Use In the Dispose of the Event Handler When Batch Changes</remarks>
        /// </summary>
        void EndSuspend();

        /// <summary>
        /// Synchronizes the content of the journal to the main journal.
        /// </summary>
        void SyncContentToMainJournal();
    }
}
