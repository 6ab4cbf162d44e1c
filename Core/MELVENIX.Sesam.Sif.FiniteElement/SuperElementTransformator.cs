/*
 * Holds a 3x3 matrix T, with an optional second matrix Tt, and expands T into a block-diagonal
 * transformation over six degrees of freedom per node.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SuperElementTransformator
    {
        public SuperElementTransformator(double[] t)
        {
            T = t;
        }

        public SuperElementTransformator(double[] t, double[] tt)
        {
            T = t;
            Tt = tt;
        }

        public double[] T { get; private set; }
        public double[] Tt { get; private set; }

        /// <summary>
        /// Returns a 6N by 6N column-major matrix with T repeated on its 2N diagonal 3x3 blocks and
        /// zeros elsewhere. For example, N=1 gives 36 values, with T at rows and columns 0–2 and
        /// 3–5.
        /// </summary>
        public double[] GetTransformation(int N)
        {
            int nsq = N * 6;

            double[] Tr = new double[nsq * nsq];

            for (int i = 0; i < 2 * N; i++)
            {
                int i1 = i * 3; 

                int j1 = i * 3; 

                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        Tr[idx(i1 + k, j1 + j, nsq)] = T[idx(k, j, 3)];
                    }
                }
            }

            return Tr;
        }

        /// <summary>
        /// Column-major index of row i, column j in a matrix with N rows.
        /// </summary>
        private static int idx(int i, int j, int N)
        {
            return i + j * N;
        }
    }
}
