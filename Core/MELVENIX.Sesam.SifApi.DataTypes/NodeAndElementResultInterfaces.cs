using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>Results of one node: components with real and, for complex results, imaginary parts.</summary>
    public interface INodeResult
    {
        ISifIndex Id { get; }
        bool Complex { get; }
        NodeResultType NodeResultType { get; }
        NodeComponents[] NodeResultComponents { get; }
        double[] NodeResultsReal { get; }
        double[] NodeResultsImag { get; }
    }

    public interface INodeDisplacement : INodeResult
    {
    }

    public interface INodeVelocity : INodeResult
    {
    }

    public interface INodeAcceleration : INodeResult
    {
    }

    public interface IModalLoadFactor : INodeResult
    {
    }

    /// <summary>Stresses of an element at its result points, component by component.</summary>
    public interface IBasicElementStressResult
    {
        RdstressCompRef[] StressComponents { get; }
        double[] Stress { get; }
    }

    /// <summary>Forces of an element at its result points, component by component.</summary>
    public interface IBasicElementForceResult
    {
        RdforcesCompRef[] ForceComponents { get; }
        double[] Force { get; }
    }

    /// <summary>What an element routine gives back: stresses and, when ForcesAreComputed, forces.</summary>
    public interface IBasicElementResult : IBasicElementStressResult, IBasicElementForceResult
    {
        int NumberOfResultPoints { get; }
        List<Point> ResultPoints { get; }
        bool ForcesAreComputed { get; }
    }
}
