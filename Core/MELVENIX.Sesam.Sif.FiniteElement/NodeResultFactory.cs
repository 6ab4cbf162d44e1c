using System;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Factory class for creating an INodeResult to provide data for Sesam result computer
    /// </summary>
    public static class NodeResultFactory
    {
        /// <summary>
        /// Factory to create INodeResult. The <paramref name="nodeResultType"/> determines the result type.
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        /// <param name="nodeResultType">Type of node result</param>
        /// <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public static INodeResult Create(ISifIndex id, bool complex, NodeResultType nodeResultType, NodeComponents[] nodeComponents, double[] nodeResultsReal, double[] nodeResultsImag )
        {
            // Only these four types are mapped; any other value throws, so a new result type needs
            // a case here as well as a subclass.
            switch (nodeResultType)
            {
                case NodeResultType.NModeAcc:
                    return new NodeAcceleration(id, complex, nodeComponents, nodeResultsReal,  nodeResultsImag);
                
                case NodeResultType.NModeDis :
                   return  new NodeDisplacement(id, complex, nodeComponents, nodeResultsReal, nodeResultsImag);
                
                case NodeResultType.NModeVel :
                    return new NodeVelocity(id, complex, nodeComponents, nodeResultsReal, nodeResultsImag);

                case NodeResultType.NModeLoa :
                    return new NodeModalLoadFactor(id, complex, nodeComponents, nodeResultsReal, nodeResultsImag);
                
                default:
                    throw new ApplicationException("NodeResultFactory - Unknown node result type = " + nodeResultType.ToString());
            }
        }

        /// <summary>
        /// Displacement of a node with the six degrees of freedom UX, UY, UZ, RX, RY, RZ; complex when
        /// an imaginary part is given.
        /// </summary>
        public static INodeDisplacement CreateDisplacement(ISifIndex id, double[] nodeResultsReal, double[] nodeResultsImag = null)
        {
            return new NodeDisplacement(id, nodeResultsImag != null,
                [NodeComponents.DisplacementX, NodeComponents.DisplacementY, NodeComponents.DisplacementZ,
                 NodeComponents.RotationX, NodeComponents.RotationY, NodeComponents.RotationZ],
                nodeResultsReal, nodeResultsImag);
        }

    }
    /// <summary>
    /// Class for basic implementation  of INodeResult 
    /// </summary>
    public class NodeResult : INodeResult
    {
        /// <summary>
        /// Constructor for class for basic implementation of INodeResult 
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        /// <param name="nodeResultType">Type of node result</param>
        /// <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public NodeResult(ISifIndex id, bool complex, NodeResultType nodeResultType, NodeComponents[] nodeComponents,
            double[] nodeResultsReal, double[] nodeResultsImag)
        {
            // The arrays are stored by reference with no length check; NodeResultsImag is kept
            // even when complex is false.
            Id = id;
            Complex = complex;
            NodeResultType = nodeResultType;
            NodeResultComponents = nodeComponents;
            NodeResultsReal  = nodeResultsReal;
            NodeResultsImag  = nodeResultsImag;
        }

        /// <summary>
        /// Node id
        /// </summary>
        public ISifIndex Id { get; }

        /// <summary>
        /// True if complex
        /// </summary>
        public bool Complex { get; }

        /// <summary>
        /// Type of node result
        /// </summary>
        public NodeResultType NodeResultType { get; }

        /// <summary>
        /// Nodal components, UX, UY ....
        /// </summary>
        public NodeComponents[] NodeResultComponents { get; }

        /// <summary>
        /// Real part of data corresponding to the <see cref="NodeResultComponents"></see>
        /// </summary>
        public double[] NodeResultsReal { get; }

        /// <summary>
        /// Imaginary part of data corresponding to the <see cref="NodeResultComponents"></see> 
        /// </summary>
        public double[] NodeResultsImag { get; }
    }
    /// <summary>
    /// Concrete Implementation of INodeResult for node accelerations 
    /// </summary>
    public class NodeAcceleration : NodeResult, INodeAcceleration
    {
        /// <summary>
        /// Constructor for class for basic implementation of INodeAcceleration 
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        /// <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public NodeAcceleration(ISifIndex id, bool complex, NodeComponents[] nodeComponents,
            double[] nodeResultsReal, double[] nodeResultsImag) : base(id,complex, NodeResultType.NModeAcc, nodeComponents,
            nodeResultsReal, nodeResultsImag)
        {
        }
    }


    /// <summary>
    /// Concrete Implementation of INodeResult for node displacements 
    /// </summary>
    public class NodeDisplacement : NodeResult, INodeDisplacement
    {
        /// <summary>
        /// Constructor for class for basic implementation of INodeDisplacement 
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        ///  <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public NodeDisplacement(ISifIndex id, bool complex, NodeComponents[] nodeComponents,
            double[] nodeResultsReal, double[] nodeResultsImag) : base(id, complex, NodeResultType.NModeDis, nodeComponents,
            nodeResultsReal, nodeResultsImag)
        {
        }
    }

    /// <summary>
    /// Concrete Implementation of INodeResult for node velocity
    /// </summary>
    public class NodeVelocity : NodeResult, INodeVelocity
    {
        /// <summary>
        /// Constructor for class for basic implementation of INodeVelocity 
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        ///  <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public NodeVelocity(ISifIndex id, bool complex, NodeComponents[] nodeComponents,
            double[] nodeResultsReal, double[] nodeResultsImag) : base(id, complex, NodeResultType.NModeVel, nodeComponents,
            nodeResultsReal, nodeResultsImag)
        {
        }
    }
    /// <summary>
    /// Concrete Implementation of INodeResult for modal load factors
    /// </summary>
    public class NodeModalLoadFactor : NodeResult, IModalLoadFactor
    {
        /// <summary>
        /// Constructor for class for basic implementation of IModalLoadFactor 
        /// </summary>
        /// <param name="id">Node id</param>
        /// <param name="complex">if true results are in complex form </param>
        ///  <param name="nodeComponents">Nodal components, UX, UY ....</param>
        /// <param name="nodeResultsReal">Real part of data corresponding to the <paramref name="nodeComponents"/> </param>
        /// <param name="nodeResultsImag">Imaginary part of data corresponding to the <paramref name="nodeComponents"/> </param>
        public NodeModalLoadFactor(ISifIndex id, bool complex, NodeComponents[] nodeComponents,
            double[] nodeResultsReal, double[] nodeResultsImag) : base(id, complex, NodeResultType.NModeLoa, nodeComponents,
            nodeResultsReal, nodeResultsImag)
        {
        }
    }


}
