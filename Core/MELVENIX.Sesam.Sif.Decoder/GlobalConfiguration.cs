/*
 * Holds one process-wide SifDecoderConfiguration, built once by the static constructor. It is read
 * from a JSON file when one is found and taken from built-in defaults otherwise. The static
 * properties read and write single settings directly on that shared object, while Configuration
 * hands out and takes in copies. Problems while loading are written to a log file instead of being
 * thrown to the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public sealed class GlobalConfiguration
    {
        /// <summary>
        /// Both names are relative, so they resolve against the current working directory.
        /// </summary>
        private readonly string _configurationFilename = Assembly.GetExecutingAssembly().GetName().Name + ".IOConfig.json";
        private readonly string _logFilename = Assembly.GetExecutingAssembly().GetName().Name + ".IOConfig.log";
        private SifDecoderConfiguration _configuration;

        static GlobalConfiguration()
        {
            instance = new GlobalConfiguration();
        }
        private GlobalConfiguration()
        {
            try
            {
                FromFile = false;
                // The current working directory is tried first, then the directory of the running
                // executable.
                FileInfo configFile = new(_configurationFilename);
                if (!configFile.Exists)
                {
                    // Try to open it from the EXE directory.
                    configFile = new FileInfo(Path.Combine(Path.GetDirectoryName(Environment.ProcessPath)!, _configurationFilename));
                }

                if (configFile.Exists)
                {
                    JsonSerializerOptions options = new() { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
                    // Comments and trailing commas in the JSON are tolerated. A file holding only
                    // null deserializes to null, which makes the Log check throw and sends control
                    // to the catch block.
                    _configuration = JsonSerializer.Deserialize<SifDecoderConfiguration>(File.ReadAllText(configFile.FullName), options);
                    FromFile = true;
                    if (_configuration.Log)
                    {
                        // OpenOrCreate does not truncate, so writing starts at offset 0 over any
                        // earlier log content.
                        StreamWriter sw = new(new FileStream(_logFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite));
                        sw.WriteLine("SifAPI configuration from file:");
                        sw.WriteLine(JsonSerializer.Serialize(_configuration));
                        sw.Flush();
                        sw.Close();
                    }
                }
                else
                {
                    _configuration = new SifDecoderConfiguration();
                }
            }
            catch (Exception exception)
            {
                // Keeps a configuration that was already deserialized when the failure came later,
                // such as while writing the log, and falls back to defaults otherwise.
                _configuration ??= new SifDecoderConfiguration();
                try
                {
                    StreamWriter sw = new(new FileStream(_logFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite));
                    sw.WriteLine("Unable to initialize GlobalConfiguration. " + exception.Message);
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Assigned by the static constructor before any static member can be used.
        /// </summary>
        private static readonly GlobalConfiguration instance;

        /// <summary>
        /// Returns and stores copies, so edits to an obtained object do not reach the shared
        /// settings until it is assigned back. The individual properties below change the shared
        /// object at once.
        /// </summary>
        public static SifDecoderConfiguration Configuration
        {
            get { return instance._configuration.Clone(); }
            set { instance._configuration = value.Clone(); }
        }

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
        /// Kept outside the configuration object, so assigning Configuration leaves it unchanged.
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
        public static int NumberOfDataInMemory
        {
            get => instance._configuration.NumberOfDataInMemory;
            set => instance._configuration.NumberOfDataInMemory = value;
        }
    }
}
