/*
 * Counts elements and nodes in a FEM file by loading its top-level superelement through
 * GetSuperElement. Every public method reloads the model from disk on each call, so nothing is
 * cached between calls. The two plain counters log any exception and return 0. The depth-band
 * counter returns -1 instead, without logging.
 */
using GALDALOR.Sesam.Commons.ElementModel;
using static GALDALOR.Sesam.Commons.IO.SifReader;
using GALDALOR.Sesam.Commons.IO;
using GALDALOR.Sesam.Commons.IO.NET;
using System;
using System.Numerics;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using System.Reflection;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.Math;


namespace MELVENIX.Sesam.Wind.Helpers.FEMFile;

public static class Beams
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    public static int GetNumberOfElementsInModel(string femFilePath)
    {
        try
        {
            var superElement = GetSuperElement(femFilePath);
            return superElement.Elements.Count();
        }
        catch (Exception ex)
        {
            Log.Error("Exception in: GetNumberOfElementsInModel => ", ex);
        }
        return 0;
    }

    public static int GetNumberOfNodes(string femFilePath)
    {
        try
        {
            var superElement = GetSuperElement(femFilePath);
            return superElement.Nodes.Count();
        }
        catch (Exception ex)
        {
            Log.Error("Exception in: GetNumberOfElementsInModel => ", ex);
        }
        return 0;
    }

    /// <summary>
    /// An element counts when at least one of its nodes has a Z in the half-open band (mudLine,
    /// mudLine + waterDepth]. For example, with mudLine -30 and waterDepth 30 the band is (-30, 0].
    /// An element with nodes at -35 and -25 counts. One whose nodes lie only at -30 and -40 does
    /// not.
    /// </summary>
    public static int GetNumberOfElementsBetweenSeaLevelAndMudLine(string femFilePath, double mudLine, double waterDepth)
    {
        try
        {
            var minZ = mudLine;
            var maxZ = mudLine + waterDepth;

            var superElement = GetSuperElement(femFilePath);
            // Each node index is used as a zero-based position into the Nodes sequence through
            // ElementAt.
            return superElement.Elements.Count(element => element
                .NodeIndices.Select(nodeIndex => superElement.Nodes.ElementAt(nodeIndex).Position.Z).Any(z => minZ < z && z <= maxZ));
        }
        catch { return -1; }
    }

    /// <summary>
    /// Shared loader for all three counters, and the only place the file is opened.
    /// </summary>
    private static SuperElement GetSuperElement(string femFilePath)
    {
        var provider = new SuperElementProvider(femFilePath);
        return SuperElementModel.Load(provider, null, null, null, false).TopLevelSuperElement;
    }
}
