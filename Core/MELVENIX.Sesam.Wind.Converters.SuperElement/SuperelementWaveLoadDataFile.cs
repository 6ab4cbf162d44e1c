/*
 * Writes Sesam M-file data, read through the injected MfileHelper, as a Siemens or VTS/Flex5
 * superelement wave load file. The Siemens path uses the mass matrix only for its dimension and
 * checks the M-file step count against the time sequence. It then writes a header, one
 * tab-separated row per step and a comment block. The VTS/Flex5 path writes metadata, the mass,
 * stiffness and damping matrices as square tables, a load table with an elevation column, and a
 * footer. Both end with interface point coordinates and an optional signature, and both log any
 * exception with the call's arguments, then rethrow it.
 */
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;
using log4net;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement;

/// <summary>
/// Writes wave load data read from a Sesam M file to the Siemens and VTS/Flex5 superelement formats.
///
/// If damping is not to be calculated, a zero damping matrix is written to the VTS/Flex5 file.
/// </summary>
public class SuperelementWaveLoadDataFile(MfileHelper mFileHelper)
{
    private readonly ILog log = LogManager.GetLogger(typeof(SuperelementWaveLoadDataFile));

    /// <summary>
    /// Converts the given M file to a SIEMENS format file.
    /// </summary>
    /// <param name="sesamMfile">The M file to convert</param>
    /// <param name="siemensFile">The target file</param>
    /// <param name="superElementFormatTypeAsString">The superelement format type as a string, written in the comments section</param>
    /// <param name="timeStepsSequence">The time steps as a double array</param>
    public void ConvertToSiemensFormat(string structureFilePath, string sesamMfile, List<double> listOfWaveHeights, string siemensFile, string superElementFormatTypeAsString, double[] timeStepsSequence, string identifier = "Identifier", SignatureProvider? signatureProvider = null)
    {
        try
        {
            // A null or empty target becomes null here and the writer constructor throws; the
            // catch logs that and rethrows it.
            siemensFile = FileUtils.GetLongPathIfNeeded(siemensFile);
            sesamMfile = FileUtils.GetLongPathIfNeeded(sesamMfile);
            using var writer = new StreamWriter(siemensFile);
            // The mass matrix is read only to get the dimension written in the header.
            SparseSymmetricMatrix sparseMassMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDMASS").FillFullMatrix();
            int massMatrixDimension = sparseMassMatrix.GetFullMatrixDimension();

            var numberOfTimeSteps = mFileHelper.GetNumberOfTimeSteps(sesamMfile);
            // The check runs before any line is written, so a mismatch leaves an empty output
            // file.
            if (timeStepsSequence.Length != numberOfTimeSteps)
            {
                throw new ArgumentException($"The number of time steps in the M-file ({numberOfTimeSteps}) does not match the number of time steps in the time steps sequence ({timeStepsSequence.Length}).");
            }
            
            // The header is the line "8", then "0", the dimension in 15-character format and the
            // identifier separated by tabs, then "0.0" and the step count.
            writer.WriteLine("8");
            writer.WriteLine("0" + "\t" + MfileHelper.FitInSiemensColumnFormat(massMatrixDimension) + "\t" + identifier);
            writer.WriteLine("0.0");
            writer.WriteLine("{0}", numberOfTimeSteps);

            var loadVector = mFileHelper.GetLoadVector(sesamMfile);
            
            // Load vector keys must run from 1 to numberOfTimeSteps. A missing key throws
            // KeyNotFoundException, which is logged and rethrown.
            for (var i = 1; i <= numberOfTimeSteps; i++)
            {
                // The "#0.00#" format writes 2 as "2.00" and 0.125 as "0.125".
                writer.Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:#0.00#}", timeStepsSequence[i-1]));

                foreach (var license in loadVector[i])
                {
                    // Each load is divided by 1000 before formatting, so 2500 is written as "
                    // 2.50000000E+00".
                    writer.Write("\t{0}", MfileHelper.FitInSiemensColumnFormat(license/1000));
                }

                // The wave height for step i is entry i-1 of the list, or 0 once the list runs
                // out, written with five decimals.
                writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "\t{0:#0.00000}", i <= listOfWaveHeights.Count ? listOfWaveHeights[i-1] : 0));
            }

            var coordinatesForInterfacePoints = SuperElementInterfaceInformation
                .GetCoordinatesForInterfacePoints(structureFilePath);

            // An empty prefix leaves the coordinate and signature lines bare, unlike the '!' used
            // in the VTS/Flex5 footer.
            var linePrefixForSiemens = "";

            writer.WriteLine("+-------------------------------------------------------------+");
            // The "undefined" check ignores case, and in that case no format name is written.
            if (superElementFormatTypeAsString.ToLower() == "undefined")
            {
                writer.WriteLine("Comments:                                               ");
            }
            else
            {
                writer.WriteLine("Comments:       (for " + superElementFormatTypeAsString + ")                                      ");
            }
            WriterHelper.WriteCoordinates(writer, coordinatesForInterfacePoints, linePrefixForSiemens);
            WriterHelper.WriteCallerSignature(writer, signatureProvider, linePrefixForSiemens);
            writer.WriteLine("+-------------------------------------------------------------+");
        }
        catch (Exception exception)
        {
            log?.Error($"Exception in:{nameof(ConvertToSiemensFormat)} {structureFilePath ?? "null"}, {sesamMfile ?? "null"}, {siemensFile ?? "null"}, {superElementFormatTypeAsString ?? "null"}, {timeStepsSequence.Length} time steps, {identifier ?? "null"} => {CallStack.Remove(exception)}");
            throw;
        }
    }

    /// <summary>
    /// Converts the given M file to a VTS/Flex5 format
    /// </summary>
    /// <param name="sesamMfile">The M file to convert</param>
    /// <param name="flex5File">The target file</param>
    public void ConvertToVtsFlex5Format(string structureFilePath, string sesamMfile, List<double> listOfWaveHeights, 
        string flex5File, double waveDirection, double timeStepIncrement, double totalSimulationTime, 
        double[] timeStepsSequence,
        string waveType, double interfacePointHeight, double waterDepth, double waterDepthDifference, double waveHeight, double wavePeriod, 
        bool calculateDamping, SignatureProvider? signatureProvider = null)
    {
        try
        {
            flex5File = FileUtils.GetLongPathIfNeeded(flex5File);
            sesamMfile = FileUtils.GetLongPathIfNeeded(sesamMfile);
            using var writer = new StreamWriter(flex5File);
            SparseSymmetricMatrix sparseMassMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDMASS").FillFullMatrix();
            int massMatrixDimension = sparseMassMatrix.GetFullMatrixDimension();
            // The metadata gets the water depth plus waterDepthDifference. It also gets two
            // directions: the Sesam direction as given, and 360 minus it for VTS/Flex5, so 30
            // becomes 330 and 0 becomes 360.
            WriteVtsFlex5Metadata(writer, massMatrixDimension, waterDepth + waterDepthDifference, waveType, waveHeight, wavePeriod, waveDirection, 360 - waveDirection, totalSimulationTime, timeStepIncrement, interfacePointHeight);

            WriteVtsFlex5MassMatrix(writer, sparseMassMatrix);

            // The stiffness blocks are filled for writing. The same object then goes to
            // GetDampingMatrix, which can use its FullMatrix column count to size a zero matrix.
            var sparseStiffnessMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDSTIFF");
            WriteVtsFlex5StiffnessMatrix(writer, sparseStiffnessMatrix.FillFullMatrix());

            // Passing true makes a matrix without AMDDAMP blocks fall back to a zero matrix.
            var sparseDampingMatrix = mFileHelper.GetDampingMatrix(calculateDamping, sesamMfile, true, sparseMassMatrix, sparseStiffnessMatrix);
            // The damping matrix is written through its FullMatrix array, so the double[,]
            // overload mirrors its upper triangle.
            WriteVtsFlex5DampingMatrix(writer, sparseDampingMatrix);

            var loadVector = mFileHelper.GetLoadVector(sesamMfile);
            // The step count here is the number of distinct time step keys. timeStepsSequence must
            // hold at least that many entries, or the index exception is logged and rethrown.
            WriteVtsFlex5Loading(writer, loadVector, loadVector.Count, timeStepsSequence, listOfWaveHeights);

            var coordinatesForInterfacePoints = SuperElementInterfaceInformation.GetCoordinatesForInterfacePoints(structureFilePath);
            WriteFlex5Footer(writer, coordinatesForInterfacePoints, signatureProvider);
        }
        catch (Exception exception)
        {
            log?.Error($"Exception in:{nameof(ConvertToVtsFlex5Format)} {structureFilePath ?? "null"}, {sesamMfile ?? "null"}, {flex5File ?? "null"}, {waveDirection}, {timeStepIncrement}, {totalSimulationTime}, {waveType ?? "null"}, {interfacePointHeight}, {waterDepth}, {waterDepthDifference}, {waveHeight}, {wavePeriod}, {calculateDamping} => {CallStack.Remove(exception)}");
            throw;
        }
    }


    /// <summary>
    /// Writes the metadata section for Flex5/VTS format.
    /// Doesn't include "!--- Metadata ----------------------------------------"
    /// </summary>
    private static void WriteVtsFlex5Metadata(StreamWriter writer, double dimension, double waterDepth, string waveType, double waveHeight, double wavePeriod, double waveDirectionSesam, double waveDirectionVtsFlex, double totalSimulationTime, double timeStep, double heightInterfacePoint)
    {
        // Labels are padded so that each decimal value ends at column 40, followed by a space and
        // the unit.
        const int textMaxLength = 40;

        WriteFormattedText(writer, "!Dimension:", dimension, "", textMaxLength, false);

        WriteFormattedText(writer, "!Water depth:", waterDepth, "m", textMaxLength, true);
        // Only "irregular" is compared without regard to case. For it, and for exactly
        // "constrained", the labels name the significant height and the zero-upcrossing period.
        var asText = waveType.ToLower() != "irregular" && waveType != "constrained" ? "!Wave height:" : "!Significant wave height:";
        WriteFormattedText(writer, asText, waveHeight, "m", textMaxLength, true);
        asText = waveType.ToLower() != "irregular" && waveType != "constrained" ? "!Wave period:" : "!Wave zero-upcrossing period:";
        WriteFormattedText(writer, asText, wavePeriod, "s", textMaxLength, true);
        WriteFormattedText(writer, "!Wave direction (Sesam):", waveDirectionSesam, "degrees", textMaxLength, true);
        WriteFormattedText(writer, "!Wave direction (VTS/Flex5):", waveDirectionVtsFlex, "degrees", textMaxLength, true);
        WriteFormattedText(writer, "!Time increment in simulation:", timeStep, "s", textMaxLength, true);
        WriteFormattedText(writer, "!Total simulation time in file:", totalSimulationTime, "s", textMaxLength, true);
        WriteFormattedText(writer, "!Height for interface point:", heightInterfacePoint, "m", textMaxLength, true);
    }

    private static void WriteFormattedText(StreamWriter writer, string text, double value, string unit, int length, bool includeDecimals)
    {
        // Example: "!Water depth:" is 13 characters long, so 25 becomes "25.000", right-aligned in
        // 27 columns. Values without decimals get four trailing spaces, so a dimension of 36 lines
        // up with the integer part of the decimal values. A label of 40 or more characters gets no
        // padding.
        var valueText = includeDecimals
            ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", value)
            : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}    ", value);
        var spaces = length - text.Length > 0 ? length - text.Length : 0;
        var line = text + valueText.PadLeft(spaces) + " " + unit;
        writer.WriteLine(line);
    }

    private void WriteVtsFlex5MassMatrix(StreamWriter writer, SparseSymmetricMatrix massMatrix)
    {
        writer.WriteLine("!Mass matrix (units kg, kgm, kgm2)");
        WriteVtsFlex5MatrixWithoutDescriptionLine(writer, massMatrix);
    }

    private void WriteVtsFlex5StiffnessMatrix(StreamWriter writer, SparseSymmetricMatrix stiffnessMatrix)
    {
        writer.WriteLine("!Stiffness matrix (units N/m, N, Nm)");
        WriteVtsFlex5MatrixWithoutDescriptionLine(writer, stiffnessMatrix);
    }

    private void WriteVtsFlex5DampingMatrix(StreamWriter writer, SparseSymmetricMatrix dampingMatrix)
    {
        writer.WriteLine("!Damping matrix (units kg/s, kgm/s, kgm2/s)");
        WriteVtsFlex5MatrixWithoutDescriptionLine(writer, dampingMatrix.FullMatrix);
    }

    /// <summary>
    /// Writes GetElement(j, i) at row i, column j of a square table sized by
    /// GetFullMatrixDimension, with every value in the 16-character format.
    /// </summary>
    private void WriteVtsFlex5MatrixWithoutDescriptionLine(StreamWriter writer, SparseSymmetricMatrix massMatrix)
    {
        try
        {
            var superElementSize = massMatrix.GetFullMatrixDimension();
            WriteColumnHeadersSimple(writer, superElementSize);
            for (var i = 0; i < superElementSize; i++)
            {
                for (var j = 0; j < superElementSize; j++)
                {
                    writer.Write("{0}", MfileHelper.FitInVtsFlex5ColumnFormat(massMatrix.GetElement(j, i)));
                }
                writer.WriteLine();
            }
        }
        catch (Exception e)
        {
            // Errors are logged and rethrown, so the caller still sees the failure.
            log?.Error("Exception in:WriteVtsFlex5MatrixWithoutDescriptionLine I => " + CallStack.Remove(e));
            throw;
        }
    }
    private void WriteVtsFlex5MatrixWithoutDescriptionLine(StreamWriter writer, double[,] fullMatrix)
    {
        try
        {
            WriteColumnHeadersSimple(writer, fullMatrix.GetLength(0));
            for (var i = 0; i < fullMatrix.GetLength(0); i++)
            {
                for (var j = 0; j < fullMatrix.GetLength(1); j++)
                {
                    // For j <= i it reads [j, i], otherwise [i, j]. Either way the first index is
                    // never above the second, so only the upper triangle of the array is read and
                    // the table mirrors it.
                    writer.Write("{0}", j <= i ? MfileHelper.FitInVtsFlex5ColumnFormat(fullMatrix[j, i]) : MfileHelper.FitInVtsFlex5ColumnFormat(fullMatrix[i, j]));
                }
                writer.WriteLine();
            }
        }
        catch (Exception e)
        {
            log?.Error("Exception in:WriteVtsFlex5MatrixWithoutDescriptionLine II => " + CallStack.Remove(e));
            throw;
        }
    }

    /// <summary>
    /// Key 1 must exist, because its count sets the number of force columns. Each force label
    /// carries its index padded to 12 columns.
    /// </summary>
    private static void WriteVtsFlex5Loading(StreamWriter writer, Dictionary<int, List<double>> loadVector, int numberOfTimeSteps, double[] timeStepsSequence, List<double> listOfWaveHeights)
    {
        writer.WriteLine("!Loading");
        writer.Write("! time (s)  ");
        for (var i = 0; i < loadVector[1].Count; i++)
        {
            writer.Write("-- F");
            writer.Write($"{i+1}(N)  -- ".PadLeft(12));
        }

        writer.WriteLine("elevation (m) ".PadLeft(16));

        for (var i = 1; i <= numberOfTimeSteps; i++)
        {
            // Rows are written for keys 1 to numberOfTimeSteps. The time is formatted like "0.0500
            // " and padded to 11, loads are written unscaled in 16-character columns, and the
            // elevation ends the row, 0 once the wave list runs out.
            writer.Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:#0.0000} ", timeStepsSequence[i-1]).PadLeft(11));

            foreach (var actionpoint in loadVector[i])
            {
                writer.Write("{0}", MfileHelper.FitInVtsFlex5ColumnFormat(actionpoint));
            }
            writer.WriteLine("{0}", MfileHelper.FitInVtsFlex5ColumnFormat(i <= listOfWaveHeights.Count ? listOfWaveHeights[i-1] : 0 ));
        }
    }

    private static void WriteFlex5Footer(StreamWriter writer, List<(double x, double y, double z)> coordinates, SignatureProvider? signatureProvider = null)
    {
        // Starts every footer line with '!', as the metadata and matrix header lines do.
        var linePrefixFlex5Vts = "!";
            
        writer.WriteLine("!-------------------------------------------------------------");
        writer.WriteLine("!Comments:  (Generated for use in VTS/Flex5)                    ");
            
        WriterHelper.WriteCoordinates(writer, coordinates, linePrefixFlex5Vts);
        WriterHelper.WriteCallerSignature(writer, signatureProvider, linePrefixFlex5Vts);

        writer.WriteLine("!-------------------------------------------------------------");
    }

    /// <summary>
    /// Only the last column's branch ends the line, so a size of 1 writes the first label with no
    /// line break. The first label is padded to 9 columns and the others to 10.
    /// </summary>
    private static void WriteColumnHeadersSimple(StreamWriter writer, int superElementSize)
    {
        for (var i = 0; i < superElementSize; i++)
        {
            if (i == 0)
            {
                writer.Write("! -- col");
                writer.Write($"{i + 1}  -- ".PadLeft(9));
            }
            else if (i == superElementSize - 1)
            {
                writer.Write("-- col");
                writer.WriteLine($"{i + 1}  -- ".PadLeft(10));
            }
            else
            {
                writer.Write("-- col");
                writer.Write($"{i + 1}  -- ".PadLeft(10));
            }
        }
    }

    internal static string CalculateMisalignment(double waveDirection, double windDirection)
    {
        // Example: wave 30 and wind 350 give 500 % 360 - 180 = -40, so "n040". Wave 350 and wind
        // 10 give -160 % 360 - 180 = -340, because % keeps the dividend's sign. That result is
        // corrected to 20, so "p020".
        double rotationAngle = (windDirection - waveDirection + 180) % 360 - 180;
        if (rotationAngle < -180)
        {
            rotationAngle += 360;
        }

        var p_or_n = rotationAngle >= 0 ? "p" : "n";
        // The letter is "p" for zero or more. The magnitude is rounded to three digits, so 5 gives
        // "005".
        return p_or_n + $"{Math.Abs(rotationAngle):000}";
    }

    /// <summary>
    /// Converts a wave direction from SESAM to BHawC 
    /// </summary>
    /// <returns>A BHawC wave direction</returns>
    internal static double FromSesamDirectionToBHawCDirection(double sesamWaveDir)
    {
        // The result lies in [0, 360): 30 gives 330, 0 gives 0, and 400 gives -40 % 360 = -40,
        // corrected to 320.
        var degree = (360 - sesamWaveDir) % 360.0;
        if (degree < 0)
        {
            degree += 360;
        }

        return degree;
    }

    internal double[] GetTimeStepsSequence(string sesamMfile, double constantTimeIncrement)
    {
        var numberOfTimeSteps = mFileHelper.GetNumberOfTimeSteps(sesamMfile);

        // Step i is i times the increment, passed through decimal so that 3 * 0.1 gives 0.3 rather
        // than 0.30000000000000004. A step count of 0 from a failed read gives an empty array.
        return Enumerable.Range(0, numberOfTimeSteps).Select(i => (double)(decimal)(i * constantTimeIncrement)).ToArray();
    }
}
