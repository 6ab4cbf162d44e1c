/*
 * Stateless helpers for SIN and SIF files: merge-order tables of contents, file type detection,
 * conversion between word addresses and byte offsets, 8-byte reads and writes at absolute offsets,
 * text joining and data group table listing. CreateDataGroupHeadAddresses runs its readers in a
 * fixed order: it decodes the header, builds a pointer table from the header's results, then reads
 * data group tables from the pointer arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class StaticHelper
{
	public static SortedDictionary<int, IDataTypeTableLookUp<int>> GenerateTheSifMergeOrderToC(
		int            mergeFileNumber, ISifDataReader model)
	{
		return GenerateTheSifMergeOrderToC(mergeFileNumber, model.GetToc());
	}

	/// <summary>
	/// Re-keys the table of contents by merge order and sets the merge file number on each entry
	/// that implements IDataTypeTableLookUp.
	/// </summary>
	public static SortedDictionary<int, IDataTypeTableLookUp<int>> GenerateTheSifMergeOrderToC(
		int mergeFileNumber, SortedDictionary<string, ITableOfContents<int>> dataTableLookUp)
	{
		SortedDictionary<int, IDataTypeTableLookUp<int>> mergeOrder = new();
		foreach (KeyValuePair<string, ITableOfContents<int>> pair in dataTableLookUp)
		{
			if (pair.Value is IDataTypeTableLookUp<int> dataType)
			{
				dataType.SetMergeFileNumber(mergeFileNumber);
			}

			// Entries of other types are stored as null. Two names with the same merge order make
			// Add throw ArgumentException.
			mergeOrder.Add(CoreDefinitions.GetSifDataTypeMergeOrder(pair.Key), pair.Value as IDataTypeTableLookUp<int>);
		}

		return mergeOrder;
	}

	public static SortedDictionary<int, IDataTypeTableLookUp<int>> GenerateTheSifMergeOrderToC(
		int mergeFileNumber, SortedDictionary<string, IDataTypeTableLookUp<int>> dataTableLookUp)
	{
		SortedDictionary<int, IDataTypeTableLookUp<int>> mergeOrder = new();
		foreach (KeyValuePair<string, IDataTypeTableLookUp<int>> pair in dataTableLookUp)
		{
			// This changes the value objects themselves, so the caller's dictionary sees the
			// change too.
			pair.Value.SetMergeFileNumber(mergeFileNumber);
			mergeOrder.Add(CoreDefinitions.GetSifDataTypeMergeOrder(pair.Key), pair.Value);
		}

		return mergeOrder;
	}

	public static CoreDefinitions.SifFileType GetSifFileTypeTop(
		FileInfo fileInfo)
	{
		// The check ignores case: .sin returns Sin without opening the file, and any other
		// extension reads the file to choose between Siu and Sif.
		if (fileInfo.Extension.ToUpperInvariant() != ".SIN")
		{
			return GetSifOrSiuFileType(fileInfo);
		}

		return CoreDefinitions.SifFileType.Sin;
	}

	public static void WriteLookUpTable(
		TextWriter       writer,
		ISifDataReader model)
	{
		writer.WriteLine("BEG--Tab Dimensions");
		foreach (KeyValuePair<string, ITableOfContents<int>> pair in model.GetToc())
		{
			writer.WriteLine(pair.Key.PadRight(8) + "   Count      = " +
			                 pair.Value.Count.ToString(CultureInfo.InvariantCulture));
			// Index lines are written only for values above zero.
			if (pair.Value.FirstIndex > 0)
			{
				writer.WriteLine("           FirstIndex = " +
				                 pair.Value.FirstIndex.ToString(CultureInfo.InvariantCulture));
			}

			if (pair.Value.SecndIndex > 0)
			{
				writer.WriteLine("           SecndIndex = " +
				                 pair.Value.SecndIndex.ToString(CultureInfo.InvariantCulture));
			}

			if (pair.Value.ThirdIndex > 0)
			{
				writer.WriteLine("           ThirdIndex = " +
				                 pair.Value.ThirdIndex.ToString(CultureInfo.InvariantCulture));
			}
		}

		writer.WriteLine("END--Tab Dimensions");
	}

	public static List<byte> GetStartBytes()
	{
		return new List<byte> {3, 8, 0, 0};
	}

	public static List<byte> GetNcharNwordBytes(int nchar, int nword)
	{
		List<byte> result = new();
		// nchar goes above the low byte and nword into it, in machine byte order. For example,
		// nchar 10 and nword 5 give 2565, which is bytes 5, 10, 0, 0 on little-endian. An nword
		// above 255 spills into the nchar part.
		result.AddRange(BitConverter.GetBytes(nchar * 256 + nword));
		return result;
	}

	public static int GetNwordFromNchar(int nchar)
	{
		// Gives one word per started group of four characters, plus one: nchar 1 gives 2, 8 gives
		// 3, and 9 gives 4.
		return (nchar - 1) / 4 + 2;
	}

	public static string GetCleanString(string aString)
	{
		string text       = string.Empty;
		string aStateStr  = aString;
		int    startIndex = 0;
		while (startIndex < aStateStr.Length)
		{
			char item = aStateStr[startIndex];
			byte[] byteArray = BitConverter.GetBytes(item);
			if (byteArray.Length > 1)
			{
				// On little-endian machines byte 1 is the char's high byte, so codes 0 to 255 are
				// kept and any other character is replaced by the text from
				// GetLegalLineToWriteOption.
				if (byteArray[1] == 0)
				{
					text += item;
				}
				else
				{
					text += SinDecoderLibOperation.GetLegalLineToWriteOption();
				}
			}
			else
			{
				text += item;
			}

			startIndex += 1;
		}

		return text.TrimStart();
	}

	public static string[] SplitString(string text)
	{
		// Empty entries are kept, so text ending in a newline yields a trailing empty string.
		return text.Split([Environment.NewLine], StringSplitOptions.None);
	}

	public static long GetBytesToRead(long i, long j, long k)
	{
		return 8 * DataGroupTableDimensionHelpers.GetWordsToRead(i, j, k);
	}

	public static long GetValidConvertedAddressInverse(long newAddress, string message, string name)
	{
		// Only 8-byte-aligned offsets pass: 16 gives word address 3, while 12 throws with the
		// caller's message and name.
		if (newAddress % 8 == 0)
		{
			return GetConvertedAddressInverse(newAddress);
		}

		throw new ApplicationException(
			message + " cannot be computed because " + name + " % 8 != 0, " +
			name + " = " + newAddress.ToString(CultureInfo.InvariantCulture));
	}

	public static long GetValid8BytesAddressGivenTentativeAddress(long tentativeAddress)
	{
		// Rounds up to a multiple of 8: 13 has remainder 5 and becomes 16. Negative inputs have no
		// positive remainder and are returned unchanged.
		long newAddress = tentativeAddress % 8;
		if (newAddress > 0)
		{
			return tentativeAddress + 8 - newAddress;
		}

		return tentativeAddress;
	}

	public static void WriteLongValueToAddressAtSinFile(
		Stream       sinFileStream,
		long value,
		long address)
	{
		// Seeks from the start, so address is an absolute offset. The value is written in machine
		// byte order, leaving the stream 8 bytes past address.
		sinFileStream.Seek(address, SeekOrigin.Begin);
		sinFileStream.Write(BitConverter.GetBytes(value), 0, 8);
	}

	public static long ReadLongValueFromAddressAtSinFile(Stream sinFileStream, byte[] bytes, long address)
	{
		// Reuses the caller's buffer, which needs at least 8 bytes.
		sinFileStream.Seek(address, SeekOrigin.Begin);
		sinFileStream.Read(bytes, 0, 8);
		return BitConverter.ToInt64(bytes, 0);
	}

	public static long ReadLongValueFromAddressAtSinFile(Stream sinFileStream, long address)
	{
		sinFileStream.Seek(address, SeekOrigin.Begin);
		byte[] bytes = new byte[8];
		sinFileStream.Read(bytes, 0, 8);
		return BitConverter.ToInt64(bytes, 0);
	}

	public static long GetConvertedAddress(long address)
	{
		// Converts one-based 8-byte words to a byte offset: word 1 is offset 0 and word 3 is
		// offset 16.
		return (address - 1) * 8;
	}

	public static long GetConvertedAddressInverse(long address)
	{
		// Truncating inverse: offsets 16 and 20 both give word 3.
		return address / 8 + 1;
	}

	public static long GetConvertedAddress32(long address)
	{
		// Uses 4-byte words: address 3 gives offset 8.
		return (address - 1) * 4;
	}

	public static long GetConvertedAddress2(long address)
	{
		// Uses zero-based 8-byte words: index 3 gives offset 24.
		return address * 8;
	}

	public static long GetConvertedAddress2Inverse(long address)
	{
		return address / 8;
	}

	public static long GetConvertedAddress3(long address)
	{
		return (address - 1) * 4;
	}

	public static long GetConvertedAddress3Inverse(long address)
	{
		// Inverse of the 4-byte mapping: offset 8 gives 3.
		return address / 4 + 1;
	}

	/// <summary>
	/// Joins the values with dots, then sums each character's code, such as 48 for '0' or 46 for
	/// '.', times ten to the power of its position from the right. The digits argument picks a
	/// constant to subtract and, for 2 to 4, a further division by 10000000.
	/// </summary>
	public static long GetLexHash(int[] list, int digits = 1)
	{
		string st = string.Empty;
		bool iniadd = false;
		for (int i = 0; i < list.Length; i++)
		{
			if (iniadd)
			{
				st += ".";
			}

			// Only the last value is padded to 8 digits, so {3, 12} gives "3.00000012".
			if (i == list.Length - 1)
			{
				st += list[i].ToString().PadLeft(8, '0');
			}
			else
			{
				st += list[i].ToString();
			}

			if (!iniadd)
			{
				iniadd = true;
			}
		}

		long a3 = 1;
		long a4 = 0;
		for (int i = st.Length - 1; i >= 0; i--)
		{
			byte a1 = Convert.ToByte(st[i]);
			a4 += a1 * a3;
			// Long arithmetic is unchecked here, so long strings wrap instead of throwing.
			a3 *= 10;
		}

		switch (digits)
		{
			case 2:
				return (a4 - 54133333329) / 10000000;
			case 3:
				return (a4 - 5414133333328) / 10000000;
			case 4:
				return (a4 - 5414133333329) / 10000000;
			default:
				return a4 - 533333329;
		}
	}

	public static CoreDefinitions.SifFileType GetSifOrSiuFileType(FileInfo fileInfo)
	{
		CoreDefinitions.SifFileType fileType;
		if (FileHelper.IsFileNameValid(fileInfo.FullName))
		{
			using SiuReader sr = new(new StreamReader(fileInfo.FullName).BaseStream);
			// The file is opened only so that SiuReader can tell Siu from Sif.
			fileType = sr.FileTypeIsSiu() ? CoreDefinitions.SifFileType.Siu : CoreDefinitions.SifFileType.Sif;
			sr.Close();
		}
		else
		{
			throw new Exception("StaticHelper.GetSifOrSiuFileType -- Invalid file name = " +
			                    fileInfo.Name.ToString(CultureInfo.InvariantCulture));
		}

		return fileType;
	}

	public static int SetMax(
		int indexNew, int indexOld)
	{
		// A -1 in indexOld means no value yet, so indexNew wins; otherwise the larger value wins.
		// SetMax(5, -1) is 5 and SetMax(5, 7) is 7.
		if (indexOld != -1)
		{
			return indexOld >= indexNew ? indexOld : indexNew;
		}

		return indexNew;
	}

	public static int SetMin(
		int indexNew, int indexOld)
	{
		// Same rule, with the smaller value winning.
		if (indexOld != -1)
		{
			return indexOld <= indexNew ? indexOld : indexNew;
		}

		return indexNew;
	}

	public static string GetTextData(
		List<ISifData> data)
	{
		string text = string.Empty;
		foreach (ISifData card in data)
		{
			// Only basic and TD text cards contribute.
			if (!CoreDefinitions.IsSifBasicTextDataType(card.Ident) && !CoreDefinitions.IsSifTdTextDataType(card.Ident)){continue;}
			
			int lineCount = card.TextList.Count();
			int lineNumber = 0;
			foreach (string line in card.TextList)
			{
				text += line;
				lineNumber++;
				// Compares by position, so only the last line gets no newline after it.
				if (lineNumber < lineCount){text += Environment.NewLine;}
			}

			// The check uses the list's last element, not its last text card, so a list ending in
			// a non-text card leaves two trailing newlines.
			if (card != data.Last())
			{
				text += Environment.NewLine;
				text += Environment.NewLine;
			}
		}

		return text;
	}

	public static string GetTextData(
		IEnumerable<string> data)
	{
		string text = string.Empty;
		bool first = false;
		foreach (string textLine in data)
		{
			// Newlines go only between lines, and an empty sequence gives an empty string.
			if (first)
			{
				text += Environment.NewLine + textLine;
			}
			else
			{
				first = true;
				text += textLine;
			}
		}

		return text;
	}

	public static double[]? ConvertToArray(IReadOnlyCollection<ISifData> data)
	{
		if (data.Count == 0)
		{
			return null;
		}

		// The collection expression adds the count as the first element, not as a capacity: cards
		// {1, 2} and {3} give {2, 1, 2, 3}.
		List<double> result = [data.Count];
		foreach (ISifData parameter in data)
		{
			result.AddRange(parameter.Data);
		}

		return result.ToArray();
	}

	public static long GetNumberOfWordsToRead(IDataGroupTable dataGroupTable,
		out long idx1, out long idx2, out long idx3)
	{
		IDataGroupTableDimension allocatedDimension = dataGroupTable.AllocatedDimension;
		IDataGroupTableDimension assignedDimension = dataGroupTable.AssignedDimension;
		long result;
		// Interface operands compare by reference, so this branch needs the same object. Otherwise
		// each dimension is the smaller of the two: assigned (10, 3, 1) and allocated (8, 4, 1)
		// read (8, 3, 1).
		if (assignedDimension == allocatedDimension)
		{
			idx1 = assignedDimension.First;
			idx2 = assignedDimension.Second;
			idx3 = assignedDimension.Third;
			result = DataGroupTableDimensionHelpers.GetWordsToRead(idx1, idx2, idx3);
		}
		else
		{
			idx1 = Math.Min(assignedDimension.First, allocatedDimension.First);
			idx2 = Math.Min(assignedDimension.Second, allocatedDimension.Second);
			idx3 = Math.Min(assignedDimension.Third, allocatedDimension.Third);
			result = DataGroupTableDimensionHelpers.GetWordsToRead(idx1, idx2, idx3);
		}

		return result;
	}

	public static long GetNumberOfWordsToReadAllocated(IDataGroupTable dataGroupTable)
	{
		IDataGroupTableDimension allocatedDimension = dataGroupTable.AllocatedDimension;
		return DataGroupTableDimensionHelpers.GetWordsToRead(allocatedDimension.First, allocatedDimension.Second,
			allocatedDimension.Third);
	}

	public static long GetNumberOfWordsToReadAllocated(IDataGroupTable dataGroupTable,
		out long idx1, out long idx2, out long idx3)
	{
		IDataGroupTableDimension allocatedDimension = dataGroupTable.AllocatedDimension;
		long result;
		idx1 = allocatedDimension.First;
		idx2 = allocatedDimension.Second;
		idx3 = allocatedDimension.Third;
		result = DataGroupTableDimensionHelpers.GetWordsToRead(idx1, idx2, idx3);
		return result;
	}

	public static double[] ResizeAndShiftRightIfNeeded(ISifData sifCard)
	{
		// Length-first data types come back unchanged and all others get ResizeAndShiftRight. The
		// ident is trimmed and upper-cased before the check.
		return !CoreDefinitions.IsLengthFirstDataType(sifCard.Ident.ToUpperInvariant().Trim())
			? CoreDefinitions.ResizeAndShiftRight(sifCard.Data)
			: sifCard.Data;
	}

	public static double[] ResizeAndShiftRightIfNeeded(ISifData sifCard, bool isLengthFirst)
	{
		return !isLengthFirst ? CoreDefinitions.ResizeAndShiftRight(sifCard.Data) : sifCard.Data;
	}

	public static double[] ResizeAndShiftLefttIfNeeded(this ISifData sifCard)
	{
		// Makes the same choice but shifts left instead.
		return !CoreDefinitions.IsLengthFirstDataType(sifCard.Ident.ToUpperInvariant().Trim())
			? CoreDefinitions.ResizeAndShiftLeft(sifCard.Data)
			: sifCard.Data;
	}

	public static IEnumerable<ISifData> GetList(string name, ISifDataReader model)
	{
		// The count is cast to int, and the out flag from ReadAll is discarded.
		int count = (int)model.GetCount(name);
		bool inCatch;
		return model.ReadAll(name, count, out inCatch);
	}

	public static CachedKeyValueSortedDictionary<string, IDataGroupTable> CreateDataGroupHeadAddresses(
		Stream sinFileStream,
		IUserDataTypes userDataTypes,                              
		out int diagnostic, bool oldPtab=false)
	{
		CachedKeyValueSortedDictionary<string, IDataGroupTable> dataGroupTableHeads = new();
		IHeaderReader headerReader = HeaderReaderFactory.Create();
		diagnostic = headerReader.DecodeSinHeader(ref sinFileStream);
		// A non-zero diagnostic, or a header without results, yields an empty dictionary.
		if (diagnostic == 0)
		{
			IPointerTableReader pointerTableReader = PointerTableReaderFactory.Create();
			if (!headerReader.ResultsFound)
			{
				return dataGroupTableHeads;
			}

			pointerTableReader.Create(ref sinFileStream, headerReader.Results, headerReader.NSPI, oldPtab);
			return DataGroupReaderFactory.Create().
				GetListOfUserSpecifiedDataOrAllData(ref sinFileStream,
					pointerTableReader.PointerTableArrays, userDataTypes, headerReader.NSPI);
		}

		return dataGroupTableHeads;
	}

	public static SortedDictionary<string, IDataGroupTable> CreateDataGroupHeadAddresses(
		Stream sinFileStream,
		IUserDataTypes userDataTypes,
		List<IResultsHeader> adminResults,
		int nspi)
	{
		// Expects a header already decoded by the caller: there is no diagnostic, and the old
		// pointer table flag is false.
		IPointerTableReader pointerTableReader = PointerTableReaderFactory.Create();
		pointerTableReader.Create(ref sinFileStream, adminResults, nspi, false);
		return DataGroupReaderFactory.Create().
			GetListOfUserSpecifiedDataOrAllData(ref sinFileStream,
				pointerTableReader.PointerTableArrays, userDataTypes, nspi);
	}
}
