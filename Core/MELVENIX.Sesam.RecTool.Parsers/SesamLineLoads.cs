/*
 * Presents the element line loads held by a loads interface file parser as a time-domain force.
 * Each supported member forwards the query unchanged to that parser, with elements as the loaded
 * entities. Initialize passes the time window on, and the other members read counts, time axis and
 * signal values from the same parser.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public class SesamLineLoads : ITimeDomainForce, IInitializableSignal
    {
        private readonly SesamLoadsInterfaceFileParser LFile;

        public SesamLineLoads(SesamLoadsInterfaceFileParser loadsInterfaceFileParser)
        {
            LFile = loadsInterfaceFileParser;
        }


        public int GetNumberOfDofsPerLoadedEntity()
        {
            return LFile.GetNumberOfDofsPerLoadedElement();

        }

        public int GetNumberOfLoadedEntities()
        {
            return LFile.GetNumberOfLoadedElements();
        }

        /// <summary>
        /// Time, entity and local DOF indices go unchanged to the parser's GetSignalLine; this
        /// class checks no bounds.
        /// </summary>
        public double GetSignal(int timeIndex, int entityIndex, int localDofIndex)
        {
            return LFile.GetSignalLine(timeIndex, entityIndex, localDofIndex);
        }

        /// <summary>
        /// Both limits are forwarded; the parser decides which times fall outside the window.
        /// </summary>
        public void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
        {
            LFile.Initialize(ignoreTimesSmallerThan, ignoreTimesLargerThan);

        }
        public IEnumerable<int> GetLoadedEntities()
        {
            return LFile.GetLoadedElements();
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

        /// <summary>
        /// Coordinates, node-based entity setup and whole-timestep reads throw
        /// NotSupportedException, so values come only one entity and DOF at a time through
        /// GetSignal.
        /// </summary>
        IEnumerable<double[]> ITimeDomainForce.GetCoordinates()
        {
            throw new NotSupportedException();
        }

        public void SetLoadedEntities(Sif.INodeNumberLocator nodeNumberLocator)
        {
            throw new NotSupportedException();
        }

        public double[] GetAllDataAtTimestep(int timeIndex)
        {
            throw new NotSupportedException();
        }
    }
}
