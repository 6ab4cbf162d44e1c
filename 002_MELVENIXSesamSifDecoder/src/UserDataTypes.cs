/*
 * Loads user-selected data type names from UserData.sifdef in the given folder when selection is
 * requested. The names are the lines between BEG:DATATYPES and END:DATATYPES, trimmed and
 * upper-cased into a sorted set. A missing file turns selection off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class UserDataTypes : IUserDataTypes
{
	private readonly SortedSet<string>? _userSpecifiedDataTypes;

	public UserDataTypes(string userFolder, bool processSelectedDataTypes)
	{
		HasUserSpecifiedDataTypes = processSelectedDataTypes;
		if (HasUserSpecifiedDataTypes){
			FileInfo userDataSifdefInfo = new(Path.Combine(userFolder, "UserData.sifdef"));
			if (userDataSifdefInfo.Exists){
				_userSpecifiedDataTypes = new SortedSet<string>();
				ReadTheUserSpecifiedData(userDataSifdefInfo);
			}
			else{HasUserSpecifiedDataTypes = false;}
		}
	}

	public bool HasUserSpecifiedDataTypes { get; }

	public bool IsUserSpecifiedDataType(string name)
	{
		// Call only when HasUserSpecifiedDataTypes is true, because the set is null otherwise.
		// Names must match exactly, so pass them in upper case.
		return _userSpecifiedDataTypes!.Contains(name);
	}

	private void ReadTheUserSpecifiedData(FileSystemInfo userDataSifdefInfo)
	{
		if (FileHelper.IsFileNameValid(userDataSifdefInfo.FullName))
		{
			using StreamReader reader = new(userDataSifdefInfo.FullName);
			bool readLine = false;
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine() !;
				// A '#' anywhere in a line skips the whole line, marker lines included.
				if (line.Contains("#"))
				{
					continue;
				}

				if (line.Contains("BEG:DATATYPES"))
				{
					readLine = true;
					continue;
				}

				if (line.Contains("END:DATATYPES"))
				{
					readLine = false;
					continue;
				}

				if (readLine)
				{
					// A blank line inside the block adds an empty name.
					_userSpecifiedDataTypes!.Add(line.Trim().ToUpperInvariant());
				}
			}
		}
		else
		{
			throw new
				Exception("UserDataTypes.ReadTheUserSpecifiedData -- Invalid file name = " +
				          userDataSifdefInfo.Name.ToString(CultureInfo.InvariantCulture));
		}
	}
}
