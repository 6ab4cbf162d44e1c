using System;
using System.IO;
using System.Threading;

namespace MELVENIX.Sesam.RecTool.Commons
{
    /// <summary>
    /// File helper methods for working with files.
    /// </summary>
    public static class FileHelper
    {

        private const int MaxNumberOfTries = 5;
        /// <summary>
        /// Create <see cref="StreamReader" /> with status check. Will retry <paramref name="maximumNumberOfTries"/> times if <see cref="System.IO.IOException"/> (or inherited <see cref="DirectoryNotFoundException"/>, <see cref="FileNotFoundException"/>, <see cref="PathTooLongException"/> ) or <see cref="System.Security.SecurityException"/> occur.
        /// </summary>
        /// <param name="file">The complete file path to be read </param>
        /// <param name="maximumNumberOfTries">Maximum number of tries. Default is <see cref="MaxNumberOfTries"/>. Value must be one or larger.</param>
        /// <returns>StreamReader or throw exception if file is not found</returns>
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="ArgumentNullException"/>
        public static StreamReader StreamReaderWithRetry(string file, int maximumNumberOfTries = MaxNumberOfTries)
        {
            int numberOFTries = 1;

            do
            {
                try
                {
                    return new StreamReader(file);
                }
                catch (ArgumentNullException)// file name not reusable
                {
                    throw;
                }
                catch (FileNotFoundException)// file not reusable
                {
                    throw;
                }
                catch
                {
                    if (numberOFTries >= maximumNumberOfTries)
                        throw;
                }
                // The wait grows by one second per try: 1, 2, 3 and 4 seconds across five tries,
                // about ten seconds before the last attempt.
                Thread.Sleep(TimeSpan.FromSeconds(numberOFTries));
                numberOFTries++;
            }
            while (numberOFTries <= maximumNumberOfTries);
            // Reached only when maximumNumberOfTries is below one, because otherwise the last
            // failure rethrows.
            return null;
        }

    }
}
