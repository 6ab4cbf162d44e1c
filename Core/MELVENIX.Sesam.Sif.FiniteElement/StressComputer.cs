using System.IO;
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.FiniteElement.Base;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.Sif.FiniteElement.Helper;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Class for Stress Computer
    /// </summary>
    public class StressComputer<T,U,V> where T: ShapeFunctions, new() where U: ElementStressPoints, new() where V: SesamConnector, new()  
    {
        /// <summary>
        /// Indicates if we are dealing with a flat shell
        /// </summary>
        private bool FlatShell { get; set; }
        /// <summary>
        /// Collection of ellib element data
        /// </summary>
        private ElementData elementData { get; set; }

        private CurvedShellTransformation<T> curvedShellTransformation { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">All input data to compute element stresses</param>
        /// <param name="sw">output file</param>
        /// <param name="flatShell">Indicates if we are dealing with a flat shell</param>
        public StressComputer(ElementData data, StreamWriter sw, bool flatShell = true)
        {
            elementData = data;
            // Flat shells get a single displacement matrix and a single in-plane stress matrix
            // shared by all points; curved shells use a per-geometry transformation instead.
            if (flatShell)
            {
                Transformation transformation = new Transformation(data.NodeGcoord);
                data.LocalNodeGcoord = transformation.LocalCoordinates;

                var thList = new List<double[]>(1);
                thList.Add(transformation.T);
                data.DisplacementTransformationMatrices = thList; 

                // This constructor throws NotImplementedException, so the flat-shell path
                // currently fails at this point.
                StressTransformator stressTransformator = new StressTransformator(transformation.T);
                var thListPstr = new List<double[]>(1);
                thListPstr.Add(stressTransformator.PSTR);
                data.InPlaneStressTransformationMatrices = thListPstr;
            }
            else
            {
                curvedShellTransformation = new CurvedShellTransformation<T>(elementData.NodeGcoord, elementData.ThicknessData, sw);
            }
            FlatShell = flatShell;
        }

        /// <summary>
        /// Compute stress
        /// </summary>
        /// <param name="stressComputerData">Collection of all other input data needed</param>
        /// <returns></returns>
        public double[] ComputeStresses(StressComputerData stressComputerData)
        {
            if (!FlatShell)
            {
                // The stress-point list returned here is discarded; the call only matters for any
                // side effects.
                StressPointDefinition();
            }


            // A new connector is created on each call through the parameterless constructor that
            // the V constraint requires.
            SesamConnector sesamConnector = new V();
            return sesamConnector.CallSesamStressComputer(elementData, stressComputerData);
        }

        /// <summary>
        /// Compute Stress and print stress to file
        /// </summary>
        /// <param name="stressComputerData">Collection of all other input data needed</param>
        /// <param name="sw">StreamWriter</param>
        /// <returns></returns>
        public double[] ComputeStresses(StressComputerData stressComputerData, StreamWriter sw)
        {
            if (!FlatShell)
            {
                StressPointDefinition();
            }


            SesamConnector sesamConnector = new V();
            return sesamConnector.CallSesamStressComputer(elementData, stressComputerData, sw);
        }

        /// <summary>
        /// Define Stress Points
        /// </summary>
        private List<ElementStressPointsData> StressPointDefinition()
        {
            var stressPointsDataList = new List<ElementStressPointsData>(2);      //  0 in plane + out of plane//variable lenght

            // When Intno > 0 the list is returned empty; only the default in-plane and
            // through-thickness points are produced otherwise.
            if (elementData.gelref1.Intno > 0) //Can be a list of material matrices with closed formulas 
            {
                var strPointTyp = elementData.StressPoints.Strptyp;
            }
            else
            {
                 var  stressPoints = new U();
                 stressPointsDataList.Add(stressPoints.GetDefaultInPlaneStressPoints());
                 stressPointsDataList.Add(stressPoints.GetDefaultThroughThicknessStressPoints());
                return stressPointsDataList; //list with the type of component !!
            }
            return stressPointsDataList; 
        }
        /// <summary>
        /// Compute the Jacobi matrix and store it in the ElementData
        /// </summary>
        private void ComputeJacobi()
        {
        }

    }
}
