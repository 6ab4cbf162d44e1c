/*
 * Reads and rewrites SPLICE input files as plain text, line by line. The NUMVEC line holds the
 * number of load vectors, and the line after the matrix interface file header holds the prefix.
 * Rewrites go to an intermediate file beside the original, named by GetIntermediateFileName, which
 * ReplaceFirstFileWithSecondFile then moves over the original after clearing its read-only flag.
 * The readers and the prefix rewrite log errors and swallow them, while the load vector update and
 * the file swap let them reach the caller.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class SpliceInputFile
    {
        /// <summary>
        /// There is one logger for the class, named after SpliceInputFile.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);

        /// <summary>
        /// Returns the number on the first NUMVEC line, or 0 when no such line exists or reading
        /// fails.
        /// </summary>
        public static int GetNumberOfLoadVectors(string spliceInpFile)
        {
            StreamReader? objReader = null;
            try
            {
                objReader = FileUtils.StreamWithRetry<StreamReader>(spliceInpFile, 5);
                var sLine = objReader.ReadLine();
                while (sLine != null)
                {
                    if (sLine.Contains("NUMVEC    NUMBER OF LOAD VECTORS TO BE ANALYZED"))
                    {
                        objReader.Close();
                        // The count sits in the first 11 characters, as
                        // ReplaceWithUpdatedNumvecNumber writes it. For 12 the line starts "
                        // 12 ": Remove(11) keeps that part, TrimStart gives "12 " and
                        // Convert.ToInt32 accepts the trailing space. A non-numeric field throws,
                        // ends in the catch and gives 0.
                        return Convert.ToInt32(sLine.Remove(11).TrimStart(' '));
                    }

                    sLine = objReader.ReadLine();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
            finally
            {
                objReader?.Close();
            }

            return 0;
        }

        /// <summary>
        /// Writes the updated file to an intermediate file and then swaps it over the original.
        /// A failed read or write is thrown on, so the original is then not swapped.
        /// </summary>
        public static void UpdateNumberOfLoadVectorsSpliceInp(string fromFile, int numberOfLoadCases)
        {
            UpdateNumberOfLoadVectorsSpliceInp(fromFile, GetIntermediateFileName(fromFile), numberOfLoadCases);
            ReplaceFirstFileWithSecondFile(fromFile, GetIntermediateFileName(fromFile));
        }

        /// <summary>
        /// Copies fromFile to toFile, replacing the NUMVEC line and everything after the load
        /// application header.
        /// </summary>
        public static void UpdateNumberOfLoadVectorsSpliceInp(string fromFile, string toFile, int numberOfLoadCases)
        {
            StreamWriter? objWriter = null;
            StreamReader? objReader = null;
            try
            {
                objReader = FileUtils.StreamWithRetry<StreamReader>(fromFile, 5);

                objWriter = FileUtils.StreamWriterWithRetry(toFile, false);
                var sLine = objReader.ReadLine();
                while (sLine != null)
                {
                    if (sLine.Contains("NUMVEC    NUMBER OF LOAD VECTORS TO BE ANALYZED"))
                    {
                        ReplaceWithUpdatedNumvecNumber(objWriter, numberOfLoadCases);
                    }
                    else if (sLine.Contains("LOAD APPLICATION SECTION"))
                    {
                        // The header and the line after it are kept, then the whole load section
                        // is regenerated and the file is ended. Original lines after that point
                        // are not copied.
                        objWriter.WriteLine(sLine);
                        sLine = objReader.ReadLine();
                        // If the header is the last line, sLine is null here and an empty line is
                        // written.
                        objWriter.WriteLine(sLine);
                        ReplaceWithUpdatedLoadSection(objWriter, numberOfLoadCases);
                        objWriter.WriteLine(""); //empty line
                        objWriter.WriteLine("END OF SPLICE INPUT FILE");
                        break;
                    }
                    else
                    {
                        objWriter.WriteLine(sLine);
                    }

                    sLine = objReader.ReadLine();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                // Closing the writer flushes it, and this must happen before the intermediate file
                // is moved over the original.
                objWriter?.Close();
                objReader?.Close();
            }
        }

        private static void ReplaceWithUpdatedNumvecNumber(StreamWriter writer, int numberOfLoadcases)
        {
            // The count is right-aligned in 10 characters followed by a space, so 7 gives "
            // 7 NUMVEC ...", which is what GetNumberOfLoadVectors reads back.
            writer.WriteLine("########## NUMVEC    NUMBER OF LOAD VECTORS TO BE ANALYZED".Replace("##########", numberOfLoadcases.ToString(CultureInfo.InvariantCulture).PadLeft(10)));
        }

        /// <summary>
        /// Writes two tables for vectors 1 to numberOfLoadCases. The first has one row per vector,
        /// and the second has a row plus a fixed " 1 0 0 8 0 0" line per vector. For 2 cases that
        /// is 1 + 2 + 1 + 4 = 8 lines, and for 0 or less only the two header lines.
        /// </summary>
        public static void ReplaceWithUpdatedLoadSection(StreamWriter writer, int numberOfLoadCases)
        {
            writer.WriteLine(" VECTOR    NUMINC    KEEP      VECMLT    SOLMLT    FRCMLT   ");
            for (int i = 1; i <= numberOfLoadCases; i++)
            {
                // The invariant culture keeps the vector number free of culture-specific digits or
                // separators.
                writer.WriteLine(("##########         1         0        1.        1.        1.").Replace("##########", i.ToString(CultureInfo.InvariantCulture).PadLeft(10)));
            }

            writer.WriteLine(" VECTOR    INCR      MAXIT     IPRT2     IPRT3     NPTRC     QTOT      CONV      MISC     ");
            for (int i = 1; i <= numberOfLoadCases; i++)
            {
                writer.WriteLine(("##########         1        20        11       111         1        1.     0.001").Replace("##########", i.ToString(CultureInfo.InvariantCulture).PadLeft(10)));
                writer.WriteLine(" 1 0 0 8 0 0");
            }
        }

        /// <summary>
        /// Returns the trimmed line after the first matrix interface file header. It returns an
        /// empty string when the name does not end in Splice.inp, when the header is missing or is
        /// the last line, or when reading fails.
        /// </summary>
        public static string FindPrefixFromSpliceInputFile(string completeFileName)
        {
            StreamReader? objReader = null;
            try
            {
                var prefix = string.Empty;
                if (IsSpliceInputFile(completeFileName))
                {
                    objReader = FileUtils.StreamWithRetry<StreamReader>(completeFileName, 5);
                    string? str;
                    do
                    {
                        str = objReader.ReadLine();
                        if (str != null
                            && new Regex("NAME AND FORMAT OF MATRIX INTERFACE FILE").Match(str).Success)
                        {
                            // The prefix is the whole next line, so the leading space written by
                            // ReplacePrefixInSpliceInputFile is trimmed off.
                            var s = objReader.ReadLine();
                            if (s == null)
                            {
                                break;
                            }

                            prefix = s.Trim();
                            break;
                        }
                    }
                    while (str != null);
                    objReader.Close();
                }

                return prefix;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                return string.Empty;
            }
            finally
            {
                objReader?.Close();
            }
        }

        /// <summary>
        /// The line after each header is replaced by the new prefix with one leading space. Files
        /// that are not splice files are left as they are.
        /// </summary>
        public static void ReplacePrefixInSpliceInputFile(string completeFileName, string newPrefix)
        {
            StreamWriter? objWriter = null;
            StreamReader? objReader = null;
            try
            {
                if (IsSpliceInputFile(completeFileName))
                {
                    // Reading and writing happen only for splice files.
                    objReader = FileUtils.StreamWithRetry<StreamReader>(completeFileName, 5);

                    objWriter = FileUtils.StreamWriterWithRetry(GetIntermediateFileName(completeFileName), false);
                    string? str;
                    do
                    {
                        str = objReader.ReadLine();
                        if (str != null)
                        {
                            objWriter.WriteLine(str);
                            Regex regex = new Regex("NAME AND FORMAT OF MATRIX INTERFACE FILE");
                            if (regex.Match(str).Success)
                            {
                                // The old prefix line is read here so that it is skipped. When the
                                // header is the last line, nothing replaces it.
                                var s = objReader.ReadLine();
                                if (s != null)
                                {
                                    objWriter.WriteLine(" " + newPrefix);
                                }
                            }
                        }
                    }
                    while (str != null);
                    // Both streams are closed before the swap, because the intermediate must be
                    // complete and neither file may still be open when it is moved.
                    objWriter.Flush();
                    objWriter.Close();
                    objReader.Close();

                    ReplaceFirstFileWithSecondFile(completeFileName, GetIntermediateFileName(completeFileName));
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged. If the swap was not reached, the original is unchanged
                // and an intermediate file may be left behind.
                Log.Error(exception);
            }
            finally
            {
                objWriter?.Close();
                objReader?.Close();
            }
        }

        /// <summary>
        /// Deletes firstFile and moves secondFile to its name. Between the two calls firstFile does
        /// not exist, and a failure in either step is thrown to the caller.
        /// </summary>
        public static void ReplaceFirstFileWithSecondFile(string firstFile, string secondFile)
        {
            // File.Delete fails on read-only files, so the flag is cleared first.
            SetFileAttributeToNormal(firstFile);
            File.Delete(firstFile);
            File.Move(secondFile, firstFile);
        }

        public static string GetIntermediateFileName(string completeFileName)
        {
            // The suffix is appended to the full name, so "Splice.inp" gives "Splice.inpreplaced"
            // in the same folder.
            return completeFileName + "replaced";
        }

        public static bool IsSpliceInputFile(string completeFileName)
        {
            // The check looks only at the name and ignores case, so "ModelSPLICE.INP" also
            // matches.
            return completeFileName.ToUpperInvariant().EndsWith("Splice.inp".ToUpperInvariant());
        }

        /// <summary>
        /// SetFileAttributeToNormal
        /// </summary>
        /// <param name="file">the file</param>
        public static void SetFileAttributeToNormal(string file)
        {
            try
            {
                // A missing file is skipped without error.
                if (File.Exists(file))
                {
                    if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Setting Normal replaces all attributes, so hidden or archive flags are
                        // cleared along with read-only.
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and not thrown, so the delete that follows in
                // ReplaceFirstFileWithSecondFile still runs and may fail on its own.
                Log.Error(exception);
            }
        }
    }
}
