/*
 * Parses a line-oriented text stream into a SectionModel in one forward pass. After a few header
 * lines, ReadSectionModel reads blocks in a fixed order: sections, patches, vertices, lines, free
 * ends and free patch loads, each led by a count line. Every line goes through ParseLine, and the
 * typed helpers build on it to read a count, a list of integers or a list of period-decimal
 * numbers. The StreamReader holds the only cursor, so a second ReadSectionModel call continues
 * from where the first stopped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class PlnFileReader : ISectionModelReader, IDisposable
    {
        /// <summary>
        /// Disposing this reader disposes the StreamReader, which by default also closes the stream
        /// passed to the constructor.
        /// </summary>
        private readonly StreamReader reader;

        public PlnFileReader(Stream s)
        {
            this.reader = new StreamReader(s);
        }

        /// <summary>
        /// An empty count line parses to null, which makes the loop tests false (i &lt;= null, null
        /// &gt; 0), so that block is read as empty. Duplicate section or patch ids throw
        /// ArgumentException, wrong value counts throw Exception, and unparsable numbers throw from
        /// the helpers.
        /// </summary>
        public SectionModel ReadSectionModel()
        {
            var result = new SectionModel();

            // Read version number
            var version = ParseLine(this.reader);

            // Read project data
            var projectArr = ParseLine(this.reader);

            result.ProjectRelease = projectArr;

            // Read orientation data
            var orientationArr = ParseLineToInt(this.reader);
            var symmetryArr = ParseLineToInt(this.reader);

            // Read section data
            var sectionCount = ParseLineToInt(this.reader);

            result.Sections = new Dictionary<int, Section>();

            // Each section is an id line (its first integer is the key), a name line, a
            // point-count line, as many lines of point ids as the count needs, and one dimension
            // line.
            for (var i = 1; i <= sectionCount; ++i)
            {
                var idArr = ParseLineToIntArray(this.reader, " ").ToList();
                var id = idArr[0];
                var nameArr = ParseLine(this.reader);

                var section = new Section(nameArr);

                var remainingPoints = ParseLineToInt(this.reader);

                // The id is checked before the point lines are read, so a duplicate throws with
                // the rest of that section still unread.
                if (!result.Sections.TryAdd(id, section))
                {
                    throw new ArgumentException($"Section with id '{id}' is already present.");
                }

                // Ids may span several lines. With a count of 3 and the lines "1 2" and "3 4",
                // both lines are read, and the break stops the iterator before 4 is parsed. A
                // blank line yields nothing, so the loop reads the next one.
                while (remainingPoints > 0)
                {
                    foreach (var eleId in ParseLineToIntArray(this.reader, " "))
                    {
                        if (--remainingPoints == 0)
                        {
                            break;
                        }
                    }
                }

                // Skip section dimensions
                _ = ParseLineToDoubleArray(this.reader, " ").ToList();
            }

            var patchesCount = ParseLineToInt(this.reader);
            result.Patches = new Dictionary<int, Patch>();

            // Read patch data
            for (var i = 1; i <= patchesCount; ++i)
            {
                // A patch is an id line, a name line, an orientation line, a count line, and
                // line-number lines read like section point ids, each number going to AddLine.
                var parsedPatchIdArr = ParseLineToIntArray(this.reader, " ").ToList();
                var id = parsedPatchIdArr[0];
                var patchNameArr = ParseLine(this.reader);
                var patchName = patchNameArr;
                var patch = new Patch(patchName);
                // An empty orientation line becomes -1, which GetOrientation accepts only if
                // SectionOrientation defines that value.
                var orientation = PlnFileReader.GetOrientation(ParseLineToInt(this.reader) ?? -1);
                patch.Orientation = orientation;

                var remainingPoints = ParseLineToInt(this.reader);

                if (!result.Patches.TryAdd(id, patch))
                {
                    throw new ArgumentException($"Patch with id '{id}' is already present.");
                }

                while (remainingPoints > 0)
                {
                    foreach (var lineNum in ParseLineToIntArray(this.reader, " "))
                    {
                        patch.AddLine(lineNum);
                        if (--remainingPoints == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Read element vertices
            var verticesDataCount = ParseLineToInt(this.reader);
            result.Vertices = new Dictionary<int, Vertex>();

            for (var i = 0; i < verticesDataCount; ++i)
            {
                var parsedDoubleArr = ParseLineToDoubleArray(this.reader, " ").ToList();
                Vertex v;

                // The value count picks the vertex type: nine numbers give VertexASchema, six give
                // VertexBSchema. Vertices carry no ids and are keyed 1, 2, 3… by their order.
                if (parsedDoubleArr.Count == 9)
                {
                    v = new VertexASchema(
                        parsedDoubleArr[0],
                        parsedDoubleArr[1],
                        parsedDoubleArr[2],
                        parsedDoubleArr[3],
                        parsedDoubleArr[4],
                        parsedDoubleArr[5],
                        parsedDoubleArr[6],
                        parsedDoubleArr[7],
                        parsedDoubleArr[8]);
                }
                else if (parsedDoubleArr.Count == 6)
                {
                    v = new VertexBSchema(
                    parsedDoubleArr[0],
                    parsedDoubleArr[1],
                    parsedDoubleArr[2],
                    parsedDoubleArr[3],
                    parsedDoubleArr[4],
                    parsedDoubleArr[5]);
                }
                else
                {
                    throw new Exception($"Illegal input on vertex data (line {5 + sectionCount * 3 + patchesCount * 2 + i}). Expected 9 or 6 semicolon-separated values.");
                }

                result.Vertices.Add(i + 1, v);
            }

            // Read line point ID
            var linesCount = ParseLineToInt(this.reader);

            result.Lines = new Dictionary<int, Line>();

            // Each record spans two file lines: six comma-separated integers, the last cast
            // unchecked to SectionCode, then a line that must hold exactly five numbers. Keys run
            // 1..linesCount.
            for (var i = 1; i <= linesCount; ++i)
            {
                var parsedIntArr = ParseLineToIntArray(this.reader, ",").ToList();
                if (parsedIntArr.Count != 6)
                {
                    throw new Exception($"Illegal input on line data (line {i + 7 + sectionCount * 3 + patchesCount * 2 + verticesDataCount}), expected 6 values separated with comma.");
                }

                var parsedDoubleArr = ParseLineToDoubleArray(this.reader, " ").ToList();
                if (parsedDoubleArr.Count != 5)
                {
                    throw new Exception($"Illegal input on line data (line {i + 7 + sectionCount * 3 + patchesCount * 2 + verticesDataCount + 1}), expected 5 semicolon-separated values, got {parsedDoubleArr.Count} values instead.");
                }

                result.Lines[i] = new Line(parsedIntArr[0], parsedIntArr[1], parsedIntArr[2], parsedIntArr[3], parsedIntArr[4], (SectionCode)parsedIntArr[5]);
            }

            // Read free end point definition
            var freeEndPointsCount = ParseLineToInt(this.reader);

            // A missing count gives capacity 0. A negative count makes the List constructor throw.
            result.FreeEnds = new List<Tuple<int, double, double, double, int>>(freeEndPointsCount ?? 0);

            for (var i = 1; i <= freeEndPointsCount; ++i)
            {
                // The int casts truncate: "3 0.0 1.5 0.2 2" gives (3, 0.0, 1.5, 0.2, 2) as lineId,
                // start, end, width, dim. Fewer than five values throw on indexing.
                var parsedDoubleArr = ParseLineToDoubleArray(this.reader, " ").ToList();
                var lineId = (int)parsedDoubleArr[0];
                var start = parsedDoubleArr[1];
                var end = parsedDoubleArr[2];
                var width = parsedDoubleArr[3];
                var dim = (int)parsedDoubleArr[4];

                result.FreeEnds.Add(new Tuple<int, double, double, double, int>(lineId, start, end, width, dim));
            }

            var freeLoadsPatchPointsCount = ParseLineToInt(this.reader);

            result.FreeLoadsPatch = new List<Tuple<int, double, double, double, int>>(freeLoadsPatchPointsCount ?? 0);

            for (var i = 1; i <= freeLoadsPatchPointsCount; ++i)
            {
                // The tuple is (dim, start, end, length, lineId), so the integer fields swap ends
                // compared with FreeEnds.
                var parsedDoubleArr = ParseLineToDoubleArray(this.reader, " ").ToList();
                var dim = (int)parsedDoubleArr[0];
                var start = parsedDoubleArr[1];
                var end = parsedDoubleArr[2];
                var length = parsedDoubleArr[3];
                var lineId = (int)parsedDoubleArr[4];

                result.FreeLoadsPatch.Add(new Tuple<int, double, double, double, int>(dim, start, end, length, lineId));
            }
            return result;
        }

        /// <summary>
        /// Only spaces are skipped, not tabs. One leading and one trailing quote are dropped, so "
        /// 'PLATE 1'" becomes "PLATE 1" and a lone "'" becomes "". Past the end of the stream,
        /// ReadLine returns null and StartsWith throws.
        /// </summary>
        private static string ParseLine(TextReader reader)
        {
            // If we expect to read a line, we skip all blanks
            while (reader.Peek() == ' ')
            {
                reader.Read();
            }
            var readStr = reader.ReadLine();
            var result = readStr;

            if (result.StartsWith("'"))
            {
                result = result[1..];
            }

            if (result.EndsWith("'"))
            {
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// An empty line gives null rather than 0. int.Parse allows surrounding whitespace but
        /// throws FormatException on "3 4".
        /// </summary>
        private static int? ParseLineToInt(TextReader reader)
        {
            var str = ParseLine(reader);
            return string.IsNullOrEmpty(str) ? (int?)null : int.Parse(str, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This is an iterator, so the line is read only when enumeration starts. Enumerating at
        /// once keeps reads in file order. Empty tokens are skipped, so "1  2" split on ' ' and "1,
        /// 2" split on ',' both yield 1 and 2.
        /// </summary>
        private static IEnumerable<int> ParseLineToIntArray(TextReader reader, string separator)
        {
            var str = ParseLine(reader);
            var temp = str.Split(separator);

            foreach (var stri in temp)
            {
                if (!string.IsNullOrEmpty(stri.Trim()))
                {
                    if (int.TryParse(stri, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v))
                    {
                        yield return v;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// The token rules match the integer version, but a period is the decimal separator
        /// whatever the culture. NumberStyles.Float allows a sign and an exponent such as 1.5E-3,
        /// but no thousands separators.
        /// </summary>
        private static IEnumerable<double> ParseLineToDoubleArray(TextReader reader, string separator)
        {
            var str = ParseLine(reader);
            var temp = str.Split(separator);

            foreach (var stri in temp)
            {
                if (!string.IsNullOrEmpty(stri.Trim()))
                {
                    if (double.TryParse(stri, NumberStyles.Float, new NumberFormatInfo { NumberDecimalSeparator = "." }, out var v))
                    {
                        yield return v;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only integers that are defined values of SectionOrientation; anything else
        /// throws.
        /// </summary>
        private static SectionOrientation GetOrientation(int orientation)
        {
            return Enum.IsDefined(typeof(SectionOrientation), orientation)
                    ? (SectionOrientation)orientation
                    : throw new Exception("Unknown patch orientation.");
        }

        public void Dispose()
        {
            this.reader?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
