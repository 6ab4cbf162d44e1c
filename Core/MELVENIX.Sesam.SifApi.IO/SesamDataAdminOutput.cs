/*
 * Exposes stateful SIF writing sessions to native callers through static entry points.
 * CreateNewEntryPoint opens a writer for a file name and returns its index in Writers. The other
 * calls take that id, copy strings, numbers and dimensions out of native memory, and forward them
 * to the writer. A failure passes the exception message to the error callback and returns -1.
 * DestroyEntryPoint disposes a writer and nulls its slot, so other ids keep their index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.IO
{
    public static class SesamDataAdminOutput
    {
        /// <summary>
        ///     List of our sif writers that maintain the stateful session
        /// </summary>
        private static readonly List<ISifDataWriter> Writers = new List<ISifDataWriter>();

        /// <summary>
        /// Next id. It only advances after a successful Add, so it matches Writers.Count and each
        /// id is a list index.
        /// </summary>
        private static int _counter;

        public delegate int CreateNewEntryPointDelegate(CreateNewWriterArgs args, IntPtr errFun);

        public static int CreateNewEntryPoint(CreateNewWriterArgs args, IntPtr errFun)
        {
            try
            {
                var fileName = Marshal.PtrToStringAnsi(args.fileName);
                Writers.Add(SifFileWriterAdapterFactory.Create(fileName));
                return _counter++;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate bool DestroyEntryPointDelegate(int id);

        /// <summary>
        /// A null slot makes later calls with this id fail through the error path. Repeating the
        /// destroy returns false.
        /// </summary>
        public static bool DestroyEntryPoint(int id)
        {
            try
            {
                Writers[id].Dispose();
                Writers[id] = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public delegate int GetTabDimensionEntryPointDelegate(GetTabDimensionArgs args, IntPtr errFun);

        public static int GetTabDimensionEntryPoint(GetTabDimensionArgs args, IntPtr errFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                var dims = Writers[args.id].GetTabDimensions(cardname);
                // The array holds the dimension count plus one slot per dimension. For example,
                // {5, 7} gives {2, 5, 7}, so tabDim must have room for that many longs.
                var lengthAndDims = new long[dims.Length + 1];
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
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int WriteEntryPointDelegate(WriteArgs args, IntPtr errFun);

        public static int WriteEntryPoint(WriteArgs args, IntPtr errFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                // data must point to lengthOfData doubles, which are copied before the writer sees
                // them.
                var lenOfData = new double[args.lengthOfData];
                Marshal.Copy(args.data, lenOfData, 0, lenOfData.Length);

                Writers[args.id].Write(cardname, lenOfData);

                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int CreateTabEntryPointDelegate(CreateTabArgs args, IntPtr errFun);

        public static unsafe int CreateTabEntryPoint(CreateTabArgs args, IntPtr errFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                // The dimensions are read straight from native memory through a Span, so tabDim
                // must point to lengthOfTabDim longs.
                Span<long> tabDim = new Span<long>((void*) args.tabDim, args.lengthOfTabDim);
                // The volume is the product of all dimensions, made positive. For example, {3, -4}
                // gives 12, and no dimensions give 1.
                long volume = 1;
                for (int i = 0; i < tabDim.Length; i++)
                {
                    volume *= tabDim[i];
                }

                volume = Math.Abs(volume);

                // ToArray copies the dimensions into a managed array, so the writer holds no view
                // of native memory.
                Writers[args.id].CreateTab(cardname, tabDim.ToArray(), volume);
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int WriteTextEntryPointDelegate(WriteTextArgs args, IntPtr errFun);

        public static int WriteTextEntryPoint(WriteTextArgs args, IntPtr errFun)
        {
            try
            {
                var cardName = Marshal.PtrToStringAnsi(args.cardName);
                var textData = Marshal.PtrToStringAnsi(args.textData);
                // The single string becomes a one-line text list.
                Writers[args.id].WriteText(cardName, args.sifRef, new List<string> {textData});
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int WriteDateOrTextEntryPointDelegate(WriteTextArgs args, IntPtr charFun, IntPtr errFun);

        public static int WriteDateOrTextEntryPoint(WriteTextArgs args, IntPtr charFun, IntPtr errFun)
        {
            try
            {
                var cardName = Marshal.PtrToStringAnsi(args.cardName);
                var fileContent = new List<string>();
                int i = 0;
                // charFun is called with indexes 0, 1, 2 and so on, and each ANSI string it
                // returns becomes one line. The first null or empty string ends the list; for
                // example, "A", "B", "" yields two lines.
                do
                {
                    var textData = Marshal.PtrToStringAnsi(
                        SesamDataAdminCommon.InvokeFunctionA(charFun, i++));
                    if (textData?.Length > 0)
                        fileContent.Add(textData);
                    else
                        break;
                } while (true);

                Writers[args.id].WriteText(cardName, args.sifRef, fileContent);
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int WriteDateEntryPointDelegate(WriteDateArgs args, IntPtr errFun);

        public static int WriteDateEntryPoint(WriteDateArgs args, IntPtr errFun)
        {
            try
            {
                var programName = Marshal.PtrToStringAnsi(args.programName);
                var programVersion = Marshal.PtrToStringAnsi(args.programVersion);
                var programReleaseDate = Marshal.PtrToStringAnsi(args.programReleaseDate);

                Writers[args.id].WriteDate(programName, programVersion, programReleaseDate);
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int CloseEntryPointDelegate(int args, IntPtr errFun);

        public static int CloseEntryPoint(int args, IntPtr errFun)
        {
            try
            {
                Writers[args].Close();
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }

        public delegate int WriteSIFFileEntryPointDelegate(GetCountArgs args, IntPtr errFun);

        public static int WriteSIFFileEntryPoint(GetCountArgs args, IntPtr errFun)
        {
            try
            {
                var cardname = Marshal.PtrToStringAnsi(args.cardName);
                // The id and card name arrive in GetCountArgs.
                Writers[args.id].WriteSifFile(cardname);
                return 0;
            }
            catch (Exception ex)
            {
                SesamDataAdminCommon.HandleError(ex.Message, errFun);
                return -1;
            }
        }
    }
}
