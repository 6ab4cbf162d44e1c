/*
 * Rewrites a text file line by line, replacing its first TILO card and its first LCOM card with
 * lines built from the Discretization's time range and index range (Start, Increment, End). Lines
 * before the TILO card are copied unchanged. Once a TILO card is written, the only line still
 * written is the first LCOM card, and every other line is dropped. Each card is written in one of
 * two layouts, picked by Helpers.IsOpt1/IsOpt2. The first layout is a header line plus
 * continuation lines of seven values each. The second is a single line of fixed-width fields. All
 * numbers are formatted with the invariant culture into fixed-width columns, and failures are
 * reported as a false result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind
{
    public static class DiscretizationWriter
    {
        /// <summary>
        /// Built in the static initializer, so GetCurrentMethod is the type initializer and
        /// DeclaringType resolves to this class.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Derives the input path with FileNames.ToFemFileName and a fresh output path with
        /// Helpers.GetNewOutputFilename, then returns whatever the three-argument overload returns.
        /// </summary>
        public static bool Write(string prefix, Discretization discretization)
        {
            Log.Info($"Write(prefix: {Path.GetFileName(prefix)})");
            var fileToRead = FileNames.ToFemFileName(prefix);
            var fileToWrite = Helpers.GetNewOutputFilename(prefix);
            return Write(fileToRead, fileToWrite, discretization);
        }

        /// <summary>
        /// Returns false if the input file is missing or if any exception is thrown (the exception
        /// is logged); returns true once every line has been read and the writer flushed. The
        /// finally block closes whichever streams were opened.
        /// </summary>
        public static bool Write(string fileToRead, string fileToWrite, Discretization discretization)
        {
            Log.Info($"{nameof(Write)} (reading: {Path.GetFileName(fileToRead)}, writing to: {Path.GetFileName(fileToWrite)})");
            StreamReader reader = null;
            StreamWriter writer = null;
            try
            {
                // Checked before any stream is opened, so a missing input creates no output file.
                if (!File.Exists(fileToRead))
                {
                    return false;
                }

                reader = FileUtils.StreamWithRetry<StreamReader>(fileToRead, 5);
                writer = FileUtils.StreamWriterWithRetry(fileToWrite, false);
                // firstTimeLoad also controls verbatim copying: after the TILO card is written it
                // turns false, and later lines are dropped unless one is the first LCOM card.
                // firstLmcomLoad stops a second LCOM card from being rewritten.
                var firstTimeLoad = true;
                var firstLmcomLoad = true;
                while (true)
                {
                    var line = reader.ReadLine();
                    if (line == null)
                        break;

                    var subStrings = line.Split(Constants.WindDateFileSeparator, StringSplitOptions.RemoveEmptyEntries);
                    if (firstTimeLoad && subStrings[0].Contains("TILO"))
                    {
                        // A TILO line in neither layout writes nothing and leaves firstTimeLoad
                        // set, so that line is lost and a later TILO line is still handled.
                        if (Helpers.IsOpt1(line))
                        {
                            writer.WriteLine(GetFirstLineForTiloOpt1(discretization));
                            // The header holds offsets 0..4, so continuation lines start at offset
                            // 5 and step by 7. Example: Start 0, Increment 0.1, End 1.0 gives one
                            // line at offset 5 (0.5 to 1.0, because 1.1 exceeds 1.05), and offset
                            // 12 (1.2) ends the loop.
                            for (var increment = 5; discretization.Time.End + discretization.Time.Increment / 2 >= discretization.Time.Start + increment * discretization.Time.Increment; increment += 7)
                            {
                                writer.WriteLine(GetOneTiloOpt1Line(discretization, increment));
                            }
                            firstTimeLoad = false;
                        }
                        else if (Helpers.IsOpt2(line))
                        {
                            // Fewer than seven tokens suggests numbers ran together without a
                            // space, so they are split before parsing.
                            if (subStrings.Length < 7)
                            {
                                subStrings = FixJointNumbersProblem(subStrings);
                            }
                            //Make sure discretization is correctly printed
                            IList<double> numbers = new List<double>(SeriesReader.NumbersInLine(subStrings).TakeWhile((a, index) => index < 3))
                            {
                                discretization.Time.Start, discretization.Time.Increment, discretization.Time.End
                            };
                            // The list holds up to three numbers read from the card, followed by
                            // Start, Increment and End. numbers[0] is therefore the card's own
                            // first number, while every later entry goes into a 10-character
                            // field. For example, 1 formats as "1.0" and pads to "  1.0".
                            var firstNumber = string.Format(CultureInfo.InvariantCulture, "{0:##0.0##}", numbers[0]); // TILO takes up to 4 decimals
                            // Append(chars, 0, 5) copies exactly five characters: PadLeft fills
                            // shorter text, and longer text is cut on the right, so the following
                            // columns never shift.
                            var builder = new StringBuilder("TILO ").Append(firstNumber.PadLeft(5).ToCharArray(), 0, 5);
                            foreach (var number in numbers.Skip(1))
                            {
                                // Always three decimals: 0.05 becomes "0.050", padded to ten
                                // characters.
                                var restOfNumbers = string.Format(CultureInfo.InvariantCulture, "{0:#####0.000}", number); // TILO takes up to 3 decimals
                                builder.Append(restOfNumbers.PadLeft(10).ToCharArray(), 0, 10);
                            }

                            writer.WriteLine(builder.ToString());
                            firstTimeLoad = false;
                        }
                    }
                    else if (firstLmcomLoad && subStrings[0].Contains("LCOM"))
                    {
                        if (Helpers.IsOpt1(line))
                        {
                            writer.WriteLine(GetFirstLineForLcomOpt1(discretization));
                            // Unlike TILO there is no half-step allowance: a continuation line
                            // starts only if its first value is at most End.
                            for (var increment = 5; discretization.Index.End >= discretization.Index.Start + increment * discretization.Index.Increment; increment += 7)
                            {
                                writer.WriteLine(GetOneLcomOpt1Line(discretization, increment));
                            }
                            firstLmcomLoad = false;
                        }
                        else if (Helpers.IsOpt2(line))
                        {
                            if (subStrings.Length < 7)
                            {
                                subStrings = FixJointNumbersProblem(subStrings);
                            }
                            // Built the same way as the TILO list: up to three numbers from the
                            // card, then Index Start, Increment and End.
                            var numbers = new List<double>(SeriesReader.NumbersInLine(subStrings).TakeWhile((a, index) => index < 3))
                            {
                                discretization.Index.Start, discretization.Index.Increment, discretization.Index.End
                            };
                            var firstNumber = string.Format(CultureInfo.InvariantCulture, "{0:##0.0}", numbers[0]);// LCOM takes up to 1 decimal.
                            var builder = new StringBuilder("LCOM ").Append(firstNumber.PadLeft(5).ToCharArray(), 0, 5);
                            foreach (var number in numbers.Skip(1))
                            {
                                // One decimal only: 3 becomes "3.0" in a 10-character field.
                                var restOfNumbers = string.Format(CultureInfo.InvariantCulture, "{0:#######0.0}", number);
                                builder.Append(restOfNumbers.PadLeft(10).ToCharArray(), 0, 10);
                            }

                            writer.WriteLine(builder.ToString());
                            firstLmcomLoad = false;
                        }
                    }
                    else if (firstTimeLoad)
                    {
                        writer.WriteLine(line);
                    }
                }
                writer.Flush();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Write Exception: ", e);
                return false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Starts with a 10-character lead field, then writes up to seven values Start + (offset +
        /// k)·Increment in 10-character fields, for 80 columns at most. It stops at the first value
        /// above End + Increment/2; the half step absorbs rounding in End. For example, 0.1 formats
        /// as "0.10" and 12.34567 as "12.3457".
        /// </summary>
        public static string GetOneTiloOpt1Line(Discretization discretization, int numberOfIncrementToStartLineWith)
        {
            var stringBuilder = new StringBuilder("        0.");
            for (var addedNumber = 0; addedNumber < 7; addedNumber++)
            {
                double number = discretization.Time.Start + addedNumber * discretization.Time.Increment + numberOfIncrementToStartLineWith * discretization.Time.Increment;
                if (discretization.Time.End + discretization.Time.Increment / 2 < number)
                {
                    break;
                }
                var str = string.Format(CultureInfo.InvariantCulture, "{0:######0.00##}", number); // TILO takes up to 4 decimals
                stringBuilder.Append(str.PadLeft(10).ToCharArray(), 0, 10);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same layout as the TILO continuation line, but for the index range and with a strict cut
        /// at End.
        /// </summary>
        public static string GetOneLcomOpt1Line(Discretization discretization, int numberOfIncrementToStartLineWith)
        {
            var stringBuilder = new StringBuilder("        0.");
            for (var addedNumber = 0; addedNumber < 7; addedNumber++)
            {
                var number = discretization.Index.Start + addedNumber * discretization.Index.Increment + numberOfIncrementToStartLineWith * discretization.Index.Increment;
                if (number > discretization.Index.End)
                {
                    break;
                }
                var str = string.Format(CultureInfo.InvariantCulture, "{0:#######0.0}", number); // LCOM takes up to 1 decimal.
                stringBuilder.Append(str.PadLeft(10).ToCharArray(), 0, 10);
            }
            return stringBuilder.ToString();
        }    
        
        /// <summary>
        /// The 30-character literal plus five 10-character values (Start to Start + 4·Increment)
        /// makes 80 columns, matching the continuation lines. End is not checked here, so all five
        /// values are written even for a shorter range.
        /// </summary>
        public static string GetFirstLineForTiloOpt1(Discretization discretization)
        {
            var stringBuilder = new StringBuilder("TILO    1.    0.0000 1.000    ");
            for (var addedNumber = 0; addedNumber <= 4; addedNumber++)
            {
                var number = discretization.Time.Start + addedNumber * discretization.Time.Increment;
                var str = string.Format(CultureInfo.InvariantCulture, "{0:######0.00##}", number); // TILO takes up to 4 decimals
                stringBuilder.Append(str.PadLeft(10).ToCharArray(), 0, 10);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same layout as the TILO header, but for the index range, with one to four decimals per
        /// value.
        /// </summary>
        public static string GetFirstLineForLcomOpt1(Discretization discretization)
        {
            var stringBuilder = new StringBuilder("LCOM    1.    0.0000 1.000    ");
            for (var addedNumber = 0; addedNumber <= 4; addedNumber++)
            {
                var number = discretization.Index.Start + addedNumber * discretization.Index.Increment;
                var str = string.Format(CultureInfo.InvariantCulture, "{0:#######0.0###}", number);
                stringBuilder.Append(str.PadLeft(10).ToCharArray(), 0, 10);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A token containing two dots is treated as two numbers run together, and the digit just
        /// before the second dot starts the second number. For example, "0.5001.0" splits into
        /// "0.500" and "1.0". Tokens with one dot pass through rebuilt, and tokens with no dots or
        /// more than two pass through unchanged.
        /// </summary>
        public static string[] FixJointNumbersProblem(IEnumerable<string> substrings)
        {
            List<string> ret = new List<string>();
            foreach (string ss in substrings)
            {
                var subsubstr = ss.Split('.');
                switch (subsubstr.Length)
                {
                    case 2:
                        ret.Add(subsubstr[0] + "." + subsubstr[1]);
                        break;
                    case 3:
                        int LastLetterPos = subsubstr[1].Length;
                        ret.Add(subsubstr[0] + "." + subsubstr[1].Substring(0, LastLetterPos - 1));
                        ret.Add(subsubstr[1].Substring(LastLetterPos - 1) + "." + subsubstr[2]);
                        break;
                    default:
                        ret.Add(ss);
                        break;
                }
            }
            return ret.ToArray();
        }
    }
}
