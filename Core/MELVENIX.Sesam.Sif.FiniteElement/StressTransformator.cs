using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Class to transform stress into correct reference system
    /// </summary>
    public class StressTransformator
    {
        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public StressTransformator()
        {
        }
        /// <summary>
        /// This handles the general case where no transformation matrix is known
        /// i.e. StrptypSxx (xx={CD,NSC,GL,HXS}) and Strpglo have been given as input
        /// Note thet the transformation matrix is computed in the local system
        /// </summary>

        public StressTransformator(List<double[]> coordinates)
        {
            throw new NotImplementedException(
                "StressTransformator.StressTransformator -- Stra79 routine to be replicated in C#");
        }

        /// <summary>
        /// Transformation matrix is known, but not QSTR - QSTR has to be tested here
        /// </summary>
        /// <param name="T_in"></param>
        public StressTransformator(double[] T_in)
        {
            throw new NotImplementedException(
                "StressTransformator.StressTransformator -- Stra79 routine to be replicated in C#");
        }

        /// <summary>
        /// Called from Element routines - shouldn't be needed for internal use in Sc
        /// </summary>
        /// <param name="T_in"></param>
        /// <param name="QSIN"></param>
        /// <param name="IOP"></param>
        public StressTransformator(double[] T_in, double[] QSIN, int IOP = 0)
        {
            throw new NotImplementedException(
                "StressTransformator.StressTransformator -- Stra79 routine to be replicated in C#");
        }
        /// <summary>
        /// New constructor allowing full calculations
        /// </summary>
        /// <param name="T_in"></param> // Transformation matrix
        /// <param name="qs"></param> // Stress line vector 
        /// <param name="gamma"></param> // Angle of rotation around normal axis (axis 3)
        /// <param name="AxisOption"></param> // 0 = axis option 1 (default), otherwise option 2
        public StressTransformator(double[] T_in,double[] qs,double gamma, int AxisOption=0)
        {
            Initialise(T_in);
            
            // AxisOption 0 maps to IOPQIN 1, meaning qs is used as given; any other value maps to
            // 0, meaning start from [1,0,0].
            var iopQin = AxisOption == 0?1:0;
            // R, the transpose, is passed as T and is rotated in place, so R holds the aligned
            // axes afterwards.
            Stra79All(R, PSTR, QSTR, iopQin, qs, out var gamma2,  out var lrx2, out var ierr);
            Gamma   = gamma2;
            LRX     = lrx2;
        }
        /*********************** THIS IS WHERE YOU GET HOLD OF YOUR RESULTS ******************************************/
        /// <summary>
        /// Method to get the stress transformation matrix for each stress point
        /// </summary>
        public double[] GetStressTransformation()
        {
            // Gamma and LRX come from the full constructor; with the other constructors LRX is 0,
            // so the first row is zero.
            var sinGamma = Math.Sin(Gamma);
            var cosGamma = Math.Cos(Gamma);
            // This is P1 
            var pStrTransPar = new double[] { LRX*cosGamma, -LRX*sinGamma, sinGamma, cosGamma };
            return pStrTransPar;
       }
        /// <summary>
        /// Method to get the stress transformation matrix for each stress point
        /// </summary>
        public double[] GetStressTransformation(double gamma)
        {
            var sinGamma = Math.Sin(gamma);
            var cosGamma = Math.Cos(gamma);
            // This is P1 
            var pStrTransPar = new double[] { LRX * cosGamma, -LRX * sinGamma, sinGamma, cosGamma };
            return pStrTransPar;
        }
        /// <summary>
        /// Order of TTK - GAMMAK should be the same as the order of the STRPTYPxx definitions!
        /// </summary>
        /// <returns></returns>
        public double[] ComputeNSCReferenceAxis(List<double[]> StressPointTransformationMatrices)
        {
            var qs1 = new double[] { 1, 0, 0 };
            var qsmj = new double[] { 0, 1, 0 };
            var numQs1 = 0;
            var numQsmj = 0;
            foreach (var TT in StressPointTransformationMatrices)
            {
                if (TestNSCAxisVector(TT, qs1)) { numQs1 += 1; }
                if (TestNSCAxisVector(TT, qsmj)) { numQsmj += 1; }
            }
            // Each axis is accepted only if it has a non-negligible in-plane projection for every
            // point. [1,0,0] wins when both qualify, and an empty list returns [1,0,0].
            if (numQs1   == StressPointTransformationMatrices.Count) return qs1;
            if (numQsmj  == StressPointTransformationMatrices.Count) return qsmj;

            // ReSharper disable once NotResolvedInText
            throw new InvalidProgramException(
                "StressTransformator.ComputeNSCReferenceAxis -- Tangent plane orthogonal to [1,0,0] and [0,1,0] -- Cannot happen -- indicates a corrupt tangent plane transformation");
        }
        /*********************** THIS IS WHERE YOU GET HOLD OF YOUR RESULTS  ******************************************/
        /// <summary>
        /// test method to fix stra79 in isolation
        /// </summary>
        /// <param name="T"></param> // Input transformation matrix
        /// <param name="Pstr"></param> // Element stress transformation matrix
        /// <param name="Qstr"></param> // Element material stress transformation matrix
        /// <param name="IOPQIN"></param>// 0 (or 10 or undefined)=Compute QS - 1 (or 11)=QsIn is known 0-10 ADDED, 10-20 ONLY FOR TESTING
        /// <param name="QsIn"></param> // known Qs in this tangent space
        /// <param name="IERR"></param> // 0, 1 or 2 for normal operation, -1 to -3 for error
        public void Stra79(double[] T, double[] Pstr, double[] Qstr,int IOPQIN, double[] QsIn, out int IERR)
        {
            Stra79All(T, Pstr, Qstr, IOPQIN, QsIn,out _,out _, out IERR);
        }

        /// <summary>
        ///  implementation of Stra79 in F90 - returns the same as preious in C - and gamma
        /// </summary>
        /// <param name="T"></param> // Input transformation matrix
        /// <param name="Pstr"></param> // Element stress transformation matrix
        /// <param name="Qstr"></param> // Element material stress transformation matrix
        /// <param name="IOPQIN"></param>// 0-10=Qs=[1,0,0] OR (0,1,0) for STRPTYPGxx - otherwise find Qs - 10-20=Qs=[0,1,0] (Qs=[1,0,0] not selectable with 10 included), Axis select option 2)
        /// <param name="QsIn"></param> // Input [qx,qy,qz] vector to remove from plane
        /// <returns></returns>
        public void Stra79All(double[] T, double[] Pstr, double[] Qstr, int IOPQIN, double[] QsIn,
            out double GAMMA, out double lrx, out int IERR)
        {
            // The tolerances are 0.1 for projection and material checks and 0.05 for the
            // normal-direction check.
            var TolTST   = Math.Pow(10, -1);                // Tolerance level for testing tangent space to Qs
            var TolAngle = Math.Pow(10, -1)/2;        // Tolerance level for testing tangent plane selection
            var TolMat   = TolTST;                    // Tolerance in material matrix selection

            GAMMA   = 0;
            IERR    = 0;
            lrx     = 1;
            // IOPQIN values from 10 to 19 use the same IOP with early-return behaviour: once the
            // first fallback is needed the method returns without computing gamma.
            var IOP   = IOPQIN < 10 ? IOPQIN : IOPQIN - 10;// If iopqin=10<x<20, IOP= 0<x<10
            var QS = new double[3];
            if(IOP<=0)
            {
                QS[ Idx1(1)] = 1;QS[ Idx1(2)] = 0;QS[ Idx1(3)] = 0;
            }
            else
            {QS[ Idx1(1)] = QsIn[ Idx1(1)];QS[ Idx1(2)] = QsIn[ Idx1(2)];QS[ Idx1(3)] = QsIn[ Idx1(3)];}
            // REPEAT  to find QS = 1 if IP is known
            double[] Qsprime;
            double qsx;
            double qsy;
            while(true) //!REPEAT
            {
            // T is read transposed, giving QS in tangent-plane axes; only its in-plane x and y
            // parts decide the axis.
            Qsprime =  MatVecOps.MatrixVectorMultiplyTransA(3, T, QS, 0);//! QS-PRIME is the Qs-vector 
        //                                                                        ! transformed to the tangent plane
             qsx    = Math.Abs(Qsprime[Idx1(1)]);
             qsy    = Math.Abs(Qsprime[Idx1(2)]);
            // The loop ends as soon as the projection is large enough. Otherwise QS is switched to
            // [0,1,0], or back to [1,0,0], and a second failure sets IERR to -1.
            if (qsx >= TolTST || qsy >= TolTST) {break;}//!, but not orthogonal to QS = 1
            if((IOP<=0)||(Math.Abs(QS[Idx1(1)]) > 1 - TolTST))  {
                if (IERR!=0 ) {
                    IERR=-1 ; return; //RETURN            //both tests have failed -- Abort
                }
                else  {
                    IERR=1;            //first test has failed
                    if(IOPQIN >=10) return;// GOTO 999
                    QS[Idx1(1)] = 0;QS[Idx1(2)] = 1;QS[Idx1(3)] = 0;
                    if (IOP < 0) { //!STRPTYPGxx ONLY
                        // For IOP < 0 the third-column x of T must not be near zero; its sign sets
                        // mirroring.
                        if(Math.Abs(T[Idx11(1,3,3)]) < TolMat)  {IERR = -2;return; }//RETURN //!toleranse brukt for a teste matriseskrivefeil i 4. antall siffer
                        if(T[Idx11(1,3,3)] < -TolMat ) {lrx = -1;}
                    }
                }
            }
            else                                                //!Qs is known -> STRPTYPG - use this (conditional test done earlier)
            {
                IERR = 2;
                if(IOPQIN > 10) return; //GOTO 999
                QS[Idx1(1)] = 1;QS[Idx1(2)] = 0;QS[Idx1(3)] = 0;        //!new try of Qs
            }
            }
            // The normal-direction check runs only when the first axis succeeded. A near-zero
            // normal with a near-zero y component leaves the direction undetermined.
            if(( IOP < 0 )&&(IERR == 0)) //  !Axis option 1 is only for STRPTYPG, 2nd try of normal
            {
                if(T[Idx11(3,3,3)] < -TolAngle )  {lrx = -1;}
                if(T[Idx11(3,3,3)] < TolAngle)  {
                           if(T[Idx11(2,3,3)] >  TolAngle )  {lrx = -1;}
                    if(Math.Abs(T[Idx11(2,3,3)]) < TolAngle)     {IERR = -3;return;} //RETURN   //toleranse for d ha min verdi for C(4,4)
                }
            }

          //------------- Do the rest of the calculations -------------------
          GAMMA =  -Math.Atan2(Qsprime[Idx1(2)],Qsprime[Idx1(1)]);
          var cosGamma = Math.Cos(GAMMA);
          var sinGamma = Math.Sin(GAMMA);
          // The new column 1 is saved in temporaries because column 2 is computed from the old
          // column 1.
          var pbar =  T[Idx11(1,1,3)] * cosGamma - T[Idx11(1,2,3)] * sinGamma;//update column 1
          var tbar =  T[Idx11(2,1,3)] * cosGamma - T[Idx11(2,2,3)] * sinGamma;
          var wbar =  T[Idx11(3,1,3)] * cosGamma - T[Idx11(3,2,3)] * sinGamma;

          //update column 2
          T[Idx11(1,2,3)] = T[Idx11(1,1,3)] * lrx * sinGamma + T[Idx11(1,2,3)] * lrx * cosGamma;
          T[Idx11(2,2,3)] = T[Idx11(2,1,3)] * lrx * sinGamma + T[Idx11(2,2,3)] * lrx * cosGamma;
          T[Idx11(3,2,3)] = T[Idx11(3,1,3)] * lrx * sinGamma + T[Idx11(3,2,3)] * lrx * cosGamma;

          T[Idx11(1,1,3)] = pbar;
          T[Idx11(2,1,3)] = tbar;
          T[Idx11(3,1,3)] = wbar;
          T[Idx11(1,3,3)] = lrx * T[Idx11(1,3,3)];                                  //update column 3
          T[Idx11(2,3,3)] = lrx * T[Idx11(2,3,3)];
          T[Idx11(3,3,3)] = lrx * T[Idx11(3,3,3)];

        //-------------------------------------------------------------------------------------
          // Find stress transformation matrices: Pstr_ij and Qstr_ij
          Pstr[Idx11(1,1,3)]  =             Math.Pow(cosGamma, 2);
          Pstr[Idx11(1,2,3)]  =                    Math.Pow(sinGamma, 2);
          Pstr[Idx11(1,3,3)]  =                  -2 * cosGamma * sinGamma;

          Pstr[Idx11(2,1,3)]  =                 Math.Pow(sinGamma, 2);
          Pstr[Idx11(2,2,3)]  =                    Math.Pow(cosGamma, 2);
          Pstr[Idx11(2,3,3)]  =                     2 * cosGamma * sinGamma;

          Pstr[Idx11(3,1,3)]  =                  lrx * cosGamma * sinGamma;
          Pstr[Idx11(3,2,3)]  =                -lrx * cosGamma * sinGamma;
          Pstr[Idx11(3,3,3)]  =                   lrx * (Math.Pow(cosGamma, 2) - Math.Pow(sinGamma, 2));

          // Qstr is the 2x2 rotation for the transverse shear pair, with lrx on the first row.
          Qstr[Idx11(1,1,2)]  =                  lrx * cosGamma;
          Qstr[Idx11(1,2,2)]  =                 -lrx * sinGamma;
          Qstr[Idx11(2,1,2)]  =                   sinGamma;
          Qstr[Idx11(2,2,2)]  =                   cosGamma;
      }
       /*********************** THIS IS WHERE YOU GET HOLD OF YOUR RESULTS ******************************************/
        #region private methods

        /// <summary>
        /// FORTRAN->C# helper method to fix the idx
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private static int Idx1(int i)
        {
            return (i) - 1;
        }

        /// <summary>
        /// FORTRAN->C# helper method to find the idx
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="N"></param>
        /// <returns></returns>
        private static int Idx11(int i, int j,int N=3)
        {
            // Maps 1-based (i,j) to a column-major flat index. For example, (2,3) with N=3 gives
            // 7.
            return (i - 1) + (j - 1)*N;
        }

        #endregion

        public double[] R    { get; private set; }
        public double[] PSTR { get; private set; }
        public double[] QSTR { get; private set; }

        private bool isPSTRInverseNotComputed;
        /// <summary>
        /// The inverse (could have used: matrix.Inverse())
        /// </summary>
        public double[] PSTRInverse
        {
            get
            {
                // Inverses are computed on first use, but ComputeTheInverseOfA throws, so reading
                // either property throws. Before Initialise has run the flag is false and null is
                // returned.
                if (isPSTRInverseNotComputed)
                {
                    pstrInverse = ComputeTheInverseOfA(3, this.PSTR);
                    isPSTRInverseNotComputed = false;
                }
                return pstrInverse;
            }
        }
        
        private bool isQSTRInverseNotComputed;
        /// <summary>
        /// The inverse 
        /// </summary>
        public double[] QSTRInverse
        {
            get
            {
                if (isQSTRInverseNotComputed)
                {
                    qstrInverse = ComputeTheInverseOfA(2, this.QSTR);
                    isQSTRInverseNotComputed = false;
                }
                return qstrInverse;
            }
        }

        /// <summary>
        /// The rotation required, in order to align Gauss-Point coordinates with the element coordinates
        /// </summary>
        public double Gamma { get; private set; }
        /// <summary>
        /// The mirroring indicator, indicating if a normal vector points in a positive or negative z-direction
        /// in order to align Gauss-Point coordinates with the element coordinates
        /// </summary>
        private double LRX { get; set; }

        private double[]   pstrInverse{ get; set; }
        private double[]   qstrInverse{ get; set; }


        // Initialization and helper methods
        /*********************** THIS IS WERE YOU GET HOLD OF YOUR PROPERTIES OF INTEREST ******************************************/
        private void Initialise(double[] T_in)
        {
            isPSTRInverseNotComputed = true;
            isQSTRInverseNotComputed = true;
            //! Initialization
            R    = TransposeMatrix(T_in);
            PSTR = new double[9];
            QSTR = new double[4];
        }

        private double[] TransposeMatrix(double[] T_in)
        {
             // A 3x3 column-major matrix is transposed; T_in must hold at least nine entries.
             return new double[]{T_in[0],T_in[3],T_in[6],
                                 T_in[1],T_in[4],T_in[7],
                                 T_in[2],T_in[5],T_in[8]};
        }

        private double[] ComputeTheInverseOfA(int N, double[] A)
        {
           throw new NotImplementedException("StressTransformator.ComputeTheInverseOfA");
        }

        private double dotProduct(double[] v1, double[] v2)
        {
            return (v1[0]*v2[0] + v1[1]*v2[1] + v1[2]*v2[2]);
        }
        private bool TestNSCAxisVector(double[] TT,double[] qs)
        {
            double TolMat  = Math.Pow(10,-1);
            var vq = MatVecOps.MatrixVectorMultiply(3,TT,qs);
            // An axis is rejected only when both in-plane components are below 0.1; the third
            // component is ignored.
            if (Math.Abs(vq[0]) < TolMat && Math.Abs(vq[1]) < TolMat) return false;
            return true;
        }
        #endregion
    }
}
