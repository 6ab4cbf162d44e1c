/*
 * Reads a text file of node coordinates and force time series and exposes the forces as
 * time-domain nodal signals, transformed by a given matrix. The constructor reads the three header
 * lines, the node coordinates and every time value. Initialize re-reads the file, checks the
 * header flags, keeps the rows inside a time window and transforms each force row. The force
 * accessors and ApplyLowPassFilter need Initialize first, and GetLoadedEntities needs
 * SetLoadedEntities to have mapped the coordinates to node numbers.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Sif;
using System.Globalization;
using LinAlg = MELVENIX.Sesam.RecTool.Core.LinearAlgebra;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public class SimaForceParser : ITimeDomainForce, IInitializableSignal, IFilterableSignal
    {
        private List<double> times = [];
        private List<double[]> coordinates = [];
        private double[][] force;
        private int numberOfNodes;
        private string fileName;
        private IEnumerable<int> cachedNodeNumbersFromCoordinates = null;
        /// <summary>
        /// Flattened once here and reused for every force row in Initialize.
        /// </summary>
        private double[] transformationMatrixColumnMajor;

        public SimaForceParser(string fileName, double[,] transformationMatrix)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException($"The file '{fileName}' does not exist.");
            }

            this.fileName = fileName;
            this.transformationMatrixColumnMajor =
                MELVENIX.Sesam.RecTool.Core.LinearAlgebra.GetColumnMajor(transformationMatrix);
            StreamReader? reader = null;
            try
            {
                // Use StreamReaderWithRetry for the main file reading operations
                reader = FileHelper.StreamReaderWithRetry(fileName, 20);
                string line1 = ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine());
                string line2 = ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine());
                string line3 = ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine());

                // Check if the file has sufficient data
                if (line1 == null || line2 == null || line3 == null)
                {
                    throw new Exception($"The file '{fileName}' does not have sufficient data or is in the wrong format.");
                }

                var terms3 = line3.Split(' ');
                // The three leading values of the third line are only checked to be integers;
                // their values are not kept.
                int.Parse(terms3[0]);
                int.Parse(terms3[1]);
                int.Parse(terms3[2]);

                numberOfNodes = int.Parse(line1.Split(' ')[0]); // First value on the first line

                var terms2 = line2.Split(' ');
                for (int i = 0; i < numberOfNodes; i++)
                {
                    double[] node = [
                        double.Parse(terms2[i * 3], NumberStyles.Float, CultureInfo.InvariantCulture),
                        double.Parse(terms2[i * 3 + 1], NumberStyles.Float, CultureInfo.InvariantCulture),
                        double.Parse(terms2[i * 3 + 2], NumberStyles.Float, CultureInfo.InvariantCulture)
                    ];
                    coordinates.Add(node);
                }

                // Only the first token of each remaining line, the time, is kept here; forces are
                // read in Initialize.
                while (!reader.EndOfStream)
                {
                    var time = double.Parse(ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine()).Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture);
                    this.times.Add(time);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the file name and the inner message only.
                throw new Exception($"Unable to read file '{this.fileName}'. {ex.Message}");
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
        /// Replaces the constructor's times with those inside the window, inclusive at both ends,
        /// and builds the force table from the same rows, so times[k] and force[k] match.
        /// </summary>
        public void Initialize(double ignoreSmallerThan, double ignoreLargerThan)
        {
            this.times.Clear();
            StreamReader? reader = null;
            try
            {
                // Use StreamReaderWithRetry for the main file reading operations
                reader = FileHelper.StreamReaderWithRetry(this.fileName, 20);
                if (ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine()).Split(' ')[1] != "1")
                {
                    throw new Exception($"Coordinates must be specified in the global coordinate system. The second value in the first line on the file {this.fileName}  must be 1.");
                }

                reader.ReadLine(); // skip the second line
                if (ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine()).Split(' ')[0] != "0")
                {
                    throw new Exception($"Forces must be specified in a body-fixed coordinate system. The first value in the third line on the file {this.fileName}  must be 0.");
                }
                List<double[]> force = new List<double[]>();
                while (!reader.EndOfStream)
                {
                    var terms = ParserHelpers.GetCleanLineThrowIfNull(reader.ReadLine()).Split(' ');
                    // Every token after the time is a force value, so a row for two nodes has 12
                    // values.
                    var forceLocal = new double[terms.Length - 1];
                    var forceGlobal = new double[terms.Length - 1];
                    double time = double.Parse(terms[0], NumberStyles.Float, CultureInfo.InvariantCulture);

                    if (time >= ignoreSmallerThan && time <= ignoreLargerThan)
                    {
                        times.Add(time);
                        for (int j = 1; j < terms.Length; j++)
                        {
                            forceLocal[j - 1] = double.Parse(terms[j], NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        // Checked on the full row length; for example, 12 values form 4 groups of
                        // three.
                        if (forceGlobal.Length % 3 != 0)
                        {
                            throw new Exception("The number of values in the force vector is not a multiple of 3.");
                        }
                        // Each group of three local values is transformed with the stored matrix
                        // into forceGlobal, which becomes the stored row.
                        LinAlg.MatVecTripletVectorTranspose(forceGlobal.Length / 3, this.transformationMatrixColumnMajor,
                            forceLocal, forceGlobal);
                        force.Add(forceGlobal);
                    }
                }
                this.force = force.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception($"Unable to read file '{this.fileName}'. {ex.Message}");
            }
            finally
            {
                reader?.Close();
            }
        }

        public int GetNumberOfDofsPerLoadedEntity()
        {
            return 6;
        }

        public IEnumerable<double[]> GetForceHistory()
        {
            return force;
        }

        /// <summary>
        /// Assumes six values per node, so node 1, DOF 2 reads column 8 of the row.
        /// </summary>
        public double GetSignal(int timeIndex, int nodeIndex, int dof)
        {
            return force[timeIndex][nodeIndex * 6 + dof];
        }

        public int GetNumberOfLoadedEntities()
        {
            return numberOfNodes;
        }

        public IEnumerable<double[]> GetCoordinates()
        {
            return coordinates;
        }

        public double[] GetCoordinates(int nodeIndex)
        {
            return coordinates[nodeIndex];
        }

        /// <summary>
        /// Filters each DOF column separately: it copies that column's values over all time steps,
        /// low-pass filters them against the kept times and writes the result back in place.
        /// Requires Initialize to have filled force.
        /// </summary>
        public void ApplyLowPassFilter(double cutOffFrequency, WindowFunctionType windowFunctionType, double nu)
        {
            double[] timesArray = times.ToArray();
            double[] loadsTrans = new double[GetNumberOfTimeInstants()];
            int nodalDofTotal = GetNumberOfDofsPerLoadedEntity() * GetNumberOfLoadedEntities();
            for (int i = 0; i < nodalDofTotal; i++)
            {
                for (int j = 0; j < loadsTrans.Length; j++)
                {
                    loadsTrans[j] = force[j][i];
                }

                double[] loads = FourierHelpers.LowPass(loadsTrans, timesArray, windowFunctionType, nu,
                     cutOffFrequency).ToArray();

                for (int j = 0; j < loadsTrans.Length; j++)
                {
                    force[j][i] = loads[j];
                }
            }
        }

        /// <summary>
        /// Node numbers exist only after SetLoadedEntities has mapped the coordinates; there is no
        /// fallback.
        /// </summary>
        public IEnumerable<int> GetLoadedEntities()
        {
            if (cachedNodeNumbersFromCoordinates != null)
            {
                return cachedNodeNumbersFromCoordinates;
            }
            else
            {
                throw new Exception("The loaded entities have not been set. Please call the SetLoadedEntities() method first.");
            }
        }

        public void SetLoadedEntities(INodeNumberLocator nodeNumberLocator)
        {
            // Stores the locator's result for the coordinates in file order, which
            // GetLoadedEntities then returns.
            cachedNodeNumbersFromCoordinates = nodeNumberLocator.GetNodeNumbersInternal(coordinates);
        }

        /// <summary>
        /// Returns the stored row itself, so changes made by the caller alter the parser's data.
        /// </summary>
        public double[] GetAllDataAtTimestep(int timeIndex)
        {
            return force[timeIndex];

        }
        
    }
}
