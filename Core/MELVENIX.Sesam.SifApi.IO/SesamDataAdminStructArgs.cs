/*
 * Argument structs passed by value from native callers to the entry points. With the default
 * sequential layout, field order and types must match the native declarations. Here id is the
 * index returned by a CreateNew entry point, and the IntPtr fields carry ANSI strings or buffers
 * owned by the native caller.
 */
using System;

namespace MELVENIX.Sesam.SifApi.IO
{
    public struct CreateNewArgs
    {
        public IntPtr userFolder;
        public IntPtr modelName;
    };

    public struct GetCountArgs
    {
        public int id;
        public IntPtr cardName;
    };

    public struct GetTabDimensionArgs
    {
        public int id;
        public IntPtr cardName;
        public IntPtr tabDim;
    };

    public struct ReadExtArgs
    {
        public int id;
        public IntPtr cardName;
        public IntPtr sifRef;
        /// <summary>
        /// The number of longs at sifRef.
        /// </summary>
        public int lengthOfSifRef;
    };

    public struct ReadTextVectorArgs
    {
        public int id;
        public IntPtr cardName;
        /// <summary>
        /// A single reference, an int here and a long in WriteTextArgs.
        /// </summary>
        public int sifRef;
        public IntPtr numberOfLinesInEachCard;
    };

    public struct ReadAllArgs
    {
        public int id;
        public IntPtr cardName;
        public int blocksize;
        /// <summary>
        /// Receives int 1 when the reader reports no more data.
        /// </summary>
        public IntPtr noMoreData;
    };

    public struct CreateNewWriterArgs
    {
        public IntPtr fileName;
    };

    public struct WriteArgs
    {
        public int id;
        public IntPtr cardName;
        public IntPtr data;
        public int lengthOfData;
    };

    public struct CreateTabArgs
    {
        public int id;
        public IntPtr cardName;
        public IntPtr tabDim;
        public int lengthOfTabDim;
    };

    public struct WriteTextArgs
    {
        public int id;
        public IntPtr cardName;
        public long sifRef;
        public IntPtr textData;
    };

    public struct WriteDateArgs
    {
        public int id;
        public IntPtr programName;
        public IntPtr programVersion;
        public IntPtr programReleaseDate;
    };
}
