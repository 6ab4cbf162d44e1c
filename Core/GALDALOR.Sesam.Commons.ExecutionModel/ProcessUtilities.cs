/*
 * Finds and kills process trees. A process's children are found by scanning every running process
 * and comparing its parent id. On non-Windows systems that id comes from /proc/<pid>/stat, and on
 * Windows from a kernel32 Toolhelp process snapshot. KillRecursively walks this relation
 * depth-first, so descendants are killed before their parent. The async variant runs the same walk
 * on the thread pool without awaiting it. It also reports a process's private memory after
 * refreshing its cached values.
 */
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
        /// Field order and types mirror the native snapshot entry so marshalling lines up, and
        /// dwSize must hold the struct's size before the first Process32First call.
        /// </summary>
        public struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            /// <summary>
            /// The executable name is marshalled as an inline 260-character buffer, matching the
            /// native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] 
            public string szExeFile;
        };

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CloseHandle(IntPtr hObject);
        [DllImport("kernel32.dll")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        [DllImport("kernel32.dll")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Process> EnumerateChildProcesses(Process proc)
        {
            // Every process in the system is checked, and on Windows each check takes a fresh
            // snapshot, so the cost grows with the process count.
            foreach (var candidate in Process.GetProcesses())
            {
                // The id comparison keeps the process from being yielded as its own child.
                if (candidate.Id != proc.Id && GetParentProcessId(candidate.Id) == proc.Id)
                    yield return candidate;
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetMemoryUsage(Process p)
        {
            p.Refresh();
            // Refresh is needed because Process caches its counters, and the long byte count is
            // widened to double.
            return p.PrivateMemorySize64;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursivelyAsync(Process process)
        {
            // The task is not awaited, so the caller gets no completion signal and does not see
            // its exceptions.
            Task.Run(() => KillRecursively(process));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursively(Process process)
        {
            // Children first, so none is left running under a dead parent.
            foreach (var child in EnumerateChildProcesses(process).ToList())
                KillRecursively(child);
            // The check and the Kill can race with the process exiting on its own, which surfaces
            // as InvalidOperationException.
            try
            {
                if (!process.HasExited)
                    process.Kill();
            }
            catch (InvalidOperationException)
            {
                // It ended meanwhile.
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillRecursively(int processId)
        {
            // An id with no running process makes GetProcessById throw before any killing starts.
            KillRecursively(Process.GetProcessById(processId));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetParentProcessId(int currentProcessId)
        {
            if (!OperatingSystem.IsWindows())
            {
                // /proc/<pid>/stat: "pid (name) state ppid ..."; the name may hold spaces.
                try
                {
                    var stat = File.ReadAllText($"/proc/{currentProcessId}/stat");
                    // For "1234 (my app) S 1 ...", the text after the last ')' plus a space is "S
                    // 1 ...", so fields[1] is "1", the parent id.
                    var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    return int.Parse(fields[1]);
                }
                catch (IOException)
                {
                    // If the stat file cannot be read, for example because the process has already
                    // gone, the result is 0, which matches no parent in the scan.
                    return 0;
                }
            }

            var snapshot = CreateToolhelp32Snapshot(2 /* TH32CS_SNAPPROCESS */, 0);
            try
            {
                // Process32First would reject the entry without dwSize set to the marshalled size.
                var entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf<PROCESSENTRY32>() };
                for (var more = Process32First(snapshot, ref entry); more; more = Process32Next(snapshot, ref entry))
                {
                    if (entry.th32ProcessID == currentProcessId)
                        return (int)entry.th32ParentProcessID;
                }
                // 0 means the id was not in the snapshot.
                return 0;
            }
            finally
            {
                // The handle is closed in finally, so it is also released on the early return
                // inside the loop.
                CloseHandle(snapshot);
            }
        }
    }
}
