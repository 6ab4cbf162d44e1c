#nullable enable
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Newtonsoft.Json;

namespace GALDALOR.Sesam.Commons.ExecutionModel
{
    public static class ProcessUtilities
    {
        /// <summary>
        /// Mirrors the Win32 process entry record field for field, so the order and types must not
        /// change or the marshalled data would be misread.
        /// </summary>
        public struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            /// <summary>
            /// This field links each entry to its parent, which makes walking a process tree
            /// possible.
            /// </summary>
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            /// <summary>
            /// The executable name is a fixed 260-character inline buffer, not a pointer, which is
            /// why it is marshalled by value.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] 
            public string szExeFile;
        };

        /// <summary>
        /// Any snapshot handle obtained here must be released through CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CloseHandle(IntPtr hObject);
        /// <summary>
        /// Win32 requires dwSize to be set to the size of the entry before the first call, or the
        /// call fails.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        /// <summary>
        /// Process32Next reuses the same entry, so copy out any fields that are needed before
        /// advancing.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Process> EnumerateChildProcesses(Process proc)
        {
            yield return (Process) null!;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetMemoryUsage(Process p)
        {
            return (double) 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursivelyAsync(Process process)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursively(Process process)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursively(int processId)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetParentProcessId(int currentProcessId)
        {
            return 0;
        }
    }
}
