using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    /// <summary>
    /// A class for holding a set of wave components
    /// </summary>
    public record WaveComponentSet
    {
        /// <summary>
        /// Gets or sets the set of headings that apply for all wave components in this component set.
        /// A set of headings or one single heading (overriding the header of the SIN file).
        /// </summary>
        public double[] HeadingDeg { get; set; }
        
        /// <summary>
        /// Gets or sets whether the heading set consists of a single value or not.
        /// </summary>
        public bool IsHeadingConstant { get; set; }

        /// <summary>
        /// Gets or sets the complex fourier coefficients. Phase (real).
        /// </summary>
        public Complex[] Coefficients { get; set; }
       
        /// <summary>
        /// Gets or sets the frequencies for each component in this component set.
        /// </summary>
        public double[] FrequenciesHz { get; set; }
      
        /// <summary>
        /// Gets the number of wave components in component set.
        /// </summary>
        public int NumberOfComponents => Coefficients.Length;
        
        /// <summary>
        /// Gets or sets the number of time steps within the original time series from which this
        /// component set originated.
        /// FFT size = value of this member * 2 
        /// </summary>
        public int? NumberOfTimeSteps { get; set; } = 0;

        /// <summary>
        /// Returns true when every heading lies within headingTolerance of the first one, so an
        /// empty sequence counts as equal. The check is strict: with tolerance 0.01, the headings
        /// 30.0 and 30.01 are not equal.
        /// </summary>
        public static bool AreHeadingsEqual(IEnumerable<double> headings, double headingTolerance = 0.01)
        {
            // headings.First() is evaluated again for every element, so a lazy sequence is
            // enumerated more than once.
            if(!headings.All(x => Math.Abs(x - headings.First()) < headingTolerance))
            {
                return false;
            }
            return true;
        }
    }
}
