/*
 * Reads and writes a text time series of motion records: three header lines (title, variable list,
 * zone), then one whitespace-separated row of numbers per line. Load fills the header properties
 * and appends one TimeRecord per row to Records. Save writes the header and every record back in
 * fixed-width columns. Load never clears Records, so loading twice into one instance keeps the
 * earlier rows.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.IO.Hydro;

public class MotionFile
{
    private static readonly Regex WhitespaceExpression = new Regex(@"\s+");

    public MotionFile()
    {
        Title = "response";
        Variables = "t,d1,d2,d3,d4,d5,d6,wav";
        Zone = "zone";
        Records = new Collection<TimeRecord>();
    }

    public Collection<TimeRecord> Records { get; private set; }

    public string Title { get; set; }

    public string Variables { get; set; }

    public string Zone { get; set; }

    public void Load(Stream stream)
    {
        // Disposing the StreamReader also closes the passed stream, so the caller cannot reuse it
        // afterwards.
        using (var reader = new StreamReader(stream))
        {
            var lineValue = reader.ReadLine();
            if (lineValue == null)
            {
                throw new FormatException("Missing title.");
            }

            // Save writes the title in double quotes after 'title=', and this strip-and-trim
            // undoes that.
            Title = lineValue.Replace("title=", string.Empty).Trim('"');

            lineValue = reader.ReadLine();
            if (lineValue == null)
            {
                throw new FormatException("Missing variable names.");
            }

            Variables = lineValue.Replace("variables=", string.Empty).Trim();

            // The zone line is kept as read and is null if the stream ends here.
            Zone = reader.ReadLine();

            while (!reader.EndOfStream)
            {
                lineValue = reader.ReadLine();
                if (lineValue == null)
                {
                    continue;
                }

                lineValue = lineValue.Trim();
                var doubles = SplitDoubles(lineValue);
                Records.Add(new TimeRecord(doubles));
            }
        }
    }

    public void Save(Stream stream)
    {
        using (var streamWriter = new StreamWriter(stream))
        {
            streamWriter.WriteLine(@"title=""" + Title + @"""");
            streamWriter.WriteLine(" variables=" + Variables);
            streamWriter.WriteLine(Zone);

            // Each column is 14 characters wide and right-aligned: time in fixed form with six
            // decimals (1.5 becomes '      1.500000'), the other seven in exponent form (0.0123
            // becomes '  1.230000E-02').
            var format = @"{0,14:0.000000}";
            for (int i = 1; i <= 7; i++)
            {
                format += @"{" + i + @",14:0.000000E+00}";
            }

            // Each record needs at least eight values, since all eight accessors are read here.
            foreach (var record in Records)
            {
                streamWriter.WriteLine(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        format,
                        record.Time,
                        record.Surge,
                        record.Sway,
                        record.Heave,
                        record.Roll,
                        record.Pitch,
                        record.Yaw,
                        record.WaveElevation));
            }
        }
    }

    private static double[] SplitDoubles(string value)
    {
        var values = WhitespaceExpression.Split(value);

        var result = new double[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
        }

        return result;
    }

    public class TimeRecord
    {
        /// <summary>
        /// Held by reference, not copied; indices 0 to 7 are time, surge, sway, heave, roll, pitch,
        /// yaw and wave elevation.
        /// </summary>
        private readonly double[] data;

        public TimeRecord(double[] data)
        {
            this.data = data;
        }

        public double[] Data
        {
            get { return data; }
        }

        public double Heave
        {
            get { return data[3]; }
        }

        public double Pitch
        {
            get { return data[5]; }
        }

        public double Roll
        {
            get { return data[4]; }
        }

        public double Surge
        {
            get { return data[1]; }
        }

        public double Sway
        {
            get { return data[2]; }
        }

        public double Time
        {
            get { return data[0]; }
        }

        public double WaveElevation
        {
            get { return data[7]; }
        }

        public double Yaw
        {
            get { return data[6]; }
        }
    }
}
