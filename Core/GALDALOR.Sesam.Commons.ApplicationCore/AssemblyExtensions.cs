using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Extensions to Assembly object to simplify retriving assembly version and 
    /// additional information.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Mirrors the 20-byte COFF file header; the sequential layout lets Marshal.PtrToStructure
        /// map the bytes read from the file onto these fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ImageFileHeader
        {
            public ushort Machine;
            public ushort NumberOfSections;
            public uint TimeDateStamp;
            public uint PointerToSymbolTable;
            public uint NumberOfSymbols;
            public ushort SizeOfOptionalHeader;
            public ushort Characteristics;
        }

        public static DateTime GetBuildDateTime(this Assembly assembly)
        {
            if (File.Exists(assembly.Location))
            {
                // It is at least 4 bytes because the same buffer first receives the 4-byte header
                // offset.
                var buffer = new byte[Math.Max(Marshal.SizeOf(typeof(ImageFileHeader)), 4)];
                using (var fileStream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
                {
                    // In the PE format, offset 0x3C holds the file position of the PE signature.
                    fileStream.Position = 0x3C;
                    fileStream.Read(buffer, 0, 4);
                    fileStream.Position = BitConverter.ToUInt32(buffer, 0); // COFF header offset
                    fileStream.Read(buffer, 0, 4); // "PE\0\0"
                    // The bytes after the 4-byte signature are the COFF header itself.
                    fileStream.Read(buffer, 0, buffer.Length);
                }
                // The buffer is pinned so its address stays fixed while it is marshalled; the
                // finally block unpins it even if marshalling throws.
                var pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    var coffHeader = (ImageFileHeader)Marshal.PtrToStructure(pinnedBuffer.AddrOfPinnedObject(), typeof(ImageFileHeader));
                    // TimeDateStamp counts seconds since the Unix epoch, so 86400 is one day after
                    // it; the UTC result is then converted to local time.
                    return TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + new TimeSpan(coffHeader.TimeDateStamp * TimeSpan.TicksPerSecond), TimeZoneInfo.Local);
                }
                finally
                {
                    pinnedBuffer.Free();
                }
            }
            // Reached when Location names no file, for example for an assembly loaded from memory;
            // callers then get default(DateTime) rather than an exception.
            return new DateTime();
        }

        public static string GetDescription(this Assembly a)
        {
            if (a == null)
            {
                return null;
            }
            return FileVersionInfo.GetVersionInfo(a.Location).Comments;
        }

        public static string GetLegalCopyright(this Assembly a)
        {
            if (a == null)
            {
                return null;
            }
            return FileVersionInfo.GetVersionInfo(a.Location).LegalCopyright;
        }

        public static string GetProductName(this Assembly a)
        {
            if (a == null)
            {
                return null;
            }

            // An assembly with no file has an empty Location, so its full name stands in for the
            // product name.
            if (string.IsNullOrEmpty(a.Location))
            {
                return a.FullName;
            }

            return FileVersionInfo.GetVersionInfo(a.Location).ProductName;
        }

        /// <summary>
        /// Gets a version string for this assembly in Sesam version format 
        /// (see D-2253 and D-2254 for details.)
        /// </summary>
        /// <param name="a">Assembly to evaluate</param>
        /// <returns>String version.</returns>
        public static string GetSesamVersionString(this Assembly a)
        {
            // Version 2.5.3 gives "V2.5-03", or "D2.5-03" for a development build; the build
            // number is padded to two digits.
            return string.Format("{0}{1}", IsDevelopmentVersion(a) ? "D" : "V", GetVersionString(a, "{0}.{1}-{2:00}"));
        }

        public static string GetVersionString(this Assembly a, string formatString)
        {
            if (a == null)
            {
                return null;
            }
            var version = a.GetName().Version;
            // All four components are passed, so a format string may use indexes 0 to 3.
            object[] arr = { version.Major, version.Minor, version.Build, version.Revision };
            return string.Format(CultureInfo.InvariantCulture, formatString, arr);
        }

        public static string GetVersionString(this Assembly a)
        {
            return GetVersionString(a, "{0}.{1}.{2}");
        }

        private static T GetFirstAttribute<T>(this Assembly assembly) where T : Attribute
        {
            return assembly.GetCustomAttributes(typeof(T), true)
                .Cast<T>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Determines if this assembly is a development/debug version
        /// </summary>
        /// <param name="a">Assembly to evaluate</param>
        /// <returns>True or false</returns>
        private static bool IsDevelopmentVersion(this Assembly a)
        {
            var attribute = GetFirstAttribute<AssemblyInformationalVersionAttribute>(a);
            if (attribute == null)
            {
                return false;
            }
            if (attribute.InformationalVersion == null)
            {
                return false;
            }
            // Only the text before '+' is tested, so build metadata after it is ignored; any D or
            // d left in that part, as in "1.0-dev", marks a development build.
            string informationalVersion = attribute.InformationalVersion.Split('+')[0];
            return (informationalVersion.IndexOf("D", StringComparison.InvariantCultureIgnoreCase) != -1);
        }
    }
}
