using System;
using System.Runtime.InteropServices;

namespace OBBEBEX.Sesam.Eflib.Net.APIDLL
{
    /// <summary>
    /// Spectra based on the SESAM_Eflib C++ library
    /// </summary>
    public class EflibNetNative
    {
        /// <summary>
        /// C++ signature
        /// *********** C *************
        /// void WAVESP(const int&amp; ISPT, const int&amp; NOMG, const float* OMG, float*S, const float&amp; HS, const float* TZ, const float&amp; ALFA, const float* OMGP, const float&amp; WIND, const float&amp; GAMMA, const float&amp; SIGMA, const float&amp; SIGMB, const float&amp; GRAV, int&amp; IERR);
        /// </summary>
        /// <param name="ISPT">Spectrum Type
        /// INT_Spectrum_Type:
        ///     1:"Bretschneider", 
        ///     2:"Modified Bretschneider", 
        ///     3:"Torsethaugen", Here Torsethaugen is developed based on the article by Sintef, published as "Results of New Research Concerning Sea Waves Around the Norwegian Coast"
        ///  or 5:"Simplified Torsethaugen", Here Simplified Torsethaugen is developed based on the Sintef Technical Report "Estimation of Spectral Model Parameters for Developing Seas Arround the North Sea" where spaetering is not performed.        
        /// </param>
        /// <param name="NOMG">Number of Angular Sample Frequencies</param>
        /// <param name="OMG">Vector of Angular Freqeuncies</param>
        /// <param name="S">Spectral Ordinates</param>
        /// <param name="HS">Significant Wave Height [m]</param>
        /// <param name="TZ">Mean Zero Crossing Period</param>
        /// <param name="ALFA">= 8.10e-3</param>
        /// <param name="OMGP">Peak Frequency [rad/s]</param>
        /// <param name="WIND">Wind Velocity [m/s]</param>
        /// <param name="GAMMA">Peak Shape Parameter (i.e. 3.3)</param>
        /// <param name="SIGMA">Scaled Peak Frequency for f &lt; fp (i.e. 0.07)</param>
        /// <param name="SIGMB">Scaled Peak Frequency for f &gt; fp (i.e. 0.09)</param>
        /// <param name="GRAV">Gravitational constant (i.e.  9.807)</param>
        /// <param name="IERR">Error Log
        /// 
        /// General form of spectrum:
        ///     Sj=A/(w^B)*exp(D/(w^E))
        /// </param>
        [DllImport("EflibDll.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "WAVESP")]
        extern static void WAVESP(ref int ISPT, ref int NOMG, float[] OMG, [Out] float[] S, ref float HS, ref float TZ, ref float ALFA, ref float OMGP, ref float WIND, ref float GAMMA, ref float SIGMA, ref float SIGMB, ref float GRAV, ref int IERR);

        /// <summary>
        /// method for calculating the Torsethaugen Spectrum
        /// *********** C# *************
        /// </summary>
        /// <param name="frequencies">Vector of Frequencies [Hz]</param>
        /// <param name="hs">Hs- Significant Wave Height</param>
        /// <param name="peakAngularFrequency">Peak Frequency [rad/s]</param>
        /// <param name="gravity">Gravitational constant (i.e.  9.807)</param>
        /// <param name="status">Error Log</param>
        /// <returns>Spectral Ordinates</returns>
        public static float[] CalculateTorsethaugenSpectrum(float[] frequencies, float hs, float peakAngularFrequency, float gravity, ref int status)
        {
            // numFreq is passed by reference as NOMG and must match the length of both arrays. A
            // null frequencies array throws here, before any native call.
            int numFreq = frequencies.Length;
            // The output array must be allocated here with the same length passed as NOMG, because
            // the native side writes NOMG floats into S with no length check from managed code.
            // With an empty input both arrays have length zero and NOMG is zero.
            float[] spectrumOrdinates = new float[numFreq];

            int spectrumType = 3;
            float tz = 0, windVelocity = 0, alfa = 0, peakShapeParameter = 0, sigm1 = 0, sigm2 = 0;
            // The TZ, ALFA, WIND, GAMMA, SIGMA and SIGMB slots all get zero here, so type 3 is
            // driven only by HS, OMGP and GRAV. Every scalar goes by reference because the native
            // signature takes const references, so these locals must stay addressable variables
            // rather than literals.
            WAVESP(ref spectrumType, ref numFreq, frequencies, spectrumOrdinates, ref hs, ref tz, ref alfa, ref peakAngularFrequency, ref windVelocity, ref peakShapeParameter, ref sigm1, ref sigm2, ref gravity, ref status);
            // status is written through IERR, and the array is returned whatever status says, so
            // callers must check status before they use the ordinates.
            return spectrumOrdinates;
        }

        /// <summary>
        /// method for calculating the Simplified Torsethaugen Spectrum
        /// *********** C# *************
        /// </summary>
        /// <param name="frequencies">Vector of Frequencies [Hz]</param>
        /// <param name="hs">Hs- Significant Wave Height</param>
        /// <param name="peakAngularFrequency">Peak Frequency [rad/s]</param>
        /// <param name="gravity">Gravitational constant (i.e.  9.807)</param>
        /// <param name="status">Error Log</param>
        /// <returns>Spectral Ordinates</returns>
        public static float[] CalculateSimplifiedTorsethaugenSpectrum(float[] frequencies, float hs, float peakAngularFrequency, float gravity, ref int status)
        {
            int numFreq = frequencies.Length;
            float[] spectrumOrdinates = new float[numFreq];

            int spectrumType = 5;
            float tz = 0, windVelocity = 0, alfa = 0, peakShapeParameter = 0, sigm1 = 0, sigm2 = 0;
            // The call is the same as the type 3 call above except for the type code, so the two
            // differ only in how the native code treats type 5.
            WAVESP(ref spectrumType, ref numFreq, frequencies, spectrumOrdinates, ref hs, ref tz, ref alfa, ref peakAngularFrequency, ref windVelocity, ref peakShapeParameter, ref sigm1, ref sigm2, ref gravity, ref status);
            return spectrumOrdinates;
        }

        /// <summary>
        /// method for calculating the BechtScneider Spectrum
        /// *********** C# *************
        /// </summary>
        /// <param name="frequencies">Vector of Frequencies [Hz]</param>
        /// <param name="hs">Hs- Significant Wave Height</param>
        /// <param name="tz">Mean Zero Crossing Period</param>
        /// <param name="gravity">Gravitational constant (i.e.  9.807)</param>
        /// <param name="status">Error Log</param>
        /// <returns>Spectral Ordinates</returns>
        public static float[] CalculateBrechtScneiderSpectrum(float[] frequencies, float hs, float tz, float gravity, ref int status)
        {
            int numFreq = frequencies.Length;
            float[] spectrumOrdinates = new float[numFreq];

            int spectrumType = 1;
            float peakAngularFrequency = 0, windVelocity = 0, alfa = 0, peakShapeParameter = 0, sigm1 = 0, sigm2 = 0;
            // Only HS, TZ and GRAV carry input for type 1. The peak-shape and wind slots are zero.
            WAVESP(ref spectrumType, ref numFreq, frequencies, spectrumOrdinates, ref hs, ref tz, ref alfa, ref peakAngularFrequency, ref windVelocity, ref peakShapeParameter, ref sigm1, ref sigm2, ref gravity, ref status);
            return spectrumOrdinates;
        }

        /// <summary>
        /// method for calculating the JonswapSpectrum Tz
        /// *********** C# *************
        /// </summary>
        /// <param name="frequencies">Vector of Frequencies [Hz]</param>
        /// <param name="hs">Hs- Significant Wave Height</param>
        /// <param name="tz">Mean Zero Crossing Period</param>
        /// <param name="gamma">Peak Shape Parameter (i.e. 3.3)</param>
        /// <param name="sigmA">Scaled Peak Frequency for f &lt; fp (i.e. 0.07)</param>
        /// <param name="sigmB">Scaled Peak Frequency for f &gt; fp (i.e. 0.09)</param>
        /// <param name="gravity">Gravitational constant (i.e.  9.807)</param>
        /// <param name="status">Error Log</param>
        /// <returns>Spectral Ordinates</returns>
        public static float[] CalculateJonswapSpectrumTz(float[] frequencies, float hs, float tz, float gamma, float sigmA, float sigmB, float gravity, ref int status)
        {
            int numFreq = frequencies.Length;
            float[] spectrumOrdinates = new float[numFreq];

            int spectrumType = 2;
            // Peak frequency is zero here because this variant is keyed on Tz, while the Tp
            // variant below uses a different type code.
            float windVelocity = 0, alfa = 0, peakAngularFrequency = 0;
            // Gamma and the two sigma values go straight into the GAMMA, SIGMA and SIGMB slots.
            // ALFA and OMGP are zero, so the peak is set through TZ for type 2.
            WAVESP(ref spectrumType, ref numFreq, frequencies, spectrumOrdinates, ref hs, ref tz, ref alfa, ref peakAngularFrequency, ref windVelocity, ref gamma, ref sigmA, ref sigmB, ref gravity, ref status);
            return spectrumOrdinates;
        }

        /// <summary>
        /// method for calculating the JonswapSpectrum Tp
        /// *********** C# *************
        /// </summary>
        /// <param name="frequencies">Vector of Frequencies [Hz]</param>
        /// <param name="hs">Hs- Significant Wave Height</param>
        /// <param name="tp">Peak Wave Period</param>
        /// <param name="gamma">Peak Shape Parameter (i.e. 3.3)</param>
        /// <param name="sigmA">Scaled Peak Frequency for f &lt; fp (i.e. 0.07)</param>
        /// <param name="sigmB">Scaled Peak Frequency for f &gt; fp (i.e. 0.09)</param>
        /// <param name="gravity">Gravitational constant (i.e.  9.807)</param>
        /// <param name="status">Error Log</param>
        /// <returns>Spectral Ordinates</returns>
        public static float[] CalculateJonswapSpectrumTp(float[] frequencies, float hs, float tp, float gamma, float sigmA, float sigmB, float gravity, ref int status)
        {
            // Each wrapper makes a new output array per call, so no native buffer is shared
            // between calls.
            int numFreq = frequencies.Length;
            float[] spectrumOrdinates = new float[numFreq];

            // tp as 3rd parameter.
            // note change in spectrumType (22)
            int spectrumType = 22;
            float windVelocity = 0, alfa = 0;
            // Tp goes in the TZ slot, and windVelocity is passed by reference to both OMGP and
            // WIND, so both native inputs read the same zero. Type code 22 appears in no list in
            // the WAVESP summary, which names only 1, 2, 3 and 5. Any reading of these slots as
            // period or peak frequency rests on the native side, not on this call.
            WAVESP(ref spectrumType, ref numFreq, frequencies, spectrumOrdinates, ref hs, ref tp, ref alfa, ref windVelocity, ref windVelocity, ref gamma, ref sigmA, ref sigmB, ref gravity, ref status);
            return spectrumOrdinates;
        }
    }
}
