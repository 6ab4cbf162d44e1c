using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement
{
    public class SparseSymmetricMatrix
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SparseSymmetricMatrix)!);

        public double[,]? FullMatrix;
        
        public List<MatrixPart> ListOfParts = new List<MatrixPart>();

        public SparseSymmetricMatrix()
        {
        }

        /// <summary>
        /// Preallocates an i by j array but adds no parts, so GetFullMatrixDimension still returns
        /// 0.
        /// </summary>
        public SparseSymmetricMatrix(int i, int j)
        {
            FullMatrix = new double[i,j];
        }

        /// <summary>
        /// Sums the column sizes of one part per block row; with no parts the result is 0.
        /// </summary>
        public int GetFullMatrixDimension()
        {
            return GetPartsOnDiagonal().Sum(x => x.DimensionJ);
        }

        /// <summary>
        /// Out-of-range indices or an unfilled matrix are logged and read as 0.0.
        /// </summary>
        public double GetElement(int i, int j)
        {
            try
            {
                if (i <= j)
                {
                    return FullMatrix![i, j];
                }

                return FullMatrix![j, i];
            }
            catch (Exception e)
            {
                log?.Error($"Exception in:{nameof(GetElement)} {i}, {j} => {CallStack.Remove(e)}");
                return 0.0;
            }
        }


        public SparseSymmetricMatrix FillFullMatrix()
        {
            try
            {
                var parts = GetPartsOnDiagonal();
                // Sized Count + 1 because block indices start at 1; slot 0 stays 0 so offset sums
                // start from nothing.
                var rowBlockSizes = new int[parts.Count + 1];
                var columnBlockSizes = new int[parts.Count + 1];
                rowBlockSizes[0] = 0;
                columnBlockSizes[0] = 0;
                foreach (var matrixPart in parts)
                {
                    rowBlockSizes[matrixPart.I] = matrixPart.DimensionI;
                    columnBlockSizes[matrixPart.J] = matrixPart.DimensionJ;
                }

                var fullMatrixDimension = GetFullMatrixDimension();
                FullMatrix = new double[fullMatrixDimension, fullMatrixDimension];
                foreach (var part in ListOfParts)
                {
                    var rowOffset = 0;
                    // The offset is the sum of earlier block sizes: with row blocks of 6 and 3, a
                    // part at I = 2 starts at row 6.
                    for (var i = 0; i < part.I; i++)
                    {
                        rowOffset += rowBlockSizes[i];
                    }

                    var colOffset = 0;
                    for (var i = 0; i < part.J; i++)
                    {
                        colOffset += columnBlockSizes[i];
                    }

                    for (var i = 0; i < part.DimensionI; i++)
                    {
                        for (var j = 0; j < part.DimensionJ; j++)
                        {
                            // Entries are row-major, so entry (1,2) of a part with DimensionJ 3 is
                            // Entries[5].
                            FullMatrix![rowOffset + i, colOffset + j] = part.Entries[i * part.DimensionJ + j];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and the partly filled matrix is still returned.
                log?.Error("Exception in:FillFullMatrix => " + CallStack.Remove(e));
            }

            return this;
        }

        /// <summary>
        /// Orders by J and keeps the first part seen for each I, which is the part with the
        /// smallest J in each block row.
        /// </summary>
        private List<MatrixPart> GetPartsOnDiagonal()
        {
            var r = new List<MatrixPart>();
            foreach (var part in ListOfParts.OrderBy(x => x.J))
            {
                if (!r.Any(x => x.I == part.I))
                {
                    r.Add(part);
                }
            }

            return r;
        }

        public class MatrixPart
        {
            public int I;
            public int J;
            public int DimensionI;
            public int DimensionJ;
            public List<double> Entries = new List<double>();
        }
    }
}
