using System;
using System.Text.Json.Serialization;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Represents and defines input properties for rec tool inputs.
/// </summary>
public struct RecToolInput
{
    /// <summary>
    /// These fields back the public properties one to one. RecToolInput is a struct, so every read
    /// returns a copy. Changing a property on a copy, such as the value held in
    /// ReconstructionAnalysisInput.ReconstructionInput, changes nothing stored until the modified
    /// copy is assigned back.
    /// </summary>
    private WindowFunctionType i_WindowFunctionType;
    private double i_WindowFunctionParameter;
    private bool i_UseWaveElevationForDiffraction;
    private bool i_PrintCsvFileForTimeSeries;
    private bool i_NodalReactionForcesCsv;
    private bool i_ReactionForceSumCsv;
    private bool i_IncludeAllNodesWithFixationsInReactionForceSums;
    private string? i_CsvFilePrefix;
    private int i_NumberOfDigitsInCsvOutput;
    private bool i_SmoothenResponseOutsideFrequencyRange;
    private bool i_ExtendResponseByConstantBelowSmallestFrequency;
    private bool i_ExtendResponseByConstantAboveLargestFrequency;
    private int i_InterpolationOrderFrequency;
    private bool i_PolarInterpolation;
    private bool i_CreateSesamResultsInterfaceFile;
    private bool i_IncludeFullModelInSesamResultsInterfaceFile;
    private string? i_SesamResultsInterfaceFileName;
    private bool i_RestrictNodalForcesToNodesOnBeams;
    private double i_IgnoreComputationForTimesSmallerThan;
    private double i_IgnoreComputationForTimesLargerThan;
    private double i_IgnoreTimesSmallerThan;
    private double i_IgnoreTimesLargerThan;
    private bool i_IncludeWaveResponse;
    private bool i_IncludeWaveResponseDriftMotionCorrection;
    private bool i_IncludeMotionResponse;
    private bool i_IncludeNodalResponse;
    private bool i_IncludeMorisonResponse;
    private bool i_IncludeStaticResponse;
    private bool i_IncludeStaticResponseFromDiffractionDatabase;
    private double i_LoadFactorStatic;
    private double i_LoadFactorDynamic;
    private bool i_ApplyMeanNodalForcesStaticCorrection;
    private bool i_IncludeNodalStaticCorrectionResponse;
    private bool i_IncludeMorisonStaticCorrectionResponse;
    private double i_PatchZoneLength;
    private FilterType i_NodalForcesFilterType;
    private double i_NodalForcesFilterUpperLimit;
    private bool i_AllowFastCosineApproximation;
    private bool i_AllowGPU;
    private bool i_UseFFTOnTimeSeriesTransform;
    private char i_CsvSeparator;
    private bool i_LoadSumCsv;
    private bool i_WaveElevationCsv;
    private bool i_IgnoreHingesInMorisonElements;
    private double i_FFTDeltaFrequencyTolerance;
    private int i_NumberOfGeneralizedModes;

    /// <summary>
    /// Initializes a new instance of the <see cref="RecToolInput"/> structure with default configuration settings.
    /// </summary>
    /// <remarks>
    /// This constructor sets all configuration properties to their default values as defined by the RecTool application.
    /// </remarks>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public RecToolInput()
    {
        // This constructor only runs for explicit "new RecToolInput()" and for the two JSON
        // serializers marked above. default(RecToolInput) and new RecToolInput[n] skip it and
        // leave every field zeroed. That means load factors of 0, all Include flags false, no CSV
        // separator character and the enum values at 0, not the defaults written here.
        i_NumberOfGeneralizedModes = 0;
        i_WindowFunctionType = WindowFunctionType.DPSS;
        // The meaning of 1e-2 depends on the window type chosen. Changing WindowFunctionType away
        // from DPSS keeps this number unless it is reset.
        i_WindowFunctionParameter = 1e-2;
        // Wave elevation is used for diffraction unless this is disabled.
        i_UseWaveElevationForDiffraction = true;
        i_PrintCsvFileForTimeSeries = false;
        i_NodalReactionForcesCsv = false;
        i_ReactionForceSumCsv = false;
        // By default, reaction force sums include all nodes with fixations.
        i_IncludeAllNodesWithFixationsInReactionForceSums = true;
        // null means no prefix is prepended to nodal reaction force CSV file names.
        i_CsvFilePrefix = null;
        // Ten significant digits are written per numeric CSV value.
        i_NumberOfDigitsInCsvOutput = 10;
        i_SmoothenResponseOutsideFrequencyRange = false;
        i_ExtendResponseByConstantBelowSmallestFrequency = false;
        i_ExtendResponseByConstantAboveLargestFrequency = false;
        // This obsolete setting is still initialised. A value of 1 matches the linear
        // interpolation its Obsolete message says is always used.
        i_InterpolationOrderFrequency = 1;
        // false matches the cartesian interpolation that the Obsolete message says is always used.
        i_PolarInterpolation = false;
        i_CreateSesamResultsInterfaceFile = false;
        i_IncludeFullModelInSesamResultsInterfaceFile = false;
        // null leaves the name to the default that the property's documentation describes. A name
        // given without .sif gets that extension appended.
        i_SesamResultsInterfaceFileName = null;
        // Nodal forces are restricted to nodes on beams unless this is turned off.
        i_RestrictNodalForcesToNodesOnBeams = true;
        // With both computation limits infinite, no time is excluded, so no NaNs are produced
        // unless a caller narrows the range.
        i_IgnoreComputationForTimesSmallerThan = double.NegativeInfinity;
        i_IgnoreComputationForTimesLargerThan = double.PositiveInfinity;
        // The plain time limits are separate from the computation limits. Outside them, responses
        // are set to zero rather than NaN. Infinite defaults keep the whole series. For example,
        // limits of 100 and 3700 zero everything before t=100 s and after t=3700 s.
        i_IgnoreTimesSmallerThan = double.NegativeInfinity;
        i_IgnoreTimesLargerThan = double.PositiveInfinity;
        // Every response contribution, including the two drift and diffraction corrections, is
        // switched on by default. Callers switch parts off rather than on.
        i_IncludeWaveResponse = true;
        i_IncludeWaveResponseDriftMotionCorrection = true;
        i_IncludeMotionResponse = true;
        i_IncludeNodalResponse = true;
        i_IncludeMorisonResponse = true;
        i_IncludeStaticResponse = true;
        i_IncludeStaticResponseFromDiffractionDatabase = true;
        // A factor of 1.0 leaves static and dynamic contributions unscaled. Because a zeroed
        // struct holds 0 here, a zeroed struct would scale every response to zero.
        i_LoadFactorStatic = 1.0;
        i_LoadFactorDynamic = 1.0;
        // The mean nodal forces correction is off by default, while the nodal and Morison static
        // correction responses below default to on.
        i_ApplyMeanNodalForcesStaticCorrection = false;
        i_IncludeNodalStaticCorrectionResponse = true;
        i_IncludeMorisonStaticCorrectionResponse = true;
        // Zero matches the patch zone length the Obsolete message says the program continues with.
        i_PatchZoneLength = 0;
        i_NodalForcesFilterType = FilterType.None;
        // An infinite upper limit together with FilterType.None means nodal forces are not
        // filtered by default. If only the filter type is changed, this limit stays infinite. Per
        // the property's own notes, higher values filter more strongly.
        i_NodalForcesFilterUpperLimit = double.PositiveInfinity;
        // Fast cosine approximation is allowed by default, while GPU use stays off until a caller
        // enables it.
        i_AllowFastCosineApproximation = true;
        i_AllowGPU = false;
        // FFT is chosen over DFT by default. FFTDeltaFrequencyTolerance governs the even-spacing
        // check that applies to frequencies.
        i_UseFFTOnTimeSeriesTransform = true;
        // The separator is a single char. A comma default can clash with decimal commas if the
        // number formatting is culture dependent.
        i_CsvSeparator = ',';
        i_LoadSumCsv = false;
        i_WaveElevationCsv = false;
        i_IgnoreHingesInMorisonElements = false;
        // This is an absolute tolerance on frequency spacing when checking for even spacing. For
        // example, steps of 0.0100 and 0.01005 differ by 5e-5, which is within 1e-4 and accepted.
        // Steps of 0.0100 and 0.0102 differ by 2e-4 and are not.
        i_FFTDeltaFrequencyTolerance = 1e-4;
    }

    /// <summary>
    /// Gets or sets the type of window function applied in the analysis.
    /// </summary>
    public WindowFunctionType WindowFunctionType { readonly get => i_WindowFunctionType; set => i_WindowFunctionType = value; }

    /// <summary>
    /// Gets or sets the parameter value used to configure the behavior of the window function.
    /// </summary>
    /// <remarks>
    /// The presence or meaning of the value of this parameter depends on the selected window function type.
    /// </remarks>
    public double WindowFunctionParameter { readonly get => i_WindowFunctionParameter; set => i_WindowFunctionParameter = value; }

    /// <summary>
    /// Gets or sets a value indicating whether wave elevation is used when applying diffraction corrections.
    /// </summary>
    public bool UseWaveElevationForDiffraction { readonly get => i_UseWaveElevationForDiffraction; set => i_UseWaveElevationForDiffraction = value; }

    /// <summary>
    /// Gets or sets a value indicating whether a CSV file is printed for time series data.
    /// </summary>
    public bool PrintCsvFileForTimeSeries { readonly get => i_PrintCsvFileForTimeSeries; set => i_PrintCsvFileForTimeSeries = value; }

    /// <summary>
    /// Gets or sets a value indicating whether nodal reaction forces and moments will be written to CSV file(s).
    /// </summary>
    public bool NodalReactionForcesCsv { readonly get => i_NodalReactionForcesCsv; set => i_NodalReactionForcesCsv = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the reaction force sum is included as a CSV file.
    /// </summary>
    public bool ReactionForceSumCsv { readonly get => i_ReactionForceSumCsv; set => i_ReactionForceSumCsv = value; }

    /// <summary>
    /// Gets or sets a value indicating whether all nodes (with fixations) should be included in the ReactionForceSum CSV file - or only the ones
    /// which have nodal fixation in <em>model</em>.
    /// </summary>
    public bool IncludeAllNodesWithFixationsInReactionForceSums { readonly get => i_IncludeAllNodesWithFixationsInReactionForceSums; set => i_IncludeAllNodesWithFixationsInReactionForceSums = value; }

    /// <summary>
    /// Gets or sets the string used to prepend all Nodal Reaction Forces CSV files when NodalReactionForcesCsv is true.
    /// </summary>
    public string? CsvFilePrefix { readonly get => i_CsvFilePrefix; set => i_CsvFilePrefix = value; }

    /// <summary>
    /// Gets or sets the number of significant decimal digits used when writing numeric values to CSV output.
    /// </summary>
    public int NumberOfDigitsInCsvOutput { readonly get => i_NumberOfDigitsInCsvOutput; set => i_NumberOfDigitsInCsvOutput = value; }

    /// <summary>
    /// Gets or sets a value indicating whether responses outside the frequency range of the input data are smoothed.
    /// </summary>
    public bool SmoothenResponseOutsideFrequencyRange { readonly get => i_SmoothenResponseOutsideFrequencyRange; set => i_SmoothenResponseOutsideFrequencyRange = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the response is extended by a constant value below the smallest frequency.
    /// </summary>
    public bool ExtendResponseByConstantBelowSmallestFrequency { readonly get => i_ExtendResponseByConstantBelowSmallestFrequency; set => i_ExtendResponseByConstantBelowSmallestFrequency = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the response is extended by a constant value above the largest frequency.
    /// </summary>
    public bool ExtendResponseByConstantAboveLargestFrequency { readonly get => i_ExtendResponseByConstantAboveLargestFrequency; set => i_ExtendResponseByConstantAboveLargestFrequency = value; }

    /// <summary>
    /// Gets or sets the order of the polynomial used for interpolation within the specified frequency range.
    /// </summary>
    [Obsolete("Interpolation of polynomial order other than 1 is no longer supported. The program will always use linear interpolation.")]
    public int InterpolationOrderFrequency { readonly get => i_InterpolationOrderFrequency; set => i_InterpolationOrderFrequency = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the interpolation uses polar coordinates.
    /// </summary>
    [Obsolete("Polar interpolation is no longer supported. The program will always use cartesian interpolation (real, imaginary) for the unit response.")]
    public bool PolarInterpolation { readonly get => i_PolarInterpolation; set => i_PolarInterpolation = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the Sesam Results Interface file will be created.
    /// </summary>
    public bool CreateSesamResultsInterfaceFile { readonly get => i_CreateSesamResultsInterfaceFile; set => i_CreateSesamResultsInterfaceFile = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the full model is included in the Sesam Results Interface file.
    /// If true, all elements, nodes and load locations will be written to the file.
    /// </summary>
    public bool IncludeFullModelInSesamResultsInterfaceFile { readonly get => i_IncludeFullModelInSesamResultsInterfaceFile; set => i_IncludeFullModelInSesamResultsInterfaceFile = value; }

    /// <summary>
    /// Gets or sets the name of the file containing the SESAM Results Interface data.
    /// If the filename does not contain the file extension <c>.sif</c>, the extension will be appended.
    /// If no file name is provided, the default file name will be used.
    /// </summary>
    public string? SesamResultsInterfaceFileName { readonly get => i_SesamResultsInterfaceFileName; set => i_SesamResultsInterfaceFileName = value; }

    /// <summary>
    /// Gets or sets a value indicating whether nodal forces are restricted to nodes on beams.
    /// </summary>
    public bool RestrictNodalForcesToNodesOnBeams { readonly get => i_RestrictNodalForcesToNodesOnBeams; set => i_RestrictNodalForcesToNodesOnBeams = value; }

    /// <summary>
    /// Gets or sets the limit representing the minimum valid computation time.
    /// Computation time smaller than this value are ignored, meaning NaNs are returned.
    /// </summary>
    public double IgnoreComputationForTimesSmallerThan { readonly get => i_IgnoreComputationForTimesSmallerThan; set => i_IgnoreComputationForTimesSmallerThan = value; }

    /// <summary>
    /// Gets or sets the limit representing the maximum valid computation time.
    /// Computation time larger than this value are ignored, meaning NaNs are returned.
    /// </summary>
    public double IgnoreComputationForTimesLargerThan { readonly get => i_IgnoreComputationForTimesLargerThan; set => i_IgnoreComputationForTimesLargerThan = value; }

    /// <summary>
    /// Gets or sets the limit representing the minimum valid time.
    /// Responses for time series outside the range [<see cref="IgnoreTimesSmallerThan"/>, <see cref="IgnoreTimesLargerThan"/>] are set to zero.
    /// </summary>
    public double IgnoreTimesSmallerThan { readonly get => i_IgnoreTimesSmallerThan; set => i_IgnoreTimesSmallerThan = value; }

    /// <summary>
    /// Gets or sets the limit indicating the maximum valid time.
    /// Responses for time series outside of the range [<see cref="IgnoreTimesSmallerThan"/>, <see cref="IgnoreTimesLargerThan"/>] are set to zero.
    /// </summary>
    public double IgnoreTimesLargerThan { readonly get => i_IgnoreTimesLargerThan; set => i_IgnoreTimesLargerThan = value; }

    /// <summary>
    /// Gets or sets a value indicating whether wave response is included.
    /// </summary>
    public bool IncludeWaveResponse { readonly get => i_IncludeWaveResponse; set => i_IncludeWaveResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether drift motion correction of the wave response is included.
    /// </summary>
    public bool IncludeWaveResponseDriftMotionCorrection { readonly get => i_IncludeWaveResponseDriftMotionCorrection; set => i_IncludeWaveResponseDriftMotionCorrection = value; }

    /// <summary>
    /// Gets or sets a value indicating whether motion response is included in the analysis.
    /// </summary>
    public bool IncludeMotionResponse { readonly get => i_IncludeMotionResponse; set => i_IncludeMotionResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether nodal response is included.
    /// </summary>
    public bool IncludeNodalResponse { readonly get => i_IncludeNodalResponse; set => i_IncludeNodalResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the Morison response is included.
    /// </summary>
    public bool IncludeMorisonResponse { readonly get => i_IncludeMorisonResponse; set => i_IncludeMorisonResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the static response is included.
    /// </summary>
    public bool IncludeStaticResponse { readonly get => i_IncludeStaticResponse; set => i_IncludeStaticResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the static response from the diffraction database is included.
    /// </summary>
    public bool IncludeStaticResponseFromDiffractionDatabase { readonly get => i_IncludeStaticResponseFromDiffractionDatabase; set => i_IncludeStaticResponseFromDiffractionDatabase = value; }

    /// <summary>
    /// Gets or sets the scaling factor applied to static responses in the analysis.
    /// </summary>
    public double LoadFactorStatic { readonly get => i_LoadFactorStatic; set => i_LoadFactorStatic = value; }

    /// <summary>
    /// Gets or sets a scaling factor applied to dynamic responses in the analysis.
    /// </summary>
    public double LoadFactorDynamic { readonly get => i_LoadFactorDynamic; set => i_LoadFactorDynamic = value; }

    /// <summary>
    /// Gets or sets a value indicating whether a correction is applied to the mean internal forces in patch zone based on static correction forces.
    /// </summary>
    public bool ApplyMeanNodalForcesStaticCorrection { readonly get => i_ApplyMeanNodalForcesStaticCorrection; set => i_ApplyMeanNodalForcesStaticCorrection = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the nodal static correction is included.
    /// </summary>
    public bool IncludeNodalStaticCorrectionResponse { readonly get => i_IncludeNodalStaticCorrectionResponse; set => i_IncludeNodalStaticCorrectionResponse = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the static correction response from the Morison model is included.
    /// </summary>
    public bool IncludeMorisonStaticCorrectionResponse { readonly get => i_IncludeMorisonStaticCorrectionResponse; set => i_IncludeMorisonStaticCorrectionResponse = value; }

    /// <summary>
    /// Gets or sets the length of Patch Zone to apply. This property is currently unused.
    /// </summary>
    [Obsolete("The PatchZoneLength property is no longer supported. The program will continue as if patch zone length is set to 0. ")]
    public double PatchZoneLength { readonly get => i_PatchZoneLength; set => i_PatchZoneLength = value; }

    /// <summary>
    /// Gets or sets the filter type used to process nodal forces in the analysis.
    /// </summary>
    public FilterType NodalForcesFilterType { readonly get => i_NodalForcesFilterType; set => i_NodalForcesFilterType = value; }

    /// <summary>
    /// Gets or sets the upper limit value applied to nodal force filtering during analysis. 
    /// The value is interpreted either as a cut-off period (Type == <see cref="FilterType.Butterworth"/>), or a smoothening factor (Type == <see cref="FilterType.SmoothLowPass"/>),
    /// Lower values result in less filtering, while higher values result in stronger filtering.
    /// </summary>
    public double NodalForcesFilterUpperLimit { readonly get => i_NodalForcesFilterUpperLimit; set => i_NodalForcesFilterUpperLimit = value; }

    /// <summary>
    /// Gets or sets a value indicating whether fast cosine approximation is enabled.
    /// </summary>
    public bool AllowFastCosineApproximation { readonly get => i_AllowFastCosineApproximation; set => i_AllowFastCosineApproximation = value; }

    /// <summary>
    /// Gets or sets a value indicating whether GPU acceleration is allowed for processing.
    /// </summary>
    public bool AllowGPU { readonly get => i_AllowGPU; set => i_AllowGPU = value; }

    /// <summary>
    /// Gets or sets a value indicating whether the time-domain Fast Fourier Transform will use the FFT algorithm (If true) or DFT.
    /// </summary>
    public bool UseFFTOnTimeSeriesTransform { readonly get => i_UseFFTOnTimeSeriesTransform; set => i_UseFFTOnTimeSeriesTransform = value; }

    /// <summary>
    /// Gets or sets the char used to separate columns in output CSV files.
    /// </summary>
    public char CsvSeparator { readonly get => i_CsvSeparator; set => i_CsvSeparator = value; }

    /// <summary>
    /// LoadSums are enabled if <c>true</c>
    /// </summary>
    public bool LoadSumCsv { readonly get => i_LoadSumCsv; set => i_LoadSumCsv = value; }

    /// <summary>
    /// If <c>true</c>, the wave elevation response time series will be printed to csv
    /// </summary>
    public bool WaveElevationCsv { readonly get => i_WaveElevationCsv; set => i_WaveElevationCsv = value; }

    /// <summary>
    /// Gets or sets a value indicating whether internal forces at hinges in Morison elements are ignored in forming
    /// the average Morison element responses.
    /// Default false.
    /// </summary>
    public bool IgnoreHingesInMorisonElements { readonly get => i_IgnoreHingesInMorisonElements; set => i_IgnoreHingesInMorisonElements = value; }

    /// <summary>
    /// The absolute value of the allowed tolerance for deltaFrequency over all frequencies,
    /// when checking if they are evenly spaced.
    /// </summary>
    public double FFTDeltaFrequencyTolerance { readonly get => i_FFTDeltaFrequencyTolerance; set => i_FFTDeltaFrequencyTolerance = value; }

    /// <summary>
    /// Indicates number of generalized modes to include in the generalized analysis.
    /// </summary>
    public int NumberOfGeneralizedModes { readonly get => i_NumberOfGeneralizedModes; set => i_NumberOfGeneralizedModes = value; }
}
