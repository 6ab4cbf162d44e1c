/*
 * Gathers the inputs for one finite element, namely its element records, global node coordinates,
 * thickness, material and stress points. On first request it derives from them coordinate arrays,
 * a per-node thickness array and an elasticity matrix. Each derived value sits behind a private
 * "not computed" flag: the getter builds it once, clears the flag and returns the cached result
 * from then on. Both constructors set the flags the same way, so a copy never carries over derived
 * results, thickness data or material data from its source. Transformation matrices and local
 * coordinates are supplied from outside rather than computed here.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Data
{
    using MELVENIX.Sesam.Sif.FiniteElement.Base;
    using MELVENIX.Sesam.SifApi.DataTypes;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class ElementData
    {
        private List<Gelth> thicknessData;
        private double[] thicknessArray;
        #region Constructors
        public ElementData(Gelmnt1 gelmnt1_, Gelref1 gelref1_, List<Gcoord> nodeGcoord)
        {
            // The element records are rebuilt through their own constructors and the node list is
            // a new list, so adding or removing nodes on the caller's list does not affect this
            // element.
            gelmnt1 = new Gelmnt1(gelmnt1_);
            gelref1 = new Gelref1(gelref1_);
            NodeGcoord = new List<Gcoord>(nodeGcoord);
            isElasticityMatrixNotComputed = true;
            isXYZArraysOfGlobalCoordinatesNotComputed = true;
            isThicknessDataSet = false;
            isThicknessArrayNotComputed = true;
        }
        /// <summary>
        /// Only the element records and nodes are taken over. ThicknessData, MaterialData,
        /// StressPoints, MaterialAxis, local coordinates and transformation matrices start unset
        /// and must be assigned again.
        /// </summary>
        public ElementData(ElementData elementData)
        {
            gelmnt1 = new Gelmnt1(elementData.gelmnt1);
            gelref1 = new Gelref1(elementData.gelref1);
            NodeGcoord = new List<Gcoord>(elementData.NodeGcoord);
            isElasticityMatrixNotComputed = true;
            isXYZArraysOfGlobalCoordinatesNotComputed = true;
            isThicknessDataSet = false;
            isThicknessArrayNotComputed = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// INPUT DATA
        /// </summary>
        public Gelmnt1 gelmnt1 { get; private set; }
        /// <summary>
        /// INPUT DATA
        /// </summary>
        public Gelref1 gelref1 { get; private set; }
        /// <summary>
        /// INPUT DATA: List of global node coordinates.
        /// </summary>
        public List<Gcoord> NodeGcoord { get; private set; }
        /// <summary>
        /// OUTPUT DATA: List of arrays of global three x-, y- and z-nodal coordinates reading
        /// Cartesian arrays of coordinates.
        /// </summary>
        public List<double[]> NodeCoordinates
        {
            get
            {
                // Built once from NodeGcoord, so changes to that list after the first read are not
                // reflected. For example, three nodes give three arrays of length 3, with index i
                // of each holding node i's x, y and z.
                if (isXYZArraysOfGlobalCoordinatesNotComputed == true)
                {
                    var xNodeCoordinates = new double[NodeGcoord.Count];
                    var yNodeCoordinates = new double[NodeGcoord.Count];
                    var zNodeCoordinates = new double[NodeGcoord.Count];
                    var i = 0;
                    foreach (var node in NodeGcoord)
                    {
                        xNodeCoordinates[i] = node.Xcoord;
                        yNodeCoordinates[i] = node.Ycoord;
                        zNodeCoordinates[i++] = node.Zcoord;
                    }
                    // The order is fixed: index 0 holds x, index 1 holds y and index 2 holds z.
                    XYZArraysOfGlobalCoordinates = new List<double[]> { xNodeCoordinates, yNodeCoordinates, zNodeCoordinates };
                    isXYZArraysOfGlobalCoordinatesNotComputed = false;
                }
                return XYZArraysOfGlobalCoordinates;
            }
        }
        /// <summary>
        /// INPUT DATA: List of element thicknesses containing ether one value or 
        /// the same number of values as the number of element nodes.
        /// </summary>
        public List<Gelth> ThicknessData
        {
            get { return thicknessData; }
            set
            {
                // Assigning marks the data as present but does not clear a cached ThicknessArray,
                // so a reassignment after the first read of ThicknessArray is not seen there.
                this.thicknessData = value;
                isThicknessDataSet = true;
            }
        }
        /// <summary>
        /// OUTPUT DATA: Array of element thicknesses containing the same number of values as the 
        /// number of element nodes.
        /// </summary>
        public double[] ThicknessArray
        {
            get
            {
                if (isThicknessArrayNotComputed == true)
                {
                    if (isThicknessDataSet == true)
                    {
                        // One value is spread over every node: a single Gelth with Th 0.02 on a
                        // four-node element gives [0.02, 0.02, 0.02, 0.02].
                        if (thicknessData.Count == 1)
                        {
                            thicknessArray = new double[NodeGcoord.Count];
                            var thickness = thicknessData[0].Th;
                            for (int i = 0; i < thicknessArray.Length; i++)
                            {
                                thicknessArray[i] = thickness;
                            }
                        }
                        else if (thicknessData.Count > 1 && thicknessData.Count == NodeGcoord.Count)
                        {
                            // With more than one value, the count must equal the node count and
                            // the values are taken in list order, one per node. Any other count
                            // throws below, including zero values or two values on a four-node
                            // element.
                            thicknessArray = new double[NodeGcoord.Count];
                            var i = 0;
                            foreach (var gelth in thicknessData)
                            {
                                thicknessArray[i++] = gelth.Th;
                            }
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("ElementData.ThicknessArray -- Illegal ThicknessData set count : " + thicknessData.Count.ToString(CultureInfo.InvariantCulture));
                        }
                        // The flag is cleared only on success, so after an exception the next read
                        // tries again.
                        isThicknessArrayNotComputed = false;
                    }
                    else
                    {
                        // Reading before ThicknessData is assigned throws rather than returning
                        // null.
                        throw new InvalidOperationException("ElementData.ThicknessArray -- ThicknessData is not set and ThicknessArray cannot be computed");
                    }
                }
                return thicknessArray;
            }
        }

        public List<Gcoord> LocalNodeGcoord
        {
            get { return localNodeGcoord; }
            // Setting stores the list and at once rebuilds LocalXY from each node's x and y,
            // dropping z. Later edits to the stored list do not update LocalXY until the property
            // is set again.
            set
            {
                localNodeGcoord = value;
                var xCoordinates = new double[localNodeGcoord.Count];
                var yCoordinates = new double[localNodeGcoord.Count];
                int i = 0;
                foreach (var gcoord in localNodeGcoord)
                {
                    xCoordinates[i] = gcoord.Xcoord;
                    yCoordinates[i++] = gcoord.Ycoord;
                }
                this.LocalXY = new List<double[]> { xCoordinates, yCoordinates };
            }
        }
        /// <summary>
        /// List of arrays of local two x- and y-nodal coordinates
        /// </summary>
        public List<double[]> LocalXY { get; private set; }
        /// <summary>
        /// INPUT DATA
        /// </summary>
        public Gelstrp StressPoints { get; set; }
        /// <summary>
        /// INPUT DATA
        /// </summary>
        public Bntrcos MaterialAxis { get; set; }

        public List<SifMaterial> MaterialData { get; set; }
        /// <summary>
        /// For 1d element this matrix is structured to fit local x-, y- and z-etc displacements.
        /// </summary>
        public double[] ElasticityMatrix
        {
            get
            {
                // If ComputeElasticityMatrix throws, the flag stays set and the next read computes
                // again.
                if (isElasticityMatrixNotComputed == true)
                {
                    ComputeElasticityMatrix();
                    isElasticityMatrixNotComputed = false;
                }
                return elasticityMatrix;
            }
        }

        private void ComputeElasticityMatrix()
        {
            // Only the first material entry's name selects the branch. It is trimmed and
            // upper-cased first, so " misosel " matches MISOSEL. An empty or null MaterialData
            // list throws here.
            var materialName = MaterialData[0].Name.Trim().ToUpperInvariant();
            if (materialName == "MISOSEL ".Trim())
            {
                // The entry is converted with as, so an entry named MISOSEL that is not a Misosel
                // object reaches ElasticityMatrix as null.
                var elmat = new ElasticityMatrix(MaterialData[0] as Misosel);
                this.elasticityMatrix = elmat.IsotropicPlaneStress();
            }
            else if (materialName == "MORSMEL ".Trim())
            {
                double youngsModulus = 0.0;
                var morsmel = MaterialData[0] as Morsmel;
                // One entry uses the Morsmel alone, two entries add the second converted to
                // Mtrmel, and any other count throws. The Young's modulus returned through the out
                // parameter is not kept.
                if (MaterialData.Count == 1)
                {
                    var elmat = new ElasticityMatrix(morsmel);
                    this.elasticityMatrix = elmat.AnIsotropicPlaneStress(out youngsModulus, this.NodeGcoord);
                }
                else if (MaterialData.Count == 2)
                {
                    var material2 = MaterialData[1] as Mtrmel;
                    var mel = new ElasticityMatrix(morsmel, material2);
                    this.elasticityMatrix = mel.AnIsotropicPlaneStress(out youngsModulus, this.NodeGcoord);
                }
                else
                {
                    throw new InvalidOperationException("ElementData::ComputeElasticityMatrix -- MORSMEL MaterialData list is wrong.");
                }
            }
            else
            {
                throw new InvalidOperationException("ElementData::ComputeElasticityMatrix -- Only MISOSEL and MORSMEL MaterialData are legal.");
            }
        }

        
        /// <summary>
        /// OUTPUT DATA
        /// </summary>
        public List<double[]> DisplacementTransformationMatrices { get; set; }
        /// <summary>
        /// OUTPUT DATA
        /// </summary>
        public List<double[]> InPlaneStressTransformationMatrices { get; set; }
        /// <summary>
        /// OUTPUT DATA
        /// </summary>
        public List<double[]> OutOfPlaneStressTransformationMatrices { get; set; }
        /// <summary>
        /// Backing state for the cached values above. Each "not computed" flag starts true and
        /// isThicknessDataSet starts false in both constructors.
        /// </summary>
        private bool isElasticityMatrixNotComputed { get; set; }
        private double[] elasticityMatrix { get; set; }
        
        private List<Gcoord> localNodeGcoord { get; set; }

        private bool isXYZArraysOfGlobalCoordinatesNotComputed { get; set; }
        private List<double[]> XYZArraysOfGlobalCoordinates { get; set; }

        private bool isThicknessDataSet { get; set; }
        private bool isThicknessArrayNotComputed { get; set; }
        #endregion
    }
}
