/*
 * Describes a hydrodynamic simulation that computes time-domain forces for a given 3D
 * transformation and exposes optional force, motion, drift-motion, wave-elevation and
 * wave-component data, each paired with a defined flag, plus an optional heading. A default member
 * gathers the defined time-domain signals into one sequence.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.HydSim.Interfaces
{
    public interface IHydrodynamicSimulation
    {
        ITimeDomainForce CalculateTimeDomainForces(Transformation3D transformation);

        ITimeDomainForce CalculateStaticTimeDomainForces(Transformation3D transformation);

        /// <summary>
        /// Each Is...Defined flag pairs with the data property after it; the default getter below
        /// still checks that property for null even when its flag is true.
        /// </summary>
        bool IsStaticNodalForceDataDefined { get; }

        ITimeDomainForce StaticNodalForceData { get; }

        bool IsNodalForceDataDefined { get; }

        ITimeDomainForce NodalForceData { get; }

        bool IsMotionDataDefined { get; }

        ITimeDomainSignal MotionData { get; }

        bool IsDriftMotionDataDefined { get; }

        ITimeDomainSignal DriftMotionData { get; }

        bool IsWaveElevationDataDefined { get; }

        ITimeDomainSignal WaveElevationData { get; }

        double? GetHeadingDeg();

        bool IsWaveComponentDataDefined { get; }

        WaveComponentsData WaveComponentsData { get; }

        /// <summary>
        /// A helper that returns all defined signals in one batch to avoid repetitive code.
        /// </summary>
        IEnumerable<IInitializableSignal> DefinedTimeDomainSignals
        {
            get
            {
                // The sequence is lazy, so the flags and properties are read on each enumeration.
                // It yields, in order, nodal force, drift motion, motion and wave elevation,
                // skipping any whose flag is false or whose value is null. Static nodal force data
                // and wave components are never included.
                if (this.IsNodalForceDataDefined && this.NodalForceData is not null)
                {
                    yield return this.NodalForceData;
                }

                if (this.IsDriftMotionDataDefined && this.DriftMotionData is not null)
                {
                    yield return this.DriftMotionData;
                }

                if (this.IsMotionDataDefined && this.MotionData is not null)
                {
                    yield return this.MotionData;
                }

                if (this.IsWaveElevationDataDefined && this.WaveElevationData is not null)
                {
                    yield return this.WaveElevationData;
                }
            }
        }
    }
}
