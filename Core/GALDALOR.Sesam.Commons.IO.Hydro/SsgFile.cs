/*
 * Parses a text description of sheets of 3D grid points, headed by symmetry, free-surface and
 * placement data. Load reads the header, whose layout depends on a version number taken from an
 * optional first line, then reads each sheet's sizes and two integer settings followed by its
 * points. Sheet holds one grid and checks its KP/MP pair with Validate.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.IO.Hydro;

public class SsgFile
{
    private readonly Regex regexWhiteSpace = new Regex(@"\s+");

    public SsgFile()
    {
        Sheets = new List<Sheet>();
    }

    public string FreesurfaceType { get; set; }

    public double Heel { get; set; }

    public bool RotateFirst { get; set; }

    public double RotationZ { get; set; }

    public List<Sheet> Sheets { get; private set; }

    public int SymmetryFlag { get; set; }

    public string Title { get; set; }

    public Vector3D Translation { get; set; }

    public double Trim { get; set; }

    public double Version { get; set; }

    public void Load(Stream stream)
    {
        using (var reader = new ParsingReader(stream))
        {
            var line = reader.ReadLine();
            if (line == null)
            {
                // An empty stream leaves every property at its default.
                return;
            }

            line = line.Trim();
            // A first line such as 'version 2' sets Version from its second token and moves the
            // title to the next line; any other first line is the title and Version is 1.
            if (line.StartsWith("version", StringComparison.OrdinalIgnoreCase))
            {
                var values = regexWhiteSpace.Split(line);
                Version = InvariantParse(values[1]);
                Title = reader.ReadLine();
            }
            else
            {
                Title = line;
                Version = 1;
            }

            var fields = reader.ReadFields();
            // The symmetry flag is parsed with the current culture, unlike Version.
            SymmetryFlag = int.Parse(fields[0]);

            if (fields.Length > 1)
            {
                // A set FreesurfaceType is what makes a version-1 file carry placement values
                // below.
                FreesurfaceType = fields[1].Trim('\'');
            }

            int numberOfSheets;
            // Any version above 1, such as 1.5 or 2, uses the full placement layout.
            if (Version > 1)
            {
                numberOfSheets = reader.ReadInt();
                Translation = new Vector3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                Heel = reader.ReadDouble();
                Trim = reader.ReadDouble();
                RotationZ = reader.ReadDouble();
                RotateFirst = reader.ReadBool();
            }
            else
            {
                numberOfSheets = reader.ReadInt();

                double x = 0;
                double y = 0;
                double z = 0;
                RotateFirst = false;
                Heel = 0;
                Trim = 0;
                RotationZ = 0;
                // Version-1 placement comes in the order z, trim, x; y stays zero and heel,
                // rotation and RotateFirst stay off.
                if (FreesurfaceType != null)
                {
                    z = reader.ReadDouble();
                    Trim = reader.ReadDouble();
                    x = reader.ReadDouble();
                }

                Translation = new Vector3D(x, y, z);
            }

            for (int i = 0; i < numberOfSheets; i++)
            {
                var numberOfRows = reader.ReadInt();
                var numberOfColumns = reader.ReadInt();
                var kp = reader.ReadInt();
                var mp = reader.ReadInt();
                reader.NextLine();
                // The grid holds one more point than each stated count: 4 rows and 2 columns give
                // a 5 by 3 array of 15 points.
                var sheet = new Sheet(numberOfRows + 1, numberOfColumns + 1)
                            { KP = kp, MP = mp };
                Sheets.Add(sheet);

                // Points are read column by column with the row index changing fastest, so file
                // order fills Positions[0,0], [1,0] and so on before [0,1].
                for (int j = 0; j < numberOfColumns + 1; j++)
                {
                    for (int k = 0; k < (numberOfRows + 1); k++)
                    {
                        var x = reader.ReadDouble();
                        var y = reader.ReadDouble();
                        var z = reader.ReadDouble();
                        reader.NextLine();
                        sheet.Positions[k, j] = new Point3D(x, y, z);
                    }
                }
            }
        }
    }

    private static double InvariantParse(string p)
    {
        return double.Parse(p, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public class Sheet
    {
        /// <summary>
        /// Positions is sized only here; setting Rows or Columns later does not resize it.
        /// </summary>
        public Sheet(int m, int n)
        {
            Rows = m;
            Columns = n;

            Positions = new Point3D[m, n];
        }

        public int Columns { get; set; }

        public int KP { get; set; }

        public int MP { get; set; }

        public Point3D[,] Positions { get; private set; }

        public int Rows { get; set; }

        /// <summary>
        /// Returns an error text, or null when the pair is accepted; KP values other than 2 and 3
        /// accept any MP.
        /// </summary>
        public string Validate()
        {
            if (KP == 2 && MP != 1)
            {
                return "MP should be 1";
            }

            if (KP == 3 && MP != 0)
            {
                return "MP should be 0";
            }

            return null;
        }
    }
}
