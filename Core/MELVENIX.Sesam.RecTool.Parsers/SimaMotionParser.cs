/*
 * Reads a text file of motion time series and exposes each displacement component as a separate
 * signal. The constructor allocates one list per rigid-body component plus one per generalized
 * motion and reads only the times. Initialize re-reads the file, keeps the lines inside a time
 * window and distributes each line's columns into those lists. Blank lines and lines starting with
 * '#' are skipped in both passes.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using System.Globalization;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public class SimaMotionParser : ITimeDomainSignal, IInitializableSignal
    {
        private List<double> times = [];

        private List<double>[] displacements;
        private readonly string fileName;

        /// <summary>
        /// Maps file column j + 1 to list index motionDisplacementComponents[j]; defaults to 0 to 5
        /// in order.
        /// </summary>
        private readonly int[] motionDisplacementComponents;
        private readonly int numberOfGeneralizedMotions;
        /// <summary>
        /// Generalized motion columns start after these six columns on each line, whatever
        /// components are mapped.
        /// </summary>
        private const int numberOfDisplacementComponentsOnFile = 6;

        /// <summary>
        /// Times read here cover the whole file; Initialize replaces them with the windowed ones.
        /// </summary>
        public SimaMotionParser(string fileName, int[] motionDisplacementComponents = null, int numberOfGeneralizedMotions = 0)
        {
            displacements = new List<double>[numberOfDisplacementComponentsOnFile + numberOfGeneralizedMotions];
            this.motionDisplacementComponents = motionDisplacementComponents;
            if (this.motionDisplacementComponents == null)
            {
                this.motionDisplacementComponents =
                [
                    0, 1, 2, 3, 4, 5
                ];
            }
            this.numberOfGeneralizedMotions = numberOfGeneralizedMotions;

            // The first 6 components are the rigid body motions, the rest are generalized motions.
            // The generalized motions are stored in the file after the rigid body motions.
            for (int i = 0; i < numberOfDisplacementComponentsOnFile + numberOfGeneralizedMotions; i++)
            {
                this.displacements[i] = new List<double>();
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException($"The file {fileName} does not exist.");
            }

            this.fileName = fileName;
            StreamReader? reader = null;

            try
            {
                // Use StreamReaderWithRetry for the main file reading operations
                reader = FileHelper.StreamReaderWithRetry(fileName, 20);
                while (!reader.EndOfStream)
                {
                    if (TryGetValuesOnLine(reader, out var terms))
                    {
                        double time = double.Parse(terms[0], NumberStyles.Float, CultureInfo.InvariantCulture);
                        times.Add(time);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are rethrown with the file name and the original exception as the inner
                // exception.
                throw new Exception($"Unable to read file '{this.fileName}'.", ex);
            }
            finally
            {
                reader?.Close();
            }
        }

        /// <summary>
        /// Both bounds are inclusive; lines outside the window add nothing to any list.
        /// </summary>
        public void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
        {
            this.times.Clear();
            StreamReader? reader = null;
            try
            {
                // Use StreamReaderWithRetry for the main file reading operations
                reader = FileHelper.StreamReaderWithRetry(this.fileName, 20);
                while (!reader.EndOfStream)
                {
                    if (TryGetValuesOnLine(reader, out var terms))
                    {
                        double time = double.Parse(terms[0], NumberStyles.Float, CultureInfo.InvariantCulture);
                        if (time >= ignoreTimesSmallerThan && time <= ignoreTimesLargerThan)
                        {
                            this.times.Add(time);
                            for (int j = 0; j < motionDisplacementComponents.Length; j++)
                            {
                                double val = double.Parse(terms[j + 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                // Mapped components 3, 4 and 5 are converted to radians, and 0 to
                                // 2 are kept as read. Example: components [2, 5] put column 1
                                // unchanged into list 2 and column 2, in radians, into list 5.
                                if (motionDisplacementComponents[j] > 2)
                                {
                                    // Convert angles from degrees to radians.
                                    val = MathUtilities.DegToRad(val);
                                }

                                this.displacements[motionDisplacementComponents[j]].Add(val);
                            }
                            // Generalized motion j always reads column 7 + j and goes to list 6 +
                            // j; with two of them, columns 7 and 8 fill lists 6 and 7.
                            for (int j = 0; j < numberOfGeneralizedMotions; j++)
                            {
                                double val = double.Parse(terms[j + 1 + numberOfDisplacementComponentsOnFile],
                                    NumberStyles.Float, CultureInfo.InvariantCulture);
                                this.displacements[numberOfDisplacementComponentsOnFile + j].Add(val);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to read file '{fileName}'.", e);
            }
            finally
            {
                reader?.Close();
            }

        }


        public double GetInitialTime()
        {
            return times.First();
        }

        public double GetFinalTime()
        {
            return times.Last();
        }

        public double GetDeltaT()
        {
            return ParserHelpers.GetStepSize(times);
        }

        public int GetNumberOfTimeInstants()
        {
            return times.Count;
        }

        /// <summary>
        /// component indexes the list array directly: 0 to 5 for rigid-body components and 6 and up
        /// for generalized motions. Components that are not mapped stay empty.
        /// </summary>
        public IEnumerable<double> GetSignal(int component)
        {
            return displacements[component];
        }

        public IEnumerable<double> GetSignal()
        {
            throw new NotImplementedException();
        }

        public bool IsMotionDisplacement()
        {
            return true;
        }

        public bool IsWaveElevation()
        {
            return false;
        }

        /// <summary>
        /// Returns false for blank lines and '#' comment lines; otherwise it splits the line on
        /// single spaces, with the time as the first value.
        /// </summary>
        private bool TryGetValuesOnLine(StreamReader reader, out string[] values)
        {
            var line = ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine());
            if (string.IsNullOrWhiteSpace(line) ||
                line.StartsWith('#'))
            {
                values = null;
                return false;
            }
            values = line.Split(' ');
            return true;
        }
    }
}
