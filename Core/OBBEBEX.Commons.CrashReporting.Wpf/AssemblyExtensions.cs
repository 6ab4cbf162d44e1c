using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq;
using System.Globalization;


namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Reads the TimeDateStamp of the COFF file header from the assembly file, as seconds since
        /// the 1970 epoch, and turns it into a DateTime; when the file isn't found, for example
        /// when Location is empty, it returns default(DateTime).
        /// </summary>
        public static DateTime GetBuildDateTime(this Assembly assembly)
        {
            if (File.Exists(assembly.Location))
            {
                // Twenty bytes for the header struct (2+2+4+4+4+2+2), and never fewer than the
                // four needed for the offset read below.
                var buffer = new byte[Math.Max(Marshal.SizeOf(typeof(ImageFileHeader)), 4)];
                using (var fileStream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
                {
                    // Offset 0x3C of the DOS header holds the file offset of the PE signature.
                    fileStream.Position = 0x3C;
                    fileStream.Read(buffer, 0, 4);
                    // Jumps to the PE signature, using the little-endian offset just read.
                    fileStream.Position = BitConverter.ToUInt32(buffer, 0);
                    // Reads past the four-byte PE signature so that the next read starts at the
                    // COFF file header.
                    fileStream.Read(buffer, 0, 4);
                    fileStream.Read(buffer, 0, buffer.Length);
                }
                // Pinned so its address stays fixed while PtrToStructure copies the bytes into the
                // struct.
                var pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    var coffHeader = (ImageFileHeader)Marshal.PtrToStructure(pinnedBuffer.AddrOfPinnedObject(), typeof(ImageFileHeader));

                    // Each second is TimeSpan.TicksPerSecond ticks, so a stamp of 86400 gives
                    // midnight one day after the epoch; that value is then passed through
                    // ConvertTime to the local zone.
                    return TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1) + new TimeSpan(coffHeader.TimeDateStamp * TimeSpan.TicksPerSecond), TimeZoneInfo.Local);
                }
                finally
                {
                    pinnedBuffer.Free();
                }
            }

            return new DateTime();
        }

        /// <summary>
        /// Extension method to return the Description of an Assembly, if it has one specified.
        /// </summary>
        /// <param name="a">The assembly to examine.</param>
        /// <returns>The assembly's description, or null if no assembly is given.</returns>
        public static string? GetDescription(this Assembly? a)
        {
            if (a == null) return null;
            return FileVersionInfo.GetVersionInfo(a.Location).Comments;
        }

        /// <summary>
        /// Extension method to return the Legal Copyright of an Assembly, if it has one specified.
        /// </summary>
        /// <param name="a">The assembly to examine.</param>
        /// <returns>The assembly's legal copyright.</returns>
        public static string? GetLegalCopyright(this Assembly? a)
        {
            if (a == null) return null;
            return FileVersionInfo.GetVersionInfo(a.Location).LegalCopyright;
        }

        /// <summary>
        /// Extension method to return the product name of an Assembly, if it has one specified.
        /// </summary>
        /// <param name="a">The assembly to examine.</param>
        /// <returns>The assembly's product name.</returns>
        public static string? GetProductName(this Assembly? a)
        {
            if (a == null) return null;
            return FileVersionInfo.GetVersionInfo(a.Location).ProductName;
        }

        public static string GetProgramHeader(this Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return string.Format("{0} {1}\n{2}\n", fileVersionInfo.ProductName.ToUpper(), AssemblyExtensions.GetSesamVersionString(assembly), fileVersionInfo.LegalCopyright.Replace("©", "(C)"));
        }

        public static string GetSesamBuildDate(this Assembly assembly)
        {
            return AssemblyExtensions.GetSesamBuildDate(assembly, false);
        }

        /// <summary>
        /// Formats the build time in UTC as a two-digit day, en-GB month abbreviation and year,
        /// optionally followed by 24-hour HH:mm, with the whole string upper-cased.
        /// </summary>
        public static string GetSesamBuildDate(this Assembly assembly, bool includeTime)
        {
            var invariantCulture = new CultureInfo("en-GB");
            var format = "dd-MMM-yyyy";
            if (includeTime)
                format += " HH:mm";
            var utc = assembly.GetBuildDateTime().ToUniversalTime();
            return utc.ToString(format, invariantCulture).ToUpper();
        }

        /// <summary>
        /// Example: version 3.4.7 on a non-development build gives V3.4-07; the build number is
        /// padded to two digits and the revision is left out.
        /// </summary>
        public static string GetSesamVersionString(this Assembly a)
        {
            return string.Format("{0}{1}", a.IsDevelopmentVersion() ? "D" : "V", a.GetVersionString("{0}.{1}-{2:00}"));
        }

        /// <summary>
        /// The format string sees Major, Minor, Build and Revision as arguments 0 to 3; Build and
        /// Revision are -1 when the version leaves them unset.
        /// </summary>
        public static string? GetVersionString(this Assembly? a, string? formatString)
        {
            if (a is null) return null;
            Version version = a.GetName().Version;
            return string.Format(CultureInfo.InvariantCulture, formatString, (ReadOnlySpan<object>)new object[4]
            {
        version.Major,
        version.Minor,
        version.Build,
        version.Revision
            });
        }

        public static string? GetVersionString(this Assembly a)
        {
            return a.GetVersionString("{0}.{1}.{2}");
        }

        public static string? GetLongVersionString(this Assembly a)
        {
            return a.GetVersionString("{0}.{1}.{2}.{3}");
        }

        /// <summary>
        /// Returns null when the assembly has no attribute of type T.
        /// </summary>
        private static T? GetFirstAttribute<T>(this Assembly assembly) where T : Attribute
        {
            return assembly.GetCustomAttributes(typeof(T), true).Cast<T>().FirstOrDefault<T>();
        }

        /// <summary>
        /// True when the informational version, cut at the first '+', contains a D in either case:
        /// 1.2.0-dev+abc is a development build, and 1.2.0+dab is not, because the text after '+'
        /// is ignored.
        /// </summary>
        private static bool IsDevelopmentVersion(this Assembly a)
        {
            var firstAttribute = AssemblyExtensions.GetFirstAttribute<AssemblyInformationalVersionAttribute>(a);
            if (firstAttribute is null) return false;
            if (firstAttribute.InformationalVersion is null) return false;
            return firstAttribute.InformationalVersion.Split('+')[0].IndexOf("D", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Mirrors the 20-byte COFF file header field by field; order and sizes must match, because
        /// PtrToStructure maps the bytes in sequence and that puts TimeDateStamp at offset 4.
        /// </summary>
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
    }
}
