/*
 * Reads the FEM file named by a prefix line by line and turns fixed-width fields on two kinds of
 * lines into a Discretization. A line containing "TILO" gives the time start and increment, and a
 * line containing "LCOM" gives the index start and increment. The line just before the LCOM line
 * gives the time end, and the last line of the file gives the index end. Any exception during
 * reading or validation is logged and rethrown as an ApplicationException.
 */
using System;
using System.Reflection;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind
{
    public static class DiscretizationReader
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static Discretization Read(string prefix)
        {
            string newPath = MELVENIX.Sesam.Wind.Helpers.File.FileNames.ToFemFileName(prefix);
            Discretization.IncrementedTime time = null;
            Discretization.IncrementedIndex index = null;
            try
            {
                Log.Info("Start reading from file: " + newPath);
                using (var reader = new System.IO.StreamReader(newPath))
                {
                    // oldLine always holds the previous line, so when the loop ends it holds the
                    // file's last line.
                    string oldLine = "";
                    double timeStart = 0.0;
                    double timeIncrement = 0.0;
                    double timeEnd = 0.0;
                    // Index values are read as doubles and converted to int only when the
                    // IncrementedIndex is built.
                    double indexStart = 0.0;
                    double indexIncrement = 0.0;
                    while (true)
                    {
                        var line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }

                        if (line.Contains("TILO"))
                        {
                            // With option 1 the field at 40 is an end value, so the increment is
                            // its distance from the start: fields 0.0 and 0.5 give an increment of
                            // 0.5. With option 2 the field at 40 is the increment itself. Any
                            // other option leaves the previous values, which start at 0.
                            if (Helpers.IsOpt1(line))
                            {
                                timeStart = Helpers.GetNumberFromString(line, 30, 10);
                                timeIncrement = Helpers.GetNumberFromString(line, 40, 10) - timeStart;
                            }
                            else if (Helpers.IsOpt2(line))
                            {
                                timeStart = Helpers.GetNumberFromString(line, 30, 10);
                                timeIncrement = Helpers.GetNumberFromString(line, 40, 10);
                            }
                        }
                        else if (line.Contains("LCOM"))
                        {
                            // The time end is the last positive number on the line before the LCOM
                            // line.
                            timeEnd = Helpers.GetLastNumberOfString(oldLine);
                            if (Helpers.IsOpt1(line))
                            {
                                indexStart = Helpers.GetNumberFromString(line, 30, 10);
                                indexIncrement = Helpers.GetNumberFromString(line, 40, 10) - indexStart;
                            }
                            else if (Helpers.IsOpt2(line))
                            {
                                indexStart = Helpers.GetNumberFromString(line, 30, 10);
                                indexIncrement = Helpers.GetNumberFromString(line, 40, 10);
                            }
                        }

                        oldLine = line;
                    }

                    // The last positive fixed-width number on the file's final line is the index
                    // end. If no TILO or LCOM line matched, the increments stay 0, the
                    // constructors throw, and the catch turns that into an ApplicationException.
                    var endIndex = Helpers.GetLastNumberOfString(oldLine);
                    time = new Discretization.IncrementedTime(timeStart, timeIncrement, timeEnd);
                    index = new Discretization.IncrementedIndex(indexStart.ToInt(), indexIncrement.ToInt(), endIndex.ToInt());
                }
            }
            catch (Exception ex)
            {
                var msg = Log.Debug(ex);
                Log.Error(MethodBase.GetCurrentMethod()?.Name + " Exception: " + msg);
                Log.Error($"time: {time}, index: {index}");
                // Only the message text is passed on, not the original exception object.
                throw new ApplicationException(msg);
            }

            if (Log.IsDebugEnabled)
                Log.Debug($"Returning {nameof(Read)}, time S/I/E: {time.Start}/{time.Increment}/{time.End}, " +
                          $"index S/I/E: {index.Start}/{index.Increment}/{index.End}");
            return new Discretization(time, index);
        }
    }
}
