using GALDALOR.Belvara.Commons.IO;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Establishes references into an <code>SIFCard</code>. This data will form
    /// the basis towards the element representation. This provides 
    /// interpretation of the element data.
    /// </summary>
    internal class ElementDataReference
    {
        /// <summary>
        /// The number of added centers of curvatures and reference vector
        /// directions. Primary key in primary relation ADD.
        /// </summary>
        private int _addNo;

        /// <summary>
        /// The center of curvature. Primary key in primary relation CE.
        /// </summary>
        private int _eccNo;
        /// <summary>
        /// Not assigned in the constructor, so EccNos stays null.
        /// </summary>
        private int[] _eccNos;

        /// <summary>
        /// The element number. Primary key in primary relation EL.
        /// </summary>
        private int _elNo;

        /// <summary>
        /// The number of end release. Primary key in primary relation FIX
        /// </summary>
        private int _fixNo;
        private int[] _fixNos;

        /// <summary>
        /// The geometry number.  Primary key in primary relation GEOM.
        /// </summary>
        private int _geoNo;
        private int[] _geoNos;

        /// <summary>
        /// The internal element data number.  Primary key in primary relation
        /// INTDAT.
        /// </summary>
        private int _intNo;

        /// <summary>
        /// The material number.  Primary key in primary relation MAT.
        /// </summary>
        private int _matNo;

        /// <summary>
        /// The element mass change number. Primary key in primary relation
        /// MINT.
        /// </summary>
        private int _mintNo;

        /// <summary>
        /// Raw count from row 26; a positive value selects row 53 for StraNo.
        /// </summary>
        private int _straNo;

        /// <summary>
        /// Raw count from row 42; a positive value selects row 57 for StreNo.
        /// </summary>
        private int _streNo;

        /// <summary>
        /// The number of added stress/strain.  Primary key in primary relation
        /// STREP.
        /// </summary>
        private int _strepoNo;

        /// <summary>
        /// The number of added thickness. Primary key in primary relation TRANS.
        /// </summary>
        private int _transNo;
        private int[] _transNos;

        /// <summary>
        /// Constructs the data for the nth element in the database.
        /// </summary>
        /// <param name="card">the card</param>
        /// <param name="n">the element index number [0...numel-1]</param>
        public ElementDataReference(SifCard card, int n)
        {
            // element number
            _elNo = card.ELLISTA[3][n];
            ElNo = _elNo;

            // geometry number
            _geoNo = card.ELLISTA[4][n];

            // material number
            _matNo = card.ELLISTA[5][n];
            MatNo = _matNo;

            // stiffness change number
            _straNo = card.ELLISTA[26][n];

            // number of added thickness`
            _transNo = card.ELLISTA[21][n];

            // number of direction change 
            _addNo = card.ELLISTA[22][n];

            // center of curvature number
            _eccNo = card.ELLISTA[23][n];

            // number of end release
            _fixNo = card.ELLISTA[24][n];

            // mass change number
            _mintNo = card.ELLISTA[25][n];

            // number of added stress/strain (strepos)
            _strepoNo = card.ELLISTA[27][n];

            // number of stress values (streno)
            _streNo = card.ELLISTA[42][n];

            // internal element data number
            _intNo = card.ELLISTA[43][n];

            // A positive count selects the ELLISTA row with the actual reference; zero leaves the
            // property at its default of 0.
            if (_addNo > 0)
            {
                AddNo = card.ELLISTA[29][n];
            }

            if (_eccNo > 0)
            {
                EccNo = card.ELLISTA[34][n];
            }

            if (_fixNo > 0)
            {
                // One end release is read from row 36; two or more fill FixNos from rows 36 and
                // 37, and FixNo stays 0.
                if (_fixNo == 1)
                {
                    FixNo = card.ELLISTA[36][n];
                }
                else
                {
                    // The array always has two entries, whatever the count above 2.
                    FixNos = new int[2];

                    for (int i = 0; i < 2; ++i)
                    {
                        FixNos[i] = card.ELLISTA[36 + i][n];
                    }
                }
            }

            if (_transNo > 0)
            {
                // A single added thickness goes to TransNo; a count of N fills TransNos from rows
                // 38 up to 38+N-1, so a count of 3 reads rows 38, 39 and 40.
                if (_transNo == 1)
                {
                    TransNo = card.ELLISTA[38][n];
                }
                else
                {
                    TransNos = new int[_transNo];

                    for (int i = 0; i < _transNo; ++i)
                    {
                        TransNos[i] = card.ELLISTA[38 + i][n];
                    }
                }
            }

            if (_mintNo > 0)
            {
                MintNo = card.ELLISTA[41][n];
            }

            if (_straNo > 0)
            {
                StraNo = card.ELLISTA[53][n];
            }

            if (_strepoNo > 0)
            {
                StrepoNo = card.ELLISTA[55][n];
            }

            if (_streNo > 0)
            {
                StreNo = card.ELLISTA[57][n];
            }

            if (_intNo > 0)
            {
                IntNo = card.ELLISTA[58][n];
            }

            // Unlike the other counts, any geometry count other than 1, zero included, reads two
            // entries from rows 13 and 14 into GeoNos.
            if (_geoNo == 1)
            {
                GeoNo = card.ELLISTA[13][n];
            }
            else
            {
                GeoNos = new int[2];

                for (int i = 0; i < 2; ++i)
                {
                    GeoNos[i] = card.ELLISTA[13 + i][n];
                }
            }
        }

        public int AddNo
        {
            get; private set;
        }

        public int EccNo
        {
            get; private set;
        }
        public int[] EccNos
        {
            get; private set;
        }

        public int ElNo
        {
            get; private set;
        }

        public int FixNo
        {
            get; private set;
        }

        public int[] FixNos
        {
            get; private set;
        }

        public int GeoNo
        {
            get; private set;
        }

        public int[] GeoNos
        {
            get; private set;
        }

        public int IntNo
        {
            get; private set;
        }

        public int MatNo
        {
            get; private set;
        }

        public int MintNo
        {
            get; private set;
        }

        public int StraNo
        {
            get; private set;
        }

        public int StreNo
        {
            get; private set;
        }

        public int StrepoNo
        {
            get; private set;
        }

        public int TransNo
        {
            get; private set;
        }

        public int[] TransNos
        {
            get; private set;
        }
    }
}
