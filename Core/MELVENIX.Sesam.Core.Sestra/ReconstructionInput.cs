/*
 * Holds the settings for one reconstruction run. Subclasses decide which external elements are
 * selected. The base class carries paths to model, result and load input files, Morison load
 * timing, thread counts, selected load cases and valid element types. StringOrNumber lets load
 * case ids be given as text or numbers and read back as either.
 */
using MELVENIX.Sesam.RecTool.RecTool1;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Reconstruction input
    /// </summary>
    public abstract class ReconstructionInput
    {
        /// <summary>
        /// Subclasses supply the external element ids to reconstruct, either stored as set or
        /// derived from their own models.
        /// </summary>
        public abstract int[] GetSelectedElementsExternal();

        public RecToolInput? RecToolInput { get; set; }

        /// <summary>
        /// Gets or sets the working directory used for the model in order to store the results
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Set true if www files with displacements are available and should be used for constructing the element displacements
        /// </summary>
        public bool ReadDisplacementsFromFile { get; set; }

        /// <summary>
        /// Path to the model file
        /// </summary>
        public string ModelFile { get; set; }

        /// <summary>
        /// Path to the displacement results file
        /// </summary>
        public string DisplacementResultFile { get; set; }

        public string BladedRunPath { get; set; }

        public string SimaWavePath { get; set; }

        public string SimaWaveComponentsPath { get; set; }

        public string SimaMotionsPath { get; set; }

        public string SimaForcePath { get; set; }

        public string SimaDriftMotionsPath { get; set; }

        public string NodalUnitResponsesPath { get; set; }

        public string DiffractionUnitResponsesPath { get; set; }

        public string RadiationTxUnitResponsesPath { get; set; }

        public string RadiationTyUnitResponsesPath { get; set; }

        public string RadiationTzUnitResponsesPath { get; set; }

        public string RadiationRxUnitResponsesPath { get; set; }

        public string RadiationRyUnitResponsesPath { get; set; }

        public string RadiationRzUnitResponsesPath { get; set; }

        public string UnitResponseFolderPath { get; set; }

        public string StaticResponsePath { get; set; }

        public double MorisonLoadTimeInitial { get; set; }

        public double MorisonLoadTimeDelta { get; set; }

        public int MorisonLoadNumberOfSteps { get; set; }

        public string MorisonLoadPath { get; set; }

        /// <summary>
        /// Gets or sets the number of reconstruction theadrs
        /// </summary>
        public int NumberOfReconstructionThreads { get; set; }

        public int NumberOfProcessingThreads { get; set; }

        /// <summary>
        /// Defaults to an empty sequence rather than null, so enumerating it without setting it
        /// yields no load cases.
        /// </summary>
        public IEnumerable<StringOrNumber> SelectedLoadCasesExternal { get; set; } = Array.Empty<StringOrNumber>();

        public IEnumerable<SesamFiniteElementType> ValidElementTypes { get; set; }
    }

    /// <summary>
    /// Wraps a string, int, double or decimal in one value type. Only the four implicit conversions
    /// can create a filled value, because the constructor is private; a default instance holds null
    /// and counts as neither string nor number.
    /// </summary>
    public readonly record struct StringOrNumber : IEquatable<StringOrNumber>
    {
        /// <summary>
        /// Record equality compares this boxed value, so int 1 and double 1.0 are not equal.
        /// </summary>
        private readonly object _value;

        private StringOrNumber(object value)
        {
            _value = value;
        }

        public static implicit operator StringOrNumber(string value) => new StringOrNumber(value);

        public static implicit operator StringOrNumber(int value) => new StringOrNumber(value);

        public static implicit operator StringOrNumber(double value) => new StringOrNumber(value);

        public static implicit operator StringOrNumber(decimal value) => new StringOrNumber(value);

        public bool IsString => _value is string;

        public bool IsNumber
        {
            get
            {
                return _value is int or double or decimal;
            }
        }

        /// <summary>
        /// Doubles and decimals are cast and truncate toward zero, so 2.9 gives 2 and -2.9 gives
        /// -2. A string or a default value throws.
        /// </summary>
        public int GetInt()
        {
            return _value switch
            {
                int i => i,
                double d => (int)d,
                decimal d => (int)d,
                _ => throw new InvalidOperationException("Unsupported value.")
            };
        }

        /// <summary>
        /// Numbers are formatted with the invariant culture, so 1.5 reads "1.5" whatever the
        /// locale. A default value throws here, unlike ToString.
        /// </summary>
        public string GetString()
        {
            return _value switch
            {
                string s => s,
                int i => i.ToString(System.Globalization.CultureInfo.InvariantCulture),
                double d => d.ToString(System.Globalization.CultureInfo.InvariantCulture),
                decimal d => d.ToString(System.Globalization.CultureInfo.InvariantCulture),
                _ => throw new InvalidOperationException("Unsupported value.")
            };
        }

        public override string ToString()
        {
            // Returns an empty string for a default value instead of throwing, and formats numbers
            // with the current culture rather than the invariant one.
            return _value?.ToString() ?? string.Empty;
        }
    }
}
