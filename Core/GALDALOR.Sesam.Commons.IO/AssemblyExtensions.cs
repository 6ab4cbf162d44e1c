/*
 * Extension methods that read descriptive and version data about an assembly for program headers
 * and listings. Some read the file's version resource through FileVersionInfo, some read assembly
 * attributes, and the build time comes from the linker timestamp in the PE header of the assembly
 * file. GetProgramHeader and GetSesamVersionString combine these pieces, and every version string
 * goes through GetVersionString with an invariant-culture format.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace GALDALOR.Sesam.Commons.IO;

public static class AssemblyExtensions
{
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

    /// <summary>
    /// Reads the first 2048 bytes of the assembly file. The int at offset 60 is the file offset of
    /// the PE signature; 8 bytes past it, after the 4-byte signature, Machine and NumberOfSections,
    /// sits the linker timestamp in seconds since 1970 UTC.
    /// </summary>
    public static DateTime GetBuildDateTime(this Assembly assembly, TimeZoneInfo? target = null)
    {
        const int peHeaderOffset = 60;
        const int linkerTimestampOffset = 8;

        string filePath = assembly.Location;
        byte[] buffer = new byte[2048];

        using (FileStream stream = new(filePath, FileMode.Open, FileAccess.Read))
        {
            _ = stream.Read(buffer, 0, 2048);
        }

        int i = BitConverter.ToInt32(buffer, peHeaderOffset);
        // For example, a stored value of 86400 gives midnight UTC one day after the epoch, before
        // it is converted to the target zone or to local time.
        int secondsSince1970 = BitConverter.ToInt32(buffer, i + linkerTimestampOffset);
        DateTime dt = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        dt = dt.AddSeconds(secondsSince1970);
        TimeZoneInfo targetTimeZone = target ?? TimeZoneInfo.Local;
        dt = TimeZoneInfo.ConvertTimeFromUtc(dt, targetTimeZone);

        return dt;
    }

    /// <summary>
    /// A null assembly returns null; otherwise this returns the Comments field of the file version
    /// resource.
    /// </summary>
    public static string? GetDescription(this Assembly a)
    {
        if (a == null) return null;
        FileVersionInfo info = FileVersionInfo.GetVersionInfo(a.Location);
        return info.Comments;
    }

    public static string? GetLegalCopyright(this Assembly a)
    {
        if (a == null) return null;
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(a.Location);
        return versionInfo.LegalCopyright;
    }

    public static string? GetProductFamily(this Assembly assembly)
    {
        // GetFirstAttribute searches inherited attributes too and returns null when none is
        // present, so the property access is null-conditional.
        AssemblyProductFamilyAttribute? attr = assembly.GetFirstAttribute<AssemblyProductFamilyAttribute>();
        return attr?.ProductFamily;
    }

    public static string? GetProductHomePage(this Assembly a)
    {
        AssemblyProductHomePageAttribute? attr = a.GetFirstAttribute<AssemblyProductHomePageAttribute>();
        return attr?.HomePage;
    }

    public static string? GetProductName(this Assembly a)
    {
        if (a == null) return null;
        FileVersionInfo info = FileVersionInfo.GetVersionInfo(a.Location);
        return info.ProductName;
    }

    public static string GetProgramHeader(this Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException("assembly");
        }

        FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
        return $"{info.ProductName!.ToUpper()} {assembly.GetSesamVersionString()}" + '\n' +
               $"{info.LegalCopyright!.Replace("©", "(C)")}" + '\n';
    }

    public static string GetSesamBuildDate(this Assembly assembly)
    {
        return assembly.GetSesamBuildDate(false);
    }

    /// <summary>
    /// The en-GB culture fixes the month abbreviations to English, and the result is upper-cased.
    /// The time is added only when includeTime is set.
    /// </summary>
    public static string GetSesamBuildDate(this Assembly assembly, bool includeTime)
    {
        CultureInfo culture = new("en-GB");
        string format = "dd-MMM-yyyy";
        if (includeTime)
        {
            format += " HH:mm";
        }

        DateTime dateTime = assembly.GetBuildDateTime(null);
        // NOTE:
        // For some platforms TimeZoneInfo.ConvertTimeFromUtc() doesn't really do its job
        // so we'll have to do it the rough way
        dateTime = dateTime.ToUniversalTime();

        return dateTime.ToString(format, culture).ToUpper();
    }

    public static string GetSesamVersionString(this Assembly a)
    {
        return $"{(a.IsDevelopmentVersion() ? 'D' : 'V')}" + a.GetVersionString("{0}.{1}-{2:00}");
    }

    /// <summary>
    /// The format string receives Major, Minor, Build and Revision as {0} to {3}. A null assembly
    /// returns null, and a missing Version would throw.
    /// </summary>
    public static string? GetVersionString(this Assembly? a, string formatString)
    {
        if (a == null) return null;

        Version? v = a.GetName().Version!;

        // Always use invariant culture when writing version strings
        return string.Format(CultureInfo.InvariantCulture, formatString,
            v.Major, v.Minor, v.Build, v.Revision);
    }

    public static string? GetVersionString(this Assembly a)
    {
        return a.GetVersionString("{0}.{1}.{2}");
    }

    public static string? GetLongVersionString(this Assembly a)
    {
        return a.GetVersionString("{0}.{1}.{2}.{3}");
    }

    private static T? GetFirstAttribute<T>(this Assembly assembly) where T : Attribute
    {
        return assembly.GetCustomAttributes(typeof(T), true)
                       .Cast<T>()
                       .FirstOrDefault();
    }

    /// <summary>
    /// Only the part of the informational version before '+' is searched, case-insensitively, for a
    /// 'D'. For example, "1.2.3-dev+abc" counts as development, while "1.2.3+Dabc" does not.
    /// </summary>
    private static bool IsDevelopmentVersion(this Assembly a)
    {
        // Check for IsDevelopment tag in Information Version
        AssemblyInformationalVersionAttribute? attr = a.GetFirstAttribute<AssemblyInformationalVersionAttribute>();

        if (attr == null) return false;
        if (attr.InformationalVersion == null) return false;
        if (attr.InformationalVersion.Split('+')[0].IndexOf("D", StringComparison.InvariantCultureIgnoreCase) == -1) return false;
        return true;
    }
}
