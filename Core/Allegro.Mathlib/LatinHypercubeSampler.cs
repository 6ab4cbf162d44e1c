namespace Allegro.Mathlib;

using System;
using Allegro.Framework;
using Allegro.TaskExecution;

/// <summary>
/// Latin hypercube sampling of a uniform random distribution space.
/// The general idea behind latin hypercube sampling is to subdivide
/// the parameter space into n^p equally probable subspaces, where
/// n is the number of samples to take, and p is the number of parameters,
/// the subspaces are called hypercubes.  Whenever a sample is drawn
/// the parameter space is also equiprobably divided into nSamples subsections.
/// A draw of selections of samples is taken from those divisions so that each
/// divsion features one and only one sample taken from it.  For each parameter,
/// an equal number of samples will be present in the sample.  However,
/// the samples are taken in such a way that parameter interactions are minimized.
/// In addition, only a few subspaces in the nSample^p space
/// will be represented in the final sample.
///
/// This class is based on a combinatorial technique described in section
/// 3.3 of Numerical Recipies in C, 2nd edition.  The combinatorial idea is
/// described on page 239, example only four samples are drawn for two parameters.
/// </summary>
public class LatinHypercubeSampler
    : ISampler<double[]>
{
    /// <summary>
    /// The sampler is unseeded, so samples cannot be reproduced between runs.
    /// </summary>
    private Random _random;

    private int _nParams;

    private int _nSamples;

    private double[][] _parameterSamples;

    //-------------------------------
    // innards of n dimensional random machinery follow
    //-------------------------------
    private int[] _currentSelection;

    /// <summary>
    /// _selections[i, j] is true once stratum j of parameter i has been used in the current round;
    /// each round takes exactly _nSamples draws.
    /// </summary>
    private bool[,] _selections;

    /// <summary>
    /// Counts draws in the current round; once it reaches _nSamples, NextSample starts a new round.
    /// </summary>
    private int _nSelections;

    private IProbabilityDistribution[] _distributions;

    public LatinHypercubeSampler( int nParameters,
                                 int nSamples,
                                 IProbabilityDistribution[] distributions )
    {
        // A null distributions array throws NullReferenceException here, not ArgumentException.
        if (distributions.Length != nParameters)
        {
            Log.Error("Dimension of distribution array different from number of parameters given", null, LogEventTypes.OtherEvent);
            throw new ArgumentException( "Dimension of distribution array different from number of parameters given" );
        }
            
        // Sample values come from distribution inverses evaluated at a random point within each
        // stratum.
        _random = new Random();

        _nParams = nParameters;
        _nSamples = nSamples;
        
        _distributions = distributions;

        _selections = new bool[_nParams, _nSamples];

        _currentSelection = new int[_nParams];

        _Reinit();
    }

    /// <summary>
    /// Note that the parameter samples are assumed to specify
    /// a cumulative probability distribution (a sort of pseudo
    /// CDF).  Thus the elements of the array found at
    /// index i in samples, must be in ascending order.
    /// In general the samples described by these arrays
    /// do not need to be spaced uniformly of course, however
    /// the lengths of each of these arrays must be the same,
    /// that is length of each element of samples must be nSamples.
    /// </summary>
    public LatinHypercubeSampler( int nParameters, int nSamples, double[][] samples )
    {
        // Only the outer length is checked; each inner array must hold at least nSamples values,
        // or sampling throws IndexOutOfRangeException.
        if (samples.Length != nParameters)
        {
            Log.Error("Dimension of samples array different from number of parameters given", null, LogEventTypes.OtherEvent);
            throw new ArgumentException("Dimension of samples array different from number of parameters given");
        }

        _random = new Random();

        _parameterSamples = samples;

        _nParams = nParameters;
        _nSamples = nSamples;

        _selections = new bool[_nParams, _nSamples];

        _currentSelection = new int[_nParams];

        _Reinit();
    }

    /// <summary>
    /// Used for debugging purposes only.
    /// </summary>
    public bool[,] HypercubeSelections
    {
        get
        {
            return _selections;
        }
    }

    /// <summary>
    /// Used for debugging purposes only.
    /// </summary>
    public int[] CurrentSelection
    {
        get
        {
            return _currentSelection;
        }
    }

    /// <summary>
    /// Clears every stratum flag and the round counter; both constructors and BeginSampling depend
    /// on this.
    /// </summary>
    private void _Reinit()
    {
        // reinit the selections
        _nSelections = 0;
        
        for( int i = 0; i < _nParams; i++ )
        {
            for( int j = 0; j < _nSamples; j++ )
            {
                _selections[i, j] = false;
            }
        }
    }

    public void BeginSampling()
    {
        _Reinit();
    }

    public double[] NextSample()
    {
        // compute remaining possibilities
        int remaining = _nSamples - _nSelections;
        
        // After nSamples draws, a new round starts automatically, so sampling never runs out.
        if( remaining <= 0 )
        {
            _Reinit();
            remaining = _nSamples - _nSelections;
        }

        // pick a random parameter combination out of the remaining ones, not yet sampled
        if( remaining > 1 )
        {
            for( int i = 0; i < _nParams; i++ )
            {
                // Chooses the randomPos-th still-unused stratum; every parameter has the same
                // remaining count because each draw marks one stratum per parameter.
                int randomPos = _random.Next( remaining );
                int realPos = 0;
                
                for( int j = 0; j < _nSamples; j++ )
                {
                    // Skips used strata when counting. For example, with strata 0..3 where 1 is
                    // used and randomPos = 1, realPos goes 0 at j=0, stays 1 at j=1, and j=2 is
                    // selected.
                    if( realPos == randomPos && _selections[i, j] == false )
                    {
                        _currentSelection[i] = j;
                        _selections[i, j] = true;
                        break;
                    }

                    if( _selections[i, j] == false )
                    {
                        realPos++;
                    }
                }
            }
        }
        else
        {
            // With one stratum left for each parameter, the only free one is taken without a
            // random draw.
            for( int i = 0; i < _nParams; i++ )
            {
                for( int j = 0; j < _nSamples; j++ )
                {
                    if( _selections[i, j] == false )
                    {
                        _currentSelection[i] = j;
                        _selections[i, j] = true;
                        break;
                    }
                }
            }
        }

        // one more selection has been taken
        _nSelections++;

        // draw a sample out of the current selections

        double[]
        retVal = new double[_nParams];
        // Width of each equal-probability stratum; with _nSamples = 4, stratum 2 covers p in [0.5,
        // 0.75).
        double equiProb = 1.0 / _nSamples;

        for( int j = 0; j < _nParams; j++ )
        {
            int i1 = _currentSelection[j];

            // When both a distribution and sample data are set, the distribution takes precedence;
            // only one is set by either constructor.
            if( _distributions != null )
            {
                double min = equiProb * i1;
                double max = equiProb * ( i1 + 1 );
                double r1 = _random.NextDouble();

                // Uniform position within the stratum; because NextDouble is less than 1, p stays
                // below the upper edge, though it can equal min (p = 0 for stratum 0).
                double p = min + r1 * ( max - min );

                retVal[j] = _distributions[j].Inverse(p);
            }
            else if( _parameterSamples != null )
            {
                retVal[j] = _parameterSamples[j][i1];
            }
            else
            {
                throw new AllegroException("LatinHypercubeSampler not properly initialized. No data or distribution to sample from");
            }
        }
        
        return retVal;
    }

    /// <summary>
    /// A negative n throws from the allocation. Draws can cross a round boundary, so the batch may
    /// contain repeated strata.
    /// </summary>
    public double[][] NextSamples( int n )
    {
        double[][] retVal = new double[n][];

        for( int i = 0; i < n; i++ )
        {
            retVal[i] = NextSample();
        }
        
        return retVal;
    }

    /// <summary>
    /// Always true, because NextSample starts a new round instead of running out.
    /// </summary>
    public bool More
    {
        get
        {
            return true;
        }
    }
}
