using System;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A structure representing the element matrices or similar. 
/// The matrix is a SIF format transformation matrix which can be used to transform coordinates 
/// between the element and the global coordinate system.
/// </summary>
public struct TransformationMatrix
{
    /// <summary>
    /// The array t is stored as given and is not copied. The transpose is computed once, here.
    /// </summary>
    public TransformationMatrix(int id, double[] t, bool columnMajorOrder = true)
    {
        Id = id;
        T = t;
        ColumnMajorOrder = columnMajorOrder;
        // A 3x3 matrix is transposed with a fixed mapping: element (r, c) at index 3r + c moves to
        // 3c + r.
        if (T.Length == 9)
        {
            Transpose = [T[0], T[3], T[6], T[1], T[4], T[7], T[2], T[5], T[8]];
            return;
        }

        // A single value is its own transpose, so the same array is shared.
        if (T.Length == 1)
        {
            Transpose = T;
            return;
        }

        // Takes the side length from the rounded square root. For a 16-value array dimSize is 4.
        int dimSize = Convert.ToInt32(Math.Sqrt(T.Length));
        if (T.Length % dimSize == 0)
        {
            Transpose = new double[T.Length];

            int iIndex = 0;
            for (int j = 0; j < dimSize; j++)
            {
                for (int i = 0; i < dimSize; i++)
                {
                    // Writes column j of T as row j of the transpose.
                    Transpose[iIndex + i] = T[(i * dimSize) + j];
                }

                iIndex += dimSize;
            }
        }
        else
        {
            throw new ApplicationException("TransformationMatrix -- non-square transformation matrix -- don't want to create the transpose.");
        }
    }

    public double[] Transpose { get; }
    public int Id { get; }
    public bool ColumnMajorOrder { get; }
    public double[] T { get; }
}
