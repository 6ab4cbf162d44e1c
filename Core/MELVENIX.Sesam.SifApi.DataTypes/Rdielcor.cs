/*
 * Holds one grid-based result-point card and the matrices computed from it. A flat double array is
 * split into a three-value header and a coordinate block, which is read as Gamma, Beta and Alpha
 * axes forming a Noi by Noj by Nok grid in element unit-domain coordinates. An ipoint array with
 * one value per grid position marks active points by positive values, and each value rounded to
 * int becomes that point's Id. The instance methods walk ipoint with i fastest and pick mandatory
 * points by matching 1-based grid positions from GetMandatoryPointIndices. ComputeTex and
 * ComputeTexMex must succeed before Tex, TexMidSide, TexMex or
 * ExtrapolationThroughThicknessIsNeeded are used, since those throw until the matrices are cached
 * in private fields. Static helpers build a card array from points, turn element lines and sides
 * into numeric point ids, and return fixed unit-domain point sets per element type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CoreDefinitions = MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.Core;

#pragma warning disable CS1591
#pragma warning disable 1572, 1573 

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Rdielcor card.
    /// </summary>
    [Serializable, DebuggerDisplay("Nfield = {Nfield}   Icoref = {Icoref}   Igrid = {Igrid}   Ieltyp = {Ieltyp}   Ijkdim = {Ijkdim}   Nok = {Nok}   Noj = {Noj}   Noi = {Noi}   Nlay = {Nlay}")]
    public class Rdielcor: Card
    {
        /// <summary>
        /// Holds the corner-node matrix produced by Extrapolation.Tex or Extrapolation.TexIdentity
        /// on the ComputeTex path; Tex returns it only after TexIsNotComputed has been cleared.
        /// </summary>
        private double[] _tex;
        /// <summary>
        /// Four-value matrix filled only by ComputeTexMex in the layout [a, 0, 0, b];
        /// ExtrapolationThroughThicknessIsNeeded reads slots 0 and 3 as the diagonal and slots 1
        /// and 2 as the off-diagonal.
        /// </summary>
        private double[] _texMex;
        /// <summary>
        /// Assigned only in ComputeMidSideNodeTex, so for element types whose ComputeTex path never
        /// reaches that method, TexMidSide returns null even after ComputeTex has run.
        /// </summary>
        private double[] _texMidSide;

        #region Constructors

        /// <summary>
        /// Leaves Nok, Noj and Noi at zero, so a later Initialize call produces empty Gamma, Beta
        /// and Alpha arrays and only Coords carries the coordinate block.
        /// </summary>
        public Rdielcor(): base("RDIELCOR")
        {
            // TexOrder of -1 marks that no element type is known; both flags start true so that
            // Tex, TexMidSide and TexMex throw until the matching Compute method has run.
            TexOrder = -1;
            TexIsNotComputed = true;
            TexMexIsNotComputed = true;
            ElementHasMidsideNodes = false;
            Ieltyp = CoreDefinitions.SesamFiniteElementType.Undefined;
            Ijkdim = -1;
            Nlay = 0;
        }

        /// <summary>
        /// Reads the card data without element information. Nok, Noj and Noi are still zero when
        /// Initialize runs, so the axis arrays come out empty and only Nfield, Icoref, Igrid and
        /// Coords are filled; the grid-scanning methods then see a grid with no points.
        /// </summary>
        public Rdielcor(double[] dataArray): base("RDIELCOR")
        {
            TexOrder = -1;
            TexIsNotComputed = true;
            TexMexIsNotComputed = true;
            ElementHasMidsideNodes = false;

            Ieltyp = CoreDefinitions.SesamFiniteElementType.Undefined;
            Ijkdim = -1;
            Nlay = 0;

            // Initialize is sealed, so this virtual call from the constructor cannot reach an
            // override in a derived class.
            Initialize(dataArray);
        }

        /// <summary>
        /// Form needed for grid-based work: the element type supplies TexOrder and the midside-node
        /// flag, and Ijkdim is decoded into the three grid sizes so that Initialize can split the
        /// coordinate block into Gamma, Beta and Alpha.
        /// </summary>
        public Rdielcor(double[] dataArray, CoreDefinitions.SesamFiniteElementType ieltyp, int ijkdim): base("RDIELCOR")
        {
            // The enum is cast to int for Gelmnt1.GetNumberOfNodes, whose result is what TexOrder
            // reports.
            TexOrder = Gelmnt1.GetNumberOfNodes((int)ieltyp);
            TexIsNotComputed = true;
            TexMexIsNotComputed = true;

            Ieltyp = ieltyp;
            Ijkdim = ijkdim;
            // The midside flag is taken from the element type alone and does not depend on the
            // card data read below.
            ElementHasMidsideNodes = CoreDefinitions.GetElementHasMidsideNodes(Ieltyp);

            // The grid sizes must be set before the Initialize call below, because Initialize
            // sizes Gamma, Beta and Alpha from Nok, Noj and Noi and would yield empty arrays if
            // they were still zero.
            Rdpoints.DecodeIjkdim(Ijkdim, out var nok, out var noj, out var noi);
            Nok = nok;
            Noj = noj;
            Noi = noi;
            // With Nlay zero, Initialize takes the branch that gives empty Gammin and Noklay
            // arrays.
            Nlay = 0;

            Initialize(dataArray);
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Reference to the RDPOINTS card.
        /// </summary>
        [InputRef(typeof(Rdpoints))]
        public int Icoref { get; set; }

        /// <summary>
        /// Grid type. Only 0 is supported.
        /// </summary>
        public int Igrid { get; protected set; }

        /// <summary>
        /// ieltyp - Element type See chapter 5 for details.
        /// </summary>
        public CoreDefinitions.SesamFiniteElementType Ieltyp { get; }

        /// <summary>
        /// Number of dimensions (**=**3x100+2x10+1): xxx: IJK-dimension yy: Noj z: Noi During input Ijkdim should be specified as 0, since the software routines reads Ijkdim from the .FEM file through a RDKOR call.
        /// </summary>
        public int Ijkdim { get; }

        /// <summary>
        /// Number of points in the K-direction in the grid.
        /// </summary>
        public int Nok { get; }

        /// <summary>
        /// Number of points in the J-direction in the grid.
        /// </summary>
        public int Noj { get; }

        /// <summary>
        /// Number of points in the I-direction in the grid.
        /// </summary>
        public int Noi { get; }

        /// <summary>
        /// The number of layers (one more than for the RLAYER card).
        /// </summary>
        public int Nlay { get; }
    
        /// <summary>
        /// Nok coordinates for the K-direction.
        /// </summary>
        public double[] Gamma { get; private set; }
    
        /// <summary>
        /// Noj coordinates for the J-direction.
        /// </summary>
        public double[] Beta { get; private set; }
    
        /// <summary>
        /// Noi coordinates for the I-direction.
        /// </summary>
        public double[] Alpha { get; private set; }
    
        /// <summary>
        /// Ntie+1 coordinates in the thickness direction.
        /// </summary>
        public double[] Gammin { get; private set; }
      
        /// <summary>
        /// List over the corresponding where the surface lies
        /// </summary>
        public int[] Noklay { get; private set; }

        /// <summary>
        /// True if the element type has midside nodes.
        /// </summary>
        public bool ElementHasMidsideNodes { get; }

        /// <summary>
        /// Number of nodes of the element type, or -1 when no element type is given.
        /// </summary>
        public int TexOrder { get; }

        #endregion // Properties

        #region Card Methods ------------------------------------------------------------------

        /// <summary>
        /// Splits the flat card array: slot 0 is Nfield, slot 1 Icoref, slot 2 Igrid, and slots 3
        /// to Nfield - 1 form the coordinate block. The block is copied whole into Coords and then
        /// read again in order as Nok Gamma values, Noj Beta values and Noi Alpha values. For
        /// example, with Nok 2, Noj 3 and Noi 3, Nfield is 11: Gamma takes slots 3 and 4, Beta
        /// slots 5 to 7 and Alpha slots 8 to 10. The grid sizes must already be set, and dataArray
        /// must hold at least Nfield values.
        /// </summary>
        public override sealed void Initialize(double[] dataArray)
        {
            // The cast truncates toward zero; a value below 3 makes the Coords length negative and
            // the allocation below throws.
            Nfield  = (int)dataArray[0];
            Icoref = (int)dataArray[1];
            // Igrid is stored as read; the result-point methods later accept only 0 and reject 1
            // and other values with different exceptions.
            Igrid  = (int)dataArray[2];

            // Coords keeps the whole block regardless of the grid sizes, and GetLfData writes
            // exactly this back, so a round trip preserves the block even when Gamma, Beta and
            // Alpha are empty.
            Coords = new double[Nfield - 3];                 
            Array.Copy(dataArray, 3, Coords, 0, Nfield - 3);

            // idx walks forward through the same block that Coords copied; the order Gamma, Beta,
            // Alpha matches the order in which CreateRdielcorArray writes the Z, Y and X values.
            var idx = 3;
            // A size of zero or less gives an empty array rather than null, so callers always
            // receive an array, and the grid loops elsewhere do not run for that direction.
            if( Nok > 0 )
            {
                Gamma = new double[Nok];
                for( var i = 0; i < Nok; i++ ) 
                    Gamma[i] = dataArray[ idx++ ];
            }
            else
                Gamma = Array.Empty<double>();

            // Beta starts right after the last Gamma value, so its offset depends on Nok being
            // correct.
            if( Noj > 0 )
            {
                Beta = new double[Noj];
                for( var i = 0; i < Noj; i++ )
                    Beta[i] = dataArray[ idx++ ];
            }
            else
                Beta = Array.Empty<double>();

            // Alpha starts after Nok + Noj values; if the sizes add up to more than Nfield - 3,
            // reading runs past the coordinate block into whatever dataArray holds next.
            if( Noi > 0 )
            {
                Alpha = new double[Noi];
                for( var i = 0; i < Noi; i++ )
                    Alpha[i] = dataArray[ idx++ ];
            }
            else
                Alpha = Array.Empty<double>();

            // Layer data follows Alpha as Nlay pairs, each a Gammin value followed by a Noklay
            // value, so idx advances by two per layer.
            if( Nlay > 0 )
            {
                Gammin = new double[Nlay];
                Noklay = new int[Nlay];
                for( var i = 0; i < Nlay; ++i )
                {
                    Gammin[i] = dataArray[ idx++ ];
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
                    Noklay[i] = Convert.ToInt32(dataArray[ idx++ ]);
                }
            }
            else
            {
                Gammin = Array.Empty<double>();
                Noklay = Array.Empty<int>();
            }
        }

        /// <summary>
        /// Returns the cached matrix without recomputing it; ComputeTex must have run first,
        /// otherwise this throws.
        /// </summary>
        public double[] Tex()
        {
            if (TexIsNotComputed)
            {
                throw new ApplicationException("Rdielcor.Tex -- Extrapolation matrix is not computed.");
            }
            return _tex;
        }

        /// <summary>
        /// Guarded by the same flag as Tex because both matrices come from the ComputeTex path; the
        /// returned field is null for element types whose path computes no midside matrix.
        /// </summary>
        public double[] TexMidSide()
        {
            if (TexIsNotComputed)
            {
                throw new ApplicationException("Rdielcor.TexMidSide -- Extrapolation matrix is not computed.");
            }
            return _texMidSide;
        }

        /// <summary>
        /// Uses its own flag because ComputeTexMex runs independently of ComputeTex and succeeds
        /// only when Nok is 2.
        /// </summary>
        public double[] TexMex()
        {
            if( TexMexIsNotComputed )
            {
                throw new ApplicationException("Rdielcor.TexMex -- Extrapolation matrix is not computed.");
            }
            return _texMex;
        }
            
        public double[] TIntCentroid()
        {
            return null;
        }

        #endregion // Card Methods


        #region Methods for Result Point Coordinates

        /// <summary>
        ///  Computes mandatory result points as a list of points. The point
        ///  indices in the returned list are ordered.
        ///  GetMandatoryPointIndices is called to get the result point
        ///  indices for the element type.
        /// </summary>
        public List<Point> ComputeMandatoryResultPoints(
            CoreDefinitions.SesamFiniteElementType elementType,
            double[] ipoint)
        {
            // Only Igrid 0 is handled: the element type is turned into a list of 1-based mandatory
            // grid positions, which the private overload matches against active ipoint entries.
            // Igrid 1 throws NotImplementedException and every other value throws
            // ApplicationException, so callers can tell an unsupported grid from an invalid one.
            if (Igrid == 0)
            {
                return ComputeMandatoryResultPoints(GetMandatoryPointIndices(elementType), ipoint);
            }
            else if (Igrid == 1)
            {
                throw new NotImplementedException("Rdielcor.ComputeMandatoryResultPoints -- Igrid = 1 -- not implemented ");
            }
            else
            {
                // The invariant culture keeps the number in the message independent of the
                // machine's regional settings.
                throw new ApplicationException("Rdielcor.ComputeMandatoryResultPoints -- Illegal Igrid = " + Igrid.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        ///  Computes mandatory result point indices. The returned list the point
        ///  indices are ordered: The index in the array stored on the .SIF
        ///  file are returned, NOT the PointIndex in the (possibly)
        ///  overwritten RDPOINTS.
        ///  GetMandatoryPointIndices is called to get the result point
        ///  indices for the element type.
        /// </summary>
        public List<int> ComputeMandatoryResultPointIndices(
            CoreDefinitions.SesamFiniteElementType elementType,
            double[] ipoint)
        {
            // Same Igrid dispatch as ComputeMandatoryResultPoints, but the private overload
            // returns positions among the active ipoint entries, counted on across all layers,
            // instead of Point objects.
            if (Igrid == 0)
            {
                return ComputeMandatoryResultPointIndices(GetMandatoryPointIndices(elementType), ipoint);
            }
            else if (Igrid == 1)
            {
                throw new NotImplementedException("Rdielcor.ComputeMandatoryResultPointIndices -- Igrid = 1 -- not implemented ");
            }
            else
            {
                throw new ApplicationException("Rdielcor.ComputeMandatoryResultPointIndices -- Illegal Igrid = " + Igrid.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Walks the whole Noi by Noj by Nok grid with i fastest, so the ipoint slot for (i, j, k)
        /// is i + Noi * (j + Noj * k); with Noi 3 and Noj 3, point (2, 0, 1) reads slot 11. Every
        /// entry above zero becomes a point whose Id is that value rounded to int and whose
        /// coordinates are Alpha[i], Beta[j] and Gamma[k]. ipoint must hold at least Noi * Noj *
        /// Nok values.
        /// </summary>
        public List<Point> ComputeAllResultPoints(double[] ipoint)
        {
            var resultPoints = new List<Point>();

            var pointIndex = 0;
            for (var k = 0; k < Nok; k++)
            {
                for (var j = 0; j < Noj; j++)
                {
                    for (var i = 0; i < Noi; i++)
                    {
                        // Zero or negative entries mark inactive grid positions and produce no
                        // point.
                        if (ipoint[pointIndex] > 0.0)
                        {
                            resultPoints.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                        }
                        // Advancing outside the if keeps pointIndex equal to the flat grid
                        // position whether or not the point was active, so later slots stay
                        // aligned with their i, j and k.
                        pointIndex++;
                    }
                }
            }
            return resultPoints;
        }

        /// <summary>
        /// Same traversal as ComputeAllResultPoints, but the points are grouped by k: each layer
        /// holds the active points of one Gamma value. A layer with no active points is still
        /// created from an empty list, so the result has one entry per k.
        /// </summary>
        public List<IResultPointLayer> ComputeResultPointLayers(double[] ipoint)
        {
            // The capacity is only a size hint; pointIndex is not reset per layer because ipoint
            // is one flat array covering all layers.
            var retval = new List<IResultPointLayer>(Nok);
            var pointIndex = 0;
            for (var k = 0; k < Nok; k++)
            {
                var points = new List<Point>();
                for (var j = 0; j < Noj; j++)
                {
                    for (var i = 0; i < Noi; i++)
                    {
                        if (ipoint[pointIndex] > 0.0)
                        {
                            points.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                        }
                        pointIndex++;
                    }
                }

                retval.Add(ResultPointLayerFactory.Create(points));
            }

            return retval;
        }

        /// <summary>
        /// Igrid dispatch as for the other mandatory methods; the layered result has one entry per
        /// k holding only that layer's mandatory points.
        /// </summary>
        public List<IResultPointLayer> ComputeMandatoryResultPointLayers(
            CoreDefinitions.SesamFiniteElementType elementType,
            double[] ipoint)
        {
            if (Igrid == 0)
            {
                return ComputeMandatoryResultPointLayers(GetMandatoryPointIndices(elementType), ipoint);
            }
            else if (Igrid == 1)
            {
                throw new NotImplementedException("Rdielcor.ComputeMandatoryResultPointLayers -- Igrid = 1 -- not implemented ");
            }
            else
            {
                throw new ApplicationException("Rdielcor.ComputeMandatoryResultPointLayers -- Illegal Igrid = " + Igrid.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns, per layer, the active points that do not sit at a mandatory grid position,
        /// using the same mandatory list as the other methods; for Tet10 the private overload
        /// collects no points at all.
        /// </summary>
        public List<IResultPointLayer> ComputeNonMandatoryResultPointLayers(
            CoreDefinitions.SesamFiniteElementType elementType,
            double[] ipoint)
        {
            if (Igrid == 0)
            {
                return ComputeNonMandatoryResultPointLayers(GetMandatoryPointIndices(elementType), ipoint);
            }
            else if (Igrid == 1)
            {
                throw new NotImplementedException("Rdielcor.ComputeNonMandatoryResultPointLayers -- Igrid = 1 -- not implemented ");
            }
            else
            {
                throw new ApplicationException("Rdielcor.ComputeNonMandatoryResultPointLayers -- Illegal Igrid = " + Igrid.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region Card HID Section Methods ------------------------------------------------------

        /// <summary>
        /// Writes the header and Coords back in the layout Initialize reads. The array length is
        /// Nfield, so Coords must hold exactly Nfield - 3 values, which Initialize ensures. Gamma,
        /// Beta and Alpha are not written separately because their values already sit inside
        /// Coords.
        /// </summary>
        public override double[] GetLfData()
        {
            var returnArray = new double[Nfield];
            returnArray[0] = Nfield;
            returnArray[1] = Icoref;
            returnArray[2] = Igrid;
            Array.Copy(Coords, 0, returnArray, 3, Coords.Length);
            return returnArray;
        }


        /// <summary>
        /// The SIF array uses the same layout as GetLfData.
        /// </summary>
        public override double[] GetSifDataArray() => GetLfData();

        /// <summary>
        /// Reading from SIF data goes through Initialize, so the grid sizes set by the constructor
        /// decide how the block is split here as well.
        /// </summary>
        public override void InitializeSif(double[] dataArray) => Initialize(dataArray);

        #endregion // HID Section

        #region Methods for Extrapolation to Nodal Points and for Centroid Values

        /// <summary>
        /// Runs at most once per instance: the flag is cleared before dispatch, so later calls
        /// return at once even with a different ipoint. The element dimension picks the 1D, 2D or
        /// 3D routine, each of which reads the mandatory result points from ipoint and relates them
        /// to the unit-domain corner nodes of the element type.
        /// </summary>
        public void ComputeTex(double[] ipoint)
        {
            if (TexIsNotComputed)
            {
                // Clearing the flag first means Tex and TexMidSide stop throwing from here on,
                // whichever branch is taken below.
                TexIsNotComputed = false;
                if (CoreDefinitions.Is1DElement(Ieltyp))
                {
                    ComputeTex1D(ipoint);
                }
                else if (CoreDefinitions.Is2DElement(Ieltyp))
                {
                    ComputeTex2D(ipoint);
                }
                else if(CoreDefinitions.Is3DElement(Ieltyp)) 
                {
                    ComputeTex3D(ipoint);
                }
                else
                {
                    // Element types that are neither 1D, 2D nor 3D by CoreDefinitions end here.
                    throw new NotImplementedException("Rdielcor.ComputeTex - not implemented for element type -- Ieltyp = " + Ieltyp);
                }
            }
        }

        /// <summary>
        /// Builds a through-thickness matrix from two layers: the unit-domain bottom and top Z
        /// values go on the diagonal of one 2x2 matrix and Gamma[0] and Gamma[1] on the diagonal of
        /// the other, both laid out as [a, 0, 0, b]. Any Nok other than 2 throws and leaves the
        /// flag set, so TexMex keeps throwing.
        /// </summary>
        public void ComputeTexMex()
        {
            if (TexMexIsNotComputed)
            {
                // Two layers are required because both matrices are 2x2 and Gamma[0] and Gamma[1]
                // are read directly.
                if (Nok == 2)
                {
                    TexMexIsNotComputed = false;
                    // Index 0 of the returned pair is used as the bottom and index 1 as the top,
                    // and only their Z values enter the matrix.
                    var bottomAndTopCoordinates = CoreDefinitions.GetUnitDomainBottomAndTopCoordinates(Ieltyp);
                    var matrixFormFormulation = new[] { bottomAndTopCoordinates[0].Z, 0.0, 0.0, bottomAndTopCoordinates[1].Z };
                    var pointInMatrix = new[] { Gamma[0], 0.0, 0.0, Gamma[1] };
                    // The first argument gives the matrix order; the point matrix comes before the
                    // formulation matrix, the same argument order as in the ComputeTex routines.
                    _texMex = Extrapolation.Tex(2, pointInMatrix, matrixFormFormulation);
                }
                else
                {
                    // The message names the element type although the check is on Nok.
                    throw new ApplicationException("Rdielcor.ComputeTexMex - cannot be computed for element type -- Ieltyp = " + Ieltyp);
                }
            }
        }

        public void ComputeTIntCentroid()
        {
            throw new NotImplementedException("Rdielcor.ComputeTIntCentroid - not implemented for element type -- Ieltyp = " + Ieltyp);
        }

        /// <summary>
        /// Returns false for the five listed element types and true for every other value,
        /// Undefined included; the answer depends only on Ieltyp, not on any computed matrix.
        /// </summary>
        public bool ElementSupportExtrapolationToNodes()
        {
            switch (Ieltyp)
            {
                case CoreDefinitions.SesamFiniteElementType.Scts:
                case CoreDefinitions.SesamFiniteElementType.Tet10:
                case CoreDefinitions.SesamFiniteElementType.Penta6:
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                case CoreDefinitions.SesamFiniteElementType.Tet4:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Reports whether _texMex differs from the 2x2 identity by more than 1e-6 in any slot: the
        /// diagonal slots 0 and 3 are compared with 1 and the off-diagonal slots 1 and 2 with 0.
        /// For example [1, 0, 0, 1.00001] returns true, since 1e-5 exceeds the tolerance, while [1,
        /// 0, 0, 1.0000001] returns false. ComputeTexMex must have succeeded first.
        /// </summary>
        public bool ExtrapolationThroughThicknessIsNeeded()
        {
            if (TexMexIsNotComputed)
            {
                throw new ApplicationException("Rdielcor.ExtrapolationThroughThicknessIsNeeded - At this point TexMex should have been computed.");
            }
            // The checks return on the first slot out of tolerance, so their order does not change
            // the result.
            if (Math.Abs(_texMex[0] - 1.0) > 1.0e-6)
            {
                return true;
            }
            if (Math.Abs(_texMex[3] - 1.0) > 1.0e-6)
            {
                return true;
            }
            if (Math.Abs(_texMex[1]) > 1.0e-6)
            {
                return true;
            }
            if (Math.Abs(_texMex[2]) > 1.0e-6)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Create RDIELCOR
        /// <summary>
        /// Builds a card array from arbitrary points: the distinct X, Y and Z values become the
        /// Alpha, Beta and Gamma axes, each sorted ascending, and the out values give the grid
        /// sizes. For points (0, 0, -1), (1, 0, -1) and (0, 1, 1) the axes are X {0, 1}, Y {0, 1}
        /// and Z {-1, 1}, so nfield is 9 and the array is [9, icoref, 0, -1, 1, 0, 1, 0, 1]. An
        /// empty list gives nfield 3 and no coordinates.
        /// </summary>
        public static void CreateRdielcorArray(int icoref, List<Point> resultPointCoordinates, out double[] rdielcorArray, out int noi, out int noj, out int nok)
        {
            // The first three slots follow the header layout that Initialize reads: field count,
            // Icoref and Igrid.
            var m = new List<double>
            {
                0.0,         // nfield, set below
                icoref,
                0.0          // igrid must be 0 in rdielcor
            }; 

            // SortedSet drops repeated values and keeps the rest in ascending order; values that
            // differ only by rounding noise still count as separate axis positions.
            SortedSet<double> i = new SortedSet<double>();
            SortedSet<double> j = new SortedSet<double>();
            SortedSet<double> k = new SortedSet<double>();
            // Each point adds to all three axes independently, so the axes describe a full grid
            // even if many of its positions match no input point.
            foreach (var p in resultPointCoordinates)
            {
                i.Add(p.X);
                j.Add(p.Y);
                k.Add(p.Z);
            }

            // The counts are the numbers of distinct values per axis; together they span noi * noj
            // * nok grid positions, which can be more than the number of input points.
            noi = i.Count;
            noj = j.Count;
            nok = k.Count;

            // Set nfield
            m[0] = 3 + noi + noj + nok;

            // gamma coordinates
            m.AddRange(k);

            // beta coordinates
            m.AddRange(j);

            // Alpha values go last, matching the Gamma, Beta, Alpha order in which Initialize
            // reads the block back.
            m.AddRange(i);

            rdielcorArray = m.ToArray();
        }
        #endregion

        #region Get Result Points from SIF API
        /// <summary>
        /// Builds edge points for one element line at a single in-plane location taken from
        /// resultPoint; only TwoSidesOfLine is accepted. Ids come from GetIndexMidPoint: both sides
        /// give side indices 0 and 2 at z -1 and +1, the middle gives side index 1 at z 0. For a
        /// line whose enum value is 2, both sides yield ids 12 and 32 and the middle yields 22.
        /// </summary>
        public static List<Point> GetResultPoints(Point resultPoint, CoreDefinitions.ElementLine line, CoreDefinitions.ElementSide side, CoreDefinitions.ElementLineStressOption stressOption)
        {
            if (stressOption != CoreDefinitions.ElementLineStressOption.TwoSidesOfLine)
            {
                throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal stress point option for stress extraction = " + stressOption);
            }

            var retval = new List<Point>();


            if (side == CoreDefinitions.ElementSide.BothSides)
            {
                // Undefined is tested on its own before the range check, so it gets its own
                // message.
                if (line == CoreDefinitions.ElementLine.Undefined) 
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Line not defined both sides.");

                // Casting to uint also rejects negative enum values, since they wrap to large
                // numbers; only values 0 to 5 pass, the same range GetIndexMidPoint accepts.
                if( (uint)line > 5 )
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Unknown line for both sides.");

                // The bottom point comes first so that the ids, 10 + line then 30 + line, appear
                // in ascending order.
                retval.Add(new Point(GetIndexMidPoint(line, 0), resultPoint.X, resultPoint.Y, -1.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexMidPoint(line, 2), resultPoint.X, resultPoint.Y,  1.0, Point.PointType.ElementEdge));

            }
            else if (side == CoreDefinitions.ElementSide.Middle)
            {
                if (line == CoreDefinitions.ElementLine.Undefined)
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Line not defined middle side.");

                if ((uint)line > 5 )
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Unknown line for middle side.");
                // The middle point keeps the in-plane X and Y of resultPoint and sits at z 0 with
                // id 20 + line.
                retval.Add(new Point(GetIndexMidPoint(line, 1), resultPoint.X, resultPoint.Y, 0.0, Point.PointType.ElementEdge));
            }
            else
            {
                throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal side for stress extraction side = " + side);
            }

            // Ids must rise strictly through the list; with side indices 0 and 2 the two ids for
            // the same line always differ by 20, so this check passes for every accepted line.
            for (var i = 0; i < retval.Count - 1; i++)
            {
                if (retval[i].Id >= retval[i + 1].Id)
                {
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal result point index for stress extraction.");
                }
            }

            return retval;
        }

        /// <summary>
        /// Given a line and a side, get the corresponding index in the ipoint
        /// array for bar and membrane elements. 
        /// The index is computed as (side + 1) * 10 + line.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public static int GetIndexMidPoint(CoreDefinitions.ElementLine line, int side)
        {
            // Only the line is validated; side enters the formula as given, so sides 0, 1 and 2
            // yield ids 10 to 15, 20 to 25 and 30 to 35.
            var l = (int)line;
            if( l >= 0 && l <= 5 )
            {
                return (1 + side) * 10 + l;
            }
            throw new ApplicationException("Rdielcor.GetIndexMidPoint -- Illegal element line = " + line);
        }

        /// <summary>
        /// Given a line and a side, get the corresponding index in the ipoint
        /// array in the stress calculation card. The index is computed as
        /// (side + 1) * 100 + endPoint * 10 + line.
        /// </summary>
        /// <param name="line">The Element line.</param>
        /// <param name="endPoint">An integer between 0 and 2 representing the first, mid- or last point where stresses are computed on the element line.</param>
        /// <param name="side">An integer 0, 1 or 2.</param>
        /// <returns></returns>
        public static int GetIndexEndPointsAndMidPoint(CoreDefinitions.ElementLine line, int endPoint, int side)
        {
            var l = (int)line;
            if ( l >= 0 && l <= 5)
                return (side + 1) * 100 + endPoint * 10 + l;
            else
                throw new ApplicationException("Rdielcor.GetIndexEndPointsAndMidPoint -- Illegal element line = " + line);
        }

        /// <summary>
        /// Copies each point of a layer to fixed thickness positions, keeping Id, X, Y and Type.
        /// Middle returns one copy per point at z 0 and also accepts FiniteElement points;
        /// BothSides returns all points at z -1 followed by all points at z +1, so the list is
        /// twice the input length and each Id appears twice, and only corner and edge points are
        /// accepted.
        /// </summary>
        public static List<Point> GetResultPoints(List<Point> resultPointLayer, CoreDefinitions.ElementSide side)
        {
            var retval = new List<Point>();
            if (side == CoreDefinitions.ElementSide.Middle)
            {
                foreach (var p in resultPointLayer)
                {
                    // The pattern accepts either ElementCorner or FiniteElement; both are copied
                    // just like edge points, so the branches differ only in the set of allowed
                    // types.
                    if (p.Type is Point.PointType.ElementCorner or Point.PointType.FiniteElement) // the ULS model gives unit-domain points of quadrilaterals and beams
                    {
                        var a = new Point(p.Id, p.X, p.Y, 0.0, p.Type);
                        retval.Add(a);
                    }
                    else if (p.Type == Point.PointType.ElementEdge)
                    {
                        var a = new Point(p.Id, p.X, p.Y, 0.0, p.Type);
                        retval.Add(a);
                    }
                    else
                    {
                        // An unsupported type aborts the whole call, and the points copied so far
                        // are discarded with the list.
                        throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal point type = " + p.Type);
                    }
                }
                return retval;
            }
            else if (side == CoreDefinitions.ElementSide.BothSides)
            {
                // Two separate passes keep all bottom copies together ahead of the top copies
                // instead of interleaving them.
                foreach (var p in resultPointLayer)
                {
                    if (p.Type == Point.PointType.ElementCorner)
                    {
                        var a = new Point(p.Id, p.X, p.Y, -1.0, p.Type);
                        retval.Add(a);
                    }
                    else if (p.Type == Point.PointType.ElementEdge)
                    {
                        var a = new Point(p.Id, p.X, p.Y, -1.0, p.Type);
                        retval.Add(a);
                    }
                    else
                    {
                        throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal point type = " + p.Type);
                    }
                }
                // The second pass repeats the type checks, but any unsupported type has already
                // thrown in the first pass.
                foreach (var p in resultPointLayer)
                {
                    if (p.Type == Point.PointType.ElementCorner)
                    {
                        var a = new Point(p.Id, p.X, p.Y, 1.0, p.Type);
                        retval.Add(a);
                    }
                    else if (p.Type == Point.PointType.ElementEdge)
                    {
                        var a = new Point(p.Id, p.X, p.Y, 1.0, p.Type);
                        retval.Add(a);
                    }
                    else
                    {
                        throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal point type = " + p.Type);
                    }
                }
                return retval;
            }
            else
            {
                throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal element side = " + side);
            }
        }

        /// <summary>
        /// Three-point variant for AllSidedStress: resultPointLayer must hold at least three
        /// points, whose X and Y give the first, middle and last positions along the line. Ids come
        /// from GetIndexEndPointsAndMidPoint, so for a line with enum value 1 both sides produce
        /// 101, 111 and 121 at z -1, then 301, 311 and 321 at z +1, and the middle produces 201,
        /// 211 and 221 at z 0.
        /// </summary>
        public static List<Point> GetResultPoints(List<Point> resultPointLayer, CoreDefinitions.ElementLine line, CoreDefinitions.ElementSide side, CoreDefinitions.ElementLineStressOption stressOption)
        {
            if (stressOption != CoreDefinitions.ElementLineStressOption.AllSidedStress)
            {
                throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal stress point option for stress extraction = " + stressOption);
            }

            var retval = new List<Point>();

            if (side == CoreDefinitions.ElementSide.BothSides)
            {
                if (line == CoreDefinitions.ElementLine.Undefined)
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Line not defined both sides.");

                if( (uint)line > 5 )
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Unknown line for both sides.");

                // Input points 0, 1 and 2 map to end-point digits 0, 1 and 2, so the order of the
                // input layer decides which point gets which id.
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 0, 0), resultPointLayer[0].X, resultPointLayer[0].Y, -1.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 1, 0), resultPointLayer[1].X, resultPointLayer[1].Y, -1.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 2, 0), resultPointLayer[2].X, resultPointLayer[2].Y, -1.0, Point.PointType.ElementEdge));
                // The top side reuses the same three in-plane positions with side digit 2, adding
                // 200 to each bottom id.
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 0, 2), resultPointLayer[0].X, resultPointLayer[0].Y,  1.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 1, 2), resultPointLayer[1].X, resultPointLayer[1].Y,  1.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 2, 2), resultPointLayer[2].X, resultPointLayer[2].Y,  1.0, Point.PointType.ElementEdge));
            }
            else if (side == CoreDefinitions.ElementSide.Middle)
            {
                if (line == CoreDefinitions.ElementLine.Undefined)
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Line not defined middle side.");

                if( (uint)line > 5 )
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Unknown line for middle side.");

                // The middle side uses side digit 1, so its ids fall between those of the bottom
                // and top sides.
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 0, 1), resultPointLayer[0].X, resultPointLayer[0].Y, 0.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 1, 1), resultPointLayer[1].X, resultPointLayer[1].Y, 0.0, Point.PointType.ElementEdge));
                retval.Add(new Point(GetIndexEndPointsAndMidPoint(line, 2, 1), resultPointLayer[2].X, resultPointLayer[2].Y, 0.0, Point.PointType.ElementEdge));
            }
            else
            {
                throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal side for stress extraction side = " + side);
            }

            // The ascending-id check holds for these layouts because the side digit outweighs the
            // end-point digit; input points beyond index 2 are ignored.
            for (var i = 0; i < retval.Count - 1; ++i)
            {
                if (retval[i].Id >= retval[i + 1].Id)
                {
                    throw new ApplicationException("Rdielcor.GetResultPoints -- Illegal result point index for stress extraction.");
                }
            }

            return retval;
        }
        #endregion

        #region Get Result Point From Line. Line's origin is in the half of the line
        /// <summary>
        /// Returns the result point from a line whose origin its 
        /// exactly on the mid of the line for FTRS and FQUS elements.
        /// </summary>
        public static Point GetResultHalfPointFromLine(CoreDefinitions.SesamFiniteElementType eltyp, CoreDefinitions.ElementLine line)
        {
            // Groups element types by unit-domain shape: the triangular types share one table, the
            // quadrilateral types another, and Scqs has its own, which also accepts Mid,
            // LineMidSide, Top and Bottom. Each returned point has Id 1, z 0 and type ElementEdge.
            switch (eltyp)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Scts:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    return GetResultHalfPointFromLineFtrs(line);
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return GetResultHalfPointFromLineFqus(line);
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return GetResultHalfPointFromLineScqs(line);
                default:
                    throw new NotImplementedException("Rdielcor.GetResultHalfPointFromLine -- unknown element type: " + eltyp);
            }
        }

        /// <summary>
        /// Same grouping as GetResultHalfPointFromLine. Each list holds the start, middle and end
        /// of the line with ids 1 to 3, and its middle entry equals the point
        /// GetResultHalfPointFromLine returns for the same type and line.
        /// </summary>
        public static List<Point> GetResultPointsAtHalfPointAndEndOfLine(CoreDefinitions.SesamFiniteElementType eltyp, CoreDefinitions.ElementLine line)
        {
            switch (eltyp)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return GetResultPointsAtHalfPointAndEndOfLineFtrs(line);
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return GetResultPointsAtHalfPointAndEndOfLineFqus(line);
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return GetResultPointsAtHalfPointAndEndOfLineScqs(line);
                default:
                    throw new NotImplementedException("Rdielcor.GetResultHalfPointFromLine -- unknown element type: " + eltyp);
            }
        }
   
        /// <summary>
        /// Triangle edges use the corners (-1, -1), (1, -1) and (0, 1): LineStart runs from (1, -1)
        /// to (0, 1), so its midpoint is (0.5, 0); LineEnd runs from (0, 1) to (-1, -1), giving
        /// (-0.5, 0); LineInternal is the base, with midpoint (0, -1).
        /// </summary>
        private static Point GetResultHalfPointFromLineFtrs(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new Point(1, 0.5, 0.0, 0.0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineEnd:
                    return new Point(1, -0.5, 0.0, 0.0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineInternal:
                    return new Point(1, 0.0, -1.0, 0.0, Point.PointType.ElementEdge);
                default:
                    throw new NotImplementedException("Rdielcor.GetResultHalfPointFromLineFtrs -- unknown element line: " + line);
            }
        } 
        
        /// <summary>
        /// Each list is ordered start, midpoint, end; taking LineStart, LineEnd and LineInternal in
        /// turn walks the triangle boundary, each line starting where the previous one ends.
        /// </summary>
        private static List<Point> GetResultPointsAtHalfPointAndEndOfLineFtrs(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new List<Point>
                        {
                            new Point(1, 1, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, 0.5, 0, 0.0, Point.PointType.ElementEdge),
                            new Point(3, 0, 1, 0.0, Point.PointType.ElementEdge)
                        };
                case CoreDefinitions.ElementLine.LineEnd:
                    return new List<Point>
                        {
                            new Point(1, 0, 1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, -0.5, 0, 0.0, Point.PointType.ElementEdge),
                            new Point(3, -1, -1, 0.0, Point.PointType.ElementEdge)
                        };
                case CoreDefinitions.ElementLine.LineInternal:
                    return new List<Point>
                        {
                            new Point(1, -1, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, 0, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(3, 1, -1, 0.0, Point.PointType.ElementEdge)
                        };
                default:
                    throw new NotImplementedException("Rdielcor.GetResultPointsAtHalfPointAndEndOfLineFtrs -- unknown element line: " + line);
            }
        }

        /// <summary>
        /// Edge midpoints of the square from -1 to 1: LineStart lies on y = -1, LineEnd on x = 1,
        /// LineInternal on y = 1 and LineExternal on x = -1.
        /// </summary>
        private static Point GetResultHalfPointFromLineFqus(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new Point(1, 0, -1, 0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineEnd:
                    return new Point(1, 1, 0, 0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineInternal:
                    return new Point(1, 0, 1, 0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineExternal:
                    return new Point(1, -1, 0, 0, Point.PointType.ElementEdge);
                default:
                    throw new NotImplementedException("Rdielcor.GetResultHalfPointFromLineFqus -- unknown element line: " + line);
            }
        }

        /// <summary>
        /// The points run counter-clockwise around the square: LineStart ends at (1, -1) where
        /// LineEnd starts, and so on until LineExternal returns to (-1, -1), the start of
        /// LineStart.
        /// </summary>
        private static List<Point> GetResultPointsAtHalfPointAndEndOfLineFqus(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new List<Point>
                        {
                            new Point(1, -1, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, 0, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(3, 1, -1, 0.0, Point.PointType.ElementEdge)
                        };
                case CoreDefinitions.ElementLine.LineEnd:
                    return new List<Point>
                        {
                            new Point(1, 1, -1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, 1, 0, 0.0, Point.PointType.ElementEdge),
                            new Point(3, 1, 1, 0.0, Point.PointType.ElementEdge)
                        };
                case CoreDefinitions.ElementLine.LineInternal:
                    return new List<Point>
                        {
                            new Point(1, 1, 1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, 0, 1, 0.0, Point.PointType.ElementEdge),
                            new Point(3, -1, 1, 0.0, Point.PointType.ElementEdge)
                        };
                case CoreDefinitions.ElementLine.LineExternal:
                    return new List<Point>
                        {
                            new Point(1, -1, 1, 0.0, Point.PointType.ElementEdge),
                            new Point(2, -1, 0, 0.0, Point.PointType.ElementEdge),
                            new Point(3, -1, -1, 0.0, Point.PointType.ElementEdge)
                        };
                default:
                    throw new NotImplementedException("Rdielcor.GetResultPointsAtHalfPointAndEndOfLineFqus -- unknown element line: " + line);
            }
        }

        /// <summary>
        /// The Scqs table maps lines differently from the quadrilateral table: LineStart lies on x
        /// = 1 and LineInternal on x = -1, Top and Bottom lie on y = 1 and y = -1, and Mid and
        /// LineMidSide both give the centre (0, 0).
        /// </summary>
        private static Point GetResultHalfPointFromLineScqs(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new Point(1, 1, 0, 0.0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.Mid:
                case CoreDefinitions.ElementLine.LineMidSide:
                    return new Point(1, 0, 0, 0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.LineInternal:
                    return new Point(1, -1, 0, 0.0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.Top:
                    return new Point(1, 0, 1, 0, Point.PointType.ElementEdge);
                case CoreDefinitions.ElementLine.Bottom:
                    return new Point(1, 0, -1, 0, Point.PointType.ElementEdge);
                default:
                    throw new NotImplementedException("Rdielcor.GetResultHalfPointFromLineScqs -- unknown element line: " + line);
            }
        }

        /// <summary>
        /// Mid and LineMidSide share a half point but differ here: Mid runs along x = 0 from (0,
        /// -1) to (0, 1), LineMidSide along y = 0 from (1, 0) to (-1, 0). The other lists follow
        /// the edges used by GetResultHalfPointFromLineScqs.
        /// </summary>
        private static List<Point> GetResultPointsAtHalfPointAndEndOfLineScqs(CoreDefinitions.ElementLine line)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.LineStart:
                    return new List<Point>
                    {
                        new Point(1, 1, -1, 0.0, Point.PointType.ElementEdge),
                        new Point(2, 1, 0, 0.0, Point.PointType.ElementEdge),
                        new Point(3, 1, 1, 0.0, Point.PointType.ElementEdge)
                    };
                case CoreDefinitions.ElementLine.Mid:
                    return new List<Point>
                    {
                        new Point(1, 0, -1, 0.0, Point.PointType.ElementEdge),
                        new Point(2, 0, 0, 0.0, Point.PointType.ElementEdge),
                        new Point(3, 0, 1, 0.0, Point.PointType.ElementEdge)
                    };
                case CoreDefinitions.ElementLine.LineInternal:
                    return new List<Point>
                    {
                        new Point(1, -1, 1, 0.0, Point.PointType.ElementEdge),
                        new Point(2, -1, 0, 0.0, Point.PointType.ElementEdge),
                        new Point(3, -1, -1, 0.0, Point.PointType.ElementEdge)
                    };
                case CoreDefinitions.ElementLine.Top:
                    return new List<Point>
                    {
                        new Point(1, 1, 1, 0.0, Point.PointType.ElementEdge),
                        new Point(2, 0, 1, 0.0, Point.PointType.ElementEdge),
                        new Point(3, -1, 1, 0.0, Point.PointType.ElementEdge)
                    };
                case CoreDefinitions.ElementLine.LineMidSide:
                    return new List<Point>
                    {
                        new Point(1, 1, 0, 0.0, Point.PointType.ElementEdge),
                        new Point(2, 0, 0, 0.0, Point.PointType.ElementEdge),
                        new Point(3, -1, 0, 0.0, Point.PointType.ElementEdge)
                    };
                case CoreDefinitions.ElementLine.Bottom:
                    return new List<Point>
                    {
                        new Point(1, -1, -1, 0.0, Point.PointType.ElementEdge),
                        new Point(2, 0, -1, 0.0, Point.PointType.ElementEdge),
                        new Point(3, 1, -1, 0.0, Point.PointType.ElementEdge)
                    };
                default:
                    throw new NotImplementedException("Rdielcor.GetResultPointsAtHalfPointAndEndOfLineScqs -- unknown element line: " + line);
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Cleared by ComputeTex before the matrix is built; Tex and TexMidSide test it.
        /// </summary>
        private bool TexIsNotComputed { get; set; }

        /// <summary>
        /// Cleared only inside ComputeTexMex, and only when Nok is 2.
        /// </summary>
        private bool TexMexIsNotComputed { get; set; }

        /// <summary>
        /// Raw coordinate block of Nfield - 3 values following the three header slots; GetLfData
        /// writes it back unchanged.
        /// </summary>
        internal double[] Coords { get; private set; }
        #endregion // Internal Properties

        #region ComputeTex methods

        /// <summary>
        /// 1D case: the result points at the mandatory grid positions are related to the
        /// unit-domain corner nodes. Equal counts go through GetMatrixFromList, which for one
        /// dimension handles only two points; fewer result points than nodes is accepted only for
        /// Truss, which gets an identity matrix sized to the node count; more result points always
        /// throws.
        /// </summary>
        private void ComputeTex1D(double[] ipoint)
        {
            var resultPoints = ComputeMandatoryResultPoints(Ieltyp, ipoint);
            var nodalPoints = CoreDefinitions.GetNodalPointUnitDomainCornerNodeCoordinates(Ieltyp);

            // This test comes first so that too many result points give their own message even for
            // Truss.
            if (resultPoints.Count > nodalPoints.Count)
            {
                throw new ApplicationException(string.Format("Rdielcor.ComputeTex.ComputeTex1D -- Too many result points for element type = {0},   resultPoints.Count = {1},   nodalPoints.Count = {2}", Ieltyp, resultPoints.Count, nodalPoints.Count));
            }

            if (resultPoints.Count != nodalPoints.Count)
            {
                if (Ieltyp == CoreDefinitions.SesamFiniteElementType.Truss)
                {
                    // The identity matrix takes its size from the nodal points, not from the
                    // smaller number of result points found.
                    _tex = Extrapolation.TexIdentity(nodalPoints.Count);
                }
                else
                {
                    throw new ApplicationException("Rdielcor.ComputeTex.ComputeTex1D -- The number of result points and the number of nodal points are not equal for element type " + Ieltyp + "-- Number of result points = " + resultPoints.Count.ToString(CultureInfo.InvariantCulture) + " -- Number of nodal points = " + nodalPoints.Count.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                // The switch has only a default branch, so every 1D type with matching counts
                // takes the same path.
                switch (Ieltyp)
                {
                    default:
                        _tex = Extrapolation.Tex(
                            nodalPoints.Count,
                            GetMatrixFromList(1, resultPoints),
                            GetMatrixFromList(1, nodalPoints));
                        break;
                }
            }
        }

        /// <summary>
        /// 2D case: Trig3 is the only type allowed fewer result points than nodes and gets an
        /// identity matrix. With equal counts the four listed shell types also get a midside
        /// matrix, while the others get only the corner matrix from the three- or four-point
        /// formulation of GetMatrixFromList.
        /// </summary>
        private void ComputeTex2D(double[] ipoint)
        {
            var resultPoints = ComputeMandatoryResultPoints(Ieltyp, ipoint);
            var nodalPoints = CoreDefinitions.GetNodalPointUnitDomainCornerNodeCoordinates(Ieltyp);

            // Checked before the count equality, so an excess of result points always throws, even
            // for Trig3.
            if (resultPoints.Count > nodalPoints.Count)
            {
                throw new ApplicationException(string.Format("Rdielcor.ComputeTex.ComputeTex2D -- Too many result points for element type = {0},   resultPoints.Count = {1},   nodalPoints.Count = {2}", Ieltyp, resultPoints.Count, nodalPoints.Count));
            }

            if (resultPoints.Count != nodalPoints.Count)
            {
                if (Ieltyp == CoreDefinitions.SesamFiniteElementType.Trig3)
                {
                    _tex = Extrapolation.TexIdentity(nodalPoints.Count);
                }
                else
                {
                    throw new ApplicationException(string.Format("Rdielcor.ComputeTex.ComputeTex2D -- The number of result points and the number of nodal points are not equal for element type {0} -- Number of result points = {1} -- Number of nodal points = {2}", Ieltyp, resultPoints.Count, nodalPoints.Count));
                }
            }
            else
            {
                switch (Ieltyp)
                {
                    // These types go through ComputeMidSideNodeTex, which fills both _tex and
                    // _texMidSide from one result-point matrix.
                    case CoreDefinitions.SesamFiniteElementType.Quad4MidSidedShell:
                    case CoreDefinitions.SesamFiniteElementType.Tri6MidSidedShell:
                    case CoreDefinitions.SesamFiniteElementType.Scqs:
                    case CoreDefinitions.SesamFiniteElementType.Scts:
                        ComputeMidSideNodeTex(2, resultPoints, nodalPoints);
                        break;
                    default:
                        // For the remaining 2D types only _tex is set, so TexMidSide returns null
                        // for them.
                        _tex = Extrapolation.Tex(nodalPoints.Count, GetMatrixFromList(2, resultPoints), GetMatrixFromList(2, nodalPoints));
                        break;
                }
            }
        }

        /// <summary>
        /// 3D case: when the counts differ, Penta6 swaps the grid points for the fixed prism
        /// points, six points being the only prism size GetMatrixFromList handles, Tet4 gets an
        /// identity matrix, and any other type throws. With equal counts Hex20, Penta15 and Tet10
        /// also compute the midside matrix.
        /// </summary>
        private void ComputeTex3D(double[] ipoint)
        {
            var resultPoints = ComputeMandatoryResultPoints(Ieltyp, ipoint);
            var nodalPoints = CoreDefinitions.GetNodalPointUnitDomainCornerNodeCoordinates(Ieltyp);

            if (resultPoints.Count > nodalPoints.Count)
            {
                throw new ApplicationException(string.Format("Rdielcor.ComputeTex.ComputeTex3D -- Too many result points for element type = {0},   resultPoints.Count = {1},   nodalPoints.Count = {2}", Ieltyp, resultPoints.Count, nodalPoints.Count));
            }

            if (resultPoints.Count != nodalPoints.Count)
            {
                switch (Ieltyp)
                {
                    case CoreDefinitions.SesamFiniteElementType.Penta6:
                        // The grid-derived result points are not used for Penta6 here; only the
                        // fixed unit-domain points from GetMandatoryResultPointsTriangularPrism
                        // enter the matrix.
                        _tex = Extrapolation.Tex(nodalPoints.Count, GetMatrixFromList(3, GetMandatoryResultPointsTriangularPrism()), GetMatrixFromList(3, nodalPoints));
                        break;
                    case CoreDefinitions.SesamFiniteElementType.Tet4:
                        _tex = Extrapolation.TexIdentity(nodalPoints.Count);
                        break;
                    default:
                        throw new ApplicationException("Rdielcor.ComputeTex.ComputeTex3D -- The number of result points and the number of nodal points are not equal for element type " + Ieltyp + "-- Number of result points = " + resultPoints.Count.ToString(CultureInfo.InvariantCulture) + " -- Number of nodal points = " + nodalPoints.Count.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                // Types not listed, such as Hex8, get only the corner matrix, from the four-, six-
                // or eight-point 3D formulation.
                switch (Ieltyp)
                {
                    case CoreDefinitions.SesamFiniteElementType.Hex20:
                    case CoreDefinitions.SesamFiniteElementType.Penta15:
                    case CoreDefinitions.SesamFiniteElementType.Tet10:
                        ComputeMidSideNodeTex(3, resultPoints, nodalPoints);
                        break;
                    default:
                        _tex = Extrapolation.Tex(nodalPoints.Count, GetMatrixFromList(3, resultPoints), GetMatrixFromList(3, nodalPoints));
                        break;
                }
            }
        }

        /// <summary>
        /// Reuses one result-point matrix for two extrapolations: first to the corner nodes into
        /// _tex, then to the midside nodes into _texMidSide. The midside step needs as many result
        /// points as midside nodes; if they differ it throws after _tex has already been replaced.
        /// </summary>
        private void ComputeMidSideNodeTex(int elementFormulationDimension, List<Point> resultPoints, List<Point> nodalPoints)
        {
            var listMatrix = GetMatrixFromList(elementFormulationDimension, resultPoints);
            _tex = Extrapolation.Tex(nodalPoints.Count, listMatrix, GetMatrixFromList(elementFormulationDimension, nodalPoints));
            var nodalPointsMidSide = CoreDefinitions.GetNodalPointUnitDomainMidSideCoordinates(Ieltyp);
            // The count test comes after the corner matrix is built, so the corner step also needs
            // the result and corner counts to match, which the calling routine has already
            // checked.
            if (resultPoints.Count == nodalPointsMidSide.Count)
            {
                _texMidSide = Extrapolation.Tex(nodalPointsMidSide.Count, listMatrix, GetMatrixFromList(elementFormulationDimension, nodalPointsMidSide));
                return;
            }

            throw new ApplicationException("Rdielcor.ComputeTex.ComputeTex2D.ComputeTexCurvedShells -- The number of result points and the number of midside nodal points are not equal -- Number of result points = " + resultPoints.Count.ToString(CultureInfo.InvariantCulture) + " -- Number of midside nodal points = " + nodalPointsMidSide.Count.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get a list of nodes as a one-dimensional vector [x1 x2 ... xn y1 y2... yn ...]    
        /// </summary>
        /// <param name="elementFormulationDimension"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private double[] GetMatrixFromList(int elementFormulationDimension, List<Point> list)
        {
            var retval = new double[0];
            // Picks a formulation from the point count and dimension and writes it as one row per
            // term, each row listing that term at every point, so the result always holds count
            // times count values. With four 2D points the rows are x, y, x*y and 1, so for (-1,
            // -1), (1, -1), (-1, 1) and (1, 1) the x*y row is 1, -1, -1, 1.
            switch (list.Count)
            {
                case 2:
                    switch (elementFormulationDimension)
                    {
                        case 1:
                            // Two points in one dimension give the 2x2 layout [x0, x1, 1, 1], with
                            // rows x and the constant.
                            retval = new double[] { list[0].X, list[1].X, 1, 1 };
                            break;
                    }
                    break;
                case 3:
                    switch (elementFormulationDimension)
                    {
                        // Three 2D points use the linear terms x, y and 1.
                        case 2:
                            retval = [
                                        list[0].X, list[1].X, list[2].X, // x..
                                        list[0].Y, list[1].Y, list[2].Y, // y..
                                        1, 1, 1
                                    ];
                            break;
                    }
                    break;
                case 4:
                    switch (elementFormulationDimension)
                    {
                        case 2:
                            retval = new double[] 
                            {
                                list[0].X,   list[1].X,   list[2].X,   list[3].X,               
                                list[0].Y,   list[1].Y,   list[2].Y,   list[3].Y,   
                                list[0].X * list[0].Y, list[1].X * list[1].Y, list[2].X * list[2].Y, list[3].X * list[3].Y, 
                                1, 1, 1, 1 
                            };
                            break;
                        // Four 3D points use x, y, z and 1, a fully linear set without product
                        // terms.
                        case 3:
                            retval = new double[] 
                            {
                                list[0].X,   list[1].X,   list[2].X,   list[3].X,               
                                list[0].Y,   list[1].Y,   list[2].Y,   list[3].Y,   
                                list[0].Z, list[1].Z, list[2].Z, list[3].Z, 
                                1, 1, 1, 1 
                            };
                            break;
                    }
                    break;
                // Six 3D points use x, y, z, x*z, y*z and 1, so at any fixed z the set is linear
                // in x and y.
                case 6:
                    switch (elementFormulationDimension)
                    {
                        case 3:
                            retval = new double[] {
                                                      list[0].X,   list[1].X,   list[2].X,   list[3].X,   list[4].X,   list[5].X, 
                                                      list[0].Y,   list[1].Y,   list[2].Y,   list[3].Y,   list[4].Y,   list[5].Y,   
                                                      list[0].Z,   list[1].Z,   list[2].Z,   list[3].Z,   list[4].Z,   list[5].Z,   
                                                      list[0].X * list[0].Z, list[1].X * list[1].Z, list[2].X * list[2].Z, list[3].X * list[3].Z, list[4].X * list[4].Z, list[5].X * list[5].Z, 
                                                      list[0].Y * list[0].Z, list[1].Y * list[1].Z, list[2].Y * list[2].Z, list[3].Y * list[3].Z, list[4].Y * list[4].Z, list[5].Y * list[5].Z, 
                                                      1,   1,  1,  1,  1,   1 };
                            break;
                        }
                    break;
                // Eight 3D points use every product up to x*y*z, eight terms for eight points.
                case 8:
                    switch (elementFormulationDimension)
                    {
                        case 3:
                            retval = new double[] {
                                                      list[0].X,   list[1].X,   list[2].X,   list[3].X,   list[4].X,   list[5].X,   list[6].X,   list[7].X,     
                                                      list[0].Y,   list[1].Y,   list[2].Y,   list[3].Y,   list[4].Y,   list[5].Y,   list[6].Y,   list[7].Y,   
                                                      list[0].Z,   list[1].Z,   list[2].Z,   list[3].Z,   list[4].Z,   list[5].Z,   list[6].Z,   list[7].Z,                  
                                                      list[0].X * list[0].Y, list[1].X * list[1].Y, list[2].X * list[2].Y, list[3].X * list[3].Y, list[4].X * list[4].Y, list[5].X * list[5].Y, list[6].X * list[6].Y, list[7].X * list[7].Y,
                                                      list[0].X * list[0].Z, list[1].X * list[1].Z, list[2].X * list[2].Z, list[3].X * list[3].Z, list[4].X * list[4].Z, list[5].X * list[5].Z, list[6].X * list[6].Z, list[7].X * list[7].Z,
                                                      list[0].Y * list[0].Z, list[1].Y * list[1].Z, list[2].Y * list[2].Z, list[3].Y * list[3].Z, list[4].Y * list[4].Z, list[5].Y * list[5].Z, list[6].Y * list[6].Z, list[7].Y * list[7].Z,
                                                      list[0].X * list[0].Y * list[0].Z, list[1].X * list[1].Y * list[1].Z, list[2].X * list[2].Y * list[2].Z, list[3].X * list[3].Y * list[3].Z, list[4].X * list[4].Y * list[4].Z, list[5].X * list[5].Y * list[5].Z, list[6].X * list[6].Y * list[6].Z, list[7].X * list[7].Y * list[7].Z,
                                                      1,   1,  1,  1,  1,   1,  1,  1 };
                            break;
                    }
                    break;
            }

            // An empty array signals that no formulation matched, for example five points, or
            // three points in three dimensions.
            if (retval.Length == 0)
            {
                throw new NotImplementedException("Rdielcor.GetMatrixFromList - not implemented for matrix dimension = " + list.Count.ToString(CultureInfo.InvariantCulture));
            }

            return retval;
        }

        /// <summary>
        /// Computes mandatory result point indices.
        /// </summary>
        /// <returns>A list of result points sorted by ID.</returns>
        private List<int> ComputeMandatoryResultPointIndices(MandatoryPointList<int> list, double[] ipoint)
        {
            // pointIndex counts every grid slot while idxIndex counts only the active ones, so the
            // returned values are positions in the compacted list of active points. With a 3 by 3
            // layer, all points active, Xi {1, 3, 1, 3} and Eta {1, 1, 3, 3}, layer 0 yields 0, 2,
            // 6 and 8 and layer 1 continues with 9, 11, 15 and 17.
            var retval = new List<int>();
            var pointIndex = 0;
            var idxIndex = 0;

            // loop over all points in ipoint
            for (var k = 0; k < Nok; k++)
            {
                // The mandatory offset restarts for each layer, so the same in-plane positions are
                // matched again in every k layer; only Xi and Eta are compared and k plays no
                // part.
                int idxArrayOffset = 0;
                for (var j = 0; j < Noj; j++)
                {
                    for (var i = 0; i < Noi; i++)
                    {
                        // Inactive slots neither advance idxIndex nor take part in the match, so
                        // they never appear in the result.
                        if (ipoint[pointIndex] > 0.0)
                        {
                            if (i + 1 == list.Xi[idxArrayOffset] && j + 1 == list.Eta[idxArrayOffset])
                            {
                                retval.Add(idxIndex);
                                // Entries must be listed in scan order, i fastest then j, because
                                // the offset moves on only after a match; an entry out of order
                                // would stop all later matches in that layer.
                                idxArrayOffset++; // point recorded, get next point
                            }
                            idxIndex++;
                        }
                        pointIndex++;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Computes mandatory result points as a list of points
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ipoint"></param>
        /// <returns>A List of Points sorted by id.</returns>
        private List<Point> ComputeMandatoryResultPoints(MandatoryPointList<int> list, double[] ipoint)
        {
            // Dimensions 1 to 3 are accepted. For dimension 2 only the first k layer is scanned
            // and z is set to 0; otherwise all layers are scanned with Gamma[k] as z. Unlike the
            // index variant, the offset is not reset between layers, so a list of eight positions
            // on a two-layer grid matches four in layer 0 and the remaining four in layer 1.
            var retval = new List<Point>();
            if (list.NumberOfDimensions > 0 && list.NumberOfDimensions < 4)
            {
                int pointIndex = 0;
                // With one layer for dimension 2, pointIndex stops after Noi * Noj slots and later
                // layers of ipoint are never read.
                int kLength = list.NumberOfDimensions == 2 ? 1 : Nok;
                var idArrayOffset = 0; 
                for (int k = 0; k < kLength; k++)
                {
                    for (int j = 0; j < Noj; j++)
                    {
                        for (int i = 0; i < Noi; i++)
                        {                           
                            // A slot counts as mandatory only if it is active and sits at the next
                            // expected position; if the slot at an expected position is inactive,
                            // the offset stays put, so that entry and the ones after it are not
                            // matched in this scan.
                            if (ipoint[pointIndex] > 0.0 && i + 1 == list.Xi[idArrayOffset] && j + 1 == list.Eta[idArrayOffset])
                            {
                                var id = Convert.ToInt32(ipoint[pointIndex]);
                                // The returned Ids come from ipoint, not from the position in the
                                // list, so the result is ordered by grid scan order.
                                retval.Add(list.NumberOfDimensions == 2 ?
                                    new Point(id, Alpha[i], Beta[j], 0.0) :
                                    new Point(id, Alpha[i], Beta[j], Gamma[k]));
                                idArrayOffset++; // add next point
                            }
                            pointIndex++;
                        }
                    }
                }
                return retval;
            }

            throw new ArgumentException("Rdielcor.ComputeMandatoryResultPoints -- Invoked with the wrong number of Finite Element Formulation Dimension = " + list.NumberOfDimensions.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Computes mandatory result point layers as a list of points
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ipoint"></param>
        /// <returns>A List of Points sorted by id.</returns>
        private List<IResultPointLayer> ComputeMandatoryResultPointLayers(MandatoryPointList<int> list, double[] ipoint)
        {
            // One layer per k with the offset reset each time. For Tet10 the second layer starts
            // at offset 3, so layer 0 matches the first three positions and layer 1 only the
            // fourth. If Xi is {1, 3, 2, 2} and Eta {1, 1, 3, 2}, as built for Noi 3 and Noj 3,
            // layer 1 keeps only the point at 0-based i = 1, j = 1.
            var retval = new List<IResultPointLayer>(Nok);
            var pointIndex = 0;
            for (var k = 0; k < Nok; k++)
            {
                int idArrayOffset = 0;

                // Only the second layer is shifted; with more than two layers, the third and later
                // start at offset 0 again.
                if (Ieltyp == CoreDefinitions.SesamFiniteElementType.Tet10 && k == 1)
                {
                    idArrayOffset += 3;
                }

                var points = new List<Point>();
                for (var j = 0; j < Noj; j++)
                {
                    for (var i = 0; i < Noi; i++)
                    {
                        if (ipoint[pointIndex] > 0.0 && i + 1 == list.Xi[idArrayOffset] && j + 1 == list.Eta[idArrayOffset])
                        {
                            points.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                            idArrayOffset++;
                        }
                        pointIndex++;
                    }
                }

                // Every layer is added, empty or not, so the result keeps one entry per k and
                // layer positions match Gamma indices.
                retval.Add(ResultPointLayerFactory.Create(points));
            }
            return retval;
        }

        /// <summary>
        /// Computes non-mandatory result point layers as a list of points
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ipoint"></param>
        /// <returns>A List of Points sorted by id.</returns>
        private List<IResultPointLayer> ComputeNonMandatoryResultPointLayers(MandatoryPointList<int> list, double[] ipoint)
        {
            // Matched mandatory points only move the offset; every other active point is added,
            // except for Tet10, whose layers are always built from empty lists.
            var retval = new List<IResultPointLayer>(Nok);
            var pointIndex = 0;
            for (var k = 0; k < Nok; k++)
            {
                // The offset restarts per layer as in ComputeMandatoryResultPointLayers, but
                // without the Tet10 shift.
                var idPointArray = 0;
                var points = new List<Point>();
                for (var j = 0; j < Noj; j++)
                {
                    for (int i = 0; i < Noi; i++)
                    {
                        if (ipoint[pointIndex] > 0.0) 
                        {
                            if (i + 1 == list.Xi[idPointArray] && j + 1 == list.Eta[idPointArray])
                            {
                                idPointArray++;
                            }
                            else if( Ieltyp != CoreDefinitions.SesamFiniteElementType.Tet10 )
                            {
                                points.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                            }
                        }
                        pointIndex++;
                    }
                }

                retval.Add(ResultPointLayerFactory.Create(points));
            }
            return retval;
        }


        /// <summary>
        /// Lists, per element type, the 1-based grid positions that the scans treat as mandatory;
        /// the 3D lists repeat the in-plane positions for layer 1 and layer Nok. Noi / 2 + 1 uses
        /// integer division, so Noi 5 gives 3, the middle column, and Noi 4 also gives 3. The
        /// values are taken from the instance's grid sizes at call time, so with the default
        /// constructor they are built from zeros.
        /// </summary>
        private MandatoryPointList<int> GetMandatoryPointIndices(CoreDefinitions.SesamFiniteElementType elementType)
        {
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Bar2: // 1D
                    // Bar2 and Truss differ only in the second position of their first array, 3
                    // against 2.
                    return new MandatoryPointList<int>(2, new[] { 1, 3 }, new[] { 1, 1 }, new[] { 1, 1 }, 1);
                case CoreDefinitions.SesamFiniteElementType.Truss: // 1D
                case CoreDefinitions.SesamFiniteElementType.Bar1N:
                    return new MandatoryPointList<int>(2, new[] { 1, 2 }, new[] { 1, 1 }, new[] { 1, 1 }, 1);
                // The following cases apply to 2D elements which output result points over a spatial plane
                // of the rdpoints.
                case CoreDefinitions.SesamFiniteElementType.Trig3: // 2D
                case CoreDefinitions.SesamFiniteElementType.Tri6MidSidedShell: // 2D
                case CoreDefinitions.SesamFiniteElementType.Tria3: // 2D
                case CoreDefinitions.SesamFiniteElementType.Tria6: // 2D
                case CoreDefinitions.SesamFiniteElementType.Ftrs: // 2D
                case CoreDefinitions.SesamFiniteElementType.Scts: // 2D
                    // Triangles take three positions in scan order: the two ends of the first row
                    // and the middle column of the last row.
                    return new MandatoryPointList<int>(3, new[] { 1, this.Noi, this.Noi / 2 + 1 }, new[] { 1, 1, this.Noj });   // Triangular result points over spatial plane.
                case CoreDefinitions.SesamFiniteElementType.Quad4: // 2D
                case CoreDefinitions.SesamFiniteElementType.Quad8: // 2D
                case CoreDefinitions.SesamFiniteElementType.Fqus: // 2D
                case CoreDefinitions.SesamFiniteElementType.Scqs: // 2D
                case CoreDefinitions.SesamFiniteElementType.Quad4MidSidedShell: // 2D
                case CoreDefinitions.SesamFiniteElementType.Quad4Shell: // 2D
                    // Quadrilaterals take the four corners of the layer in scan order: both ends
                    // of the first row, then both ends of the last row.
                    return new MandatoryPointList<int>(4, new[] { 1, this.Noi, 1, this.Noi }, new[] { 1, 1, this.Noj, this.Noj });   // Quadrilateral result points over spatial plane.
                case CoreDefinitions.SesamFiniteElementType.Hex8: // 3D
                case CoreDefinitions.SesamFiniteElementType.Hex20:// 3D
                    // The hexahedral list is the quadrilateral corners twice, paired with layer 1
                    // for the first four and layer Nok for the last four.
                    return new MandatoryPointList<int>(8, new[] { 1, this.Noi, 1, this.Noi, 1, this.Noi, 1, this.Noi }, new[] { 1, 1, this.Noj, this.Noj, 1, 1, this.Noj, this.Noj }, new[] { 1, 1, 1, 1, Nok, Nok, Nok, Nok }, 3);  // hexa element with result points over a spacial plane and in the third dimension from top to bottom
                case CoreDefinitions.SesamFiniteElementType.Penta15:// 3D
                case CoreDefinitions.SesamFiniteElementType.Penta6:// 3D
                    // The prism list is the triangle positions twice, once for layer 1 and once
                    // for layer Nok.
                    return new MandatoryPointList<int>(6, new[] { 1, this.Noi, this.Noi / 2 + 1, 1, this.Noi, this.Noi / 2 + 1 }, new[] { 1, 1, this.Noj, 1, 1, this.Noj }, new[] { 1, 1, 1, Nok, Nok, Nok }, 3);  // penta element with result points over a spacial plane and in the third dimension from top to bottom
                case CoreDefinitions.SesamFiniteElementType.Tet4: // 3D
                case CoreDefinitions.SesamFiniteElementType.Tet10:// 3D
                    // The tetrahedral list takes the three triangle positions in layer 1 plus one
                    // position at the middle of the grid in layer Nok, which the Tet10 offset of 3
                    // in the layer scans relies on.
                    return new MandatoryPointList<int>(4, new[] { 1, this.Noi, this.Noi / 2 + 1, this.Noi / 2 + 1 }, new[] { 1, 1, this.Noj, this.Noj / 2 + 1 }, new[] { 1, 1, 1, this.Nok }, 3);  // tetra 4 and 10 element with result points over a spacial plane and in the third dimension from top to bottom
                default:
                    throw new NotImplementedException("Rdielcor.GetMandatoryPointIndices -- Illegal element type -- elementType = " + elementType);
            }
        }

        /// <summary>
        /// Fixed six points used by ComputeTex3D for Penta6 instead of grid points, ids 1 to 6:
        /// three at z = -1/√3 and the same three at z = +1/√3; their in-plane centroid is (0,
        /// -1/3).
        /// </summary>
        private static List<Point> GetMandatoryResultPointsTriangularPrism()
        {
            return new List<Point> {
                new Point(1, -0.4, -0.6, -1.0 / Math.Sqrt(3.0)),
                new Point(2,  0.4, -0.6, -1.0 / Math.Sqrt(3.0)),
                new Point(3,  0.0,  0.2, -1.0 / Math.Sqrt(3.0)),
                new Point(4, -0.4, -0.6,  1.0 / Math.Sqrt(3.0)),
                new Point(5,  0.4, -0.6,  1.0 / Math.Sqrt(3.0)),
                new Point(6,  0.0,  0.2,  1.0 / Math.Sqrt(3.0))
            };
        }

        /// <summary>
        /// Four fixed points with ids 1 to 4; the first, second and fourth share x and y with the
        /// triangle corners (-1, -1), (1, -1) and (0, 1) used in the tables below.
        /// </summary>
        private static List<Point> GetMandatoryResultPointsTetrahedron()
        {
            return new List<Point> {
                new Point(1, -1, -1, -1), 
                new Point(2,  1, -1, -1), 
                new Point(3,  0, -1.0 / 3.0,  1.0),
                new Point(4,  0,  1, -1)
            };
        }

        /// <summary>
        /// Two fixed points at x = -1 and x = 1 on the axis, ids 1 and 2.
        /// </summary>
        private static List<Point> GetMandatoryResultPointsTruss()
        {
            return new List<Point> 
            {
                new Point(1, -1, 0, 0), 
                new Point(2,  1, 0, 0),
            };
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sesam A Context -- this standard set is used by the standard SIF API.
        /// Gives a list of points in the element domain for all Finite Elements in Sesam in the sesam reference domain. 
        /// 
        /// For Curved Shell elements, corrected, compared to Sesam documentation. The 3rd Gauss points should be in the z=0 plane (corresponding to 
        /// the middle plane of the element)
        /// </summary>
        /// <param name="elementType">Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(elementType);</param>
        /// <returns>Gives a list of points as described above</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static List<Point> GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(CoreDefinitions.SesamFiniteElementType elementType, CoreDefinitions.SesamCoreContext sesamCoreContext = CoreDefinitions.SesamCoreContext.SesamCore)
        {
            // The default context delegates entirely to the B set; the SesamAnalyzer context
            // differs only for Scts and Scqs, whose lists add a centre point per layer, 8 and 10
            // points instead of 6 and 8, and renumber the ids around it. Any other context value
            // throws.
            switch (sesamCoreContext)
            {
                case CoreDefinitions.SesamCoreContext.SesamCore:
                    return GetTheStandardUnitDomainResultPointCoordinatesOfSesamB(elementType);
                case CoreDefinitions.SesamCoreContext.SesamAnalyzer:
                    switch (elementType)
                    {
                        case CoreDefinitions.SesamFiniteElementType.Scts:
                            return GetUnitDomainResultPointCoordinatesScts();
                        case CoreDefinitions.SesamFiniteElementType.Scqs:
                            return GetUnitDomainResultPointCoordinatesScqs();
                        default:
                            return GetTheStandardUnitDomainResultPointCoordinatesOfSesamB(elementType);
                    }
                default:
                    throw new ApplicationException("Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA -- Unknown context = " + sesamCoreContext);
            }
        }


        /// <summary>
        /// Sesam B Context -- this set of result points is required by FAF extraction routine.
        /// Gives a list of points in the element domain for all Finite Elements in Sesam in the sesam reference domain.
        /// </summary>
        /// <param name="elementType">Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamB(elementType);</param>
        /// <returns>Gives a list of points as described above</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static List<Point> GetTheStandardUnitDomainResultPointCoordinatesOfSesamB(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Each list holds the bottom layer, then the top layer, with ids numbered straight
            // through.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Trig3:
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    // The third point (0, -1/3) is the centroid of the corners (-1, -1), (1, -1)
                    // and (0, 1); the layers are ids 1 to 4 at z -1 and 5 to 8 at z +1.
                    return new List<Point> {
                        new Point(1, -1, -1, -1), 
                        new Point(2,  1, -1, -1), 
                        new Point(3,  0,  -0.3333333333333333, -1),
                        new Point(4,  0,  1, -1), 
                        new Point(5, -1, -1,  1), 
                        new Point(6,  1, -1,  1), 
                        new Point(7,  0,  -0.3333333333333333,  1),
                        new Point(8,  0,  1,  1)
                    };
                // The corners are pulled in to (-0.4, -0.6), (0.4, -0.6) and (0, 0.2), whose
                // centroid is the same (0, -1/3) as for the full triangle.
                case CoreDefinitions.SesamFiniteElementType.Tri6MidSidedShell:
                    return new List<Point> {
                        new Point(1, -0.4, -0.6, -1), 
                        new Point(2,  0.4, -0.6, -1), 
                        new Point(3,  0,  -0.3333333333333333, -1),
                        new Point(4,  0,  0.2, -1), 
                        new Point(5, -0.4, -0.6,  1), 
                        new Point(6,  0.4, -0.6,  1), 
                        new Point(7,  0,  -0.3333333333333333,  1),
                        new Point(8,  0,  0.2,  1)
                    };
                case CoreDefinitions.SesamFiniteElementType.Quad4MidSidedShell:
                case CoreDefinitions.SesamFiniteElementType.Quad4Shell:
                    // The shell variants use ±1/√3 in plane instead of the corners ±1, and keep
                    // the centre (0, 0) third in each layer.
                    return new List<Point> {
                        new Point(1, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1), 
                        new Point(2,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1), 
                        new Point(3,  0,             0             , -1),
                        new Point(4, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1), 
                        new Point(5,  1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1), 
                        new Point(6, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3),  1), 
                        new Point(7,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3),  1), 
                        new Point(8,  0,                0,               1),
                        new Point(9, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3),  1), 
                        new Point(10, 1 / Math.Sqrt(3),  1 / Math.Sqrt(3),  1) 
                    };
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    // The centre (0, 0) comes third in each layer, so the layers are ids 1 to 5 at
                    // z -1 and 6 to 10 at z +1.
                    return new List<Point> {
                        new Point(1, -1, -1, -1), 
                        new Point(2,  1, -1, -1), 
                        new Point(3,  0,  0, -1),
                        new Point(4, -1,  1, -1),
                        new Point(5,  1,  1, -1),
                        new Point(6, -1, -1,  1), 
                        new Point(7,  1, -1,  1), 
                        new Point(8,  0,  0,  1),
                        new Point(9, -1,  1,  1),
                        new Point(10, 1, 1,   1)
                    };
                // Scts and Scqs use z = ±1/√3 instead of ±1 and carry no centre point here, giving
                // 6 and 8 points.
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return new List<Point>
                    {
                        new Point(1, -1 / 2.0, -2 / 3.0, -1 / Math.Sqrt(3)), 
                        new Point(2,  1 / 2.0, -2 / 3.0, -1 / Math.Sqrt(3)), 
                        new Point(3,  0      ,  1 / 3.0, -1 / Math.Sqrt(3)),
                        new Point(4, -1 / 2.0, -2 / 3.0,  1 / Math.Sqrt(3)), 
                        new Point(5,  1 / 2.0, -2 / 3.0,  1 / Math.Sqrt(3)), 
                        new Point(6,  0      ,  1 / 3.0,  1 / Math.Sqrt(3))
                    };
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    // Scqs lists the four in-plane positions per layer in scan order, without a
                    // centre point, so the top layer starts at id 5.
                    return new List<Point>
                    {
                        new Point(1, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                        new Point(2,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                        new Point(3, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                        new Point(4,  1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                        new Point(5, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3)), 
                        new Point(6,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3)), 
                        new Point(7, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3),  1 / Math.Sqrt(3)), 
                        new Point(8,  1 / Math.Sqrt(3),  1 / Math.Sqrt(3), 1 / Math.Sqrt(3)) 
                    };
                default:
                    throw new NotImplementedException("GetTheStandardUnitDomainResultPointCoordinatesOfSesam - element type = " + elementType);
            }
        }
        
        /// <summary>
        /// For result extraction only of the Membrane elements SCTS & SCQS
        /// </summary>
        /// <returns>List of result points</returns>
        private static List<Point> GetUnitDomainResultPointCoordinatesScts()
        {
            // The same corner points as the Scts list of the B set plus the centre (0, -1/3) third
            // in each layer, which moves the top-layer ids to 5 to 8.
            return new List<Point>
            {
                new Point(1, -1 / 2.0, -2 / 3.0, -1 / Math.Sqrt(3)), 
                new Point(2,  1 / 2.0, -2 / 3.0, -1 / Math.Sqrt(3)), 
                new Point(3,  0      , -1 / 3.0, -1 / Math.Sqrt(3)),
                new Point(4,  0      ,  1 / 3.0, -1 / Math.Sqrt(3)), 
                new Point(5, -1 / 2.0, -2 / 3.0,  1 / Math.Sqrt(3)), 
                new Point(6,  1 / 2.0, -2 / 3.0,  1 / Math.Sqrt(3)), 
                new Point(7,  0      , -1 / 3.0,  1 / Math.Sqrt(3)),
                new Point(8,  0      ,  1 / 3.0,  1 / Math.Sqrt(3))
            };
        }
        
        /// <summary>
        /// For result extraction only of the Membrane elements SCTS & SCQS
        /// </summary>
        /// <returns>List of result points</returns>
        private static List<Point> GetUnitDomainResultPointCoordinatesScqs()
        {
            // The Scqs corners of the B set with the centre (0, 0) added third in each layer,
            // giving the same id pattern as the quadrilateral lists.
            return new List<Point>
            {
                new Point(1, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                new Point(2,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                new Point(3,  0,             0             , -1 / Math.Sqrt(3)),
                new Point(4, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                new Point(5,  1 / Math.Sqrt(3),  1 / Math.Sqrt(3), -1 / Math.Sqrt(3)), 
                new Point(6, -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3)), 
                new Point(7,  1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3)), 
                new Point(8,  0,                0,               1 / Math.Sqrt(3)),
                new Point(9, -1 / Math.Sqrt(3),  1 / Math.Sqrt(3),  1 / Math.Sqrt(3)), 
                new Point(10, 1 / Math.Sqrt(3),  1 / Math.Sqrt(3), 1 / Math.Sqrt(3)) 
            };
        }
        /// <summary>
        /// Sesam B + C Context
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="sesamCoreContext"></param>
        /// <returns></returns>
        public (List<IResultPointLayer>, List<IResultPointLayer>) ComputeMandatoryAndNonMandatoryResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType, double[] ipoint, CoreDefinitions.SesamCoreContext sesamCoreContext = CoreDefinitions.SesamCoreContext.SesamCore)
        {
            // Only Igrid 0 with the default context is handled; every other context throws
            // ApplicationException, and other Igrid values follow the same split as the other
            // mandatory methods.
            if (Igrid == 0)
            {
                switch (sesamCoreContext)
                {
                    case CoreDefinitions.SesamCoreContext.SesamCore:
                        return ComputeMandatoryAndNonMandatoryResultPointLayers(GetMandatoryPointIndices(elementType), ipoint);
                    default:
                        throw new ApplicationException("Rdielcor.ComputeMAndNonMResultPointLayers -- Unknown context = " + sesamCoreContext);
                }
            }
            else if (Igrid == 1)
            {
                throw new NotImplementedException("Rdielcor.ComputeMAndNonMResultPointLayers -- Igrid = 1 -- not implemented ");
            }
            else
            {
                throw new ApplicationException("Rdielcor.ComputeMAndNonMResultPointLayers -- Illegal Igrid = " + Igrid.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Splits mandatory and non-mandatory result points.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ipoint"></param>
        /// <returns>Returns a tuple of the mandatory and non-mandatory points</returns>
        private (List<IResultPointLayer>, List<IResultPointLayer>) ComputeMandatoryAndNonMandatoryResultPointLayers(MandatoryPointList<int> list, double[] ipoint)
        {
            // A single pass sorts each active point into the mandatory or the non-mandatory layer,
            // so both lists have one entry per k. The Tet10 offset of 3 on the second layer
            // matches ComputeMandatoryResultPointLayers; unlike
            // ComputeNonMandatoryResultPointLayers, Tet10 non-mandatory points are kept here.
            var retval = new List<IResultPointLayer>(Nok);
            var nonMandatoryRetval = new List<IResultPointLayer>(Nok);
            int pointIndex = 0;
            for (int k = 0; k < Nok; k++)
            {
                int idxArrayOffset = 0;
                if (Ieltyp == CoreDefinitions.SesamFiniteElementType.Tet10 && k == 1)
                    idxArrayOffset += 3;

                var points = new List<Point>();
                var nonMandatoryPoints = new List<Point>();
                for (int j = 0; j < Noj; j++)
                {
                    for (int i = 0; i < Noi; i++)
                    {
                        if (ipoint[pointIndex] > 0.0)
                        {
                            // Once all expected positions of a layer are matched, the next active
                            // point still reads the entry at the new offset, so the list must hold
                            // an entry there or the layer must have no further active points.
                            if (i + 1 == list.Xi[idxArrayOffset] && j + 1 == list.Eta[idxArrayOffset])
                            {
                                points.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                                idxArrayOffset++;
                            }
                            else
                            {
                                nonMandatoryPoints.Add(new Point(Convert.ToInt32(ipoint[pointIndex]), Alpha[i], Beta[j], Gamma[k]));
                            }
                        }
                        pointIndex++;
                    }
                }

                // Both layers are added for every k, even when empty, so the two lists stay
                // aligned by index.
                retval.Add(ResultPointLayerFactory.Create(points));
                nonMandatoryRetval.Add(ResultPointLayerFactory.Create(nonMandatoryPoints));
            }
            return (retval, nonMandatoryRetval);
        }
        #endregion

        #region Testing stuff
        /// <summary>
        /// Sesam B Context -- this set is used by the FatigueAssessmentToolbox extractor.
        /// Gives a list of points in the element domain for all Finite Elements in Sesam in the sesam reference domain.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [Obsolete("See static class FatigueCheckPointElementCheckPoints.")]
        public static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Dispatches to fixed layer sets: Scts and Scqs use z = ±1/√3, the triangular and
            // quadrilateral groups z = ±1; the first tuple item holds corner points and the second
            // the single centre point of each layer.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return ComputeResultPointLayersScts();
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return ComputeResultPointLayersScqs();
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    return ComputeResultPointLayersFtrs();
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return ComputeResultPointLayersFqus();
                default:
                    throw new NotImplementedException("Rdielcor.ComputeResultPointLayers - Unknown Sesam element type = " + elementType);
            }
        }

        /// <summary>
        /// Corner ids 1, 2, 4 and 5, 6, 8 skip the centre ids 3 and 7, so both tuple items use the
        /// numbering of the eight-point triangular list in the B set.
        /// </summary>
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeElementStressPoints3NodedShells()
        {
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -1, -1, -1), 
                            new Point(2,  1, -1, -1), 
                            new Point(4,  0,  1, -1) 
                        }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(5, -1, -1,  1), 
                            new Point(6,  1, -1,  1), 
                            new Point(8,  0,  1,  1) 
                        })
                },
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, -1.0/3.0, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(7, 0, -1.0/3.0, 1) })
                });
        }

        /// <summary>
        /// Corner ids skip 3 and 8, the centre points of the ten-point quadrilateral list, so both
        /// tuple items use that same numbering.
        /// </summary>
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeElementStressPoints4NodedShells()
        {
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -1, -1, -1), 
                            new Point(2,  1, -1, -1), 
                            new Point(4, -1,  1, -1),
                            new Point(5,  1,  1, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(6, -1, -1,  1), 
                            new Point(7,  1, -1,  1), 
                            new Point(9, -1,  1,  1),
                            new Point(10, 1, 1,   1) })
                },
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, 0, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(8, 0, 0, 1) })
                });
        }
        #endregion

        /// <summary>
        /// Returns points for element stress results. This routine returns the same as the ComputeResultPointLayers but for ShellElements it returns points in the middle plane (where z = 0)
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns>Returns (list of list of points in top plane, list of list of points in middle plane)</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeElementStressResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // For Scts and Scqs the points lie at z = ±1/√3, for the other types at z = ±1. The
            // Scts in-plane positions match the SesamAnalyzer list, whose centre (0, -1/3) carries
            // ids 3 and 7.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    return ComputeElementStressPoints3NodedShells();
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return (
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(1, -0.5, -2.0/3.0, -1.0/Math.Sqrt(3)), 
                                    new Point(2, 0.5, -2.0/3.0, -1.0/Math.Sqrt(3)), 
                                    new Point(4, 0, 1.0/3.0, -1.0/Math.Sqrt(3))
                                }),
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(5, -0.5, -2.0/3.0, 1.0/Math.Sqrt(3)), 
                                    new Point(6, 0.5, -2.0/3.0, 1.0/Math.Sqrt(3)), 
                                    new Point(8, 0, 1.0/3.0, 1.0/Math.Sqrt(3))
                                })
                        },
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, -1.0/3.0, -1.0/Math.Sqrt(3)) }),
                            ResultPointLayerFactory.Create(new List<Point> { new Point(7, 0, -1.0/3.0, 1.0/Math.Sqrt(3)) })
                        });
                // Scqs corners keep the ids 1, 2, 4, 5 and 6, 7, 9, 10 of the ten-point Scqs list,
                // leaving 3 and 8 for the centre points.
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return (
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(1, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)), 
                                    new Point(2,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)), 
                                    new Point(4, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)),
                                    new Point(5,  1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3))
                                }),
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(6, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                                    new Point(7,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                                    new Point(9, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                                    new Point(10, 1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)) 
                                })
                        },
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, 0, -1.0 / Math.Sqrt(3)) }),
                            ResultPointLayerFactory.Create(new List<Point> { new Point(8, 0, 0, 1.0 / Math.Sqrt(3)) })
                        });
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return ComputeElementStressPoints4NodedShells();
                default:
                    throw new NotImplementedException("Rdielcor.ComputeElementStressResultPointLayers - unknown element type = " + elementType);
            }
        }

        /// <summary>
        /// Find result points for result files with element surface only. 
        /// This method exist to create points for surface stress extraction.
        /// </summary>
        public static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeElementSurfaceResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Same in-plane points and ids as ComputeElementStressResultPointLayers, but Scts and
            // Scqs are moved to the surfaces z = ±1; the other types are unchanged since they
            // already sit at ±1.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    return ComputeElementStressPoints3NodedShells();
                case CoreDefinitions.SesamFiniteElementType.Scts: 
                    return (
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(1, -0.5, -2.0/3.0, -1), 
                                    new Point(2, 0.5, -2.0/3.0, -1), 
                                    new Point(4, 0, 1.0/3.0, -1)
                                }),
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(5, -0.5, -2.0/3.0, 1), 
                                    new Point(6, 0.5, -2.0/3.0, 1), 
                                    new Point(8, 0, 1.0/3.0, 1)
                                })
                        },
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, -1.0/3.0, -1) }),
                            ResultPointLayerFactory.Create(new List<Point> { new Point(7, 0, -1.0/3.0, 1) })
                        });
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return (
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(1, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1), 
                                    new Point(2,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1), 
                                    new Point(4, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1),
                                    new Point(5,  1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1)
                                }),
                            ResultPointLayerFactory.Create(new List<Point> { 
                                    new Point(6, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1), 
                                    new Point(7,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1), 
                                    new Point(9, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1), 
                                    new Point(10, 1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1) 
                                })
                        },
                        new List<IResultPointLayer>
                        {
                            ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, 0, -1) }),
                            ResultPointLayerFactory.Create(new List<Point> { new Point(8, 0, 0, 1) })
                        });
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return ComputeElementStressPoints4NodedShells();
                default:
                    throw new NotImplementedException("Rdielcor.ComputeElementSurfaceResultPointLayers - unknown element type = " + elementType);
            }
        }

        /// <summary>
        /// Find the centre points for element stress/surface results
        /// </summary>
        /// <param name="elementType">The element type</param>
        /// <returns>A list of two layers</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static List<IResultPointLayer> ComputeCentreResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Returns only the centre point of each layer, bottom first, with the ids and z values
            // that ComputeElementStressResultPointLayers uses for the same type.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                    return [ResultPointLayerFactory.Create([
                                new Point(3, 0, -1.0/3.0, -1)
                            ]),
                        ResultPointLayerFactory.Create([new Point(7, 0, -1.0/3.0, 1)])];
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return [ResultPointLayerFactory.Create([
                                new Point(3, 0, -1.0/3.0, -1.0/Math.Sqrt(3))
                            ]),
                        ResultPointLayerFactory.Create([new Point(7, 0, -1.0/3.0, 1.0/Math.Sqrt(3))])];
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                    return [ResultPointLayerFactory.Create([
                                new Point(3, 0, 0, -1.0/Math.Sqrt(3))
                            ]),
                        ResultPointLayerFactory.Create([
                                new Point(8, 0, 0, 1.0/Math.Sqrt(3))
                            ])];
                case CoreDefinitions.SesamFiniteElementType.Fqus:
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return [ResultPointLayerFactory.Create([
                                new Point(3, 0, 0, -1)
                            ]),
                        ResultPointLayerFactory.Create([
                                new Point(8, 0, 0, 1)
                            ])];
                default:
                    throw new NotImplementedException("Rdielcor.ComputeCentreResultPointLayers - unknown element type = " + elementType);
            }
        }

        /// <summary>
        /// Find the centre surface points for surface results
        /// </summary>
        /// <param name="elementType">The element type</param>
        /// <returns>A list of two layers</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static List<IResultPointLayer> ComputeCentreSurfacePointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Surface variant: every type sits at z = ±1, and Scts and Scqs take the centre points
            // of the triangular and quadrilateral groups.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.Ftrs:
                case CoreDefinitions.SesamFiniteElementType.Tria3:
                case CoreDefinitions.SesamFiniteElementType.Tria6:
                case CoreDefinitions.SesamFiniteElementType.Scts:
                    return [ResultPointLayerFactory.Create([new Point(3, 0, -1.0/3.0, -1)]), ResultPointLayerFactory.Create([new Point(7, 0, -1.0/3.0, 1)])];
                case CoreDefinitions.SesamFiniteElementType.Scqs:
                case CoreDefinitions.SesamFiniteElementType.Fqus: 
                case CoreDefinitions.SesamFiniteElementType.Quad4:
                case CoreDefinitions.SesamFiniteElementType.Quad8:
                    return [ResultPointLayerFactory.Create([new Point(3, 0, 0, -1)]), ResultPointLayerFactory.Create([new Point(8, 0, 0, 1)])];
                default:
                    throw new NotImplementedException("Rdielcor.ComputeCentreSurfacePointLayers - unknown element type = " + elementType);
            }
        }

        /// <summary>
        /// Returns points for element middle plane layers. This routine returns the same result as ComputeElementStressResultPointLayers but is kept here for backwards compatibility.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns>Returns (list of list of points in top plane, list of list of points in middle plane)</returns>
        /// <exception cref="NotImplementedException"></exception>
        public static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeElementMiddlePlaneLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Delegates unchanged, so both names return the same sets and throw for the same
            // types.
            return ComputeElementStressResultPointLayers(elementType);
        }

        /// <summary>
        /// Get the centroid points for the elements that will not take any points.
        /// </summary>
        public static List<IResultPointLayer> ComputeCentroidPointLayers(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // Delegates to ComputeCentreResultPointLayers, giving the two single-point centre
            // layers for the listed shell types and throwing for any other type.
            return ComputeCentreResultPointLayers(elementType);
        }

        /// <summary>
        /// Result point layers for SCTS elements.
        /// </summary>
        [Obsolete("See static class FatigueCheckPointElementCheckPoints.")]
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeResultPointLayersScts()
        {
            // Same points and ids as the Scts case of ComputeElementStressResultPointLayers.
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -0.5, -2.0/3.0, -1.0/Math.Sqrt(3)), 
                            new Point(2, 0.5, -2.0/3.0, -1.0/Math.Sqrt(3)), 
                            new Point(4, 0, 1.0/3.0, -1.0/Math.Sqrt(3))
                        }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(5, -0.5, -2.0 / 3.0, 1.0 / Math.Sqrt(3)), 
                            new Point(6, 0.5, -2.0 / 3.0, 1.0 / Math.Sqrt(3)), 
                            new Point(8, 0, 1.0 / 3.0, 1.0 / Math.Sqrt(3)) }) },
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, -1.0/3.0, -1.0/Math.Sqrt(3)) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(7, 0, -1.0/3.0, 1.0/Math.Sqrt(3)) })
                });
        }

        /// <summary>
        /// Result point layers for SCQS elements.
        /// </summary>
        [Obsolete("See static class FatigueCheckPointElementCheckPoints")]
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeResultPointLayersScqs()
        {
            // Same points and ids as the Scqs case of ComputeElementStressResultPointLayers.
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)), 
                            new Point(2,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)), 
                            new Point(4, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3)),
                            new Point(5,  1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3))
                        }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(6, -1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                            new Point(7,  1.0 / Math.Sqrt(3), -1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                            new Point(9, -1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)), 
                            new Point(10, 1.0 / Math.Sqrt(3),  1.0 / Math.Sqrt(3), 1.0 / Math.Sqrt(3)) 
                        })
                },
                new List<IResultPointLayer> {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, 0, -1.0 / Math.Sqrt(3)) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(8, 0, 0, 1.0 / Math.Sqrt(3)) })
                });
        }

        /// <summary>
        /// Result point layers for FTRS elements.
        /// </summary>
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeResultPointLayersFtrs()
        {
            // Same points and ids as ComputeElementStressPoints3NodedShells, with the corners at z
            // = ±1.
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -1, -1, -1), 
                            new Point(2,  1, -1, -1), 
                            new Point(4,  0,  1, -1) 
                        }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(5, -1, -1,  1), 
                            new Point(6,  1, -1,  1), 
                            new Point(8,  0,  1,  1) 
                        })
                },
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, -1.0/3.0, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(7, 0, -1.0/3.0, 1) })
                });
        }

        /// <summary>
        /// Result point layers for FQUS elements.
        /// </summary>
        private static (List<IResultPointLayer>, List<IResultPointLayer>) ComputeResultPointLayersFqus()
        {
            // Same points and ids as ComputeElementStressPoints4NodedShells, with the corners at z
            // = ±1.
            return (
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(1, -1, -1, -1), 
                            new Point(2,  1, -1, -1), 
                            new Point(4, -1,  1, -1),
                            new Point(5,  1,  1, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { 
                            new Point(6, -1, -1,  1), 
                            new Point(7,  1, -1,  1), 
                            new Point(9, -1,  1,  1),
                            new Point(10, 1, 1,   1) })
                },
                new List<IResultPointLayer>
                {
                    ResultPointLayerFactory.Create(new List<Point> { new Point(3, 0, 0, -1) }),
                    ResultPointLayerFactory.Create(new List<Point> { new Point(8, 0, 0, 1) })
                });
        }
    }
}
