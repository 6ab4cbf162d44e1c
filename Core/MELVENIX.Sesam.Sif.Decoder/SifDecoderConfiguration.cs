/*
 * Plain settings object with defaults, deserialized from JSON and copied by GlobalConfiguration.
 */
namespace MELVENIX.Sesam.Sif.Decoder
{
    public class SifDecoderConfiguration
    {
        public int SizeOfBuckets { get; set; } = 20;
        public bool OptimizeForChronologicalAccess { get; set; } = true;
        public double SinBackingDataFileSizeThresholdMb { get; set; } = 1024;
        public bool Log { get; set; }
        public int WriteSifFileBlockSize { get; set; } = 10000;
        public long SinWriterBufferSizeBytes { get; set; } = 1000000;
        public int MaxNumberOfSetsInBuffer { get; set; } = 32;
        public int NumberOfDataInMemory { get; set; } = 100;

        /// <summary>
        /// MemberwiseClone copies each property, and all of them are value types, so the copy
        /// shares nothing with the original.
        /// </summary>
        public SifDecoderConfiguration Clone()
        {
            return (SifDecoderConfiguration)MemberwiseClone();
        }
    }
}
