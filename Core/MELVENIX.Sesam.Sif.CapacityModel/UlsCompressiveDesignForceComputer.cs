/*
 * Reduces three stress states along a plate edge, and any beams attached at them, to one weighted
 * compressive design force plus a list of per-beam design resultants. The constructor accepts only
 * the Middle or None element side and exactly three cross sections, then calls ForceComputer with
 * the weights 0.2, 0.6 and 0.2. ForceComputer checks each stress array against the length the side
 * option needs and requires the input to be all real or all complex. It then hands off to
 * ForceComputerReal or ForceComputerComplex, which sum weight × stress × PlateEdgeArea over the
 * cross sections. Attached beams add their weighted axial force and eccentricity through
 * AddBeamContribution and AddBeamContributionImag. Both results are stored once, in get-only
 * properties.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Sif.Engineering;

namespace MELVENIX.Sesam.Sif.CapacityModel
{ 
    /// <summary>
    /// UlsCompressiveDesignForceComputer computes the membrane stress resultant forces (beam resultant included) applied in the direction of the resultant (i.e. membrane 
    /// resultant and resultant from the accompany beam) dominantly working in compression for each analysis case (load case or load combination type analysis, 
    /// not eigenvalue type), when the stresses at non-extreme positions are implied.
    /// </summary>
    public class UlsCompressiveDesignForceComputer
    {
        #region INTERFACE
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="complex">Flag indicating complex or real input and output.</param>
        /// <param name="elementSide">Element stress result option.</param>
        /// <param name="constantLinePlaneStressState">Constant stress state.</param>
        /// <param name="beamForceAndResultants">Beam force state and resultants without strength KG or security correction.</param>
        /// <exception cref="SesamCoreUlsCapacityModelException">Thrown for illegal input arguments.</exception>
        public UlsCompressiveDesignForceComputer
        (
          bool 
            complex
          , CoreDefinitions
              .ElementSide
            elementSide
          , System
              .Collections
              .Generic
              .Dictionary
              <MELVENIX.Sesam.SifApi         .Core
              .ISifIndex
              ,   ConstantLinePlaneStressState
            >
            constantLinePlaneStressState
          , System
              .Collections
              .Generic
              .Dictionary
              <MELVENIX.Sesam.SifApi         .Core
              .ISifIndex
              , System
                  .Collections
                  .Generic
                  .List
                  <BeamForceAndResultants
                >
            >
            beamForceAndResultants
        )
        {
            // Only Middle and None pass this test; any other side throws below. ForceComputer
            // later expects 3 stress components for Middle and 6 for None.
            if ( elementSide == CoreDefinitions.ElementSide.Middle
              || elementSide == CoreDefinitions.ElementSide.None
               )
            {
              // Only the stress dictionary is checked for null here. The beam dictionary goes to
              // ForceComputer without this check.
              if ( constantLinePlaneStressState != null )
              {
                // Exactly three entries are needed to match the three weights. Weights go by the
                // order in which the dictionary enumerates its entries, so the second entry
                // enumerated gets 0.6. The weights sum to 1.0: three sections with equal stress σ
                // and equal area A give 0.2σA + 0.6σA + 0.2σA = σA.
                if ( constantLinePlaneStressState.Count == 3 )
                {

                  (UlsCompressiveDesignForce, System.Collections.Generic.List<UlsBeamDesignResultants>) r 
                     = ForceComputer
                       ( [0.2,0.6,0.2], //  Weights of the 3 cross sections along an edge.
                         elementSide,
                         constantLinePlaneStressState,
                         beamForceAndResultants
                       );
                  
                  // The tuple from ForceComputer is split into the two get-only properties. The
                  // constructor is the only place they are set.
                  CompressiveDesignForce = r.Item1;
                  BeamDesignResultants = r.Item2;
                }
                else
                {
                    // The actual count goes into the message; for example, a dictionary of two
                    // sections reports "number of cross sections = 2".
                    throw new SesamCoreUlsCapacityModelException (   "UlsCompressiveDesignForceComputer -- Illegal number of cross sections, number of cross sections = "
                                                                             + constantLinePlaneStressState.Count.ToString () );          
                }
              }
              else
              {
                 // A null stress dictionary fails here, before any weighting starts.
                 throw new SesamCoreUlsCapacityModelException ("UlsCompressiveDesignForceComputer -- Input container is null.");          
              }
            }
            else
            {
                // The rejected enum value is appended to the message through ToString.
                throw new SesamCoreUlsCapacityModelException (   "UlsCompressiveDesignForceComputer -- Illegal element side option, elementSide = "
                                                                         + elementSide.ToString()  );          
            }
       }

        /// <summary>
        /// CompressiveDesignForce gives the design force resultants for panels dominated by compression.
        /// </summary>
        public UlsCompressiveDesignForce CompressiveDesignForce
        {
            // Holds the summed membrane and beam values built by ForceComputerReal or
            // ForceComputerComplex. The real or complex form follows the input stresses.
            get;
        }

        /// <summary>
        /// BeamDesignResultants gives the design resultants of the attached beams.
        /// </summary>
        public System
               .Collections
               .Generic
               .List<UlsBeamDesignResultants> 
            BeamDesignResultants
        {
            // Holds one entry per cross section that had a beam, in enumeration order. The values
            // are unweighted and are taken straight from the beam results.
            get;
        }
        #endregion INTERFACE

        #region IMPLEMENTATION
        /// <summary>
        /// Validates every stress state before any sums are made. It then picks the real or complex
        /// path, so the sums never see arrays of the wrong length or mixed number types.
        /// </summary>
        private static (UlsCompressiveDesignForce, System.Collections.Generic.List<UlsBeamDesignResultants>)
           ForceComputer(
              double[] crossSectionWeights
            , CoreDefinitions
                .ElementSide
              elementSide
            , System
                .Collections
                .Generic
                .Dictionary
                <MELVENIX.Sesam.SifApi
                .Core
                .ISifIndex
                , ConstantLinePlaneStressState
              >
              constantLinePlaneStressState
            , System
                .Collections
                .Generic
                .Dictionary
                <MELVENIX.Sesam.SifApi
                .Core
                .ISifIndex
                , System
                    .Collections
                    .Generic
                    .List
                    <BeamForceAndResultants
                  >
              >
              beamForceAndResultants
              )
        {
            // After the loop, nComplex + nReal equals the dictionary count, since each entry is
            // counted exactly once. nError counts the entries whose stress arrays have the wrong
            // length.
            int nComplex = 0;
            int nReal = 0;
            int nError = 0;

            foreach (KeyValuePair<ISifIndex, ConstantLinePlaneStressState> a in constantLinePlaneStressState)
            {
                // A complex entry must have both its real and imaginary arrays at the required
                // length. A failure in either one adds a single error.
                if (a.Value.Complex == true)
                {
                    nComplex++;
                    if (elementSide == CoreDefinitions.ElementSide.Middle)
                    {
                        // The Middle side carries 3 stress components per cross section.
                        if (a.Value.StressesReal.Length == 3)
                        {
                            if (a.Value.StressesImag.Length == 3)
                            {
                                // OK
                            }
                            else
                            {
                                nError++;
                            }
                        }
                        else
                        {
                            nError++;
                        }
                    }
                    else
                    {
                        // The None side takes this branch and needs 6 components per array.
                        if (a.Value.StressesReal.Length == 6)
                        {
                            if (a.Value.StressesImag.Length == 6)
                            {
                                // OK
                            }
                            else
                            {
                                nError++;
                            }
                        }
                        else
                        {
                            nError++;
                        }
                    }
                }
                else
                {
                    // For real entries only StressesReal is checked; StressesImag is never read on
                    // the real path.
                    nReal++;
                    if (elementSide == CoreDefinitions.ElementSide.Middle)
                    {
                        if (a.Value.StressesReal.Length != 3)
                        {
                            nError++;
                        }
                    }
                    else
                    {
                        if (a.Value.StressesReal.Length != 6)
                        {
                            nError++;
                        }
                    }
                }
            }

            // Any length mismatch aborts first, whatever the real/complex split. Every length
            // error produces this same message.
            if (nError != 0)
            {
                throw new SesamCoreUlsCapacityModelException("UlsCompressiveDesignForceComputer.ForceComputer -- A mix between middle side and both sides stress results. Aborts.");
            }
            else if (nComplex == constantLinePlaneStressState.Count && nReal == 0)
            {
                return ForceComputerComplex(crossSectionWeights, elementSide, constantLinePlaneStressState, beamForceAndResultants);
            }
            else if (nComplex == 0 && nReal == constantLinePlaneStressState.Count)
            {
                // This branch is taken only when every entry is real.
                return ForceComputerReal(crossSectionWeights, elementSide,  constantLinePlaneStressState, beamForceAndResultants);
            }
            else
            {
                // Reached when both nComplex and nReal are non-zero, which means the input mixes
                // real and complex entries.
                throw new SesamCoreUlsCapacityModelException("UlsCompressiveDesignForceComputer.ForceComputer -- A mix between real and complex stress results. Aborts.");
            }
        }

        /// <summary>
        /// Builds the real design force. The Middle branch sums only the X membrane force and uses
        /// the three-argument UlsCompressiveDesignForce constructor. The other branch also sums the
        /// Y force and uses the six-argument constructor with the complex flag set to false.
        /// </summary>
        private static (UlsCompressiveDesignForce, System.Collections.Generic.List<UlsBeamDesignResultants>)
        ForceComputerReal(
           double[] 
             crossSectionWeights
         , CoreDefinitions
             .ElementSide
             elementSide
         , System
             .Collections
             .Generic
             .Dictionary
             <MELVENIX.Sesam.SifApi.Core
             .ISifIndex
             , ConstantLinePlaneStressState
           > 
           constantLinePlaneStressState
         , System
             .Collections
             .Generic
             .Dictionary
             <MELVENIX.Sesam.SifApi.Core
             .ISifIndex
             , System
                 .Collections
                 .Generic
                 .List
                 <BeamForceAndResultants
               >
           >
           beamForceAndResultants
        )
        {
            // Note: In case of only one ConstantLinePlaneStressState with weight = 1.0, a "bug" will appear for the
            // case of crossing beam: Witeout weigth, and with only one cross section, one will recover the full force
            // for a beam crossing in an edge shared by two panels. 
            
            if (elementSide == CoreDefinitions.ElementSide.Middle)
            {
                // Gets one entry for each cross section whose key is also in the beam dictionary.
                System.Collections.Generic.List<UlsBeamDesignResultants> 
                    designResultants = [];
                double nX = 0.0;
                double meX = 0.0;
                // Accumulates the weighted beam eccentricity Z. If a beam with eccentricity e sits
                // at all three sections, ex = e; a beam only at the middle section gives ex =
                // 0.6e.
                double ex = 0.0; // + for eccentricity in normal to plane (z-axis).
                int i = 0;

                foreach (KeyValuePair<ISifIndex, ConstantLinePlaneStressState> c in constantLinePlaneStressState)
                {
                  // This is the weighted axial membrane force. For example, weight 0.6, SigmaXX
                  // −100 and edge area 50 add −3000 to nX.
                  nX += crossSectionWeights[i] 
                           * c.Value.StressesReal[(int)CoreDefinitions.StressComponentOrder.SigmaXX] 
                           * c.Value.PlateEdgeArea;

                  // Beams are matched to cross sections by the same ISifIndex key. A section with
                  // no beam entry adds only its membrane term.
                  if (beamForceAndResultants.TryGetValue(c.Key, out System.Collections.Generic.List<BeamForceAndResultants>? d))
                  {
                    // Each matched cross section must carry exactly one beam force state; zero or
                    // several states throw.
                    if (d.Count != 1)
                    {
                      throw new SesamCoreUlsCapacityModelException 
                               (
                                 "UlsCompressiveDesignForceComputer.ForceComputerReal -- "
                                 + "Beam force states count not equal to 1."
                               );
                    }

                    (double, double) resultantNXEx = AddBeamContribution(crossSectionWeights[i], d[0]);

                    // Item1 is the weighted beam axial force FX and Item2 the weighted
                    // eccentricity Z. Both are summed across the sections that have a beam.
                    meX += resultantNXEx.Item1;
                    ex += resultantNXEx.Item2;

                    // Stores the beam's own FX and MXX, indexed through ElementResultsPlate,
                    // together with its eccentricity, with no weight applied.
                    designResultants.Add
                      (new UlsBeamDesignResultants
                        (d[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.FX],
                         d[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.MXX],
                         d[0].BeamEccentricity
                      )
                    );
                  }

                  // The index moves on for every entry, with or without a beam, so each weight
                  // stays tied to its enumeration position.
                  i++;
              }

              // Returns the summed membrane force, beam force and eccentricity together with the
              // per-beam list.
              return (new UlsCompressiveDesignForce (nX, meX, ex), designResultants);
            }

            // CoreDefinitions.ElementSide.Both or CoreDefinitions.ElementSide.None

            System.Collections.Generic.List<UlsBeamDesignResultants> 
                    designResultants2 = [];
                // The None-side sums: nX2 and nY are the weighted membrane forces, nZ the weighted
                // beam force and ez the weighted eccentricity.
                double nX2            = 0.0;
                double nY             = 0.0;
                double nZ             = 0.0;
                double ez             = 0.0;
                int i2                = 0;

            foreach (KeyValuePair<ISifIndex, ConstantLinePlaneStressState> a in constantLinePlaneStressState)
            {
                nX2 += crossSectionWeights[i2] 
                        * a.Value.StressesReal[(int)CoreDefinitions.StressComponentOrder.SigmaXX] 
                        * a.Value.PlateEdgeArea;

                // Same weighting as nX2, applied to SigmaYY, the component this branch adds over
                // the Middle branch.
                nY += crossSectionWeights[i2] 
                        * a.Value.StressesReal[(int)CoreDefinitions.StressComponentOrder.SigmaYY] 
                        * a.Value.PlateEdgeArea;

                
                // Beam lookup and the single-state rule work the same as in the Middle branch.
                if ( beamForceAndResultants.TryGetValue( a.Key, out System.Collections.Generic.List<BeamForceAndResultants>? d2) )
                {
                    if ( d2.Count != 1 )
                    {
                        throw new SesamCoreUlsCapacityModelException(
                               "UlsCompressiveDesignForceComputer.ForceComputerReal -- "
                                   +    "Beam force states count not equal to 1.");
                    }

                    (double, double) resultantNXEx = AddBeamContribution(crossSectionWeights[i2], d2[0]);

                    // The beam axial sum is kept apart from the membrane sums; it goes to the
                    // fourth constructor argument below.
                    nZ  += resultantNXEx.Item1;
                    ez  += resultantNXEx.Item2;

                    designResultants2.Add
                      (new UlsBeamDesignResultants
                        (d2[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.FX],
                         d2[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.MXX],
                         d2[0].BeamEccentricity)
                      ); 
                }
                i2++;
            }

            // The false flag marks a real result. The 0 fills the argument between the beam force
            // and the eccentricity.
            return (new UlsCompressiveDesignForce(false, nX2, nY, nZ, 0, ez), designResultants2);                              
        }


        /// <summary>
        /// The complex counterpart of ForceComputerReal. Real and imaginary stress parts get the
        /// same weights and the same real PlateEdgeArea. The eccentricity is summed once, from the
        /// real-path helper.
        /// </summary>
        private static (UlsCompressiveDesignForce, System.Collections.Generic.List<UlsBeamDesignResultants>) 
        ForceComputerComplex (
           double[] 
             crossSectionWeights
         , CoreDefinitions
             .ElementSide
             elementSide
         , System
             .Collections
             .Generic
             .Dictionary
             <MELVENIX.Sesam.SifApi.Core
             .ISifIndex
             ,   ConstantLinePlaneStressState
            >
            constantLinePlaneStressState
          , System
              .Collections
              .Generic
              .Dictionary
              <MELVENIX.Sesam.SifApi.Core
              .ISifIndex
              ,   System
                  .Collections
                  .Generic
                  .List
                  <BeamForceAndResultants
                >
            >
            beamForceAndResultants
        )
        {
          // The Middle branch sums only the X components, as real and imaginary parts.
          if (elementSide == CoreDefinitions.ElementSide.Middle)
          {
              System.Collections.Generic.List<UlsBeamDesignResultants> 
                      designResultants3 = [];
              double nReX   = 0.0;
              double nImX   = 0.0;
              double mReEx  = 0.0;
              double mImEx  = 0.0;
              double meEx   = 0.0;
              int i         = 0;

          foreach (KeyValuePair<ISifIndex, ConstantLinePlaneStressState> a in constantLinePlaneStressState)
          {
              // Real part of the weighted X membrane force, formed the same way as nX on the real
              // path.
              nReX += crossSectionWeights[i] 
                      * a.Value.StressesReal[(int)CoreDefinitions
                                                 .StressComponentOrder
                                                 .SigmaXX] 
                      * a.Value.PlateEdgeArea;

              // The imaginary part uses the same weight and edge area as the real part above.
              nImX += crossSectionWeights[i]
                      * a.Value.StressesImag [(int)CoreDefinitions
                                                 .StressComponentOrder
                                                 .SigmaXX]
                      * a.Value.PlateEdgeArea;

              if (beamForceAndResultants.TryGetValue(a.Key, out System.Collections.Generic.List<BeamForceAndResultants>? b))
              {
                if (b.Count != 1)
                {
                    throw new SesamCoreUlsCapacityModelException(
                            "UlsCompressiveDesignForceComputer.ForceComputerComplex -- Beam force states count not equal to 1."
                    );
                }
                    
                (double, double) resultantNReMeEx 
                       = AddBeamContribution(crossSectionWeights[i], b[0]);

                // AddBeamContribution gives the real weighted FX and the weighted eccentricity.
                // The imaginary FX comes from the separate helper, so the eccentricity is added
                // only once.
                mReEx += resultantNReMeEx.Item1;
                meEx  += resultantNReMeEx.Item2;
                mImEx += AddBeamContributionImag(crossSectionWeights[i], b[0]);

                // The five-argument form stores the beam's unweighted real and imaginary FX and
                // MXX plus its eccentricity.
                designResultants3.Add
                   (new UlsBeamDesignResultants
                           (b[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.FX],
                            b[0].ResultantsImag[(int)CoreDefinitions.ElementResultsPlate.FX],
                            b[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.MXX],
                            b[0].ResultantsImag[(int)CoreDefinitions.ElementResultsPlate.MXX],
                            b[0].BeamEccentricity
                           )
                   );
              }
              i++;
          }

          // The true flag marks a complex result. The order is real X, imaginary X, real beam
          // force, imaginary beam force, eccentricity.
          return (new UlsCompressiveDesignForce(true, nReX, nImX, mReEx, mImEx, meEx), designResultants3);
        }

          // The None-side complex sums cover both X and Y, each as real and imaginary parts, along
          // with the beam force and eccentricity.
          double nReX2       = 0.0;
          double nImX2       = 0.0;
          double nReY        = 0.0;
          double nImY        = 0.0;
          double mReEx2      = 0.0;
          double mImEx2      = 0.0;
          double meEy        = 0.0;
          System.Collections.Generic.List<UlsBeamDesignResultants> 
                designResultants2 = [];
          int i2             = 0;
        
          foreach (KeyValuePair<ISifIndex, ConstantLinePlaneStressState> a in constantLinePlaneStressState)
          {
              nReX2 += crossSectionWeights[i2] 
                    * a.Value.StressesReal[(int)CoreDefinitions.StressComponentOrder.SigmaXX] 
                    * a.Value.PlateEdgeArea;

              nReY += crossSectionWeights[i2]
                    * a.Value.StressesReal[(int)CoreDefinitions.StressComponentOrder.SigmaYY]
                    * a.Value.PlateEdgeArea;

              nImX2 += crossSectionWeights[i2]
                    * a.Value.StressesImag[(int)CoreDefinitions.StressComponentOrder.SigmaXX]
                    * a.Value.PlateEdgeArea;

              nImY += crossSectionWeights[i2]
                    * a.Value.StressesImag [(int)CoreDefinitions.StressComponentOrder.SigmaYY]
                    * a.Value.PlateEdgeArea;

              if (beamForceAndResultants.TryGetValue( a.Key,
                                                        out System.Collections.Generic.List<BeamForceAndResultants>? d2 ))
              {
                if ( d2.Count != 1 )
                {
                    throw new SesamCoreUlsCapacityModelException(
                                 "UlsCompressiveDesignForceComputer.ForceComputerComplex -- "
                                 + "Beam force states count not equal to 1."
                    );
                }
                    
                (double, double) resultantNReMeEx 
                       = AddBeamContribution(crossSectionWeights[i2], d2[0]);

                mReEx2 += resultantNReMeEx.Item1;
                // meEy accumulates the weighted eccentricity Z, as meEx does in the Middle branch.
                meEy   += resultantNReMeEx.Item2;
                // Only the imaginary beam axial force is added here; the eccentricity has no
                // imaginary part.
                mImEx2 += AddBeamContributionImag(crossSectionWeights[i2], d2[0]);

                designResultants2.Add(
                              new UlsBeamDesignResultants(
                                d2[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.FX],
                                d2[0].ResultantsImag[(int)CoreDefinitions.ElementResultsPlate.FX],
                                d2[0].ResultantsReal[(int)CoreDefinitions.ElementResultsPlate.MXX],
                                d2[0].ResultantsImag[(int)CoreDefinitions.ElementResultsPlate.MXX],
                                d2[0].BeamEccentricity
                             )
                );
              }

              // The index moves on for every entry so the weights stay aligned with the
              // enumeration order.
              i2++;
          }

          // The seven-argument constructor takes no flag. The order is real X, real Y, imaginary
          // X, imaginary Y, real beam force, imaginary beam force, eccentricity.
          return (new UlsCompressiveDesignForce(nReX2, nReY, nImX2, nImY, mReEx2, mImEx2, meEy), designResultants2);          
        }

        /// <summary>
        /// Returns the weighted real beam axial force and the weighted eccentricity Z as one pair.
        /// For example, weight 0.2, FX 1000 and Z 0.15 give (200, 0.03).
        /// </summary>
        private static (double, double) AddBeamContribution
                                      ( double                weight
                                      , BeamForceAndResultants beamForceStates 
                                      )
        {
            return (weight 
                    * beamForceStates.ForcesReal[(int)CoreDefinitions.ElementResultsBeam.FX],
                    weight
                    * beamForceStates.BeamEccentricity.Z);
        }

        /// <summary>
        /// Returns only the weighted imaginary beam axial force. The eccentricity is left to
        /// AddBeamContribution so the complex path does not count it twice.
        /// </summary>
        private static double
        AddBeamContributionImag(double weight,
                                     BeamForceAndResultants beamForceStates
                                     )
        {
        return (weight 
                * beamForceStates.ForcesImag[(int)CoreDefinitions.ElementResultsBeam.FX]);
        }

        #endregion IMPLLEMENTATION
    }
}
