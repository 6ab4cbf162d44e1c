/*
 * Turns a reduced superelement into text in two layouts. The twelve-block set carries boundary
 * node positions, mass, damping, stiffness and unit gravity loads; the four-block set carries
 * mass, damping, stiffness and raw gravity load, then node coordinates. Each converter loads mass
 * and stiffness through the shared MfileHelper, assembles them with FillFullMatrix and asks the
 * helper for damping built from both. Every matrix is printed as a full square mirrored from its
 * upper triangle. Node coordinates come from SuperElementInterfaceInformation, and static helpers
 * build a fixed-width file name from load-case values and read some values back by position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.FemFile;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement
{
    public class SuperElementDataFile
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SuperElementDataFile)!);

        private readonly MfileHelper mFileHelper;

        public SuperElementDataFile(MfileHelper mFileHelper)
        {
            this.mFileHelper = mFileHelper;
        }

        /// <summary>
        /// Produces the twelve-block layout: set header, node positions, empty observer blocks,
        /// mass, damping, stiffness, three unit gravity rows, empty transformations and a comment
        /// trailer. Every block header lists index, row count and column count, tab separated. Any
        /// failure is logged with all arguments and rethrown.
        /// </summary>
        public void ConvertToSiemensFormat(string structureFilePath, string sesamMfile, string siemensFile, string superelementFormatTypeAsString, string identifier, bool calculateDamping, double gravity = 0.0, double mudLine = 0.0,SignatureProvider? signatureProvider = null)
        {
            try
            {
                log?.InfoFormat("{0} sesamMfile: {1}, siemensFile: {2}", System.Reflection.MethodBase.GetCurrentMethod(), sesamMfile, siemensFile);
                // An existing file is overwritten; disposal closes the writer even when a later
                // step throws, so a failure can leave a partial file.
                using (StreamWriter file = new StreamWriter(siemensFile))
                {
                    // One set, numbered 1, with twelve blocks; the third line declares block 1 as
                    // zero by zero.
                    file.WriteLine("1\t\t\tNumber of Sets");
                    file.WriteLine("1\t12\t\tSet Index and Number of Blocks");
                    file.WriteLine("1\t0\t0\tPlaceholder (not currently used)");

                    // The result is null for an empty path, a missing file or absent cards; then
                    // the header says zero nodes and no position rows follow.
                    List<(double nodeX, double nodeY, double nodeZ)>? coordinates = SuperElementInterfaceInformation.GetCoordinatesForInterfacePoints(structureFilePath);
                    int numberOfNodes = coordinates?.Count ?? 0;
                    file.WriteLine( $"2\t{numberOfNodes}" + "\t3\tBoundary Node Position [x,y,z]");
                    if (coordinates != null && coordinates.Any())
                    {
                        foreach (var (nodeX, nodeY, nodeZ) in coordinates)
                        {
                            string pos1 = nodeX.ToFitInSinFormat();
                            string pos2 = nodeY.ToFitInSinFormat();
                            // x and y are written as read, and z becomes mudLine - nodeZ: mudLine
                            // 40 with nodeZ 15 gives 25.
                            string pos3 = DistanceFromMudLineToPointInBHawCCoordinates(mudLine, nodeZ).ToFitInSinFormat();
                            file.WriteLine($"\t\t\t {pos1}{Spaces(5)}{pos2}{Spaces(5)}{pos3}");
                        }
                    }

                    file.WriteLine("3\t0\t3\tMotion Observer Point Position [x,y,z]");
                    file.WriteLine("4\t0\t3\tStress Observer Point Position [x,y,z]");
                    file.WriteLine("5\t0\t3\tStrain Observer Point Position [x,y,z]");
                    // FillFullMatrix fills the dense array in place and returns the same instance,
                    // so the chained call yields a ready matrix.
                    SparseSymmetricMatrix massMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDMASS").FillFullMatrix();
                    SparseSymmetricMatrix stiffnessMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDSTIFF").FillFullMatrix();
                    // Only the mass matrix sets the header sizes and the zero counts of the load
                    // rows; stiffness and damping are printed at their own sizes.
                    int dimension = massMatrix.GetFullMatrixDimension();
                    file.WriteLine($"6\t{dimension}\t{dimension}\tReduced Mass");
                    WriteMatrixToFile(massMatrix, file);
                    file.WriteLine($"7\t{dimension}\t{dimension}\tReduced Damping");
                    // Damping is built from the assembled mass and stiffness with
                    // useFallbackWhenNoAmddamp set to true, then printed from its FullMatrix by
                    // the array overload.
                    SparseSymmetricMatrix damping = mFileHelper.GetDampingMatrix(calculateDamping, sesamMfile, useFallbackWhenNoAmddamp: true, massMatrix, stiffnessMatrix);
                    WriteMatrixToFile(damping.FullMatrix!, file);
                    file.WriteLine($"8\t{dimension}\t{dimension}\tReduced Stiffness");
                    WriteMatrixToFile(stiffnessMatrix, file);

                    // Rows one and two are always zeros; the third row is the only one that can
                    // hold loads.
                    file.WriteLine($"9\t{3}\t{dimension}\tUnit Gravity Load Vectors");
                    var loadVectors = mFileHelper.GetLoadVector(sesamMfile);
                    file.Write(Spaces(8));
                    for (int i = 0; i < dimension; i++)
                    {
                        file.Write(Spaces(4) + MfileHelper.FitInSiemensColumnFormat(0.0));
                    }

                    file.WriteLine();
                    file.Write(@"        ");
                    for (int i = 0; i < dimension; i++)
                    {
                        file.Write(Spaces(4) + MfileHelper.FitInSiemensColumnFormat(0.0));
                    }

                    file.WriteLine();
                    file.Write(@"        ");
                    // Load vector 1 is used only when it exists and gravity exceeds 1e-05 in
                    // magnitude, so the division never uses zero; otherwise this row is dimension
                    // zeros.
                    if (loadVectors.ContainsKey(1) && Math.Abs(gravity) > 1e-05)
                    {
                        foreach (var parameter in loadVectors[1])
                        {
                            // Example: a parameter of 4905 with gravity 9.81 gives 500, written
                            // after the sign flip as -500.
                            double unitLoadVector = parameter/gravity;
                            // Gs magnitude along negative z-direction
                            unitLoadVector *= -1.0;                            
                            file.Write(Spaces(4) + MfileHelper.FitInSiemensColumnFormat(unitLoadVector)); // Unit load vectors
                        }
                    }
                    else
                    {
                        for (int i = 0; i < dimension; i++)
                        {
                            file.Write(Spaces(4) + MfileHelper.FitInSiemensColumnFormat(0.0));
                        }
                    }

                    file.WriteLine();


                    // Each transformation block declares zero rows and carries no data.
                    file.WriteLine($"10\t{0}\t{dimension}\tMotion Observer Transformation");
                    file.WriteLine($"11\t{0}\t{dimension}\tStress Observer Transformation");
                    file.WriteLine($"12\t{0}\t{dimension}\tStrain Observer Transformation");                    
                    file.WriteLine("+-------------------------------------------------------------+");                    
                    file.WriteLine("Comments:                                               ");
                    file.WriteLine("");                    
                    // The signature is written before the format line, so the trailer runs
                    // heading, blank, signature, format, blank, model.
                    WriterHelper.WriteCallerSignature(file, signatureProvider);                    
                    // Undefined in any letter case gives an empty line; otherwise ten spaces
                    // precede in X format.
                    file.WriteLine(string.Equals(superelementFormatTypeAsString,"Undefined", StringComparison.InvariantCultureIgnoreCase) ? string.Empty : Spaces(10) + $"in {superelementFormatTypeAsString} format");
                    file.WriteLine("");                    
                    file.WriteLine("Model: " + identifier);                    
                    file.WriteLine();
                    file.WriteLine("+-------------------------------------------------------------+");

                }
            }
            catch (Exception e)
            {
                // Null text arguments are logged as null rather than blank; the bare throw
                // preserves the original stack trace.
                log?.Error($"Exception in:{nameof(ConvertToSiemensFormat)} {structureFilePath ?? "null"}, {sesamMfile ?? "null"}, {siemensFile ?? "null"}, {superelementFormatTypeAsString ?? "null"}, {identifier ?? "null"}, {calculateDamping}, {gravity}, {mudLine}=> {CallStack.Remove(e)}");
                throw;
            }
        }

        private static string Spaces(int numberOfSpaces)
        {
            return new string(' ', numberOfSpaces);
        }
        
        /// <summary>
        /// Produces the four-block layout: a leading 1, a size-and-identifier line, mass, damping,
        /// stiffness and gravity load, then a trailer with node coordinates and signature. The
        /// gravity values are printed unscaled, one per line, and nothing follows the block header
        /// when load vector 1 is missing. Failures are logged and rethrown.
        /// </summary>
        public void ConvertToBladedFormat(string structureFilePath, string sesamMfile, string siemensFile, string superelementFormatTypeAsString, string identifier, bool calculateDamping, SignatureProvider? signatureProvider = null)
        {
            try
            {
                log?.InfoFormat("{0} sesamMfile: {1}, bladedFile: {2}", System.Reflection.MethodBase.GetCurrentMethod(), sesamMfile, siemensFile);
                using (StreamWriter file = new StreamWriter(siemensFile))
                {
                    SparseSymmetricMatrix massMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDMASS").FillFullMatrix();
                    SparseSymmetricMatrix stiffnessMatrix = mFileHelper.GetSparseMatrix(sesamMfile, "AMDSTIFF").FillFullMatrix();

                    file.WriteLine("1");
                    int dimension = massMatrix.GetFullMatrixDimension();

                    file.WriteLine($"1   {MfileHelper.FitInSiemensColumnFormat(dimension)}    {identifier}");
                    
                    file.WriteLine("1       Mass    ");
                    WriteMatrixToFile(massMatrix, file);

                    file.WriteLine("2      Damping     ");
                    SparseSymmetricMatrix damping = mFileHelper.GetDampingMatrix(calculateDamping, sesamMfile, useFallbackWhenNoAmddamp: true, massMatrix, stiffnessMatrix);
                    WriteMatrixToFile(damping.FullMatrix!, file);

                    file.WriteLine("3     Stiffness    ");
                    WriteMatrixToFile(stiffnessMatrix, file);

                    file.WriteLine("4  Gravity load vector [N]/[Nm]");
                    var loadVectors = mFileHelper.GetLoadVector(sesamMfile);
                    if (loadVectors.ContainsKey(1))
                    {
                        foreach (var parameter in loadVectors[1])
                            file.WriteLine("    {0}", MfileHelper.FitInSiemensColumnFormat(parameter));
                    }

                    // A null coordinate list goes to WriteCoordinates unchanged.
                    var coordinates = SuperElementInterfaceInformation.GetCoordinatesForInterfacePoints(structureFilePath);
                    file.WriteLine("+-------------------------------------------------------------+");
                    // Undefined in any letter case gives the bare heading; any other name appears
                    // in parentheses.
                    file.WriteLine(string.Equals(superelementFormatTypeAsString, "Undefined", StringComparison.InvariantCultureIgnoreCase) ? "Comments:                                               " : @"Comments:       (for " + superelementFormatTypeAsString + @")  ");
                    WriterHelper.WriteCoordinates(file, coordinates);
                    WriterHelper.WriteCallerSignature(file, signatureProvider);
                    file.WriteLine("+-------------------------------------------------------------+");
                }
            }
            catch (Exception e)
            {
                log?.Error($"Exception in:{nameof(ConvertToBladedFormat)} {structureFilePath ?? "null"}, {sesamMfile ?? "null"}, {siemensFile ?? "null"}, {superelementFormatTypeAsString ?? "null"}, {identifier ?? "null"}, {calculateDamping} => {CallStack.Remove(e)}");
                throw;
            }
        }
        
        /// <summary>
        /// With mudLine 10, an interface z of 4 gives 6, and any z above 10 gives a negative
        /// result.
        /// </summary>
        private static double DistanceFromMudLineToPointInBHawCCoordinates(double mudLine, double interfacePointZ)
        {
            return mudLine - interfacePointZ; // mudLine is positive below sea surface, hence interface point below mud should also be positive
        }

        /// <summary>
        /// Only the upper triangle of the array is read and mirrored, so any values in the lower
        /// triangle are ignored. Errors are logged and rethrown.
        /// </summary>
        private void WriteMatrixToFile(double[,] fullMatrix, StreamWriter writer)
        {
            try
            {
                for (int i = 0; i < fullMatrix.GetLength(0); i++)
                {
                    writer.Write(@"        ");
                    for (int j = 0; j < fullMatrix.GetLength(1); j++)
                    {
                        // For a 4x4 array, row 3 column 1 prints fullMatrix[1,3]; rows begin with
                        // eight spaces and values with four.
                        var element = i<=j ? fullMatrix[i,j]: fullMatrix[j,i];
                        writer.Write("    " + MfileHelper.FitInSiemensColumnFormat(element));
                    }

                    writer.WriteLine();
                }
            }
            catch (Exception e)
            {
                log?.Error("Exception in:WriteMatrixToFile => " + CallStack.Remove(e));
                throw;
            }
        }

        /// <summary>
        /// The size is taken from the diagonal parts; without a prior FillFullMatrix every
        /// GetElement call logs and yields 0.0.
        /// </summary>
        private void WriteMatrixToFile(SparseSymmetricMatrix sparseMatrix, StreamWriter writer)
        {
            try
            {
                var dim = sparseMatrix.GetFullMatrixDimension();

                for (int i = 0; i < dim; i++)
                {
                    writer.Write(@"        ");
                    for (int j = 0; j < dim; j++)
                    {
                        // GetElement puts the smaller index first, so the swapped arguments still
                        // give the upper value: i 3, j 1 reads FullMatrix[1,3].
                        var element = sparseMatrix.GetElement(j, i);
                        writer.Write("    " + MfileHelper.FitInSiemensColumnFormat(element));
                    }

                    writer.WriteLine();
                }
            }
            catch (Exception e)
            {
                log?.Error("Exception in:WriteMatrixToFile => " + CallStack.Remove(e));
                throw;
            }
        }



        /// <summary>
        /// Any failure, such as a null uid or a stripped uid under 23 characters, returns a fixed
        /// error text rather than throwing.
        /// </summary>
        public static string? GetSuperelementFileName(string uid, string? combinationName, string? modelProjectSettingsStructureFile, int rowNumber, double combinationWindSpeed, double combinationYawError,
            double combinationWindDirection, double combinationMainWaveDirection, double combinationWaveSeed, string? combinationSeaStateDescription,
            string? modelProjectSettingsProjectNameAnnotation, string? modelProjectSettingsProjectPositionAnnotation, string? modelProjectSettingsProjectAdditionalAnnotation, string fileExtension)
        {
            try
            {
                var strippedUid = uid.Replace("-", string.Empty);
                // Index 18 counts characters after hyphens are removed; a supplied name is padded
                // or cut to five, so AB becomes AB___ and Combination becomes Combi.
                var combinationNameOrFive = string.IsNullOrEmpty(combinationName) ? strippedUid.Substring(18, 5) : combinationName!.PadRight(5, '_').Substring(0, 5);
                // The prefix is derived from the structure file only when the name annotation is
                // null or empty.
                var structurePrefix = !string.IsNullOrEmpty(modelProjectSettingsProjectNameAnnotation) ? modelProjectSettingsProjectNameAnnotation : FileUtils.GetStructureFilePrefix(modelProjectSettingsStructureFile!);
                // Absent annotations fall back to x characters that are cut below to the field
                // width, for example xxx for the three-character info field.
                var projectPosition = !string.IsNullOrEmpty(modelProjectSettingsProjectPositionAnnotation) ? modelProjectSettingsProjectPositionAnnotation : "xxxxxxxxxxxxxxxxx";
                var projectAdditionalInfo = !string.IsNullOrEmpty(modelProjectSettingsProjectAdditionalAnnotation) ? modelProjectSettingsProjectAdditionalAnnotation : "xxxxxxxxxxxxxxxxx";
                var seaState = !string.IsNullOrEmpty(combinationSeaStateDescription) ? combinationSeaStateDescription : "xxxxxxxxxxxxxxxxx";
                // Interpolation turns the doubled braces into placeholders like {9}, which
                // string.Format fills, and the extension is appended literally. The fields are
                // joined by underscores: prefix 7, position 4, extra info 3, row 4 digits, sea
                // state 3, combination 5, misalignment, wind speed 2 and wave seed 2. They end
                // with wind direction, main wave direction and yaw error of at least 3 each.
                return string.Format($"{{9}}_{{10}}_{{11}}_{{0:0000}}_{{2}}_{{1}}_{{8}}_{{3:00}}_{{7:00}}_{{5:000}}_{{6:000}}_{{4:000}}{fileExtension}",
                rowNumber,
                combinationNameOrFive,
                (seaState!).PadRight(3, '_').Substring(0,3),
                combinationWindSpeed,
                combinationYawError,

                SuperelementWaveLoadDataFile.FromSesamDirectionToBHawCDirection(combinationWindDirection),
                SuperelementWaveLoadDataFile.FromSesamDirectionToBHawCDirection(combinationMainWaveDirection),
                combinationWaveSeed,
                SuperelementWaveLoadDataFile.CalculateMisalignment(combinationMainWaveDirection, combinationWindDirection),
                structurePrefix!.PadRight(7, '_').Substring(0,7),
                projectPosition!.PadRight(4, '_').Substring(0,4),
                projectAdditionalInfo!.PadRight(3, '_').Substring(0,3));
            }
            catch (Exception)
            {
                return "ExceptionInGetBHawcFileName";
            }
        }

        /// <summary>
        /// Offsets match the name layout: misalignment begins at index 32, so a four-character
        /// misalignment puts wind speed at 37, wave seed at 40, wind direction at 43, main wave
        /// direction at 47 and yaw error at 51. They stay valid only while each numeric field keeps
        /// its minimum width.
        /// </summary>
        public static int? GetWindSpeedFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 37, 2);
        }

        public static int? GetWaveSeedFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 40, 2);
        }

        public static int? GetWindDirectionFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 43, 3);
        }

        public static int? GetMainWaveDirectionFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 47, 3);
        }

        public static int? GetYawErrorFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 51, 3);
        }

        /// <summary>
        /// Cuts length characters from startIndex of the name without extension and parses them as
        /// an integer; a null path, a short name or non-numeric text returns null.
        /// </summary>
        private static int? SubstringFromDatFileName(string datFile, int startIndex, int length)
        {
            try
            {
                return Convert.ToInt32(Path.GetFileNameWithoutExtension(datFile).Substring(startIndex, length), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }


    }
}
