/*
 * Holds one element's stress, strain or force results for one result case and lets stress
 * concentration factors be applied to them. Both constructors copy the raw per-point real vectors,
 * plus the imaginary ones for complex results, into _resultOriginal, and build the component table
 * once. Results serves these originals until new vectors are assigned, for example by
 * ApplyKFactorsToStresses. After that it serves the assigned copy as long as UseOriginalStresses
 * stays false. The extrapolation and interpolation members forward to the result point coordinate
 * object.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Engineering;
using System;
using System.Collections.Generic;
using System.Linq;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

[Serializable]
public class FiniteElementResult : IFiniteElementResult
{
    protected readonly RvElementResults _rvElementResults;
    protected readonly IElementResultPointDefinition _rdpoints;
    protected readonly IElementResultPointCoordinates _rdielcor;
    protected readonly RdElementResults _rdElementResults;

    public static string GetName()
    {
        // Returns the literal text "FiniteElementResult", because nameof is fixed when compiled,
        // even when called for a derived class.
        return string.Empty + nameof(FiniteElementResult);
    }

    public FiniteElementResult(IElementStressResult stressResults)
    {
        // The 'as' cast yields null for other IElementStressResult implementations, and the check
        // below turns that into an ArgumentException.
        _rvElementResults = stressResults as RvElementResults;
        _rdpoints = stressResults.ElementResultPointDefinition;
        _rdielcor = stressResults.ElementResultPointCoordinates;
        // Only an Rdstress definition survives this cast; any other kind becomes null, and
        // CreateComponentsSorted then returns an empty table.
        _rdElementResults = stressResults.StressComponentDefinition as Rdstress;
        _ComponentsSorted = CreateComponentsSorted(_rdElementResults);

        Ires = stressResults.ResultCaseNumber;
        Iielno = stressResults.ElementNumber;
        Complex = stressResults.Complex;
        

        // Results starts by serving the original copies, and all three SCF values start at 1.0.
        _isResultSetByFiniteElementStressTransformer = false;
        UseOriginalStresses = true;
        SCFAxial = 1.0;
        SCFBending = 1.0;
        SCFShear = 1.0;

        if (_rvElementResults == null)
        {
            throw new ArgumentException("FiniteElementResult: The input stressResults must be of type RvElementResults.", nameof(stressResults));
        }

        // Copies are taken so that changes to the returned vectors never reach the wrapped arrays.
        _resultOriginal = Complex
                        ? GetOriginalStressesComplex(_rvElementResults.Real, _rvElementResults.Imag)
                        : GetOriginalStresses(_rvElementResults.Real);
    }

    public FiniteElementResult(RvElementResults rvElementResults)
    {
        _rvElementResults = rvElementResults;
        // The point definition and coordinates are rebuilt from the raw data of the wrapped
        // sub-records. The coordinates need Ieltyp and Ijkdim from the point definition, so it
        // must be built first.
        _rdpoints = ElementResultPointDefinitionFactory.Create(_rvElementResults.Rdpoints_.GetLfData());
        _rdielcor = ElementResultPointCoordinatesFactory.Create(_rvElementResults.Rdielcor_.GetLfData(), _rdpoints.Ieltyp, _rdpoints.Ijkdim);
        _rdElementResults = _rvElementResults.RdElementResults_;
        _ComponentsSorted = CreateComponentsSorted(_rdElementResults);

        Ires = _rvElementResults.Ires;
        Iielno = _rvElementResults.Iielno;
        // Any nonzero Icompl counts as complex.
        Complex = _rvElementResults.Icompl != 0;

        _isResultSetByFiniteElementStressTransformer = false;
        UseOriginalStresses = true;
        SCFAxial = 1.0;
        SCFBending = 1.0;
        SCFShear = 1.0;

        if (_rvElementResults == null)
        {
            throw new ArgumentException("FiniteElementResult: The input stressResults must be of type RvElementResults.", nameof(rvElementResults));
        }

        _resultOriginal = Complex
                        ? GetOriginalStressesComplex(_rvElementResults.Real, _rvElementResults.Imag)
                        : GetOriginalStresses(_rvElementResults.Real);
    }

    /// <summary>
    /// These casts return null when the wrapped object is of another concrete type.
    /// </summary>
    public Rdstress GetRdstress => _rdElementResults as Rdstress;
    public Rdielcor GetRdielcor => _rdielcor as Rdielcor;
    public Rdpoints GetRdpoints => _rdpoints as Rdpoints;
    public bool Complex { get; }
    public int Ires { get; }
    public int Iielno { get; }
    public IElementResultPointDefinition Rdpoints
    {
        get { return _rdpoints; }
    }

    public IElementResultPointCoordinates Rdielcor
    {
        get { return _rdielcor; }
    }

    public void ComputeTex()
    {
        // Takes its point list from the point definition's Ipoint.
        _rdielcor.ComputeTex(_rdpoints.Ipoint);
    }

    public void ComputeTexMex()
    {
        _rdielcor.ComputeTexMex();
    }

    public double[] ExtrapolationMatrixToCornerNodes()
    {
        return _rdielcor.ExtrapolationMatrixToCornerNodes;
    }

    public int ExtrapolationMatrixOrder()
    {
        return _rdielcor.ExtrapolationMatrixOrder;
    }

    public double[] ExtrapolationMatrixToMidSideNodes()
    {
        return _rdielcor.ExtrapolationMatrixToMidSideNodes;
    }

    public double[] ExtrapolationMatrixToSurface()
    {
        return _rdielcor.ExtrapolationMatrixToSurface;
    }

    public double[] InterpolationMatrixToCenter()
    {
        throw new NotImplementedException(nameof(FiniteElementResult) + "." + nameof(InterpolationMatrixToCenter));
    }

    public double[] InterpolationMatrixToCentroid()
    {
        return _rdielcor.InterpolationMatrixToCentroid;
    }

    public bool UseOriginalStresses { get; set; }

    public List<PairList<double>> Results
    {
        get
        {
            // The assigned set is served only after something has been assigned and while
            // UseOriginalStresses is false. Setting UseOriginalStresses back to true returns to
            // the originals without discarding _result.
            if (!UseOriginalStresses && _isResultSetByFiniteElementStressTransformer)
            {
                return _result;
            }
            else
            {
                return _resultOriginal;
            }
        }
        set
        {
            // Assigning switches the object to the new set. Each vector is copied, so the caller's
            // lists can change afterwards without affecting this result.
            UseOriginalStresses = false;
            _isResultSetByFiniteElementStressTransformer = true;

            _result = [];
            foreach (PairList<double> stress in value)
            {
                // Entries without a second list stay real-only.
                if (stress.IsListBSet)
                {
                    _result.Add(new PairList<double>(GetNewVector(stress.ListA), GetNewVector(stress.ListB)));

                }
                else
                {
                    _result.Add(new PairList<double>(GetNewVector(stress.ListA)));
                }
            }
        }
    }

    public void ApplyKFactorsToStresses(IStressTypeKFactor stressTypeKFactor)
    {
        // The element type decides which factors apply: membrane and axisymmetric elements take
        // the axial and shear factors, shell elements also take bending, and any other type
        // throws.
        SesamFiniteElementType ieltyp = _rdpoints.Ieltyp;
        if (CoreDefinitions.IsLegalElementForSCF(ieltyp) == ElementTypeForSCF.MembraneElement ||
            CoreDefinitions.IsLegalElementForSCF(ieltyp) == ElementTypeForSCF.AxisymmetricElement)
        {
            // Results may already hold factored values from an earlier call, and the new factors
            // then apply on top of them. The assignment goes through the Results setter, which
            // copies the vectors and switches to the new set.
            List<PairList<double>> result = StressTypeKFactorComputer.Apply(Results, stressTypeKFactor.AxialStress, stressTypeKFactor.ShearStress, ieltyp);
            Results = result;
            // SCFBending keeps its previous value for these element types.
            SCFAxial = stressTypeKFactor.AxialStress.ResultingKFactor;                          
            SCFShear = stressTypeKFactor.ShearStress.ResultingKFactor;
        }
        else if (CoreDefinitions.IsLegalElementForSCF(ieltyp) == ElementTypeForSCF.ShellElement)
        {
            List<PairList<double>> result = StressTypeKFactorComputer.ApplyToShell(Results, stressTypeKFactor.AxialStress, stressTypeKFactor.BendingStress, stressTypeKFactor.ShearStress, ieltyp);
            Results = result;
            SCFAxial = stressTypeKFactor.AxialStress.ResultingKFactor;
            SCFBending = stressTypeKFactor.BendingStress.ResultingKFactor;
            SCFShear = stressTypeKFactor.ShearStress.ResultingKFactor;
        }
        else
        {
            throw new ApplicationException("FiniteElementResult.ApplyKFactorsToStresses -- Element type is not set correctly: " + ieltyp.ToString());
        }
    }

    public List<FiniteElementResultDescription> Components => ComponentsSorted.Select(kvp => kvp.Value).ToList();

    public SortedDictionary<int, PairList<double>> ResultsPairSorted
    {
        get
        {
            SortedDictionary<int, PairList<double>> pairSorted = [];
            // Keys are zero-based result point indices from 0 to Nrp-1, built straight from the
            // wrapped arrays. This ignores any vectors set through Results and any applied
            // factors.
            if (_rvElementResults.Icompl != 0)
            {
                for (int point = 0; point < _rdpoints.Nrp; point++)
                {
                    pairSorted.Add(point, new PairList<double>(GetNewVector(_rvElementResults.Real[point]), GetNewVector(_rvElementResults.Imag[point])));
                }
            }
            else
            {
                for (int point = 0; point < _rdpoints.Nrp; point++)
                {
                    pairSorted.Add(point, new PairList<double>(GetNewVector(_rvElementResults.Real[point])));
                }
            }
            return pairSorted;
        }
    }

    /// <summary>
    /// Builds the component table keyed by the component enum's integer value, with the enum name
    /// as label and a placeholder description. A null or unrecognised definition gives an empty
    /// table, and a component listed twice makes Add throw ArgumentException.
    /// </summary>
    private static SortedDictionary<int, FiniteElementResultDescription> CreateComponentsSorted(RdElementResults rdElementResults)
    {
        SortedDictionary<int, FiniteElementResultDescription> componentsSorted = [];
        if (rdElementResults is Rdforces rdforces)
        {
            foreach (RdforcesCompRef compRef in rdforces.Icomp)
            {
                componentsSorted.Add((int)compRef, new FiniteElementResultDescription((int)compRef, EnumNameCache<RdforcesCompRef>.GetName(compRef), ComponentDescriptionPlaceholder));
            }
        }
        else if (rdElementResults is Rdstrain rdstrain)
        {
            foreach (RdstrainCompRef compRef in rdstrain.Icomp)
            {
                componentsSorted.Add((int)compRef, new FiniteElementResultDescription((int)compRef, EnumNameCache<RdstrainCompRef>.GetName(compRef), ComponentDescriptionPlaceholder));
            }
        }
        else if (rdElementResults is Rdstress rdstress)
        {
            foreach (RdstressCompRef compRef in rdstress.Icomp)
            {
                componentsSorted.Add((int)compRef, new FiniteElementResultDescription((int)compRef, EnumNameCache<RdstressCompRef>.GetName(compRef), ComponentDescriptionPlaceholder));
            }
        }
        return componentsSorted;
    }

    // Cached enum name lookup — avoids per-call ToString
    private static class EnumNameCache<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Built once per enum type, on first use.
        /// </summary>
        private static readonly Dictionary<TEnum, string> Names = Enum.GetValues<TEnum>().ToDictionary(v => v, v => v.ToString());

        public static string GetName(TEnum value)
        {
            // Values not defined in the enum fall back to ToString, which yields the number
            // itself.
            return Names.TryGetValue(value, out string name) ? name : value.ToString();
        }
    }

    public SortedDictionary<int, FiniteElementResultDescription> ComponentsSorted { get => _ComponentsSorted; }
    public double SCFAxial { get; set; }
    public double SCFBending { get; set; }
    public double SCFShear { get; set; }

    #region Private Fileds

    private readonly SortedDictionary<int, FiniteElementResultDescription> _ComponentsSorted;
    private bool _isResultSetByFiniteElementStressTransformer;
    private List<PairList<double>> _result;
    private List<PairList<double>> _resultOriginal;
    private const string ComponentDescriptionPlaceholder = "To set description";
    #endregion

    #region: Private methods

    private static List<PairList<double>> GetOriginalStresses(List<double[]> realArray)
    {
        List<PairList<double>> resultList =[];
        foreach (double[] oldvec in realArray)
        {
            resultList.Add(new PairList<double>(GetNewVector(oldvec)));
        }
        return resultList;
    }

    private static List<PairList<double>> GetOriginalStressesComplex(List<double[]> realArray, List<double[]> imagArray)
    {
        List<PairList<double>> resultList = [];
        // imagArray is indexed up to realArray's count, so it must hold at least as many vectors.
        for (int i = 0; i < realArray.Count; i++)
        {
            resultList.Add(new PairList<double>(GetNewVector(realArray[i]), GetNewVector(imagArray[i])));
        }
        return resultList;
    }

    /// <summary>
    /// Returns a new array with the same values. Lengths 3, 5 and 6 take an unrolled path; any
    /// other length, including 0, uses the loop.
    /// </summary>
    private static double[] GetNewVector(IReadOnlyList<double> oldVec)
    {
        if (oldVec.Count == 3)
        {
            return new double[] { oldVec[0], oldVec[1], oldVec[2] };
        }

        if (oldVec.Count == 5)
        {
            return new double[] { oldVec[0], oldVec[1], oldVec[2], oldVec[3], oldVec[4] };
        }

        if (oldVec.Count == 6)
        {
            return new double[] { oldVec[0], oldVec[1], oldVec[2], oldVec[3], oldVec[4], oldVec[5] };
        }

        double[] vec = new double[oldVec.Count];
        for (int i = 0; i < oldVec.Count; i++)
        {
            vec[i] = oldVec[i];
        }
        return vec;
    }

    #endregion
}
