/*
 * Adapts a SesamLoadsInterfaceFileParser to the time-domain force, initializable signal and
 * mean-force interfaces, treating the loaded nodes as the loaded entities. Every member forwards
 * to the parser, so the parser's rules hold: Initialize takes effect once, per-step data needs it
 * first, and Dispose disposes the wrapped parser, which this class therefore owns.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public class SesamNodalLoads : ITimeDomainForce, IInitializableSignal, IMeanForce, IDisposable
    {
        private readonly SesamLoadsInterfaceFileParser LFile;

        public SesamNodalLoads(SesamLoadsInterfaceFileParser loadsInterfaceFileParser)
        {
            LFile = loadsInterfaceFileParser;
        }
        public int GetNumberOfDofsPerLoadedEntity()
        {
            return LFile.GetNumberOfDofsPerLoadedNode();
        }

        public int GetNumberOfLoadedEntities()
        {
            return LFile.GetNumberOfLoadedNodes();
        }

        /// <summary>
        /// entityIndex is the node index in the parser's map, and steps outside the stored window
        /// read as zero.
        /// </summary>
        public double GetSignal(int timeIndex, int entityIndex, int localDofIndex)
        {
            return LFile.GetSignalNodal(timeIndex, entityIndex, localDofIndex);
        }

        /// <summary>
        /// Forwards to the parser, which ignores any call after the first.
        /// </summary>
        public void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
        {
            LFile.Initialize(ignoreTimesSmallerThan, ignoreTimesLargerThan);
        }

        public double[] GetAllDataAtTimestep(int timeIndex)
        {
            return LFile.GetAllNodalDataAtTimestep(timeIndex);
        }

        /// <summary>
        /// The locator is not used; the nodes come from the parser's own node map.
        /// </summary>
        public IEnumerable<int> GetLoadedEntities(INodeNumberLocator nodeNumberLocator)
        {
            return LFile.GetLoadedNodes();
        }

        public double GetInitialTime()
        {
            return LFile.GetInitialTime();
        }

        public double GetFinalTime()
        {
            return LFile.GetFinalTime();
        }

        public double GetDeltaT()
        {
            return LFile.GetDeltaT();
        }

        public int GetNumberOfTimeInstants()
        {
            return LFile.GetNumberOfTimeInstants();
        }

        public IEnumerable<int> GetLoadedEntities()
        {
            return LFile.GetLoadedNodes();
        }

        public void SetLoadedEntities(INodeNumberLocator nodeNumberLocator)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<double[]> GetCoordinates()
        {
            throw new NotImplementedException();
        }

        public MeanForce ComputeMeanForces()
        {
            return LFile.ComputeMeanForces();
        }

        public void Dispose()
        {
            LFile?.Dispose();
        }
        
    }
}
