/*
 * Rewrites card-based model text files line by line, copying each source line to a writer and
 * inserting generated cards just before the IEND line. While copying, the reading methods track
 * the highest reference number found on GUNIVEC and BNTRCOS cards, so every BNTRCOS card they add
 * gets a number above all existing ones. AddBnbcdAndBndofCards writes to a separate output file
 * and reports the nodes whose BNBCD cards it replaced, a list AddBntrcosCards can take to give
 * those nodes BNTRCOS and BNDOF cards too. AddBntrcosCards and AddBnbcdWhenInterfaceDisplacement
 * rewrite their file in place through a ".tmp" copy that is moved over the original only after a
 * full pass. The public string builders produce the fixed text of each card type.
 */
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.ModifyInputFiles
{
    public static class ModelFile
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Copies modelFile to modifiedModelFile, optionally replacing BNBCD cards whose fourth
        /// token is 2 with code-4 cards, and adding BNTRCOS, BNBCD, BNDOF and BGRAV cards before
        /// IEND. Returns false on any exception, after logging it, and the output file may then be
        /// partly written.
        /// </summary>
        public static bool AddBnbcdAndBndofCards(string modelFile, int nodeNumber, double gravity, string modifiedModelFile,
            SuperelementFormatType format, bool updateBnbcdForSuper, bool addBgrav, bool addBntrcos, out List<int> idsOfUpdatedBnbcd )
        {
            // Assigned before the try so the out list exists even on failure, when it holds the
            // ids gathered so far.
            idsOfUpdatedBnbcd = new List<int>();
            StreamWriter modelWriter = null;
            StreamReader modelReader = null;
            try
            {
                Log.Info($"{nameof(AddBnbcdAndBndofCards)} modelFile: {modelFile}, nodeNumber: {nodeNumber}, modifiedModelFile: {modifiedModelFile}");
                // Starts at 1, so the first added BNTRCOS number is at least 2 even when the file
                // has no GUNIVEC or BNTRCOS cards.
                int transformCoordNums = 1;
                modelReader = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(modelFile, 5);
                modelWriter = Helpers.File.FileUtils.StreamWriterWithRetry(modifiedModelFile, false); 

                while (!modelReader.EndOfStream)
                {
                    bool copyLine = false;
                    string line = modelReader.ReadLine();
                    if ((line != null) && (line.StartsWith("GUNIVEC") || line.StartsWith("BNTRCOS")))
                    {
                        // Index 0 of the parsed card is taken as its reference number; e.g. cards
                        // numbered 3 and 5 leave transformCoordNums at 5, so the next added
                        // BNTRCOS gets 6.
                        double[] referenceNumber = Nodes.ConvertCardToArray(line, 8);
                        if (referenceNumber[0] > transformCoordNums)
                            transformCoordNums = referenceNumber[0].ToInt();
                    }

                    if ((line != null) && (line.StartsWith("BNBCD") & updateBnbcdForSuper))
                    {
                        // Gives the node number only when the card's fourth token is 2, otherwise
                        // -1, so BNBCD cards with other codes are copied unchanged.
                        var nodeNum = GetBnbcdNodeNumberForPrescribedBoundaryCondition(line);
                        if (nodeNum > 0)
                        {
                            idsOfUpdatedBnbcd.Add(nodeNum);
                            // Discards the original card's continuation line, which assumes each
                            // matched BNBCD card spans exactly two lines.
                            modelReader.ReadLine();
                            modelWriter.WriteLine(GetBnbcdFirstLine(nodeNum,4));
                            modelWriter.WriteLine(GetBnbcdSecondLine( 4));
                            // Keeps the original first line from being written after its code-4
                            // replacement.
                            copyLine = true;
                        }
                    }

                    // The generated cards go out before the IEND line, which is written afterwards
                    // by the copy step below; this block runs for every IEND line met.
                    if (line != null && line.StartsWith("IEND"))
                    {
                        // print BNTRCOS and BNBCD to Element group 1
                        CreateBntrcosBnbcdBndof(modelWriter, nodeNumber, ++transformCoordNums, true, format, addBntrcos);
                        // print BGRAV to element group 1
                        if (addBgrav && Math.Abs(gravity) > 1e-13)
                        {
                            modelWriter.WriteLine(GetGravityFirstLine());
                            modelWriter.WriteLine(GetGravitySecondLine(gravity));
                        }

                        // Replaced nodes get BNTRCOS and BNDOF but no new BNBCD, since their
                        // code-4 BNBCD was already written in place; each takes the next number,
                        // e.g. highest 3 gives the main node 4 and two replaced ids 5 and 6. Only
                        // ids from BNBCD cards read before this IEND are included.
                        foreach (var id in idsOfUpdatedBnbcd)
                            CreateBntrcosBnbcdBndof(modelWriter, id, ++transformCoordNums, false, format, addBntrcos);
                    }
                    if (line != null && !copyLine)
                        modelWriter.WriteLine(line);
                }
                modelReader.Close();
                modelWriter.Flush();
                modelWriter.Close();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:AddBnbcdAndBndofCards => ", e);
                return false;
            }
            finally
            {
                modelWriter?.Close();
                modelReader?.Close();
            }
        }
        /// <summary>
        /// Adds a BNTRCOS and BNDOF pair for nodeNumber and for each id in idsOfUpdatedBnbcd (which
        /// may be null), using the same numbering rule. Rewrites modelFile in place and returns
        /// false on a logged exception.
        /// </summary>
        public static bool AddBntrcosCards(string modelFile, int nodeNumber, SuperelementFormatType format, List<int> idsOfUpdatedBnbcd)
        {
            StreamWriter modelWriter = null;
            StreamReader modelReader = null;
            try
            {
                if (Log.IsInfoEnabled)
                    Log.Info($"{nameof(AddBntrcosCards)} modelFile: {modelFile}, nodeNumber: {nodeNumber}");

                string temporalFile = modelFile + ".tmp";
                // Clears any leftover temporary file before it is reopened for writing.
                FileUtils.DeleteFileIfExists(temporalFile);

                int transformCoordNums = 1;
                modelReader = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(modelFile, 5);
                modelWriter = Helpers.File.FileUtils.StreamWriterWithRetry(temporalFile, false);

                while (!modelReader.EndOfStream)
                {
                    string line = modelReader.ReadLine();
                    if ((line != null) && (line.StartsWith("GUNIVEC") || line.StartsWith("BNTRCOS")))
                    {
                        double[] referenceNumber = Nodes.ConvertCardToArray(line, 8);
                        if (referenceNumber[0] > transformCoordNums)
                            transformCoordNums = referenceNumber[0].ToInt();
                    }

                    if (line != null && line.StartsWith("IEND"))
                    {
                        CreateBntrcos(modelWriter, nodeNumber, ++transformCoordNums, format);
                        if (idsOfUpdatedBnbcd != null)
                        {
                            foreach (var id in idsOfUpdatedBnbcd)
                                CreateBntrcos(modelWriter, id, ++transformCoordNums, format);
                        }
                    }
                    if (line != null)
                        modelWriter.WriteLine(line);
                }
                modelReader.Close();
                modelWriter.Flush();
                modelWriter.Close();
                // Reached only after the whole file is copied, so on an exception the original
                // stays untouched and the temporary file is left behind.
                File.Move(temporalFile, modelFile, true);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:AddBntrcosCards => ", e);
                return false;
            }
            finally
            {
                modelWriter?.Close();
                modelReader?.Close();
            }
        }

        /// <summary>
        /// Does nothing unless interfaceDisplacement is true; otherwise adds a BNBCD card with the
        /// given code for each listed node that has no code-2 BNBCD card before the first IEND.
        /// Errors are logged and rethrown.
        /// </summary>
        public static void AddBnbcdWhenInterfaceDisplacement(bool interfaceDisplacement, string structurePath, List<int> nodeNumbers, 
            int boundaryCondition = 4, bool checkBnbcdForInterfacePoints = false)
        {
            if (interfaceDisplacement)
            {
                if (checkBnbcdForInterfacePoints)
                {
                    // Looks for BNBCD cards of any code on the interface nodes; a non-empty result
                    // makes the next call throw WindDataException before the file is touched.
                    var nodeIdsWithBnbcdCards = InterfacePointsWithBnbcdCards(structurePath, nodeNumbers);
                    ExceptionWhenBnbcdCardsForInterfacePoints(structurePath, nodeIdsWithBnbcdCards);
                }

                // Add BNBCD cards
                var temporalFile = structurePath + ".tmp";
                FileUtils.DeleteFileIfExists(temporalFile);
                // Holds node numbers of existing code-2 BNBCD cards; -1 also lands here for cards
                // with other codes, so only code-2 cards stop a node from getting a new card.
                var numbersTaken = new List<int>();

                StreamReader structureReader = null;
                StreamWriter structureWriter = null;
 
                try
                {
                    structureReader = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(structurePath, 5);
                    structureWriter = Helpers.File.FileUtils.StreamWriterWithRetry(temporalFile, false);
                    string line;
                    // Copying stops at the first IEND line, which is written after the new cards.
                    while ((line = structureReader.ReadLine()) != null && !line.StartsWith("IEND"))
                    {
                        if (line.StartsWith("BNBCD"))
                        {
                            var nodeNum = GetBnbcdNodeNumberForPrescribedBoundaryCondition(line);
                            if (!numbersTaken.Contains(nodeNum))
                                numbersTaken.Add(nodeNum);
                        }

                        structureWriter.WriteLine(line);
                    }
                    structureReader.Close();

                    foreach (int nodeNumber in nodeNumbers)
                    {
                        if (numbersTaken.Contains(nodeNumber))
                            continue;

                        structureWriter.WriteLine(GetBnbcdFirstLine(nodeNumber, boundaryCondition));
                        structureWriter.WriteLine(GetBnbcdSecondLine(boundaryCondition));
                        // Recording each added node keeps a node listed twice in nodeNumbers from
                        // getting two cards.
                        numbersTaken.Add(nodeNumber);
                    }

                    // Writes the IEND line that ended the loop; if the file had no IEND, line is
                    // null and an empty line is written.
                    structureWriter.WriteLine(line);
                    structureWriter.Flush();
                    structureWriter.Close();
                    File.Move(temporalFile, structurePath, true);
                }
                catch (Exception exception)
                {
                    Log.Error("AddBnbcdWhenInterfaceDisplacement Exception: ", exception);
                    throw;
                }
                finally
                {
                    structureWriter?.Close();
                    structureReader?.Close();
                }
            }
        }

        /// <summary>
        /// Throws when the list has entries, naming them comma-separated; e.g. [3, 7] gives "Points
        /// '3, 7'", a single entry gives "Point". Null or empty lists pass silently.
        /// </summary>
        private static void ExceptionWhenBnbcdCardsForInterfacePoints(string structurePath, List<int> nodeIdsWithBnbcdCards)
        {
            if (nodeIdsWithBnbcdCards != null && nodeIdsWithBnbcdCards.Any())
            {
                string pointsConcatenated = string.Empty;
                foreach (var point in nodeIdsWithBnbcdCards)
                {
                    if(!string.IsNullOrEmpty(pointsConcatenated))
                        pointsConcatenated += ", ";

                    pointsConcatenated += point.ToString();

                }
                string pointText = nodeIdsWithBnbcdCards.Count > 1 ? "Points" : "Point";

                throw new WindDataException($"Please remove the BNBCD-card for the Interface {pointText} '{pointsConcatenated}' in '{Path.GetFileName(structurePath)}'");
            }
        }
        /// <summary>
        /// Splits the card line on spaces; parts[1] is read as the node number and parts[3] as the
        /// code. E.g. "BNBCD 1.20000000E+01 6.00000000E+00 2.00000000E+00" returns 12. Any other
        /// code gives -1, and a parse failure or a line with fewer than four tokens is logged and
        /// also gives -1.
        /// </summary>
        private static int GetBnbcdNodeNumberForPrescribedBoundaryCondition(string line)
        {
            try
            {
                List<string> parts = new List<string>();
                GetValues(line, parts);
                int boundaryCondition = double.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture).ToInt();
                if (boundaryCondition == 2)
                    return double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture).ToInt();

            }
            catch (Exception e)
            {
                Log.Error("Exception in:GetBnbcdNodeNumberForPrescribedBoundaryCondition => ", e);
                return -1;
            }

            return -1;
        }

        /// <summary>
        /// Appends each space-separated token to parts; trimming each remainder collapses runs of
        /// spaces, e.g. "A  B " yields "A" and "B". Only the space character separates tokens.
        /// </summary>
        private static void GetValues(string remaining, List<string> parts)
        {
            while (true)
            {
                if (string.IsNullOrEmpty(remaining) || string.IsNullOrEmpty(remaining.Trim()))
                    return;

                var trimedRemaining = remaining.Trim();
                int i = 0;

                while (i < trimedRemaining.Length && trimedRemaining[i] != ' ')
                {
                    i++;
                }

                parts.Add(trimedRemaining.Substring(0, i));
                remaining = trimedRemaining.Substring(i);
            }
        }

        /// <summary>
        /// Writes BNTRCOS (three lines), then BNBCD (two lines), then BNDOF for one node. The
        /// BNTRCOS and BNDOF parts appear only when addBntrcos is set and the format is Dat or Sin;
        /// the code-4 BNBCD is written whenever createBnbcd is set, whatever the format.
        /// </summary>
        private static void CreateBntrcosBnbcdBndof(StreamWriter modelWriter, int bnbcdNumber, int bntrcosNumber, bool createBnbcd, SuperelementFormatType format, bool addBntrcos)
        {
            if (addBntrcos)
            {
                if (format == SuperelementFormatType.Dat || format == SuperelementFormatType.Sin)
                {
                    modelWriter.WriteLine(GetBntrcosFirstLine(bntrcosNumber, format));
                    modelWriter.WriteLine(GetBntrcosSecondLine(format));
                    modelWriter.WriteLine(GetBntrcosThirdLine(format));
                }
            }

            if (createBnbcd)
            {
                modelWriter.WriteLine(GetBnbcdFirstLine(bnbcdNumber,4));
                modelWriter.WriteLine(GetBnbcdSecondLine(4));
            }

            if (addBntrcos)
            {
                if (format == SuperelementFormatType.Dat || format == SuperelementFormatType.Sin)
                {
                    modelWriter.WriteLine(GetBndofString(bnbcdNumber, bntrcosNumber));
                }
            }
        }
        /// <summary>
        /// Writes nothing for formats other than Dat and Sin, though callers still advance the
        /// reference number for each call.
        /// </summary>
        private static void CreateBntrcos(StreamWriter modelWriter, int bnbcdNumber, int bntrcosNumber, SuperelementFormatType format)
        {
            if (format == SuperelementFormatType.Dat || format == SuperelementFormatType.Sin)
            {
                modelWriter.WriteLine(GetBntrcosFirstLine(bntrcosNumber, format));
                modelWriter.WriteLine(GetBntrcosSecondLine(format));
                modelWriter.WriteLine(GetBntrcosThirdLine(format));
                modelWriter.WriteLine(GetBndofString(bnbcdNumber, bntrcosNumber));
            }
        }

        /// <summary>
        /// The three BNTRCOS lines together hold nine fixed values after the reference number, with
        /// one set for Sin and another for every other format; this first line holds the number and
        /// three of them.
        /// </summary>
        public static string GetBntrcosFirstLine(int referenceNumberTotranformedCoordinateSystem, SuperelementFormatType format)
        {
            if (format == SuperelementFormatType.Sin)
            {
                return $"BNTRCOS  {(ConvertDoubleToString.ToFitInSinFormat(referenceNumberTotranformedCoordinateSystem))} -1.00000000E+00  0.00000000E+00  0.00000000E+00";
            }
            else
            {
                return $"BNTRCOS  {(ConvertDoubleToString.ToFitInSinFormat(referenceNumberTotranformedCoordinateSystem))}  0.00000000E+00  1.00000000E+00  0.00000000E+00";
            }
        }

        public static string GetBntrcosSecondLine(SuperelementFormatType format)
        {
            if (format == SuperelementFormatType.Sin)
            {
                return "          0.00000000E+00 -1.00000000E+00  0.00000000E+00  0.00000000E+00";
            }

            return "          1.00000000E+00  0.00000000E+00  0.00000000E+00  0.00000000E+00";
        }

        public static string GetBntrcosThirdLine(SuperelementFormatType format)
        {
            if (format == SuperelementFormatType.Sin)
            {
                return "          0.00000000E+00  1.00000000E+00";
            }

            return "          0.00000000E+00 -1.00000000E+00";
        }

        /// <summary>
        /// The boundary code is written as integer text followed by ".00000000E+00", e.g. 4 gives
        /// "4.00000000E+00"; the second field is always 6.00000000E+00.
        /// </summary>
        public static string GetBnbcdFirstLine(int nodeNumber, int boundaryCondition = 4)
        {
            var tmpStringNodeNumber = ConvertDoubleToString.ToFitInSinFormat(nodeNumber);
            return $"BNBCD    {tmpStringNodeNumber}  6.00000000E+00  {boundaryCondition}.00000000E+00  {boundaryCondition}.00000000E+00";
        }

        /// <summary>
        /// Holds the remaining four code fields, each the same boundaryCondition value.
        /// </summary>
        public static string GetBnbcdSecondLine( int boundaryCondition = 4)
        {
            return $"          {boundaryCondition}.00000000E+00  {boundaryCondition}.00000000E+00  {boundaryCondition}.00000000E+00  {boundaryCondition}.00000000E+00";
        }
        /// <summary>
        /// Load case defaults to 1 and is followed by three zeros; GetGravitySecondLine supplies
        /// the gravity as the third value of the next line.
        /// </summary>
        public static string GetGravityFirstLine(double loadCase = 1) 
        {
            var loadcaseString = ConvertDoubleToString.ToFitInSinFormat(loadCase);
            return $"BGRAV    " + loadcaseString + "  0.00000000E+00  0.00000000E+00  0.00000000E+00"; }
        public static string GetGravitySecondLine(double gravity)
        {
            var gravityStr = ConvertDoubleToString.ToFitInSinFormat(gravity);
            return "          0.00000000E+00  0.00000000E+00 " + gravityStr;
        }

        /// <summary>
        /// The third field is 100 plus the name length, e.g. "Wind" gives 104; the name follows on
        /// the second line after eight spaces. A null loadCaseName throws.
        /// </summary>
        public static (string,string) GetLoadCaseNameTdload(double loadCaseNumber, string loadCaseName)
        {
            var lineOne = ($"TDLOAD    4.00000000E+00 {(ConvertDoubleToString.ToFitInSinFormat(loadCaseNumber))} {(ConvertDoubleToString.ToFitInSinFormat(100 + loadCaseName.Length))}  0.00000000E+00");
            var lineTwo = "        " + loadCaseName;
            return (lineOne, lineTwo);
        }

        /// <summary>
        /// The reference number is written twice after the node number.
        /// </summary>
        public static string GetBndofString(int nodeNumber, int referenceNumberToTransformedCoordinateSystem)
        {
            return $"BNDOF    {(ConvertDoubleToString.ToFitInSinFormat(nodeNumber))} {(ConvertDoubleToString.ToFitInSinFormat(referenceNumberToTransformedCoordinateSystem))} {(ConvertDoubleToString.ToFitInSinFormat(referenceNumberToTransformedCoordinateSystem))}";
        }

        /// <summary>
        /// Returns null when nodeNumbers is null or empty, the path is empty or missing, or the
        /// file has no BNBCD cards. Otherwise returns the listed nodes whose BNBCD card's index-0
        /// value matches, in card order, possibly empty and with repeats when a node has several
        /// cards.
        /// </summary>
        public static List<int> InterfacePointsWithBnbcdCards(string t1FemFilePath, List<int> nodeNumbers)
        {
            if (nodeNumbers == null || !nodeNumbers.Any())
                return null;

            if (string.IsNullOrEmpty(t1FemFilePath) || !File.Exists(t1FemFilePath))
                return null;

            var nodeIdsWithBnbcd = new List<int>();

            var femCards = Cards.ReadCardsFromFile(t1FemFilePath);
            var bnbcdCards = Cards.GetCardsWithName(femCards, "BNBCD");
            if (!bnbcdCards.Any())
                return null;

            foreach(var bnbcdCard in bnbcdCards)
            {
                var nodeId = bnbcdCard[0].ToInt();
                if(nodeNumbers.Contains(nodeId))
                    nodeIdsWithBnbcd.Add(nodeId);
            }

            return nodeIdsWithBnbcd;
        }
    }
}
