/*
 * Keeps validation errors per property name, each as a set of ErrorEntry values, behind a
 * reader-writer lock so reads and writes can come from different threads. Validation results
 * become entries by splitting each message into lines and reading an optional "severity|" prefix;
 * the property's whole set is then replaced, or removed when no entries remain. The change
 * callback given to the constructor runs after the write lock is released, and only when a set was
 * stored or removed. Readers either test for errors, stream entries lazily, or take a grouped
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// The error container that contains the validation errors.
    /// </summary>
    public class ErrorsContainer : IDisposable
    {
        /// <summary>
        /// Called with the property key (empty string for a null name) after its errors change; it
        /// is never invoked while the lock is held.
        /// </summary>
        private readonly Action<string> raiseErrorsChanged;
        /// <summary>
        /// A key is present only while its set holds at least one entry, because empty updates
        /// remove the key instead of storing an empty set.
        /// </summary>
        private readonly Dictionary<string, HashSet<ErrorEntry>> validationResults;
        /// <summary>
        /// Readers share this lock; the private SetErrors takes it exclusively.
        /// </summary>
        private readonly ReaderWriterLockSlim rwLock;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorsContainer"/> class.
        /// </summary>
        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            this.raiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));
            validationResults = new Dictionary<string, HashSet<ErrorEntry>>();
            rwLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// This method returns true if there are any errors in the container.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <returns>True if there are any errors..</returns>
        public bool HasErrors(Severity? severity = null)
        {
            try
            {
                rwLock.EnterReadLock();

                // Relies on stored sets never being empty, so any key at all means at least one
                // entry of some severity.
                if (!severity.HasValue)
                {
                    return validationResults.Count > 0;
                }
                else
                {
                    // Stops at the first entry of the requested severity and returns false when
                    // none match.
                    foreach (var errors in validationResults.Values)
                    {
                        foreach (var error in errors)
                        {
                            if (error.Severity == severity.Value)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// This method gets all the errors of a given property in form of <seealso cref="IEnumerable{T}"/> of <see cref="ErrorEntry"/> objects.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="severity">The severity.</param>
        /// <returns>List of errors.</returns>
        public IEnumerable<ErrorEntry> GetErrors(string propertyName = null, Severity? severity = null)
        {
            try
            {
                // This method is an iterator, so the read lock is taken on the first MoveNext and
                // held until the caller finishes enumerating or disposes the enumerator.
                rwLock.EnterReadLock();

                // A null or blank name streams entries from every property, including those stored
                // under the empty-string key.
                if (string.IsNullOrWhiteSpace(propertyName))
                {
                    foreach (var errorList in validationResults.Values)
                    {
                        foreach (var errorEntry in errorList)
                        {
                            if (!severity.HasValue || errorEntry.Severity == severity)
                            {
                                yield return errorEntry;
                            }
                        }
                    }
                }
                else
                {
                    if (validationResults.TryGetValue(propertyName, out var errorList))
                    {
                        foreach (var errorEntry in errorList)
                        {
                            if (!severity.HasValue || errorEntry.Severity == severity)
                            {
                                yield return errorEntry;
                            }
                        }
                    }
                }
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// This method gets all the errors grouped by property name.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <returns>Lookup of property names and their errors.</returns>
        public ILookup<string, ErrorEntry> GetErrorsByProperty(Severity? severity = null)
        {
            var keyValuePairs = new List<KeyValuePair<string, ErrorEntry>>();
            
            try
            {
                rwLock.EnterReadLock();

                // The total entry count sizes the list up front; with no entries the empty list
                // yields an empty lookup.
                var count = validationResults.Values.Sum(set => set.Count);
                if (count > 0)
                {
                    keyValuePairs = new List<KeyValuePair<string, ErrorEntry>>(count);

                    foreach (var (propertyName, validationResult) in validationResults)
                    {
                        foreach (var item in validationResult)
                        {
                            if (!severity.HasValue || item.Severity == severity)
                            {
                                keyValuePairs.Add(new KeyValuePair<string, ErrorEntry>(propertyName, item));
                            }
                        }
                    }
                }
            }
            finally
            {
                rwLock.ExitReadLock();
            }

            // The lookup is built from the copied pairs after the lock is released, so it is a
            // snapshot unaffected by later SetErrors calls.
            return keyValuePairs.ToLookup(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// This method sets the validation error and raises the error changed event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="newValidationResults">The validation results.</param>
        public void SetErrors(string propertyName, List<ValidationResult> newValidationResults)
        {
            // With nothing to add and nothing stored to clear, parsing and the event are skipped
            // entirely.
            if (newValidationResults.Count == 0 && this.validationResults.Count == 0)
            {
                return;
            }

            var validationResults = ParseValidationResults(newValidationResults);
            SetErrors(propertyName, validationResults);
        }

        /// <summary>
        /// Parses the error messages to extract the information which is saved in the message
        /// </summary>
        /// <param name="validationResults">Collection of errors</param>
        /// <returns>Parsed results</returns>
        public static List<ErrorEntry> ParseValidationResults(List<ValidationResult> validationResults)
        {
            var parsedResults = new List<ErrorEntry>();
            foreach (var validationResult in validationResults)
            {
                // A null message is treated as empty and produces no entry.
                var errorMessage = validationResult.ErrorMessage ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    // Each non-blank line becomes its own entry; for example "warning|Too large"
                    // plus NewLine plus "Required" yields (Warning, "Too large") and (Error,
                    // "Required").
                    foreach (var line in errorMessage.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        var trimmedLine = line.Trim();
                        if (!string.IsNullOrWhiteSpace(trimmedLine))
                        {

                            parsedResults.Add(ParseErrorEntry(trimmedLine.AsSpan()));
                        }
                    }
                }
            }
            return parsedResults;
        }

        private void SetErrors(string propertyName, List<ErrorEntry> newValidationResults)
        {
            // A null property name is stored and reported under the empty string.
            var validationTarget = propertyName ?? string.Empty;

            bool raiseEvent = false;
            try
            {
                rwLock.EnterWriteLock();

                if (newValidationResults != null && newValidationResults.Count > 0)
                {
                    // Replaces the previous set outright rather than merging, with duplicates
                    // collapsing by ErrorEntry equality; the event fires even when the new set
                    // matches the old one.
                    validationResults[validationTarget] = new HashSet<ErrorEntry>(newValidationResults);
                    raiseEvent = true;
                }
                else
                {
                    // Empty or null results clear the property, and the event fires only if a set
                    // was actually removed.
                    if (validationResults.Remove(validationTarget))
                    {
                        raiseEvent = true;
                    }
                }
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

            // Raised after the write lock is released so handlers can call HasErrors or GetErrors
            // on this container without the lock rejecting reentry.
            if (raiseEvent)
            {
                raiseErrorsChanged(validationTarget);
            }
        }

        private static ErrorEntry ParseErrorEntry(ReadOnlySpan<char> input)
        {
            // Only the first '|' separates severity from message, so "warning|a|b" gives Warning
            // with message "a|b".
            int pipeIndex = input.IndexOf('|');
            if (pipeIndex >= 0)
            {
                var severitySpan = input[..pipeIndex].Trim();
                var messageSpan = input[(pipeIndex + 1)..].Trim();

                return new ErrorEntry(ParseSeverity(severitySpan), messageSpan.ToString());
            }
            // Default severity is Error
            return new ErrorEntry(Severity.Error, input.Trim().ToString());
        }

        private static Severity ParseSeverity(ReadOnlySpan<char> span)
        {
            const string warningStr = "warning";

            // Only "warning" in any letter case maps to Warning; every other text, including
            // "information", maps to Error.
            return span.Equals(warningStr, StringComparison.OrdinalIgnoreCase) ? Severity.Warning : Severity.Error;
        }

        public void Dispose()
        {
            // After this, members that take the lock throw ObjectDisposedException.
            rwLock.Dispose();
        }
    }
}
