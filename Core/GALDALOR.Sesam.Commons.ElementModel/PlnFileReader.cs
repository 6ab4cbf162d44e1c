using System;
using System.Globalization;
using System.IO;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Reads a section model in the layout PlnFileWriter writes: name, patch count, the patch orientations on one
    /// line, symmetry (1 or 0), "ApX FpX", then per patch its name, its section count and per section its point
    /// count and one "x y z" line a point. A missing line or a malformed number throws.
    /// </summary>
    public class PlnFileReader : ISectionModelReader
    {
        private readonly StreamReader reader;

        public PlnFileReader(Stream s)
        {
            reader = new StreamReader(s);
        }

        public SectionModel ReadSectionModel()
        {
            string name = ReadLine();
            int patchCount = int.Parse(ReadLine(), CultureInfo.InvariantCulture);
            var orientations = Split(ReadLine()).Select(o => (SectionOrientation)int.Parse(o, CultureInfo.InvariantCulture)).ToArray();
            if (orientations.Length != patchCount)
                throw new InvalidDataException($"{patchCount} patches but {orientations.Length} orientations.");
            bool isSymmetric = int.Parse(ReadLine(), CultureInfo.InvariantCulture) == 1;
            var ends = Split(ReadLine()).Select(Parse).ToArray();
            var model = new SectionModel(name, ends[0], ends[1], isSymmetric);

            for (int p = 0; p < patchCount; p++)
            {
                var patch = new SectionPatch(ReadLine(), orientations[p]);
                int sectionCount = int.Parse(ReadLine(), CultureInfo.InvariantCulture);
                for (int s = 0; s < sectionCount; s++)
                {
                    var section = new Section($"Section_{s + 1}");
                    int pointCount = int.Parse(ReadLine(), CultureInfo.InvariantCulture);
                    for (int i = 0; i < pointCount; i++)
                    {
                        var xyz = Split(ReadLine()).Select(Parse).ToArray();
                        section.AddPoint(new Point3D(xyz[0], xyz[1], xyz[2]));
                    }

                    patch.AddSection(section);
                }

                model.AddSectionPatch(patch);
            }

            return model;
        }

        private string ReadLine() => reader.ReadLine()?.Trim() ?? throw new InvalidDataException("The section model ends too early.");

        private static string[] Split(string line) => line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        private static double Parse(string value) => double.Parse(value, CultureInfo.InvariantCulture);

        public void Dispose() => reader.Dispose();
    }
}
