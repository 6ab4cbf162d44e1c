/*
 * Attaches and releases a Windows console for the process through kernel32 calls, and points the
 * .NET Console writers at it or away from it. ShowConsole allocates a console only when none is
 * attached, then opens the console output device and installs an auto-flushing writer as
 * Console.Out. HideConsole first silences Console.Out and Console.Error and then frees the
 * console. ReadKeyWithTimeOut polls the keyboard until a deadline.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace MELVENIX.Sesam.Wind.Helpers.Console
{
    [SuppressUnmanagedCodeSecurity]
    public static class ConsoleManager
    {
        const string Kernel32_DllName = "kernel32.dll";

        [DllImport(Kernel32_DllName, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool AllocConsole();

        [DllImport(Kernel32_DllName)]
        private static extern bool FreeConsole();

        [DllImport(Kernel32_DllName)]
        private static extern IntPtr GetConsoleWindow();

        [DllImport(Kernel32_DllName, SetLastError = true)]
        private static extern IntPtr CreateFile(
          string lpFileName,
          uint dwDesiredAccess,
          uint dwShareMode,
          uint lpSecurityAttributes,
          uint dwCreationDisposition,
          uint dwFlagsAndAttributes,
          uint hTemplateFile
        );

        /// <summary>
        /// GetConsoleWindow returns zero when the process has no console window, so this is the
        /// attached-console test that both ShowConsole and HideConsole use.
        /// </summary>
        private static bool HasConsole => !(GetConsoleWindow() == IntPtr.Zero);

        private const int MY_CODE_PAGE = 437;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint OPEN_EXISTING = 0x00000003;

        private static void SetOutAndErrorNull()
        {
            System.Console.SetOut(TextWriter.Null);
            System.Console.SetError(TextWriter.Null);
        }

        public static void ShowConsole() 
        {
            void InitializeConsole()
            {
                // After AllocConsole, Console.Out is not tied to the new console, so the output
                // device is opened by name with write access and wrapped in a stream; the
                // SafeFileHandle owns the handle and releases it with the stream.
                var stdHandle = CreateFile("CONOUT$", GENERIC_WRITE, FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);
                var safeFileHandle = new SafeFileHandle(stdHandle, true);
                var fileStream = new FileStream(safeFileHandle, FileAccess.Write);
                // Registering CodePagesEncodingProvider makes Windows code pages such as this one
                // available to GetEncoding on .NET Core and later.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                Encoding encoding = Encoding.GetEncoding(MY_CODE_PAGE);
                var standardOutput = new StreamWriter(fileStream, encoding) { AutoFlush = true };
                System.Console.SetOut(standardOutput);
            }

            if (!HasConsole)
            {
                AllocConsole();
                InitializeConsole();
            }
        }

        public static void HideConsole() 
        {
            if (HasConsole)
            {
                // The writers are swapped for TextWriter.Null before FreeConsole so that later
                // Console writes are discarded instead of reaching a released console.
                SetOutAndErrorNull();
                FreeConsole();
            }
        }

        public static ConsoleKeyInfo ReadKeyWithTimeOut(double timeOutMs) 
        {
            var now = DateTime.Now;
            var finalTime = now.AddMilliseconds(timeOutMs);
            while (DateTime.Now < finalTime)
            {
                // ReadKey without arguments echoes the pressed key to the console.
                if (System.Console.KeyAvailable)
                    return System.Console.ReadKey();
                // Polling every 200 ms means the wait can run up to about 200 ms past timeOutMs;
                // with 1000 ms the keyboard is checked about five times.
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(200));
            }
            // On timeout a Spacebar key with no modifiers is returned, so callers cannot tell a
            // timeout from a real space press.
            return new ConsoleKeyInfo(' ', ConsoleKey.Spacebar, false, false, false);
        }
    }
}
