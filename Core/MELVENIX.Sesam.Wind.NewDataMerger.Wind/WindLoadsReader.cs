/*
 * Reads wind load cards from a file, checks them, optionally renumbers their nodes through a
 * structure file and rotates every load about the Z axis by a wind direction.
 * LoadWindLoadsFromFile drives the whole path. It checks the structure file, reads the cards and
 * groups them by node, and runs two validation passes that each throw on the errors gathered so
 * far. Then it converts node numbers and rotates the loads. The nodeNumberConverter field is the
 * only instance state, and each call that has a structure file overwrites it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

/// <summary>
/// A class for reading loads
/// </summary>
public class WindLoadsReader
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);

    /// <summary>
    /// Built from the structure file inside LoadWindLoadsFromFile; stays null when no structure
    /// file path is given.
    /// </summary>
    private NodeNumberConverter? nodeNumberConverter;

    /// <summary>
    /// Load wind loads from the file given
    /// </summary>
    /// <param name="externalNodeId"></param>
    /// <param name="windDataFile"></param>
    /// <param name="increment"></param>
    /// <param name="stopTime"></param>
    /// <param name="windDirection"></param>
    /// <param name="structureFilePath"></param>
    /// <param name="nodeIdsInFile"></param>
    /// <returns></returns>
    /// <exception cref="WindDataException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public WindLoadsData LoadWindLoadsFromFile(int externalNodeId, string windDataFile, double increment,
        double stopTime, double windDirection, string structureFilePath, bool nodeIdsInFile)
    {
        // Shared by both validation passes, so each pass throws once with every error gathered
        // rather than stopping at the first.
        var validationErrors = new List<LoadsValidationError>();

        if (!string.IsNullOrEmpty(structureFilePath))
        {
            if (!File.Exists(structureFilePath))
            {
                throw new WindDataException($"Structure file '{structureFilePath}' not found.");
            }

            // External node ids are checked against the structure only when the ids are not read
            // from the wind file itself.
            if (!nodeIdsInFile)
            {
                nodeNumberConverter = new NodeNumberConverter(structureFilePath);
                nodeNumberConverter.CheckExternalNodeNumber(externalNodeId);
            }
        }

        // Cards come back keyed by node id, sorted and checked for duplicates, with problems
        // appended to validationErrors instead of thrown.
        var bnLoadCards = WindDataReader.ReadAndGroupCardsByNodeId(externalNodeId, 1,
            windDataFile, nodeIdsInFile: nodeIdsInFile, sortAndCheckForDuplicates: true, validationErrors);

        if (validationErrors.Any())
        {
            // Reading errors surface as ArgumentException, while the later time checks throw
            // WindDataException.
            throw new ArgumentException(LoadsValidationError.CreateErrorMessage(validationErrors));
        }

        if (!bnLoadCards.Any())
        {
            throw new WindDataException($"The file {Path.GetFileName(windDataFile)} is empty");
        }

        // These are the node ids as read; they are replaced below if a structure file renumbers
        // them.
        var nodeNumbers = bnLoadCards.Keys.ToList();
        LoadsValidation.CheckFirstAndLastTimeValues(bnLoadCards, nodeIdsInFile, nodeNumbers, windDataFile,
            increment, stopTime, validationErrors);

        if (validationErrors.Any())
        {
            throw new WindDataException(LoadsValidationError.CreateErrorMessage(validationErrors));
        }

        if (!string.IsNullOrEmpty(structureFilePath))
        {
            // A fresh converter is built here whether or not ids came from the file, so both paths
            // end with converted node numbers.
            nodeNumberConverter = new NodeNumberConverter(structureFilePath);
            bnLoadCards = nodeNumberConverter.ConvertCardsToInternalNodeNumbers(
                bnLoadCards, windDataFile);
            nodeNumbers = bnLoadCards.Keys.ToList();
        }

        var rotatedWindLoads = RotateAlLoadsIfRotationsIsSpecified(bnLoadCards, windDirection);

        return new WindLoadsData(LoadsType: 1, nodeNumbers, rotatedWindLoads);
    }

    /// <summary>
    /// If the windDirection is not zero, rotate all loads
    /// </summary>
    /// <param name="windBnloadCards"></param>
    /// <param name="windDirection"></param>
    /// <returns></returns>
    internal static Dictionary<int, List<BNLoad>> RotateAlLoadsIfRotationsIsSpecified(
        Dictionary<int, List<BNLoad>> windBnloadCards, double windDirection)
    {
        // Directions within 1e-13 of zero skip the copy, and the caller receives the input
        // dictionary itself.
        if (Basics.IsZero(windDirection, 1e-13))
        {
            return windBnloadCards;
        }

        // Keys are kept and each node's list is replaced by a new rotated list.
        var rotatedWindBnloadCards = new Dictionary<int, List<BNLoad>>();

        foreach (var key in windBnloadCards.Keys)
        {
            rotatedWindBnloadCards.Add(key, RotateRecordRoundZ(windDirection, windBnloadCards[key]));
        }

        return rotatedWindBnloadCards;
    }

    /// <summary>
    /// Rotate windBnloadCards around Z-axis.
    /// </summary>
    /// <param name="degree"></param>
    /// <param name="windBnloadCards"></param>
    /// <returns></returns>
    internal static List<BNLoad> RotateRecordRoundZ(double degree, List<BNLoad> windBnloadCards)
    {
        List<BNLoad> result = [];
        try
        {
            foreach (var item in windBnloadCards)
            {
                // The six record values form two three-component vectors, values 0 to 2 and 3 to
                // 5, and both are rotated by the same angle.
                var v1 = new OBBEBEX.One.Geometry.Vector3D(item.TimeRecord.Record[0], item.TimeRecord.Record[1], item.TimeRecord.Record[2]);
                var v2 = new OBBEBEX.One.Geometry.Vector3D(item.TimeRecord.Record[3], item.TimeRecord.Record[4], item.TimeRecord.Record[5]);

                var r = Transformation.DegreesToRadians(degree);
                var r1 = Transformation.RotatePointAroundZ(v1, r);
                var r2 = Transformation.RotatePointAroundZ(v2, r);
                Record record = new(new double[] { r1.X, r1.Y, r1.Z, r2.X, r2.Y, r2.Z });
                // Node number, load type and time carry over unchanged; only the six values are
                // replaced.
                result.Add(new(item.NodeNumber, item.LoadType, new TimeRecord(item.TimeRecord.Time, record)));
            }
        }
        catch (Exception e)
        {
            // Logged and rethrown with the original stack, so no partial result is returned.
            Log.Error("RotateRecordRoundZ: Rotation error: ", e);
            throw;
        }
        return result;
    }
}
