namespace MELVENIX.Sesam.Sif.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using MELVENIX.Sesam.SifApi.Core;

    /// <summary>
    /// Default implementation of an optional user-defined filter.
    /// </summary>
    public class UserDataTypes : IUserDataTypes
    {
        private readonly SortedSet<string> _userSpecifiedDataTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDataTypes"/> class.
        /// </summary>
        /// <param name="userFolder">User folder.</param>
        /// <param name="processSelectedDataTypes">True if selected data types should be read,
        /// false if all data types should be read.</param>
        public UserDataTypes(string userFolder, bool processSelectedDataTypes)
        {
            // Filtering is on only when asked for and the file exists; a missing UserData.sifdef
            // quietly means "keep all types".
            HasUserSpecifiedDataTypes = processSelectedDataTypes;
            if (HasUserSpecifiedDataTypes)
            {
                var userDataSifdefInfo = new FileInfo(Path.Combine(userFolder, "UserData.sifdef"));
                if (userDataSifdefInfo.Exists)
                {
                    _userSpecifiedDataTypes = new SortedSet<string>();
                    ReadTheUserSpecifiedData(userDataSifdefInfo);
                }
                else
                {
                    HasUserSpecifiedDataTypes = false;
                }
            }
        }

        /// <inheritdoc/>
        public bool HasUserSpecifiedDataTypes { get; }

        /// <inheritdoc/>
        public bool IsUserSpecifiedDataType(string name)
        {
            // The set exists only when filtering is on; with filtering off it is null and this
            // call throws.
            return _userSpecifiedDataTypes.Contains(name);
        }

        /// <summary>
        /// Reads a users own defined selected data types.
        /// </summary>
        /// <param name="userDataSifdefInfo">File containing the user selection of data types.</param>
        private void ReadTheUserSpecifiedData(FileSystemInfo userDataSifdefInfo)
        {
            // An invalid path throws instead of falling back to keeping all types.
            if (FileHelper.IsFileNameValid(userDataSifdefInfo.FullName))
            {
                using var sr = new StreamReader(userDataSifdefInfo.FullName);
                var isWithinDatatypes = false;
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine() !;
                    // Every line holding "#" anywhere is skipped, including a marker line, so
                    // "BEG:DATATYPES # x" does not open the block.
                    if (!line.Contains("#"))
                    {
                        if (line.Contains("BEG:DATATYPES"))
                        {
                            isWithinDatatypes = true;
                        }
                        else if (line.Contains("END:DATATYPES"))
                        {
                            isWithinDatatypes = false;
                        }
                        else
                        {
                            if (isWithinDatatypes)
                            {
                                // Stored upper case and trimmed, so lookups must use names
                                // normalized the same way; a blank line inside the block adds an
                                // empty name.
                                _userSpecifiedDataTypes.Add(line.Trim().ToUpperInvariant());
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception("UserDataTypes.ReadTheUserSpecifiedData -- Invalid file name = " + userDataSifdefInfo.Name.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
