namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

/// <summary>
/// A class for writing loads
/// </summary>
public class WindLoadsWriter
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);

    /// <summary>
    /// Write the wind loads to the stream writer given.
    /// </summary>
    /// <param name="streamWriter"></param>
    /// <param name="windBnloadCards"></param>
    /// <param name="writeAsBndispl"></param>
    /// <param name="excludeZeroLoads"></param>
    public void WriteWindLoadsToFile(StreamWriter streamWriter, List<BNLoad> windBnloadCards,
        bool writeAsBndispl = false, bool excludeZeroLoads = true)
    {
        try
        {
            // Starts at -1 so the first card always counts as a new node.
            int previousNodeNumber = -1;
            int outputNodeNumber = 0;
            
            foreach (var windLoad in windBnloadCards)
            {
                // The counter restarts at each change of node number, so cards must arrive grouped
                // by node for the numbering to run 1, 2, 3 per node. For example, node 5, 5, 7
                // gives 1, 2, 1.
                if (previousNodeNumber != windLoad.NodeNumber)
                {
                    previousNodeNumber = windLoad.NodeNumber;
                    outputNodeNumber = 0;
                }

                // Counted before the zero filter, so skipped cards still use up a number and the
                // written numbers can have gaps, such as 1 then 3.
                outputNodeNumber += 1;

                if (excludeZeroLoads && !HasNonZeroValues(windLoad))
                {
                    continue;
                }

                streamWriter.WriteLine(writeAsBndispl
                    ? GetBnDisplCard(outputNodeNumber, windLoad, c => Helpers.DoubleToString(c, Constants.ToleranceFilterWhenWritingToFile))
                    : GetBnLoadCard(outputNodeNumber, windLoad, c => Helpers.DoubleToString(c, Constants.ToleranceFilterWhenWritingToFile)));
            }
        }
        catch (Exception e)
        {
            // Write errors are logged and rethrown, so the caller learns that the file may be
            // only partly written.
            Log.Error(e);
            throw;
        }
    }

    /// <summary>
    /// Append loads to this filename
    /// </summary>
    /// <param name="fileToAppendTo"></param>
    /// <param name="windBnloadCards"></param>
    /// <param name="writeAsBndispl"></param>
    /// <param name="excludeZeroDisplacements"></param>
    public void AppendWindLoadsToFile(string fileToAppendTo, List<BNLoad> windBnloadCards,
        bool writeAsBndispl = false, bool excludeZeroDisplacements = true)
    {
        StreamWriter? streamWriter = null;
        try
        {
            streamWriter = FileUtils.StreamWriterWithRetry(fileToAppendTo, append: true);
            WriteWindLoadsToFile(streamWriter, windBnloadCards, writeAsBndispl, excludeZeroDisplacements);
            // Flushed inside the try so that a flush failure is logged the same way; the finally
            // block then closes the writer even when opening or writing failed.
            streamWriter.Flush();
        }
        catch (Exception e)
        {
            Log.Error(e);
            throw;
        }
        finally
        {
            streamWriter?.Close();
        }
    }

    private static bool HasNonZeroValues(BNLoad windBnloadCard)
    {
        // Values at or below 1e-12 in size count as zero, the same threshold used for formatting
        // the numbers.
        return windBnloadCard.TimeRecord.Record.Any(value => Math.Abs(value) > Constants.ToleranceFilterWhenWritingToFile);
    }

    /// <summary>
    /// dispOrAcc defaults to 1. The two trailing zeros and the fixed 6 before the values are
    /// written as they are; the card's shape is shown in the comments below.
    /// </summary>
    internal static string GetBnDisplCard(int i, BNLoad windLoad, Func<double, string> doubleToString, int dispOrAcc = 1)
    {
        // BNDISPL nLoad disp/acc global? 0.0
        //          node   6 X Y Z RX RY RZ
        //                 X Y Z RX RY RZ
        return "BNDISPL  " + doubleToString(i) + " " + doubleToString(dispOrAcc)
            + " " + doubleToString(0.0) + " " + doubleToString(0.0)
            + Environment.NewLine
            + "         " + doubleToString(windLoad.NodeNumber)
            + "  6.00000000E+00 " + doubleToString(windLoad.TimeRecord.Record[0]) + " " + doubleToString(windLoad.TimeRecord.Record[1])
            + Environment.NewLine
            + "         " + doubleToString(windLoad.TimeRecord.Record[2]) + " " + doubleToString(windLoad.TimeRecord.Record[3])
            + " " + doubleToString(windLoad.TimeRecord.Record[4]) + " " + doubleToString(windLoad.TimeRecord.Record[5]);
    }

    /// <summary>
    /// Same shape as the displacement card, but the second field is the card's own load type
    /// instead of a disp/acc flag.
    /// </summary>
    private static string GetBnLoadCard(int i, BNLoad windLoad, Func<double, string> doubleToString)
    {
        // BNLOAD nLoad loadType? global? fak
        //         node   6 X Y Z RX RY RZ
        //                X Y Z RX RY RZ
        return "BNLOAD   " + doubleToString(i) + " " + doubleToString(windLoad.LoadType)
            + " " + doubleToString(0.0) + " " + doubleToString(0.0)
            + Environment.NewLine
            + "         " + doubleToString(windLoad.NodeNumber)
            + "  6.00000000E+00 " + doubleToString(windLoad.TimeRecord.Record[0]) + " " + doubleToString(windLoad.TimeRecord.Record[1])
            + Environment.NewLine
            + "         " + doubleToString(windLoad.TimeRecord.Record[2]) + " " + doubleToString(windLoad.TimeRecord.Record[3])
            + " " + doubleToString(windLoad.TimeRecord.Record[4]) + " " + doubleToString(windLoad.TimeRecord.Record[5]);
    }
}
