/*
 * Keeps one process-wide set of decoder settings, built on first use of any static member. The
 * constructor looks for a JSON settings file named after the executing assembly, first relative to
 * the current directory and then beside the assembly. It falls back to defaults when no file is
 * found or loading fails. The static properties read and change that one shared object, while
 * Configuration hands out and takes copies.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifDecoderConfiguration
{
    public bool Log { get; set; }
    /// <summary>
    /// MemberwiseClone copies every setting, since all of them are value types.
    /// </summary>
    public SifDecoderConfiguration Clone() => (SifDecoderConfiguration)MemberwiseClone();
    public int SizeOfBuckets { get; set; } = 20;
    public bool OptimizeForChronologicalAccess { get; set; } = true;
    public double SinBackingDataFileSizeThresholdMb { get; set; } = 1024; // Mb
    public int WriteSifFileBlockSize { get; set; } = 10000;
    public long SinWriterBufferSizeBytes { get; set; } = 1000000; // 1 Mb
    public int MaxNumberOfSetsInBuffer { get; set; } = 32;
}

public sealed class GlobalConfiguration
{
    /// <summary>
    /// The empty static constructor makes the instance field initialize when a static member is
    /// first touched, not at a time the runtime chooses.
    /// </summary>
    static GlobalConfiguration()
    {
    }

    private GlobalConfiguration()
    {
        try
        {
            FromFile = false;
            // A relative name resolves against the current directory, so a file there takes
            // precedence over one beside the assembly.
            FileInfo sifConfigurationFileInfo = new FileInfo(_configurationFilename);
            if (!sifConfigurationFileInfo.Exists)
                sifConfigurationFileInfo = new FileInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location ?? string.Empty) ?? string.Empty, _configurationFilename));
            if (sifConfigurationFileInfo.Exists)
            {
                JsonSerializerOptions options = new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
                // Comments and trailing commas are accepted. A file holding only null leaves
                // _configuration null, so the Log check throws into the catch, which installs
                // defaults.
                _configuration = JsonSerializer.Deserialize<SifDecoderConfiguration>(File.ReadAllText(sifConfigurationFileInfo.FullName), options)!;
                FromFile = true;
                if (_configuration.Log)
                {
                    // The log file is named after the assembly and opened relative to the current
                    // directory.
                    StreamWriter sw = new StreamWriter(new FileStream(_logFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite));
                    sw.WriteLine("SifAPI configuration from file:");
                    sw.WriteLine(JsonSerializer.Serialize(_configuration));
                    sw.Flush();
                    sw.Close();
                }
            }
            else
                _configuration = new SifDecoderConfiguration();
        }
        catch (Exception e)
        {
            // Keeps settings already loaded if the failure came later, for example while writing
            // the log.
            _configuration ??= new SifDecoderConfiguration();
            // Logging the failure is best effort; any error here is swallowed, so nothing escapes
            // the constructor.
            try
            {
                StreamWriter sw = new StreamWriter(new FileStream(_logFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite));
                sw.WriteLine("Unable to initialize GlobalConfiguration. " + e.Message);
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The getter returns a copy, so changing it leaves the shared settings alone. The setter
    /// stores a copy, so later changes to the caller's object are not seen.
    /// </summary>
    public static SifDecoderConfiguration Configuration
    {
        get => instance._configuration.Clone();
        set => instance._configuration = value.Clone();
    }


    /// <summary>
    /// These properties change the shared instance in place; every later reader sees the change,
    /// including copies taken afterwards through Configuration.
    /// </summary>
    public static int SizeOfBuckets
    {
        get => instance._configuration.SizeOfBuckets;
        set => instance._configuration.SizeOfBuckets = value;
    }

    public static bool OptimizeForChronologicalAccess
    {
        get => instance._configuration.OptimizeForChronologicalAccess;
        set => instance._configuration.OptimizeForChronologicalAccess = value;
    }

    public static double SinBackingDataFileSizeThresholdMb
    {
        get => instance._configuration.SinBackingDataFileSizeThresholdMb;
        set => instance._configuration.SinBackingDataFileSizeThresholdMb = value;
    }

    /// <summary>
    /// Set true once a settings file has been deserialized, even if logging it fails afterwards.
    /// </summary>
    public static bool FromFile { get; set; }

    public static bool Log
    {
        get => instance._configuration.Log;
        set => instance._configuration.Log = value;
    }

    public static long SinWriterBufferSizeBytes
    {
        get => instance._configuration.SinWriterBufferSizeBytes; 
        set => instance._configuration.SinWriterBufferSizeBytes = value;
    }

    public static int WriteSifFileBlockSize
    {
        get => instance._configuration.WriteSifFileBlockSize; 
        set => instance._configuration.WriteSifFileBlockSize = value;
    }
    
    public static int MaxNumberOfSetsInBuffer
    {
        get => instance._configuration.MaxNumberOfSetsInBuffer; 
        set => instance._configuration.MaxNumberOfSetsInBuffer = value;
    }

    static readonly GlobalConfiguration instance = new GlobalConfiguration();
    private SifDecoderConfiguration _configuration;
    /// <summary>
    /// Instance field initializers run before the constructor body, so both names are set when the
    /// constructor uses them.
    /// </summary>
    private readonly string _configurationFilename = Assembly.GetExecutingAssembly().GetName().Name + ".IOConfig.json";
    private readonly string _logFilename = Assembly.GetExecutingAssembly().GetName().Name + ".IOConfig.log";
}
