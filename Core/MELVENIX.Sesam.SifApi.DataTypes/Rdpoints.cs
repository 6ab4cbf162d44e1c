/*
 * Parses, holds and rewrites an RDPOINTS card, a flat double array made of a nine-value header, a
 * run of result-point records and a block of nine-value transformation matrices. Initialize splits
 * the array into header properties, the parallel Ipoint/Xglob/Yglob/Zglob arrays and Rij, and
 * keeps a trimmed copy whose header GetLfData and GetUpdatedArray reuse. Edits go through
 * UpdateCoordinates, UpdateTransformation or ReplaceTransformations. Update then rebuilds the flat
 * array from the edited state and runs Initialize again, which also clears the cached point list.
 * The element-type switches return fixed index permutations for reordering result points under
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Class to represent RDPOINTS card
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Irpalt = {Irpalt}   Iielno = {Iielno}   Icoref = {Icoref}   Ieltyp = {Ieltyp}   Nrp = {Nrp}   Ijkdim = {Ijkdim}   Nrptra = {Nrptra}")]
    public class Rdpoints : Card, IByValueComparable<Rdpoints>
    {
        #region ==================== Properties Definition ===============================================

        /// <summary>
        /// Backing value for Ijkdim; GetHashCode reads it directly, while the property setter also
        /// keeps Nok, Noj and Noi in step with it.
        /// </summary>
        private int _ijkdim;

        #region private property declarations
        /// <summary>
        /// Copy of the card data trimmed to Nfield values by Initialize. GetLfData writes the three
        /// reference fields into it before cloning, and GetUpdatedArray copies its first nine
        /// header values, so Initialize must have run before either is called.
        /// </summary>
        private double[] _dataArray;
        #endregion private property declarations

        [OutputRef(typeof(Rdielcor))]
        public int Icoref { get; set; }
        /// <summary>
        /// Element type read from header slot 4; it selects the branch in every permutation method
        /// below, and an unlisted type makes those methods throw.
        /// </summary>
        public SesamFiniteElementType Ieltyp { get; protected set; }
        [OutputRef(typeof(Gelmnt1))]
        public int Iielno { get; set; }
        /// <summary>
        /// Packed grid size. A positive value is decoded into Nok, Noj and Noi, e.g. 20304 gives
        /// Nok 2, Noj 3, Noi 4; zero or a negative value sets all three to zero.
        /// </summary>
        public int Ijkdim
        {
            get
            {
                return _ijkdim;
            }
            set
            {
                _ijkdim = value;

                if (_ijkdim > 0)
                {
                    DecodeIjkdim(_ijkdim, out var nok, out var noj, out var noi);

                    Nok = nok;
                    Noj = noj;
                    Noi = noi;
                }
                else
                {
                    Nok = 0;
                    Noj = 0;
                    Noi = 0;
                }
            }
        }
        /// <summary>
        /// Result-point ids, one slot per grid position. A positive id marks a slot whose Xglob,
        /// Yglob and Zglob entries hold coordinates; a zero or negative id has no coordinates and
        /// leaves those entries at 0.
        /// </summary>
        public double[] Ipoint { get; protected set; }
        [InputRef]
        public int Irpalt { get; protected set; }
        public int Nlay { get; protected set; }
        public int Noi { get; protected set; }
        public int Noj { get; protected set; }
        public int Nok { get; protected set; }
        public int Nrp { get; protected set; }
        public int Nrptra { get; protected set; }
        /// <summary>
        /// Matrices of nine values each, filled by Initialize or ReplaceTransformations;
        /// UpdateTransformation leaves this list untouched and edits the RijUpd copy instead.
        /// </summary>
        public List<double[]> Rij { get; protected set; }
        public double[] Xglob { get; protected set; }
        public double[] Yglob { get; protected set; }
        public double[] Zglob { get; protected set; }
        #endregion Properties Definition ===========================================================================

        /// <summary>
        /// Runs once per Initialize, and the flag is set before the list is filled. Only entries with
        /// a positive id become points. The counter i advances for every entry, so each point keeps
        /// the coordinates stored at its own slot.
        /// </summary>
        private void ComputeResultPointGlobalCoordinates()
        {
            if (!_isResultPointGlobalCoordinatesComputed)
            {
                _isResultPointGlobalCoordinatesComputed = true;
                _resultPointGlobalCoordinates = new List<Core.Point>();

                int i = 0;

                foreach (var resultPointNumber in Ipoint)
                {
                    if (resultPointNumber > 0.0)
                    {
                        _resultPointGlobalCoordinates.Add(new Core.Point((int)resultPointNumber, Xglob[i], Yglob[i], Zglob[i]));
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Decodes the IJKDIM integer to in to NOK, NOJ and NOI.
        /// </summary>
        public static void DecodeIjkdim(int ijkdim, out int nok, out int noj, out int noi)
        {
            // Example: 20304 gives nok = 20304 / 10000 = 2, noj = (20304 % 10000) / 100 = 3, noi =
            // 20304 % 100 = 4. Noj and noi take two decimal digits each, while nok takes
            // everything above them.
            nok = (ijkdim / 10000);
            noj = (ijkdim % 10000) / 100;
            noi = (ijkdim % 100);
        }

        /// <summary>
        /// Codes integers nok,noj,noi into a single integer IJKDIM = NOK * 10000 + NOJ * 100 + NOI
        /// </summary>
        public static int CodeIjkdim(int nok, int noj, int noi)
        {
            // Inverse of DecodeIjkdim only when noj and noi lie in 0..99; a larger value spills
            // into the next field, e.g. noi 100 decodes back as noj + 1 and noi 0.
            return nok * 10000 + noj * 100 + noi;
        }

        /// <summary>
        /// Builds a fresh card array in the layout Initialize reads: a header with Nlay 0 and
        /// Nrptra set to the matrix count, then the given values, read back as point records, then
        /// each matrix's T values in order.
        /// </summary>
        public static void CreateRdpointsArray(int irpalt, int iielno, int icoref, SesamFiniteElementType elementType, int nrp, int ijkdim, List<double> theRegularIjkPlanesInGlobalCoordinates, List<TransformationMatrix> theTransformationMatrices, out double[] rdpointsArray)
        {
            // Slot 0 starts as a placeholder because the final length is only known after all
            // values are appended.
            List<double> list = new List<double> { 0.0, irpalt, iielno, icoref, (int)elementType, nrp, ijkdim, theTransformationMatrices.Count, 0.0 };
            list.AddRange(theRegularIjkPlanesInGlobalCoordinates);
            foreach (var transformation in theTransformationMatrices)
            {
                list.AddRange(transformation.T);
            }
            // Nfield becomes the total length, e.g. 9 header values, 8 point values and 18 matrix
            // values give 35.
            list[0] = list.Count;
            rdpointsArray = list.ToArray();
        }

        #region methods
        /// <summary>
        /// Builds the point list on the first call and returns the same cached list afterwards,
        /// until Initialize resets the flag; callers get the shared list, not a copy.
        /// </summary>
        public List<Core.Point> ResultPointGlobalCoordinates()
        {
            if (!_isResultPointGlobalCoordinatesComputed)
            {
                ComputeResultPointGlobalCoordinates();
            }
            return _resultPointGlobalCoordinates;
        }

        /// <summary>
        /// Linear search through the cached list. The first point whose Id matches is returned, and
        /// a missing id throws ApplicationException instead of returning null.
        /// </summary>
        public Core.Point ResultPointGlobalCoordinates(int resultPointNumber)
        {
            if (!_isResultPointGlobalCoordinatesComputed)
            {
                ComputeResultPointGlobalCoordinates();
            }
            foreach (var point in _resultPointGlobalCoordinates)
            {
                if (point.Id == resultPointNumber)
                {
                    return point;
                }
            }
            throw new ApplicationException("Rdpoints.ResultPointGlobalCoordinates - Result point not found - resultPointNumber = " + resultPointNumber.ToString(CultureInfo.InvariantCulture));
        }
        #endregion methods

        /// <summary>
        /// No arrays are filled here, so Initialize or InitializeSif must run before GetLfData,
        /// Update or the coordinate and transformation accessors are used.
        /// </summary>
        public Rdpoints() : base("RDPOINTS")
        {
            IsNotFinished = true;
            // RijUpd starts absent, so the first UpdateTransformation copies Rij before editing.
            BRijUpdIsNotCreated = true;
        }

        public Rdpoints(double[] dataArray) : base("RDPOINTS")
        {
            IsNotFinished = true;
            BRijUpdIsNotCreated = true;
            Initialize(dataArray);
        }

        public bool IsNotFinished { get; set; }

        /// <summary>
        /// Uses the static object.Equals: two nulls compare equal, one null compares unequal, and
        /// otherwise the Equals override decides.
        /// </summary>
        public static bool operator ==(Rdpoints left, Rdpoints right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Rdpoints left, Rdpoints right)
        {
            return !Equals(left, right);
        }

        public bool Equals(Rdpoints other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Value comparison leaves out Irpalt, Iielno, Icoref and Nlay; see CompareToByValue.
            return CompareToByValue(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a derived class never equals an
            // Rdpoints.
            if (obj.GetType() != typeof(Rdpoints)) return false;
            return Equals((Rdpoints)obj);
        }

        /// <summary>
        /// Returns the data array with updated references
        /// </summary>
        public override double[] GetLfData()
        {
            // The reference fields have public setters, so their current values are copied back
            // into the stored array first; other edits reach the array only through Update.
            _dataArray[1] = Irpalt;
            _dataArray[2] = Iielno;
            _dataArray[3] = Icoref;
            // A clone is returned so that changes to the result do not alter the stored array.
            return (double[])_dataArray.Clone();
        }

        public override double[] GetSifDataArray()
        {
            return GetLfData();
        }

        /// <summary>
        /// Update _dataArray with new coordinates
        /// </summary>
        public void Update()
        {
            // GetUpdatedArray reads the header from _dataArray, so it must run before the field is
            // cleared; Initialize then replaces the field with the rebuilt array.
            var newDataArray = GetUpdatedArray();
            _dataArray = null;

            Initialize(newDataArray);
        }

        public double[] GetUpdatedArray()
        {
            // Header length: Nfield, Irpalt, Iielno, Icoref, Ieltyp, Nrp, Ijkdim, Nrptra and Nlay.
            int initialLength = 9;
            // Once UpdateTransformation has run, the edited RijUpd matrices are written; otherwise
            // Rij is.
            var transformations = GetActiveTransformations();
            int coordLength = Ipoint.Length;

            // This sizing pass mirrors the write pass below: four values for a positive id, one
            // otherwise. Every Ipoint slot counts, so a slot Initialize never reached adds a
            // single zero. E.g. ids 5, 0, 7 give 4 + 1 + 4 = 9.
            int pointLength = 0;
            for (int i = 0; i < coordLength; i++)
            {
                if (Ipoint[i] > 0.0)
                {
                    pointLength += 4;
                }
                else
                {
                    pointLength += 1;
                }
            }

            int transformationCount = transformations.Count;
            int transformationLength = transformationCount * 9;
            // E.g. 9 header values, 9 point values and 2 matrices give 9 + 9 + 18 = 36, which is
            // written to slot 0.
            int totalLength = initialLength + pointLength + transformationLength;
            var dataArrayNew = new double[totalLength];

            for (int i = 0; i < initialLength; i++)
            {
                dataArrayNew[i] = _dataArray[i];
            }
            // Update NFIELD
            dataArrayNew[0] = totalLength;
            // Update NRPTRA
            dataArrayNew[7] = transformationCount;
            int k = initialLength;
            for (int i = 0; i < coordLength; i++)
            {
                if (Ipoint[i] > 0.0)
                {
                    // Writes the same record layout Initialize reads, so Update can parse the
                    // result straight back.
                    dataArrayNew[k++] = Ipoint[i];
                    dataArrayNew[k++] = Xglob[i];
                    dataArrayNew[k++] = Yglob[i];
                    dataArrayNew[k++] = Zglob[i];
                }
                else
                {
                    dataArrayNew[k++] = Ipoint[i];
                }
            }

            foreach (var transformation in transformations)
            {
                // The total length above counts nine values per matrix, so a matrix of any other
                // length would leave the array misfilled or overrun it.
                if (transformation == null || transformation.Length != 9)
                {
                    throw new InvalidOperationException("Rdpoints.GetUpdatedArray -- invalid internal transformation state; each matrix must contain exactly 9 values.");
                }

                for (int i = 0; i < 9; i++)
                {
                    dataArrayNew[k++] = transformation[i];
                }
            }

            return dataArrayNew;
        }

        public void UpdateCoordinates(int i, double[] vector)
        {
            // Writes only the in-memory coordinate arrays at slot i; vector needs at least three
            // values, and the stored card data changes only after Update.
            Xglob[i] = vector[0];
            Yglob[i] = vector[1];
            Zglob[i] = vector[2];
        }

        public void UpdateTransformation(int i, double[] vector)
        {
            if (vector == null)
            {
                throw new ArgumentNullException(nameof(vector));
            }

            if (vector.Length != 9)
            {
                throw new ArgumentException("Transformation matrix must contain exactly 9 values.", nameof(vector));
            }

            // The first edit copies every Rij matrix value by value, so later edits never touch
            // Rij itself.
            if (BRijUpdIsNotCreated)
            {
                RijUpd = new List<double[]>();

                foreach (var transformation in Rij)
                {
                    RijUpd.Add(new[] { transformation[0], transformation[1], transformation[2], transformation[3], transformation[4], transformation[5], transformation[6], transformation[7], transformation[8] });
                }

                BRijUpdIsNotCreated = false;
            }

            // GetTransformation still reads Rij, so this change shows there only after Update has
            // rebuilt Rij from RijUpd.
            RijUpd[i][0] = vector[0];
            RijUpd[i][1] = vector[1];
            RijUpd[i][2] = vector[2];
            RijUpd[i][3] = vector[3];
            RijUpd[i][4] = vector[4];
            RijUpd[i][5] = vector[5];
            RijUpd[i][6] = vector[6];
            RijUpd[i][7] = vector[7];
            RijUpd[i][8] = vector[8];
        }

        public void ReplaceTransformations(IEnumerable<double[]> transformations)
        {
            if (transformations == null)
            {
                throw new ArgumentNullException(nameof(transformations));
            }

            // Every matrix is checked before anything is assigned, so one bad entry leaves Rij,
            // Nrptra and RijUpd unchanged.
            var replacement = new List<double[]>();

            foreach (var transformation in transformations)
            {
                if (transformation == null || transformation.Length != 9)
                {
                    throw new ArgumentException("Each transformation matrix must contain exactly 9 values.", nameof(transformations));
                }

                // Each matrix is cloned so the caller's arrays stay independent of Rij.
                replacement.Add((double[])transformation.Clone());
            }

            Rij = replacement;
            Nrptra = replacement.Count;
            // Dropping RijUpd makes GetActiveTransformations return the new Rij, and makes the
            // next UpdateTransformation copy from it.
            RijUpd = null;
            BRijUpdIsNotCreated = true;
        }

        /// <summary>
        /// With exactly one matrix, that matrix is copied for any i, so i is ignored; with more, i
        /// must be in range. An empty Rij or an out-of-range i throws ArgumentOutOfRangeException
        /// named after the index text. tMatrix needs at least nine slots.
        /// </summary>
        public void GetTransformation(int i, double[] tMatrix)
        {
            if (Rij.Count == 1)
            {
                tMatrix[0] = Rij[0][0];
                tMatrix[1] = Rij[0][1];
                tMatrix[2] = Rij[0][2];
                tMatrix[3] = Rij[0][3];
                tMatrix[4] = Rij[0][4];
                tMatrix[5] = Rij[0][5];
                tMatrix[6] = Rij[0][6];
                tMatrix[7] = Rij[0][7];
                tMatrix[8] = Rij[0][8];
            }
            else if ((Rij.Count > 1) && (i >= 0) && (i < Rij.Count))
            {
                tMatrix[0] = Rij[i][0];
                tMatrix[1] = Rij[i][1];
                tMatrix[2] = Rij[i][2];
                tMatrix[3] = Rij[i][3];
                tMatrix[4] = Rij[i][4];
                tMatrix[5] = Rij[i][5];
                tMatrix[6] = Rij[i][6];
                tMatrix[7] = Rij[i][7];
                tMatrix[8] = Rij[i][8];
            }
            else
            {
                throw new ArgumentOutOfRangeException(i.ToString(CultureInfo.InvariantCulture), "Rdpoints.GetTransformation i = " + i.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Same selection rule as the overload above, but it returns a new nine-value array on each
        /// call.
        /// </summary>
        public double[] GetTransformation(int i)
        {
            if (Rij.Count == 1)
            {
                var arr = new Double[] { Rij[0][0], Rij[0][1], Rij[0][2], Rij[0][3], Rij[0][4], Rij[0][5], Rij[0][6], Rij[0][7], Rij[0][8] };
                return arr;
            }
            else if ((Rij.Count > 1) && (i >= 0) && (i < Rij.Count))
            {
                var arr = new Double[] { Rij[i][0], Rij[i][1], Rij[i][2], Rij[i][3], Rij[i][4], Rij[i][5], Rij[i][6], Rij[i][7], Rij[i][8] };
                return arr;
            }
            else
            {
                throw new ArgumentOutOfRangeException(i.ToString(CultureInfo.InvariantCulture), "Rdpoints.GetTransformation i = " + i.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns a copy, so edits to it do not reach the card; UpdateCoordinates writes the
        /// coordinates held by the card.
        /// </summary>
        public double[] GetXglob()
        {
            return (double[])Xglob.Clone();
        }

        public double[] GetYglob()
        {
            return (double[])Yglob.Clone();
        }

        public double[] GetZglob()
        {
            return (double[])Zglob.Clone();
        }

        /// <summary>
        /// Widens each float to double and delegates to the double[] Initialize.
        /// </summary>
        public void Initialize(List<float> dataArray)
        {
            Initialize(dataArray.Select(i => (double)i).ToArray());
        }

        public void Initialize(float[] dataArray)
        {
            Initialize(dataArray.Select(i => (double)i).ToArray());
        }

        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }

        /// <summary>
        /// Return a pseudo-unique number identifying the content of this object.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing in
            // a checked context.
            unchecked 
            {
                var hashCode = _ijkdim;
                hashCode = hashCode * 397 ^ (int)Ieltyp;
                // A null array mixes in a zero in its place.
                if (Ipoint == null)
                {
                    hashCode = hashCode * 397 ^ 0;
                }
                else
                {
                    // ReSharper disable ImplicitlyCapturedClosure
                    GetHashCodeForArray(ref hashCode, Ipoint);
                    // ReSharper restore ImplicitlyCapturedClosure
                }
                hashCode = hashCode * 397 ^ Nlay;
                hashCode = hashCode * 397 ^ Noi;
                hashCode = hashCode * 397 ^ Noj;
                hashCode = hashCode * 397 ^ Nok;
                hashCode = hashCode * 397 ^ Nrp;
                hashCode = hashCode * 397 ^ Nrptra;
                hashCode = hashCode * 397 ^ Nfield;
                if (Rij == null)
                {
                    hashCode = hashCode * 397 ^ 0;
                }
                else
                {
                    // Every value of every matrix is mixed in turn, so the same matrices in a
                    // different order give a different hash.
                    foreach (double[] item in Rij)
                    {
                        foreach (double d in item)
                        {
                            hashCode = hashCode * 397 ^ d.GetHashCode();
                        }
                    }
                }
                if (Xglob == null)
                {
                    hashCode = hashCode * 397 ^ 0;
                }
                else
                {
                    // ReSharper disable ImplicitlyCapturedClosure
                    GetHashCodeForArray(ref hashCode, Xglob);
                    // ReSharper restore ImplicitlyCapturedClosure
                }
                if (Yglob == null)
                {
                    hashCode = hashCode * 397 ^ 0;
                }
                else
                {
                    // ReSharper disable ImplicitlyCapturedClosure
                    GetHashCodeForArray(ref hashCode, Yglob);
                    // ReSharper restore ImplicitlyCapturedClosure
                }
                if (Zglob == null)
                {
                    hashCode = hashCode * 397 ^ 0;
                }
                else
                {
                    // ReSharper disable ImplicitlyCapturedClosure
                    GetHashCodeForArray(ref hashCode, Zglob);
                    // ReSharper restore ImplicitlyCapturedClosure
                }
                return hashCode;
            }
        }
        public bool CompareToByValue(Rdpoints compareTo)
        {
            // The header values and the four point arrays are compared first. The Rij loop runs
            // only when they all match, and it relies on Nrptra equalling Rij.Count in both
            // objects.
            if ((Nfield == compareTo.Nfield) &&
                 (Ieltyp == compareTo.Ieltyp) &&
                 (Nrp == compareTo.Nrp) &&
                 (Ijkdim == compareTo.Ijkdim) &&
                 (Nrptra == compareTo.Nrptra) &&
                 // ReSharper disable ImplicitlyCapturedClosure
                 Ipoint.CompareByValue(compareTo.Ipoint) &&
                 Xglob.CompareByValue(compareTo.Xglob) &&
                 Yglob.CompareByValue(compareTo.Yglob) &&
                 Zglob.CompareByValue(compareTo.Zglob)
                 // ReSharper restore ImplicitlyCapturedClosure
                )
            {
                var ok = true;
                // Stops at the first matrix that differs.
                for (var i = 0; i < Nrptra; i++)
                {
                    // ReSharper disable ImplicitlyCapturedClosure
                    if (!Rij[i].CompareByValue(compareTo.Rij[i]))
                    // ReSharper restore ImplicitlyCapturedClosure
                    {
                        ok = false;
                        break;
                    }
                }
                return ok;
            }
            return false;
        }

        /// <summary>
        /// Returns the vector of indexes what the coordinates for the result
        /// points have to be renumbered after reflection of the element.
        /// </summary>
        /// <returns>The vector of indexes that need to be revised after reflection</returns>
        public int[] GetReflectedResultPointIndices()
        {
            // Mirrored coordinate system only define with a flip of all the axises. For elements where the local axes are not defined
            // such that a mirrored coordinate system can be defined as a flip of axis (for example just move u-axis),
            // the reflected ordering is set to the identity.

            int npoints = Nrp;
            // Holds the result-point permutation. Cases that break out of the switch write fixed
            // entries, and any entry they do not write stays 0.
            int[] indx = new int[npoints];

            switch (Ieltyp)
            {
                // Reversed ordering
                case SesamFiniteElementType.BGTRIG:
                case SesamFiniteElementType.BGMTBR:
                case SesamFiniteElementType.BGMQUA:
                case SesamFiniteElementType.HTRIG:
                case SesamFiniteElementType.HQUAD:
                    // npoints counts down from Nrp, so the order is reversed, e.g. Nrp 4 gives 3,
                    // 2, 1, 0.
                    for (int i = 0; i < Nrp; i++)
                    {
                        indx[i] = --npoints;
                    }
                    return indx;

                // Weird one corresponding to one result point (at int. point 4 - see SHE8ROP). Nrp = 1 is accepted.
                // Nrp = 8 is accepted also for beam level.
                case SesamFiniteElementType.BEAM2:
                    if (Nrp == 1)
                    {
                        // A single zero entry, the identity for one point.
                        return new int[1];
                    }
                    if (Nrp == 8)
                    {
                        return new int[] { 0, 3, 2, 1, 4, 7, 6, 5 };
                    }

                    throw new Exception("Invalid number of result points for eltyp 3.");

                // BQUAD-ELEMENT
                case SesamFiniteElementType.BQUAD_1ORDER:
                    // Only the listed Nrp values have a permutation; any other count throws.
                    if (Nrp == 4)
                    {
                        return new int[] { 0, 3, 2, 1 };
                    }
                    if (Nrp == 8)
                    {
                        return new int[] { 0, 3, 2, 1, 4, 7, 6, 5 };
                    }

                    throw new Exception("Invalid number of result points for eltyp 6.");

                // BTRIG-ELEMENT
                case SesamFiniteElementType.BTRIG_1ORDER:
                    if (Nrp == 4)
                    {
                        return new int[] { 0, 2, 1, 3 };
                    }
                    if (Nrp == 10)
                    {
                        return new int[] { 0, 3, 2, 1, 4, 5, 8, 7, 6, 9 };
                    }

                    throw new Exception("Invalid number of result points for eltyp 8.");

                // BTQUA-ELEMENT
                case SesamFiniteElementType.BTQUA_1ORDER:
                    if (Nrp == 5)
                    {
                        return new int[] { 0, 3, 2, 1, 4 };
                    }
                    if (Nrp == 10)
                    {
                        return new int[] { 0, 3, 2, 1, 4, 5, 8, 7, 6, 9 };
                    }

                    throw new Exception("Invalid number of result points for eltyp 9.");

                // BTRIG-ELEMENT and BQUAD-ELEMENT
                case SesamFiniteElementType.BTRIG:
                case SesamFiniteElementType.BQUAD:
                    // Ten entries are written, so Nrp must be at least 10.
                    indx[0] = 0;
                    indx[1] = 3;
                    indx[2] = 2;
                    indx[3] = 1;
                    indx[4] = 4;
                    indx[5] = 5;
                    indx[6] = 8;
                    indx[7] = 7;
                    indx[8] = 6;
                    indx[9] = 9;
                    break;

                // QUAD-ELEMENT and BGMQU2
                case SesamFiniteElementType.QUAD:
                case SesamFiniteElementType.BGMQU2:
                    {
                        // Eight entries are written, so Nrp must be at least 8.
                        indx[0] = 0;
                        indx[1] = 3;
                        indx[2] = 2;
                        indx[3] = 1;
                        indx[4] = 4;
                        indx[5] = 7;
                        indx[6] = 6;
                        indx[7] = 5;
                        break;
                    }

                case SesamFiniteElementType.TETRA:
                    {
                        // This is the same permutation that GetRVSTRESStoRVSTRESSreflected returns
                        // for TETRA.
                        indx[0] = 0;
                        indx[1] = 2;
                        indx[2] = 1;
                        indx[3] = 3;
                        indx[4] = 5;
                        indx[5] = 4;
                        break;
                    }

                case SesamFiniteElementType.HEX:
                    {
                        // This is the same permutation that GetRVSTRESStoRVSTRESSreflected returns
                        // for HEX.
                        indx[0] = 0;
                        indx[1] = 2;
                        indx[2] = 1;
                        indx[3] = 3;
                        indx[4] = 4;
                        indx[5] = 6;
                        indx[6] = 5;
                        indx[7] = 7;
                        break;
                    }
                default:
                    throw new NotImplementedException("Rdpoints.GetReflectedResultPointIndices -- For element type = " + Ieltyp.ToString());
            }
            return indx;
        }

        /// <summary>
        /// Returns the result point order in TRIX/ RVSTRESS output
        /// </summary>
        public int[] GetResultResultPointOrder()
        {
            // Returns the same arrays as GetRVSTRESStoMatrixIndex; only TETRA and HEX are mapped,
            // and any other type throws.
            switch (Ieltyp)
            {
                // TETRA-ELEMENT
                case SesamFiniteElementType.TETRA:
                    {
                        return new int[] { 0, 2, 4, 1, 3, 5 };
                    }

                // HEX-ELEMENT
                case SesamFiniteElementType.HEX:
                    {
                        return new int[] { 0, 2, 4, 6, 1, 3, 5, 7 };
                    }
                default:
                    throw new NotImplementedException("Rdpoints.GetResultResultPointOrder -- For element type = " + Ieltyp.ToString());
            }
        }

        public int[] GetRVSTRESStoMatrixIndex()
        {
            switch (Ieltyp)
            {
                // TETRA-ELEMENT
                case SesamFiniteElementType.TETRA:
                    return new int[6] { 0, 2, 4, 1, 3, 5 };
                // HEX-ELEMENT
                case SesamFiniteElementType.HEX:
                    return new int[8] { 0, 2, 4, 6, 1, 3, 5, 7 };
                default:
                    throw new NotImplementedException("Rdpoints.GetRVSTRESStoMatrixIndex -- " + Ieltyp.ToString());
            }
        }

        public int[] GetRVSTRESStoMatrixIndexReflected()
        {
            // Each entry equals GetRVSTRESStoMatrixIndex()[GetRVSTRESStoRVSTRESSreflected()[i]].
            // For TETRA, i = 1 gives reflected index 2 and then matrix index 4, which is the entry
            // at position 1 here.
            switch (Ieltyp)
            {
                // TETRA-ELEMENT
                case SesamFiniteElementType.TETRA:
                    return new int[6] { 0, 4, 2, 1, 5, 3 };
                // HEX-ELEMENT
                case SesamFiniteElementType.HEX:
                    return new int[8] { 0, 4, 2, 6, 1, 5, 3, 7 };
                default:
                    throw new NotImplementedException("Rdpoints.GetRVSTRESStoMatrixIndexReflected -- " + Ieltyp.ToString());
            }
        }

        public int[] GetRVSTRESStoRVSTRESSreflected()
        {
            // For TETRA, positions 1 and 2 and positions 4 and 5 are swapped. For HEX, 1 and 2 and
            // 5 and 6 are swapped, and the rest stay fixed.
            switch (Ieltyp)
            {
                // TETRA-ELEMENT
                case SesamFiniteElementType.TETRA:
                    return new int[6] { 0, 2, 1, 3, 5, 4 };
                // HEX-ELEMENT
                case SesamFiniteElementType.HEX:
                    return new int[8] { 0, 2, 1, 3, 4, 6, 5, 7 };
                default:
                    throw new NotImplementedException("Rdpoints.GetRVSTRESStoRVSTRESSreflected -- " + Ieltyp.ToString());
            }
        }

        public bool MirroredCoordinateTransformationIsDefined()
        {
            // Never returns false, because a type outside the list throws. The list holds the same
            // fifteen types that GetReflectedResultPointIndices handles.
            switch (Ieltyp)
            {
                // Mirrored transformation defined.
                case SesamFiniteElementType.BEAM2:
                case SesamFiniteElementType.BQUAD_1ORDER:
                case SesamFiniteElementType.BTRIG_1ORDER:
                case SesamFiniteElementType.BTQUA_1ORDER:
                case SesamFiniteElementType.BGTRIG:
                case SesamFiniteElementType.BGMTBR:
                case SesamFiniteElementType.BGMQUA:
                case SesamFiniteElementType.HTRIG:
                case SesamFiniteElementType.BTRIG:
                case SesamFiniteElementType.QUAD:
                case SesamFiniteElementType.TETRA:
                case SesamFiniteElementType.HEX:
                case SesamFiniteElementType.HQUAD:
                case SesamFiniteElementType.BGMQU2:
                case SesamFiniteElementType.BQUAD:
                    return true;
                default:
                    throw new NotImplementedException("Rdpoints.MirroredCoordinateTransformationIsDefined -- NOT DEFINED -- " + Ieltyp.ToString());
            }
        }

        public sealed override void Initialize(double[] dataArray)
        {
            // Trims the copy to the Nfield count in slot 0, so values past the card end are not
            // kept.
            _dataArray = dataArray.Take((int)dataArray[0]).ToArray();
            Nfield = (int)dataArray[0];
            Irpalt = (int)dataArray[1];
            Iielno = (int)dataArray[2];
            Icoref = (int)dataArray[3];
            Ieltyp = (SesamFiniteElementType)(int)dataArray[4];
            Nrp = (int)dataArray[5];
            // Setting the property also decodes Nok, Noj and Noi, which the slot count below
            // needs; Nfield and Nrptra likewise must be set before ComputeTheCoordinateLength
            // reads them.
            Ijkdim = (int)dataArray[6];
            Nrptra = (int)dataArray[7];
            Nlay = (int)dataArray[8];
            // Invalidates the cached point list so it is rebuilt from the new arrays.
            _isResultPointGlobalCoordinatesComputed = false;
            var coordLength = ComputeTheCoordinateLength(9, dataArray);
            // A zero dimension counts as 1, e.g. Ijkdim 304 gives Nok 0, Noj 3, Noi 4 and 1 * 3 *
            // 4 = 12 slots.
            var nos = (Nok == 0 ? 1 : Nok) * (Noj == 0 ? 1 : Noj) * (Noi == 0 ? 1 : Noi);
            Ipoint = new double[nos];
            Xglob = new double[nos];
            Yglob = new double[nos];
            Zglob = new double[nos];
            int k = 0;
            var j = 9;
            // k counts records and j counts array values. Each record is an id, followed by x, y,
            // z when the id is positive, so j ends on the first matrix value.
            while (j < 9 + coordLength)
            {
                // The id is truncated to an integer before being stored as a double.
                Ipoint[k] = (int)dataArray[j++];
                if (Ipoint[k] > 0.0)
                {
                    Xglob[k] = dataArray[j++];
                    Yglob[k] = dataArray[j++];
                    Zglob[k] = dataArray[j++];
                }
                k++;
            }
            Rij = new List<double[]>();
            // Reads Nrptra matrices of nine values each, straight after the point records.
            for (int i = 0; i < Nrptra; i++)
            {
                var transformation = new Double[9];
                for (int m = 0; m < 9; m++)
                {
                    transformation[m] = dataArray[j++];
                }
                Rij.Add(transformation);
            }
        }

        /// <summary>
        /// Walks the point records between the header and the matrix block, which takes the last
        /// Nrptra * 9 of the Nfield values, and returns how many values they span. Example: Nfield
        /// 23 with Nrptra 1 leaves indexes 9..13; id 5 at 9 spans 4 and id 0 at 13 spans 1, giving
        /// 5.
        /// </summary>
        private int ComputeTheCoordinateLength(int dataDefLength, double[] dataArray)
        {
            // CUT THE TRANSFORMATION MATRIX + COORDINATES OFF THE DATA ARRAY
            var nTransformationLength = Nrptra * 9;
            var coordLength = 0;
            for (int i = dataDefLength; i < Nfield - nTransformationLength;)
            {
                if ((int)dataArray[i] > 0)
                {
                    i = i + 4; coordLength = coordLength + 4;
                }
                else
                {
                    i++; coordLength++;
                }
            }
            return coordLength;
        }

        private bool _isResultPointGlobalCoordinatesComputed;
        /// <summary>
        /// Cached point list; it stays null until first computed.
        /// </summary>
        private List<Core.Point> _resultPointGlobalCoordinates;

        /// <summary>
        /// This is the internal updated transformation container.
        /// </summary>
        private List<double[]> RijUpd { get; set; }

        /// <summary>
        /// Flag to hold wheter the RDPOINTS.RijUpd list has been created - only made available on need.
        /// </summary>
        private bool BRijUpdIsNotCreated { get; set; }

        private List<double[]> GetActiveTransformations()
        {
            // Edited copies take priority once created. A null list yields a new, unstored empty
            // list, so callers can iterate without a null check.
            var transformations = BRijUpdIsNotCreated ? Rij : RijUpd;
            if (transformations == null)
            {
                transformations = new List<double[]>();
            }
            return transformations;
        }
    }
}
