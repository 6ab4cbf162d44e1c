namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Stress ranges along each side of the plate. 
    /// </summary>
    public struct LoadsUnstiffenedPlate
    {
        private double _psix;
        private double _psiy;

        /// <summary>
        /// Define a UnstiffenedPlate object with, Sigm1, Sigma2, Tau stresses 
        /// and lateral load.
        /// <para>Calculates Psix and Psiy, load reduction factors.</para>
        /// </summary>
        /// <param name="sigmaX1">Sigma X1 in N/mm2</param>
        /// <param name="sigmaX2">Sigma X2 in N/mm2</param>
        /// <param name="sigmaY1">Sigma Y1 in N/mm2</param>
        /// <param name="sigmaY2">Sigma Y2 in N/mm2</param>
        /// <param name="tau">Shear stress x,y in N/mm2.</param>
        /// <param name="p">Lateral load in N/mm2.</param>
        public LoadsUnstiffenedPlate(double sigmaX1, double sigmaX2, double sigmaY1, double sigmaY2, double tau,
            double p)
        {
            // Every field of the struct has to be assigned before the computed properties can be
            // read, so the ratios start at zero.
            _psix = 0;
            _psiy = 0;
            SigmaX1Sd = sigmaX1;
            SigmaX2Sd = sigmaX2;
            SigmaY1Sd = sigmaY1;
            SigmaY2Sd = sigmaY2;
            TauSd = tau;
            Psd = p;

            // Psi is the ratio of the smaller edge stress to the larger, so equal edge stresses
            // give 1; for example 50 and 100 give 0.5. If both are zero the result is NaN, and NaN
            // < 1.0 is false.
            _psix = System.Math.Min(SigmaX1Sd, SigmaX2Sd) / System.Math.Max(SigmaX1Sd, SigmaX2Sd);
            // ClassifyLoads recomputes the ratios from the current stresses, so later setting a
            // stress through its property is taken into account.
            _psiy = System.Math.Min(SigmaY1Sd, SigmaY2Sd) / System.Math.Max(SigmaY1Sd, SigmaY2Sd);
        }
        /// <summary>
        /// Define loads with all stresses and the lateral load set to zero.
        /// </summary>
        public LoadsUnstiffenedPlate()
        {
            // Here psi starts at 0; ClassifyLoads recomputes it from the current stresses.
            _psix = 0;
            _psiy = 0;
            SigmaX1Sd = 0.0;
            SigmaX2Sd = 0.0;
            SigmaY1Sd = 0.0;
            SigmaY2Sd = 0.0;
            TauSd = 0.0;
            Psd = 0.0;
        }

        /// <summary>
        /// Stress along x-direction
        /// </summary>
        /// <value>The sigma x1 sd.</value>
        public double SigmaX1Sd { get; set; }
        /// <summary>
        /// Gets the sigma x2 sd.
        /// </summary>
        /// <value>The sigma x2 sd.</value>
        public double SigmaX2Sd { get; set; }
        /// <summary>
        /// Gets the sigma y1 sd.
        /// </summary>
        /// <value>The sigma y1 sd.</value>
        public double SigmaY1Sd
        {
            get; set;
        }
        /// <summary>
        /// Gets the sigma y2 sd.
        /// </summary>
        /// <value>The sigma y2 sd.</value>
        public double SigmaY2Sd
        {
            get; set;
        }
        /// <summary>
        /// Gets the tau sd.
        /// </summary>
        /// <value>The tau sd.</value>
        public double TauSd
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the p sd.
        /// </summary>
        /// <value>The p sd.</value>
        public double Psd
        {
            get;
            set;
        }

        /// <summary>
        /// Classifys the loads, returning a <see cref="LoadTypeEnum"/> indicating
        /// the type of loads that was specified.
        /// </summary>
        /// <returns>LoadTypeEnum.</returns>
        public LoadTypeEnum ClassifyLoads()
        {
            _psix = System.Math.Min(SigmaX1Sd, SigmaX2Sd) / System.Math.Max(SigmaX1Sd, SigmaX2Sd);
            _psiy = System.Math.Min(SigmaY1Sd, SigmaY2Sd) / System.Math.Max(SigmaY1Sd, SigmaY2Sd);
            // The names are swapped: sigmax averages the Y edge stresses and sigmaY averages the X
            // edge stresses. The tests below depend on this.
            var sigmax = (System.Math.Abs(SigmaY1Sd) + System.Math.Abs(SigmaY2Sd)) / 2.0;
            var sigmaY = (System.Math.Abs(SigmaX1Sd) + System.Math.Abs(SigmaX2Sd)) / 2.0;
            // The checks run in order and each later match overwrites an earlier one, so the last
            // matching rule decides the type. If none match, the result is the combined default.
            LoadTypeEnum loadType = LoadTypeEnum.UniformLateralInplaneCombined;
            if (sigmax == 0.0 && TauSd == 0.0 && Psd == 0.0 )
            {
                loadType = LoadTypeEnum.LongitudinalCompression;
            }
            if (sigmaY == 0.0 && TauSd == 0.0 && Psd == 0.0)
            {
                loadType = LoadTypeEnum.TransverseCompression;
            }

            if (sigmaY == 0.0 && sigmax == 0.0 && Psd == 0.0)
            {
                loadType = LoadTypeEnum.ShearCompression;
            }

            // Unlike the bare transverse rule, this also needs psiy < 1, and since it comes later
            // it overrides that rule whenever psiy is below 1.
            if (sigmaY == 0 && TauSd == 0 && Psd == 0 && _psiy < 1.0)
            {
                loadType = LoadTypeEnum.LinearVarTransverseComp;
            }

            if (sigmax == 0 && TauSd == 0 && Psd == 0 && _psix < 1.0)
            {
                loadType = LoadTypeEnum.LinearVarLongitudinalComp;
            }

            if (sigmaY != 0 && sigmax != 0 && TauSd != 0 && Psd == 0)
            {
                loadType = LoadTypeEnum.CombinedInplaneConstant;
            }

            // This rule comes last, so it takes precedence over every earlier in-plane
            // classification when both psi values are below 1 and there is shear.
            if (Psd == 0.0 && _psix < 1.0 && _psiy < 1.0 && TauSd != 0)
            {
                loadType = LoadTypeEnum.CombinedInplaneVarying;
            }

            return loadType;
        }
    }
}
