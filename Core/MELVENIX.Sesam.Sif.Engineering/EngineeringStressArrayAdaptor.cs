using System;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Engineering
{
    //Convenience class that provide means for writing result to the Sif(ResultWriter)
    public static class EngineeringStressArrayAdaptor
    {
        /// <summary>
        /// Write mandatory stress of FiniteElementResult matrix column by column
        /// </summary>
        public static double[] MandatoryStressesToStressMatrixColByCol(List<IResultPointLayer> mandatoryResultPoints, IFiniteElementResult result, out int numberOfStressComponents)
        {
            // The out count is rebuilt from zero and grows by the component count once per layer,
            // so two layers of six components report 12.
            numberOfStressComponents = 0;
            int ncomp = result.Components.Count;
            // Every layer is assumed to hold as many points as the first one, and an empty list
            // throws here.
            int nmandatoryPoints = mandatoryResultPoints[0].NumberOfResultPoint;
            // The buffer is sized for exactly two layers; a third layer writes past its end and
            // throws.
            double[] mandatoryStresses = new double[nmandatoryPoints * ncomp * 2];
            int layers = 0;
            foreach (IResultPointLayer layer in mandatoryResultPoints)
            {
                int counter = 0;
                numberOfStressComponents += ncomp;
                foreach (Point point in layer.ResultPoints)
                {
                    // Each layer occupies its own block of nmandatoryPoints * ncomp values, and
                    // within that block the point's position in the layer picks the row.
                    int rowOffsetNew = layers * nmandatoryPoints * ncomp + counter;
                    int rowOffsetResult = 0;
                    // Point ids are taken as 1-based positions in result.Results.
                    double[] listA = result.Results[point.Id - 1].ListA;
                    for (int i = 0; i < ncomp; i++)
                    {
                        mandatoryStresses[Index2(rowOffsetNew, rowOffsetResult)] = listA[i];
                        // Advancing by the point count moves to the next column, so one point's
                        // components land one column apart, matching Index(row, col, nRow).
                        rowOffsetResult += nmandatoryPoints;
                    }
                    counter++;
                }
                layers++;
            }
            return mandatoryStresses;
        }

        //Calculate index i into a mandatoryStresses array, where idx is the index into the nodalstresses-array, and idStride is the offset of the column in the mandatoryStresses-array
        public static int Index2(int idx, int idStride)
        {
            // The column offset is already scaled by the row count, so the sum gives the flat
            // position.
            return idx + idStride;
        }

        //Calculate the array of PairList<double>  from column by column matrix  of nodalStresses
        //Example: Stresses: sx=2 , sy=3, txy = 5, snx=7,SNy=11,SNxy=13

        //double[] nodalStresses={2,2,2,3,3,3,5,5,5,7,7,7,11,11,11,13,13,13}
        //numberOfMandatoryPoints=3, numberOfComponentsAtNode=6 show that the
        //nodalStresses-matrix has to 3 columns  so that  numberOfStressComponents=3 is
        //the number of  components at each node. OBBEBEX-ST-C502 allows arbitrary nomber of stress components,                           
        public static List<PairList<double>> NodalStressMatrixColByColToStressResult(int numberOfMandatoryPoints, int numberOfStressComponents,
            double[] nodalStresses, int numberOfComponentsAtNode)
        {
            // The total column count must be a whole multiple of the per-node count, otherwise the
            // matrix cannot be split into layers and an exception is thrown.
            if (numberOfStressComponents % numberOfComponentsAtNode == 0)
            {

                List<PairList<double>> results = new List<PairList<double>>();
                // For example, 12 columns with 6 components per node give 2 layers, and the output
                // lists all points of layer 0 before any point of layer 1.
                int nLayers = numberOfStressComponents / numberOfComponentsAtNode;
                int ncomponent = 0;
                for (int k = 0; k < nLayers; k++)
                {
                    for (int i = 0; i < numberOfMandatoryPoints; i++)
                    {
                        double[] stresses = new double[numberOfComponentsAtNode];
                        int ncolumn = 0;
                        // This reads the column range [ncomponent, ncomponent +
                        // numberOfComponentsAtNode) for the current layer.
                        for (int j = ncomponent; j < ncomponent + numberOfComponentsAtNode; j++)
                        {
                            int idx = Index(i, j, numberOfMandatoryPoints);
                            stresses[ncolumn++] = nodalStresses[idx];
                        }
                        results.Add(new PairList<double>(stresses));
                    }
                    ncomponent += numberOfComponentsAtNode;
                }
                return results;

            }
            else
                throw new ApplicationException("EngineeringStressArrayAdaptor.NodalStressesColByColToStressResult -- Inconsistent number of columns in nodal stress matrix");
        }

        //Calculate index i intoa nodal stress array, where iRow is the ithe row index value,
        //jCol is the jth column index value, and nRow is the total number of rows in a nodal stress matrix
        public static int Index(int iRow, int jCol, int nRow)
        {
            // Column-major layout: with 3 rows, row 1 of column 2 is at 2*3+1 = 7.
            return jCol * nRow + iRow;
        }
    }
}
