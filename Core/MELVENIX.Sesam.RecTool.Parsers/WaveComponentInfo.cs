namespace MELVENIX.Sesam.RecTool.Parsers
{
    /// <summary>
    /// Caries information about the wave components and the time series from which it was generated.
    /// </summary>
    public record WaveComponentInfo
    {
        /// <summary>
        /// Gets or sets whether these wave components fit the frequency vector of an FFT.
        /// </summary>
        public bool IsWaveComponentsDefinedAsFFTComponents { get; set; }
        
        /// <summary>
        /// Gets or sets the number of components.
        /// </summary>
        public int NumberOfComponents { get; set; }
       
        /// <summary>
        /// Gets or sets the number of wave component sets.
        /// </summary>
        public int NumberOfWaveComponentSets { get; set; }
      
        /// <summary>
        /// Gets or sets the FFT size (or -1, if data are not given as FFT wave components).
        /// </summary>
        public int ActualFFTSize { get; set; }
    
        /// <summary>
        /// Gets or sets the maximum error on the FFT frequency for a number of points as
        /// defined in ActualFFTSize
        /// </summary>
        public double MaximumFFTFrequencyErrorHz { get; set; }
    }
}
