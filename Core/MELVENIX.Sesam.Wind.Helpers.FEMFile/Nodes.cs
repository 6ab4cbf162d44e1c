/*
 * Reads FEM text files line by line to count nodes, map between external and internal node
 * numbers, and find the node nearest a point and the z range of all nodes. Lines are picked out by
 * their GNODE or GCOORD prefix and parsed by ConvertCardToArray, which drops the leading card-name
 * field and reads the rest as invariant-culture doubles. On GNODE cards field 0 is used as the
 * external number and field 1 as the internal number; on GCOORD cards field 0 is a node number and
 * fields 1 to 3 are x, y and z. The stream-reading methods log errors and return zero results
 * instead of throwing.
 */
using System;
using MELVENIX.Sesam.Wind.Logger;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;

namespace MELVENIX.Sesam.Wind.Helpers.FEMFile
{
    public static class Nodes
    {
        /// <summary>
        /// Logger named after this class, shared by all its methods.
        /// </summary>
        static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static int GetNumberOfNodesInModel(string femFile)
        {

            int numberOfNodes = 0;
            StreamReader reader = null;

            try
            {
                // The file is opened through FileUtils.StreamWithRetry; a failure to open lands in
                // the catch and is logged.
                reader = FileUtils.StreamWithRetry<StreamReader>(femFile, 5);
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    if (IsNotValidExpectedCard(currentLine, "GNODE"))
                    {
                        continue;
                    }
                    // Each line starting with GNODE counts as one node.
                    numberOfNodes++;
                }
                reader?.Close();

                return numberOfNodes;
            }
            catch (Exception ex)
            {
                Log.Error("Exception in: GetNumberOfNodesInModel => ", ex);
            }
            finally
            {
                reader?.Close();
            }
            // Reached after an exception; the count then covers only the lines read before it.
            return numberOfNodes;
        }

        public static int FindInternalNodeClosestToThisCoordinate(string femFile, double x, double y, double z)
        {

            int closestNodeNumber = 0;
            StreamReader reader = null;

            try
            {
                // Starts at double.MaxValue so the first GCOORD card always becomes the current
                // closest.
                double minDistance = double.MaxValue;
                reader = FileUtils.StreamWithRetry<StreamReader>(femFile, 5);
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    if (IsNotValidExpectedCard(currentLine, "GCOORD"))
                    {
                        continue;
                    }

                    double[] temp = ConvertCardToArray(currentLine);
                    // A card that fails to parse leaves temp null, and the indexing then throws
                    // into the catch below.
                    double currentDistance = DistanceBetweenTwoPoints(x, y, z, temp[1], temp[2], temp[3]);
                    // Only a strictly smaller distance replaces the match, so among equally close
                    // nodes the first in the file wins.
                    if (minDistance <= currentDistance)
                    {
                        continue;
                    }

                    minDistance = currentDistance;
                    // The node number is taken from field 0 of the GCOORD card; a file with no
                    // GCOORD card gives 0.
                    closestNodeNumber = temp[0].ToInt();
                }


                reader?.Close();

                return closestNodeNumber;
            }
            catch (Exception ex)
            {
                Log.Error("Exception in: FindInternalNodeClosestToThisCoordinate => ", ex);
            }
            finally
            {
                reader?.Close();
            }
            return closestNodeNumber;
        }

        public static double DistanceBetweenTwoPoints(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            try
            {
                var dx = x1 - x0;
                var dy = y1 - y0;
                var dz = z1 - z0;
                // Euclidean distance: from (0, 0, 0) to (3, 4, 12) it is 13.
                return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
            catch (Exception ex)
            {
                Log.Error("DistanceBetweenTwoPoints Exception: ", ex);
                return double.MaxValue;
            }
        }

        public static double[] ConvertCardToArray(string card, int dropThisAmountOfLeadingCharacters = 8)
        {
            // double.Parse uses the thread culture, so it is set to invariant for the parse, and
            // the caller's culture is put back on both the success and the failure path.
            var userCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                // With the default of 8 the card-name field is dropped: "GCOORD  1.0  0.0  0.0
                // -20.0" becomes 1, 0, 0, -20, with runs of spaces treated as one separator.
                var tmp = Array.ConvertAll(card.Substring(dropThisAmountOfLeadingCharacters).Split(new[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries), double.Parse);
                Thread.CurrentThread.CurrentCulture = userCulture;
                return tmp;
            }
            catch (Exception ex)
            {
                Thread.CurrentThread.CurrentCulture = userCulture;
                Log.Error("ConvertCardToArray Exception: ", ex);
                // Callers index the result directly, so a null here surfaces as an exception in
                // their catch.
                return null;
            }
        }

        public static int GetInternalNodeNumberBasedOnExternalNodeNumber(string femFile, int externalNodeNumber)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Starting: {nameof(GetInternalNodeNumberBasedOnExternalNodeNumber)} ({femFile}, {externalNodeNumber})");
            }
            StreamReader reader = null;
            try
            {
                // An empty path gives 0 without opening anything.
                if (string.IsNullOrEmpty(femFile))
                {
                    return 0;
                }

                reader = FileUtils.StreamWithRetry<StreamReader>(femFile, 5);
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    if (IsNotValidExpectedCard(currentLine, "GNODE"))
                    {
                        continue;
                    }

                    double[] temp = ConvertCardToArray(currentLine);
                    // The external number is matched in field 0 and field 1 is returned as the
                    // internal number; the first matching GNODE card wins.
                    if (temp[0].ToInt() != externalNodeNumber)
                    {
                        continue;
                    }

                    reader.Close();
                    return temp[1].ToInt();
                }


                reader?.Close();
                // A number that is not found returns 0 here without logging.
                return 0;
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(GetInternalNodeNumberBasedOnExternalNodeNumber)} Exception: {ex}");
            }
            finally
            {
                reader?.Close();
            }
            // Reached only after an exception has been caught, since every normal path returns
            // inside the try.
            Log.Error($"!!!!!!!!!!! Could not find externalNodeNumber: {externalNodeNumber} inf file: {femFile}");
            return 0;
        }

        public static List<int> GetIdsOfNodesWithRelevantBoundaryConditions(string structureFilePath)
        {

            var structureCards = Cards.ReadCardsFromFile(structureFilePath);
            // Null rather than an empty list is returned when the file yields no cards, no BNBCD
            // cards or no ids.
            if ((structureCards == null) || (!structureCards.Any()))
            {
                return null;
            }

            var bnbcdCards = Cards.GetBnbcdCards(structureCards, 2); // 2 is hardcoded on purpose, as dependent nodes do not transmit forces. 
            if ((bnbcdCards == null) || (!bnbcdCards.Any()))
            {
                return null;
            }

            // Field 0 of each BNBCD card, rounded to an int, is taken as the node id.
            var externalIdsOfNodesWithEditedBoundaryConditions = bnbcdCards.Select(bnbcdCard => bnbcdCard.Data[0].ToInt()).ToList();
            if (!externalIdsOfNodesWithEditedBoundaryConditions.Any())
            {
                return null;
            }

            return externalIdsOfNodesWithEditedBoundaryConditions;
        }

        public static int GetExternalNodeNumberBasedOnInternalNodeNumber(string femFile, int internalNodeNumber)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Starting:{nameof(GetExternalNodeNumberBasedOnInternalNodeNumber)} ({femFile}, {internalNodeNumber})");
            }
            StreamReader reader = null;
            try
            {
                reader = FileUtils.StreamWithRetry<StreamReader>(femFile, 5);
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    // Same prefix test as IsNotValidExpectedCard, written out inline.
                    if (currentLine == null || !currentLine.StartsWith("GNODE"))
                    {
                        continue;
                    }

                    double[] temp = ConvertCardToArray(currentLine);
                    // Reverse of the lookup above: field 1 is matched and field 0 is returned.
                    if (temp[1].ToInt() != internalNodeNumber)
                    {
                        continue;
                    }

                    reader.Close();
                    return temp[0].ToInt();
                }


                reader?.Close();
                return 0;
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(GetExternalNodeNumberBasedOnInternalNodeNumber)} Exception: {ex}");
            }
            finally
            {
                reader?.Close();
            }
            // As above, this is reached only after a caught exception.
            Log.Error($"!!!!!!!!!!! Could not find internalNodeNumber: {internalNodeNumber} inf file: {femFile}");
            return 0;
        }

        //Gets the minimum ad maximum value of the z-value of the nodes
        public static (double min, double max) GetMinAndMaxZ(string femFile)
        {
            StreamReader reader = null;
            try
            {
                var minZ = double.MaxValue;
                var maxZ = double.MinValue;
                reader = FileUtils.StreamWithRetry<StreamReader>(femFile, 5);
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    if (IsNotValidExpectedCard(currentLine, "GCOORD"))
                    {
                        continue;
                    }

                    double[] temp = ConvertCardToArray(currentLine);
                    // Field 3 of a GCOORD card is z; both bounds are checked on every card.
                    if (temp[3] < minZ)
                    {
                        minZ = temp[3];
                    }

                    if (temp[3] > maxZ)
                    {
                        maxZ = temp[3];
                    }
                }

                // With no GCOORD card the bounds keep their start values, minZ stays above maxZ,
                // and the method falls through to (0, 0); a single node gives min equal to max.
                if (minZ <= maxZ)
                {
                    reader?.Close();
                    return (minZ, maxZ);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(GetMinAndMaxZ)} Exception: {ex}");
            }
            finally
            {
                reader?.Close();
            }
            return (0, 0);
        }

        private static bool IsNotValidExpectedCard(string line, string cardName)
        {
            // A card must start at the first character of the line and match case-sensitively as a
            // prefix; StartsWith(string) uses the current culture.
            return line == null || !line.StartsWith(cardName);
        }
    }
}
