/*
 * Stores an index as an array of one to three int parts, fixed by the subclass, and serves it for
 * sorting, equality, hashing and bucket file reads and writes. Reading and writing walk the stored
 * parts in order, so a reader must hold an index with the expected part count. Comparisons go
 * through the three properties, where a part the index does not carry reads as the not-initialized
 * value.
 */
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Index of one to three integer parts (see SifIndexFactory). Parts the index does not carry are
/// CoreDefinitions.NotInitializedSifIndex. Indices order part by part, first part first; in a
/// bucket file an index is stored as its parts, 4 bytes each, followed by an 8-byte position.
/// </summary>
public abstract class SifIndexBase : ISifIndex
{
    /// <summary>
    /// The length is set at construction; SetNoIndex and CompareIndicesAndUpdateThisIfOtherIsBigger
    /// change the values in place, which also changes GetHashCode.
    /// </summary>
    private readonly int[] _indices;

    protected SifIndexBase(params int[] indices) => _indices = indices;

    public int FirstIndex => _indices[0];
    public int SecndIndex => _indices.Length > 1 ? _indices[1] : CoreDefinitions.NotInitializedSifIndex;
    public int ThirdIndex => _indices.Length > 2 ? _indices[2] : CoreDefinitions.NotInitializedSifIndex;

    public bool NoIndex() => Array.TrueForAll(_indices, i => i == CoreDefinitions.NotInitializedSifIndex);

    public ISifIndex SetNoIndex()
    {
        Array.Fill(_indices, CoreDefinitions.NotInitializedSifIndex);
        return this;
    }

    public byte[] GetAsBytes()
    {
        var bytes = new byte[SizeOfIndices()];
        for (int i = 0; i < _indices.Length; i++)
            BitConverter.TryWriteBytes(bytes.AsSpan(i * sizeof(int)), _indices[i]);
        return bytes;
    }

    public bool ReadIndexAndCompare(BinaryReader binaryBucketReader)
    {
        bool equal = true;
        foreach (int index in _indices)
            equal &= binaryBucketReader.ReadInt32() == index;
        return equal;
    }

    public ISifIndex GetNextIndex(BinaryReader binaryBucketReader)
    {
        // The part count of this index decides how many ints are read.
        var indices = new long[_indices.Length];
        for (int i = 0; i < indices.Length; i++)
            indices[i] = binaryBucketReader.ReadInt32();
        return SifIndexFactory.Create(indices);
    }

    public void WriteIndex(BinaryWriter binaryBucketWriter)
    {
        foreach (int index in _indices)
            binaryBucketWriter.Write(index);
    }

    /// <summary>
    /// Three parts give 3*4 + 8 = 20 bytes; one part gives 12.
    /// </summary>
    public long SizeOfIndexPackage() => SizeOfIndices() + sizeof(long);

    public int SizeOfIndices() => _indices.Length * sizeof(int);

    public int CompareTwoIndices(ISifIndex other) => Compare(other, false);

    public bool CompareIndexAndReturnTrueIfOtherIsBigger(ISifIndex other, bool swapFirstAndSecondIndex = false) =>
        Compare(other, swapFirstAndSecondIndex) < 0;

    public void CompareIndicesAndUpdateThisIfOtherIsBigger(ISifIndex other, bool swapFirstAndSecondIndex = false)
    {
        if (!CompareIndexAndReturnTrueIfOtherIsBigger(other, swapFirstAndSecondIndex))
            return;
        int[] others = [other.FirstIndex, other.SecndIndex, other.ThirdIndex];
        // Only as many parts as this index holds are copied: a three-part other loses its third
        // part in a two-part index.
        Array.Copy(others, _indices, _indices.Length);
    }

    private int Compare(ISifIndex other, bool swapFirstAndSecondIndex)
    {
        // With swap, the second part decides first: (2,5) against (3,1) is smaller without swap (2
        // < 3) but bigger with it (5 > 1); ties fall to the other of the two parts, then to the
        // third.
        int result = swapFirstAndSecondIndex
            ? SecndIndex.CompareTo(other.SecndIndex) is var s and not 0 ? s : FirstIndex.CompareTo(other.FirstIndex)
            : FirstIndex.CompareTo(other.FirstIndex) is var f and not 0 ? f : SecndIndex.CompareTo(other.SecndIndex);
        return result != 0 ? result : ThirdIndex.CompareTo(other.ThirdIndex);
    }

    /// <summary>
    /// A null other sorts before any index.
    /// </summary>
    public int CompareTo(ISifIndex other) => other == null ? 1 : CompareTwoIndices(other);

    /// <summary>
    /// A one-part (4) equals a two-part (4, not initialized), since both read the same three
    /// properties.
    /// </summary>
    public bool Equals(ISifIndex other) =>
        other != null && FirstIndex == other.FirstIndex && SecndIndex == other.SecndIndex && ThirdIndex == other.ThirdIndex;

    public override bool Equals(object obj) => obj is ISifIndex other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(FirstIndex, SecndIndex, ThirdIndex);

    public override string ToString() => string.Join(",", _indices);
}

/// <summary>Index of one part.</summary>
public class SifIndexOne(int i) : SifIndexBase(i);

/// <summary>Index of two parts.</summary>
public class SifIndexTwo(int i, int j) : SifIndexBase(i, j);

/// <summary>Index of three parts.</summary>
public class SifIndexThree(int i, int j, int k) : SifIndexBase(i, j, k);
