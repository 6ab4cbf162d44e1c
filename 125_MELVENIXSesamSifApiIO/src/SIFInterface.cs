/*
 * Plain argument records whose string and integer-array fields are raw pointers, so the memory
 * behind them is managed by whoever fills the struct. Fields with a length alongside a pointer
 * give the element count that the pointer itself cannot carry. The structs have no methods, and C#
 * structs default to sequential layout, so field order fixes the memory layout.
 */
#pragma warning disable CS1591
#pragma warning disable CS8632

using System;

namespace MELVENIX.Sesam.SifApi.IO;

public struct CreateNewArgs
{
    public IntPtr userFolder;   // string
    public IntPtr modelName;    // string
}

public struct CreateNewWriterArgs
{
    public IntPtr fileName;     // string
}

// sif_create_tab()
public struct CreateTabArgs
{
    public int id;
    public IntPtr cardName;         // string
    public IntPtr tabDim;           // int []
    /// <summary>
    /// The number of int elements behind tabDim. For example, a two-dimensional table would need
    /// tabDim to point at two ints and this set to 2.
    /// </summary>
    public int lengthOfTabDim;
}

public struct GetCountArgs
{
    public int id;
    public IntPtr cardName;         // string
}

// sif_get_tab_dimension()
public struct GetTabDimensionArgs
{
    public int id;
    public IntPtr cardName;         // string
    public IntPtr tabDim;           // int []
}

public struct ReadAllArgs
{
    public int id;
    public IntPtr cardName;         // string
    public int blocksize;
    public IntPtr noMoreData;       // bool
}

// sif_read_ext()
public struct ReadExtArgs
{
    public int id;
    public IntPtr cardName;         // string
    public IntPtr sifRef;           // int []
    public int lengthOfSifRef;
}

public struct ReadTextVectorArgs
{
    public int id;
    public IntPtr cardName;         // string
    public int sifRef;
    public IntPtr numberOfLinesInEachCard;          // int []
}

public struct WriteArgs
{
    public int id;
    public IntPtr cardName;         // string
    public IntPtr data;             // string
    public int lengthOfData;
}

public struct WriteDateArgs
{
    public int id;
    public IntPtr programName;      // string
    public IntPtr programVersion;   // string
    public IntPtr programReleaseDate;    // string
}

public struct WriteTextArgs
{
    public int id;
    public IntPtr cardName;         // string
    /// <summary>
    /// A 64-bit value here, while ReadTextVectorArgs holds sifRef as a 32-bit int, so the two
    /// structs do not share a layout for this field.
    /// </summary>
    public Int64 sifRef;
    public IntPtr textData;      // string
}

#pragma warning restore CS8632
