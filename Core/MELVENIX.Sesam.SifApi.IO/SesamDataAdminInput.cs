/*
 * Exposes stateful SIF reading sessions to native callers through static entry points.
 * CreateNewEntryPoint opens a reader and returns its index in Readers, and the other calls take
 * that id and forward to the reader. Results are handed back by asking native allocation or
 * table-of-contents callbacks for buffers through InvokeFunctionA or InvokeFunctionC and copying
 * into them. A failure is reported by passing the exception message to the error callback and
 * returning -1, false or nothing. DestroyEntryPoint disposes a reader and nulls its slot, so ids
 * are not reused.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.IO
{
    public static class SesamDataAdminInput
    {
        /// <summary>
        ///     List of our sif readers that maintain the stateful session
        /// </summary>
        private static readonly List<ISifDataReader> Readers = new List<ISifDataReader>();

        /// <summary>
        /// Next id to hand out. It is incremented only after a successful Add, so it stays equal to
        /// Readers.Count and each id is the reader's list index.
        /// </summary>
        private static int _counter;


        public delegate int CreateNewEntryPointDelegate(CreateNewArgs args, IntPtr errorFun);

        /// <summary>
        /// Both names are read as ANSI strings. If creating the reader throws, nothing is added and
        /// the counter does not advance, so the next id still matches the next list slot.
        /// </summary>
        public static int CreateNewEntryPoint(CreateNewArgs args, IntPtr errorFun)
        {
            try
            {
                var userFoldername = Marshal.PtrToStringAnsi(args.userFolder);
                var modelName = Marshal.PtrToStringAnsi(args.modelName);
                Readers.Add(SifDataReaderFactory.CreateAutoSinBacking(userFoldername, modelName, false, out bool _));
                return _counter++;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }

        public delegate bool DestroyEntryPointDelegate(int id);

        /// <summary>
        /// The slot is set to null rather than removed, so the other readers keep their indexes.
        /// Later calls with this id throw on the null entry and are reported as failures. A
        /// repeated destroy or an out-of-range id returns false and reports nothing.
        /// </summary>
        public static bool DestroyEntryPoint(int id)
        {
            try
            {
                Readers[id].Dispose();
                Readers[id] = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public delegate int CreateModelEntryPointDelegate(int args, IntPtr errorFun);

        public static int CreateModelEntryPoint(int args, IntPtr errorFun)
        {
            try
            {
                return Readers[args].CreateModel();
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }

        public delegate int CloseEntryPointDelegate(int args, IntPtr errorFun);

        public static int CloseEntryPoint(int args, IntPtr errorFun)
        {
            try
            {
                Readers[args].Close();
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }

        public delegate int GetTabDimensionEntryPointDelegate(GetTabDimensionArgs args, IntPtr errorFun);

        /// <summary>
        /// Fills the caller's tabDim buffer with the number of dimensions followed by each
        /// dimension. For example, dims {5, 7} give {2, 5, 7, 0}. All four longs are copied, so
        /// tabDim must have room for four. More than three dimensions raise an exception, which is
        /// reported through errorFun.
        /// </summary>
        public static int GetTabDimensionEntryPoint(GetTabDimensionArgs args, IntPtr errorFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                var dims = Readers[args.id].GetTabDimensions(cardname);
                var lengthAndDims = new long[4];
                lengthAndDims[0] = dims.Length;
                for (var i = 0; i < dims.Length; i++)
                {
                    lengthAndDims[i + 1] = dims[i];
                }

                Marshal.Copy(lengthAndDims, 0, args.tabDim, lengthAndDims.Length);
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }

        public delegate long GetCountEntryPointDelegate(GetCountArgs args, IntPtr errorFun);

        /// <summary>
        /// -1 is also the error result, so the caller must treat a negative count as a failure.
        /// </summary>
        public static long GetCountEntryPoint(GetCountArgs args, IntPtr errorFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                return Readers[args.id].GetCount(cardname);
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }

        public delegate int ReadExtEntryPointDelegate(ReadExtArgs args, IntPtr allocationFun, IntPtr errorFun);

        public static int ReadExtEntryPoint(ReadExtArgs args, IntPtr allocationFun, IntPtr errorFun)
        {
            try
            {
                var textListNr = new long[args.lengthOfSifRef];
                // sifRef must point to lengthOfSifRef longs, which are copied into a managed array
                // before the read.
                Marshal.Copy(args.sifRef, textListNr, 0, textListNr.Length);
                var data = Readers[args.id]
                    .ReadExt(Marshal.PtrToStringAnsi(args.cardName), textListNr);
                // Null or empty data makes no allocations and still returns 0.
                if (data != null && data.Length != 0)
                {
                    int i = 0;
                    // The first element holds how many blocks follow.
                    var treadSize = data[i++];

                    for (var siRecords = 0; siRecords < treadSize; siRecords++)
                    {
                        // Each block starts with its own length in elements, and that length
                        // counts the leading element too. The whole block, length included, is
                        // copied, and i then jumps to the next block. For example, {2, 3, a, b, 2,
                        // c} yields the blocks {3, a, b} and {2, c}.
                        var blockSize = (int) data[i];

                        // allocate storage for returning data
                        IntPtr cardInfo = SesamDataAdminCommon.InvokeFunctionA(allocationFun, blockSize);

                        // copy data into allocation
                        Marshal.Copy(data, i, cardInfo, blockSize);
                        i += blockSize;
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }


        public delegate void SetFirstTimeReadAllEntryPointDelegate(GetCountArgs args, IntPtr errorFun);

        public static void SetFirstTimeReadAllEntryPoint(GetCountArgs args, IntPtr errorFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                Readers[args.id].SetFirstTimeReadAll(cardname);
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
            }
        }


        public delegate void ReadAllEntryPointDelegate(ReadAllArgs args, IntPtr allocationFun, IntPtr errorFun);

        public static void ReadAllEntryPoint(ReadAllArgs args, IntPtr allocationFun, IntPtr errorFun)
        {
            try
            {
                var data = Readers[args.id]
                    .ReadAll(Marshal.PtrToStringAnsi(args.cardName), args.blocksize, out var noMoreData);
                // Only a true flag is written back, as int 1. Otherwise the caller's value is left
                // as it was, so it must be set before the call.
                if (noMoreData)
                {
                    Marshal.Copy(new int[] {1}, 0, args.noMoreData, 1);
                }

                // Each block gets its own allocation, sized to its Data length, in the order the
                // reader returns them.
                foreach (ISifData block in data)
                {
                    // allocate storage for returning data
                    IntPtr cardInfo = SesamDataAdminCommon.InvokeFunctionA(allocationFun, block.Data.Length);
                    // copy data into allocation
                    Marshal.Copy(block.Data, 0, cardInfo, block.Data.Length);
                }
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
            }
        }

        public delegate bool ReadTextEntryPointDelegate(ReadExtArgs args, IntPtr allocationFun, IntPtr errorFun);

        public static bool ReadTextEntryPoint(ReadExtArgs args, IntPtr allocationFun, IntPtr errorFun)
        {
            try
            {
                var textListNr = new long[args.lengthOfSifRef];
                Marshal.Copy(args.sifRef, textListNr, 0, textListNr.Length);
                var retVal = Readers[args.id].ReadText(Marshal.PtrToStringAnsi(args.cardName)
                    , textListNr, out var inputData);
                // The allocation is sized by character count. ASCII uses one byte per character,
                // so the copied bytes fill it exactly.
                IntPtr cardInfo = SesamDataAdminCommon.InvokeFunctionA(allocationFun, inputData.Length);
                var textBuffer = Encoding.ASCII.GetBytes(inputData);
                // copy data into allocation
                Marshal.Copy(textBuffer, 0, cardInfo, textBuffer.Length);

                // The reader's own flag is returned, whether or not any text came back.
                return retVal;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return false;
            }
        }

        public delegate bool ReadTextVectorEntryPointDelegate(ReadTextVectorArgs args, IntPtr allocationFun,
            IntPtr allocationFun2, IntPtr errorFun);

        public static bool ReadTextVectorEntryPoint(ReadTextVectorArgs args, IntPtr allocationFun,
            IntPtr allocationFun2, IntPtr errorFun)
        {
            try
            {
                // Only one text reference is requested, wrapped in a one-element array.
                var textListNr = new long[] {args.sifRef};
                var cardName = Marshal.PtrToStringAnsi(args.cardName);
                var data = Readers[args.id]
                    .ReadText(cardName, textListNr);

                // allocationFun2 is asked for room for the card count plus one line count per
                // card. It is filled only after every line has been sent.
                IntPtr numTextLines = SesamDataAdminCommon.InvokeFunctionA(allocationFun2, data.Count + 1);
                int[] numOfLinesPerCard = new int[data.Count + 1];
                numOfLinesPerCard[0] = data.Count; //number of cards
                int indexCard = 0;
                bool gotData = false;

                foreach (ISifData block in data)
                {
                    int numOfLines = 0;
                    foreach (string line in block.TextList)
                    {
                        // Every line gets its own allocation from allocationFun, sized by its
                        // character count.
                        IntPtr cardInfo = SesamDataAdminCommon.InvokeFunctionA(allocationFun, line.Length);
                        var textBuffer = Encoding.ASCII.GetBytes(line);
                        // copy data into allocation
                        Marshal.Copy(textBuffer, 0, cardInfo, textBuffer.Length);
                        numOfLines++;
                        gotData = true;
                    }

                    // The pre-increment keeps slot 0 for the card count. For example, two cards
                    // with 3 and 1 lines give {2, 3, 1}.
                    numOfLinesPerCard[++indexCard] = numOfLines;
                }
                Marshal.Copy(numOfLinesPerCard, 0, numTextLines, numOfLinesPerCard.Length);

                // True only if at least one line was sent, not merely if cards were found.
                return gotData;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return false;
            }
        }

        public delegate int GetTocEntryPointDelegate(int id, IntPtr tocFun, IntPtr errorFun);

        public static int GetTocEntryPoint(int id, IntPtr tocFun, IntPtr errorFun)
        {
            try
            {
                var toc = Readers[id].GetToc();

                foreach (var tocEntry in toc)
                {
                    var item = tocEntry.Value;

                    // tocFun is called once per entry with its count and three indexes. It returns
                    // a buffer that receives the entry name as ASCII bytes.
                    IntPtr cardname = SesamDataAdminCommon.InvokeFunctionC(tocFun, item.Count, item.FirstIndex,
                        item.SecndIndex, item.ThirdIndex);
                    var cardnameData = Encoding.ASCII.GetBytes(item.Name);
                    Marshal.Copy(cardnameData, 0, cardname, cardnameData.Length);
                }

                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errorFun);
                return -1;
            }
        }
    }
}
