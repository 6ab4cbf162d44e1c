/*
 * Reads Sesam M-file cards and formats numbers into fixed-width columns for the Siemens and
 * VTS/Flex5 outputs. GetSparseMatrix finds header lines that start with a card name, then reads
 * the dimension line and as many continuation lines as each block needs. It reorders each block
 * with TransposeK and stores it as a matrix part at its I, J position. GetNumberOfTimeSteps and
 * GetLoadVector read AMDLOAD cards. GetDampingMatrix builds the damping matrix from AMDDAMP
 * blocks, or a zero matrix sized from the mass and stiffness matrices.
 */
using log4net;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

public class MfileHelper
{
    /// <summary>
    /// Used when converting to Siemens format
    /// </summary>
    public static string FitInSiemensColumnFormat(double d)
    {
        // Zero is written as a fixed 15-character string. Other values, such as 1234.5, format to
        // "1.23450000E+03" and are padded to 15, so positives get one leading space and negatives
        // fill the whole width.
        if (d == 0)
        {
            return " 0.00000000E+00";
        }

        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
    }

    /// <summary>
    /// Used when converting to VTS/Flex5 format
    /// </summary>
    public static string FitInVtsFlex5ColumnFormat(double d)
    {
        string returnValue;

        // Every branch yields 16 characters. Positives such as 1234.5 become " 1.23450000E+003",
        // while negatives drop one decimal to "-1.2345000E+003", so a leading blank still
        // separates the columns.
        if (d == 0)
        {
            returnValue = " 0.00000000E+000".PadLeft(16);
        }
        else if (d > 0)
        {
            returnValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000000E+000}", d).PadLeft(16);
        }
        else
        {
            // d < 0 here, hence only two different spacing values. 
            returnValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0000000E+000}", d).PadLeft(16);
        }

        return returnValue;
    }

        
    private readonly ILog log = LogManager.GetLogger(typeof(MfileHelper));
    /// <summary>
    /// Returns an empty SparseSymmetricMatrix when no line starts with cardName. An empty path
    /// becomes null and the reader constructor throws; any exception is logged as the first line of
    /// its message and rethrown.
    /// </summary>
    public SparseSymmetricMatrix GetSparseMatrix(string sesamMfile, string cardName)
    {
        try
        {
            var result = new SparseSymmetricMatrix();
            sesamMfile = FileUtils.GetLongPathIfNeeded(sesamMfile);
            
            using var htmlReader = new StreamReader(sesamMfile);

            while (!htmlReader.EndOfStream)
            {
                var line = htmlReader.ReadLine();
                if (line != null && line.StartsWith(cardName))
                {
                    var lineParts = FemFile.Nodes.ConvertCardToArray(line, 8);

                    var ijVector = lineParts[2].ToInt();
                    var jjVector = lineParts[3].ToInt();

                    // The first field of the next line encodes the block dimensions, and its next
                    // three fields are already the first entries.
                    var nElementsCard = FemFile.Nodes.ConvertCardToArray(htmlReader.ReadLine(), 8);

                    var matrixDimension = GetMatrixDimension(nElementsCard[0]);

                    var kas = new List<double>{ nElementsCard[1], nElementsCard[2], nElementsCard[3] };
                    // For example, a code of 6006 gives a 6 by 6 block, so 36 entries are
                    // collected.
                    var nElements = matrixDimension.Item1 * matrixDimension.Item2;

                    // Continuation lines are read until the block is full. The break drops surplus
                    // values on the last line, and the header search then resumes after that line.
                    while (kas.Count < nElements)
                    {
                        foreach (var element in FemFile.Nodes.ConvertCardToArray(htmlReader.ReadLine(), 4))
                        {
                            if (kas.Count >= nElements)
                            {
                                break;
                            }

                            kas.Add(element);
                        }
                    }

                    var transposedKmain = TransposeK(kas, matrixDimension);
                    result.ListOfParts.Add(new SparseSymmetricMatrix.MatrixPart{I = ijVector, J = jjVector, DimensionI = matrixDimension.Item1, DimensionJ = matrixDimension.Item2, Entries = transposedKmain});
                }
            }

            return result;
        }
        catch (Exception ex)
        {
            log?.Error("Exception in:GetSparseMatrix => " + CallStack.Remove(ex));
            throw;
        }
    }

    public SparseSymmetricMatrix GetDampingMatrix(bool calculateDamping, string sesamMfile, 
        bool useFallbackWhenNoAmddamp, SparseSymmetricMatrix sparseMassMatrix, SparseSymmetricMatrix sparseStiffnessMatrix)
    {
        // With calculateDamping set, the AMDDAMP blocks are read and filled. Otherwise a zero
        // matrix is built, with as many rows as the mass matrix and as many columns as the
        // stiffness matrix.
        var sparseDampingMatrix = calculateDamping ? GetSparseMatrix(sesamMfile, "AMDDAMP").FillFullMatrix() : new SparseSymmetricMatrix(sparseMassMatrix.FullMatrix.GetLength(0), sparseStiffnessMatrix.FullMatrix.GetLength(1));
        // When no AMDDAMP block is found the zero matrix created here is returned.
        if (sparseDampingMatrix.ListOfParts.Count < 1 & useFallbackWhenNoAmddamp)
        {
            var dampingMatrix3 = new SparseSymmetricMatrix(sparseMassMatrix.FullMatrix.GetLength(0), sparseStiffnessMatrix.FullMatrix.GetLength(1));
            sparseDampingMatrix = dampingMatrix3;
        }

        return sparseDampingMatrix;
    }

    /// <summary>
    /// Expects k to hold exactly Item1 times Item2 values; an empty list gives an empty result.
    /// </summary>
    public static List<double> TransposeK(List<double> k, Tuple<int, int> matrixDimension)
    {
        var result = new List<double>();
        for (var i = 0; i < k.Count; i++)
        {
            // row rises by one after every Item2 values, which moves each pass of the stride-Item1
            // walk to the next starting index.
            var row = i / matrixDimension.Item2;
            // Reorders the values from column order to the row order the matrix parts hold; for 2
            // by 3 values 0 to 5 the result is 0, 2, 4, 1, 3, 5.
            var newIndex = (i * matrixDimension.Item1 + row) % (k.Count);
            result.Add(k[newIndex]);
        }
        return result;
    }

    public static Tuple<int, int> GetMatrixDimension(double coddof)
    {
        // The thousands give the first dimension and the remainder gives the second: 6012 gives
        // (6, 12).
        var cod = (int) Math.Round(coddof/1000, MidpointRounding.AwayFromZero);
        var dof = (int) Math.Round(coddof - cod * 1000, MidpointRounding.AwayFromZero);

        return new Tuple<int, int>(cod, dof);
    }

    /// <summary>
    /// Reads the M-file and returns the number of time steps
    /// </summary>
    public int GetNumberOfTimeSteps(string sesamMfile)
    {
        try
        {
            sesamMfile = FileUtils.GetLongPathIfNeeded(sesamMfile);
            // Takes the last line that contains AMDLOAD anywhere, not only at its start, and
            // rounds its fourth field. A missing file or a file with no AMDLOAD line is logged and
            // gives 0 instead of an exception.
            return FemFile.Nodes.ConvertCardToArray(File.ReadAllLines(sesamMfile).Last(line => line.Contains("AMDLOAD")), 8)[3].ToInt();
        }
        catch (Exception ex)
        {
            log?.Error("Exception in:GetNumberOfTimeSteps => " + CallStack.Remove(ex));
            return 0;
        }
    }

    /// <summary>
    /// Returns a load vector read from the M file
    /// </summary>
    public Dictionary<int, List<double>> GetLoadVector(string sesamMfile)
    {
        try
        {
            var loadVector = new Dictionary<int, List<double>>();
            using var htmlReader = new StreamReader(sesamMfile);

            while (!htmlReader.EndOfStream)
            {
                var line = htmlReader.ReadLine();
                if (line != null && line.StartsWith("AMDLOAD"))
                {
                    // The fourth field of the AMDLOAD line is the time step key.
                    var timeStepNumber = FemFile.Nodes.ConvertCardToArray(line, 8)[3].ToInt();
                    var loadMatrixCardLine = FemFile.Nodes.ConvertCardToArray(htmlReader.ReadLine(), 8);
                    // The second field of the next line is the number of values. That line carries
                    // the first two values and the continuation lines carry the rest.
                    var dimension = loadMatrixCardLine[1];
                    var loadMatrix = new List<double>{loadMatrixCardLine[2], loadMatrixCardLine[3] };
                    while (loadMatrix.Count < dimension)
                    {
                        foreach (var element in FemFile.Nodes.ConvertCardToArray(htmlReader.ReadLine(), 4))
                        {
                            if (loadMatrix.Count >= dimension)
                            {
                                break;
                            }
                            loadMatrix.Add(element);
                        }
                    }

                    // Several blocks with the same time step are joined in file order under one
                    // key.
                    if (!loadVector.ContainsKey(timeStepNumber))
                    {
                        loadVector[timeStepNumber] = new List<double>();
                    }
                    loadVector[timeStepNumber].AddRange(loadMatrix);
                }
            }
            return loadVector;

        }
        catch (Exception ex)
        {
            log?.Error("Exception in:GetLoadVector => " + CallStack.Remove(ex));
            throw;
        }
    }
}
