using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Diagnostics;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// This card describes the mechanical properties of an element. Some of the properties can be defined individually for each node of the element.
    /// <para />
    /// MATNO , ADDNO , INTNO , MINTNO , STRANO , STRENO , STREPONO , GEONO , FIXNO , ECCNO and TRANSNO are identification numbers
    /// which refer to Cards of types GMATL, GADDM, GELTH, GELMNT2, GELREF1, GELREF2, GELSP1, GELSTRN, GELSTRP and GELVEC
    /// respectively. Properties that are described in  will overrule any values in et other cards. If for example the eccentricity needs to be changed without
    /// modifying the rest of the properties already defined through GELREF1. A new card GELREF2 must be created. The eccentricity
    /// is given in GELVEC card. GELREF2 will overrule the GELREF1 card properties. A properties set to blank will disregard all
    /// overruling of the given property.
    /// <para />
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Elno = {Elno}   Matno = {Matno}   Addno = {Addno}   Intno = {Intno}   Mintno = {Mintno}   Strano = {Strano}   Streno = {Streno}   Strepono = {Strepono}   Geono = {GeonoOpt}   Fixno = {FixnoOpt}   Eccno = {EccnoOpt}   Transno = {TransnoOpt}   ElementType = {ElementType}   NumberOfNodes = {NumberOfNodes}")]
    public class Gelref1 : Card
    {
        public Gelref1(int elementType) : base("GELREF1 ")
        {
            BGeono = false;
            BFixno = false;
            BEccno = false;
            BTransno = false;
            ElementType = elementType;
            NumberOfNodesIsSet = false;
        }

        public Gelref1(Gelref1 gelref1) : base("GELREF1 ")
        {
            BGeono = false;
            BFixno = false;
            BEccno = false;
            BTransno = false;
            ElementType = gelref1.ElementType;
            NumberOfNodesIsSet = false;
            // Copies by writing the source out to LF data and reading it back, so the arrays are
            // rebuilt rather than shared; the node count comes from the element type.
            Initialize(gelref1.GetLfData());
        }

        public Gelref1(int elementType, int numberOfNodes, double[] data, bool isSifData = true) : base("GELREF1 ")
        {
            BGeono = false;
            BFixno = false;
            BEccno = false;
            BTransno = false;
            ElementType = elementType;
            NumberOfNodes = numberOfNodes;
            NumberOfNodesIsSet = true;
            // SIF data lacks the leading field count, so it is shifted right into LF layout before
            // parsing.
            Initialize(isSifData ? CoreDefinitions.ResizeAndShiftRight(data) : data);
        }

        /// <summary>
        /// Are the eccentricities for each node the same.
        /// </summary>
        public bool OneEccentricity => !BEccno;

        /// <summary>
        /// Are the fixed nodes for each node the same.
        /// </summary>
        public bool OneFixedNode => !BFixno;

        /// <summary>
        /// Are the thicknesses for each node the same.
        /// </summary>
        public bool OneThickness => !BGeono;

        /// <summary>
        /// Are the unit vectors for each node the same.
        /// </summary>
        public bool OneUnitVector => !BTransno;

        /// <summary>
        /// NFIELD
        /// </summary>
        /// <remarks>
        /// ELNO(j)*10**5 => Element reference no. <br />
        /// Elno = internal code number belonging to Card Type GELMNT1, see page 5-23 (
        /// <br />
        /// Overall format: El.type*10**5 + Element no.  (Exception is rigid links - no el.type and RIGL in GELMNT1 - just Rigid link-number).
        /// </remarks>
        public int Elno { get; set; }

        /// <summary>
        /// Material no of element.
        /// <para />
        /// MATNO defines the identification number for GMATL card and Selection map (exception only for SESAM-specific gridded approach) which scan multiple isotropic or orthotropic material cards defining sets of intervals of element IDs.
        /// </summary>
        public int Matno { get; set; }

        /// <summary>
        /// Material no of non-structural mass.
        /// <para />
        /// ADDNO defines the identification number for GADDM card which refers to a value of non-structural mass (hence a non-structural material density).
        /// </summary>
        public int Addno { get; set; }

        /// <summary>
        /// Material no for internal library of materials.
        /// <para />
        /// A mapping of internal element IDs in GELMNT1 and Selection map (exception only valid for SESAM-specific gridded approach) for scanning of multiple internal larg library scripts with parameters defining each material.
        /// </summary>
        public int Intno { get; set; }

        /// <summary>
        /// Material no for internal library of materials for non-structural masses.
        /// <para />
        /// A mapping of internal equivalent of ADDNO, internal element IDs (ELNO) for element level, internal element IDs in GELMNT1 and Selection map (exception only valid for SESAM-specific gridded approach) for scanning of multiple internal larg library scripts with parameters defining each material at either element or non-structural mass level.
        /// </summary>
        public int Mintno { get; set; }

        /// <summary>
        /// Internal identification number of the stress calculation coordinate system 1.
        /// <para />
        /// Refers to GELSTRN cards for defining stress coordinates systems and scanning mapping or selection of un-ordered systems for a selection of elements. Best practice is using only Selection maps (not recommended to use neither formats MeshEleSet nor the SESAM-specific approach named with keyword ‘gridded’) scanning more than one category for selecting elements and then sets of intervals for each of their identifications.
        /// </summary>
        public int Strano { get; set; }

        /// <summary>
        /// Internal identification number of the stress calculation coordinate system 2.
        /// <para />
        /// Refers to GELSTRN cards for defining stress coordinates systems and scanning mapping or selection of un-ordered systems for a selection of elements. Best practice is using only Selection maps (not recommended to use neither formats MeshEleSet nor the SESAM-specific approach named with keyword ‘gridded’) scanning more than one category for selecting elements and then sets of intervals for each of their identifications.
        /// </summary>
        public int Streno { get; set; }

        /// <summary>
        /// Internal identification number of a stress patch processing element.
        /// <para />
        /// Refers to GELSTRP cards for defining stress coordinates systems and scanning mapping or selection of un-ordered systems for a selection of elements. Best practice is using only Selection maps (not recommended to use neither formats MeshEleSet nor the SESAM-specific approach named with keyword ‘gridded’) scanning more than one category for selecting elements and then sets of intervals for each of their identifications.
        /// </summary>
        public int Strepono { get; set; }

        /// <summary>
        /// Internal identification number of the element geometry.
        /// <para />
        /// Refers to a value of element geometry thickness per element level, defined by GELTH (shell, solid continuum) or GELMNT2 (beam, pipe) cards. Only one value is valid for the full element (for all its integration points).
        /// </summary>
        public int GeonoOpt { get; set; }

        /// <summary>
        /// Internal identification number of the element geometry.
        /// <para />
        /// Refers to GELTH cards defining thickness per element level. There may be applied as another option if GELMTH2 cards are defined per subcase and load patterns with individual references for each element level.
        /// </summary>
        public int[] Geono { get; private set; }


        public int FixnoOpt { get; set; }

        /// <summary>
        /// Internal identification numbers for possible fixed nodes.
        /// <para/>
        /// A fixed node is defined as first (and sometimes also second) node in a reference (basis function) element during the calculation of a shape. The fixed node in this case must be given to obtain a unique calculation of the shape, the orientation of the individual roll/pitch/rotation modes and the element basis vectors.
        /// </summary>
        public int[] Fixno { get; private set; }


        public int EccnoOpt { get; set; }

        /// <summary>
        /// Internal identification numbers for eccentricities in local coordinates. Eccentricities up to third order on 3 local axes per element level are active, values are defined by unit vectors defined by GELVEC cards. A card referred by EccnoOpt applies for all element levels in GELMNT1 card. If no value is given in GELMNT1 ('<em>T</em><em>ransnoOpt = 0</em>') the GELVEC card referred by Transno is used for deriving the unit vector.
        /// </summary>
        public int[] Eccno { get; private set; }    // j = 1..Nnode => ECCNO(j)


        public int TransnoOpt { get; set; }

        /// <summary>
        /// Internal identification numbers for max. 3 unit vector hodographs.
        /// <para />
        /// Definition of first new local element coordinate system.
        /// <para />
        /// It consist of unit vectors scanned from the end nodes of an element and defined by GELVEC cards.
        /// <para />
        /// Best practice is using only the sequence order as defined in the GMSHAPE ID8 which is giving the shape and basis functions for the hodographs.
        /// <para />
        /// Hence, there must be as many GMSHAPE and GELVEC as un-ordered references and categories to the element in same way as the mapping where for both end-nodes.
        /// <para />
        /// Transno (not preferred to be used in the hodograph sequence order only) can be used if a vector is broken by a Sesam logical test for whether it is stretched up on a conical surface or not.
        /// </summary>
        public int[] Transno { get; private set; }  // j = 1..Nnode => TRANSNO(j)

        /// <summary>
        /// At first read data until the index given by the parameter 'nextIndex-1'
        /// </summary>
        /// <param name="data"></param>
        /// <param name="nextIndex"></param>
        private void CompleteTheGetDataArray(double[] data, int nextIndex = 12)
        {
            // Per-node blocks are written in fixed order Geono, Fixno, Eccno, Transno,
            // NumberOfNodes values each, matching the read order in CompleteTheInitialization.
            var i = nextIndex;
            if (BGeono)
            {
                for (var j = 0; j < NumberOfNodes; j++)
                {
                    data[i++] = Geono[j];
                }
            }

            if (BFixno)
            {
                for (var j = 0; j < NumberOfNodes; j++)
                {
                    data[i++] = Fixno[j];
                }
            }

            if (BEccno)
            {
                for (var j = 0; j < NumberOfNodes; j++)
                {
                    data[i++] = Eccno[j];
                }
            }

            if (BTransno)
            {
                for (var j = 0; j < NumberOfNodes; j++)
                {
                    data[i++] = Transno[j];
                }
            }
        }
        /// <summary>
        /// Initialization of the object.
        /// GEONOOPT:
        /// GEONOOPT < 0 : Read one Geono pr node
        /// GEONOOPT = 0 : No STRN card associated
        /// GEONOOPT > 0 : Read one Geono for the element
        /// </summary>
        /// <param name="dataArray"></param>
        public sealed override void Initialize(double[] dataArray)
        {
            // An empty array is rejected here; a non-empty array shorter than 13 values still
            // fails on indexing below.
            if (dataArray.Length == 0)
            {
                throw new ApplicationException("GELREF1.Initialize -- Incomplete data - cannot build element properties - Likely because data type is not in increasing sequence of internal index");
            }
            Elno = (int)dataArray[1];
            Matno = (int)dataArray[2];
            Addno = (int)dataArray[3];
            Intno = (int)dataArray[4];
            Mintno = (int)dataArray[5];
            Strano = (int)dataArray[6];
            Streno = (int)dataArray[7];
            Strepono = (int)dataArray[8];

            GeonoOpt = (int)dataArray[9];
            FixnoOpt = (int)dataArray[10];
            EccnoOpt = (int)dataArray[11];
            TransnoOpt = (int)dataArray[12];

            // When no node count was given, it is looked up from the element type, and it must be
            // known before the per-node blocks are read.
            if (!NumberOfNodesIsSet)
            {
                NumberOfNodes = Gelmnt1.GetNumberOfNodes(ElementType);
            }
            CompleteTheInitialization(dataArray, 13);
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            Initialize(CoreDefinitions.ResizeAndShiftRight(dataArray));
        }

        /// <summary>
        /// Get the data in a format that can be written directly to a LF-file
        /// </summary>
        /// <returns></returns>
        public override double[] GetLfData()
        {
            // Only negative options add per-node values; when all four are zero or positive the
            // record is exactly 13 fields.
            if (GeonoOpt >= 0 && FixnoOpt >= 0 && EccnoOpt >= 0 && TransnoOpt >= 0)
            {
                Nfield = 13;
            }
            else
            {
                Nfield = 13;
                if (GeonoOpt < 0)
                {
                    // With 4 nodes and only GeonoOpt negative, Nfield = 13 + 4 = 17.
                    Nfield += Geono.Length;
                }
                if (FixnoOpt < 0)
                {
                    Nfield += Fixno.Length;
                }
                if (EccnoOpt < 0)
                {
                    Nfield += Eccno.Length;
                }
                if (TransnoOpt < 0)
                {
                    Nfield += Transno.Length;
                }
            }
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Elno;
            data[2] = Matno;
            data[3] = Addno;
            data[4] = Intno;
            data[5] = Mintno;
            data[6] = Strano;
            data[7] = Streno;
            data[8] = Strepono;

            data[9] = GeonoOpt;
            data[10] = FixnoOpt;
            data[11] = EccnoOpt;
            data[12] = TransnoOpt;

            // Extra values are only written when some option is negative, and then in the same
            // order the lengths were added above.
            if (Nfield > 13)                
            {
                CompleteTheGetDataArray(data, 13);
            }
            return data;
        }

        public override double[] GetSifDataArray()
        {
            // SIF output is the LF record with the leading field count removed.
            return CoreDefinitions.ResizeAndShiftLeft(GetLfData());
        }

        /// <summary>
        /// Geometry processing flag
        /// </summary>
        private bool BGeono { get; set; }

        /// <summary>
        /// Fixed node flag
        /// </summary>
        private bool BFixno { get; set; }

        /// <summary>
        /// Eccentricity flag
        /// </summary>
        private bool BEccno { get; set; }

        /// <summary>
        /// Unit vector orientation flag
        /// </summary>
        private bool BTransno { get; set; }

        /// <summary>
        /// Element type
        /// </summary>
        private int ElementType { get; }

        /// <summary>
        /// Number of nodes
        /// </summary>
        private int NumberOfNodes { get; set; }

        private bool NumberOfNodesIsSet { get; set; }

        /// <summary>
        /// Complete the initialization of the object at the index given by the parameter 'nextIndex' (from GELMNT1 it is 18, from GELREF1 it is 13)
        /// GEONOOPT: Evaluate the values in GEONOOPT, FIXNOOPT, ECCNOOPT and TRANSNOOPT
        ///  = 0 : No corresponding card (STRN) associated
        ///  > 0 : Read at element level
        ///  < 0 : Read at node level
        /// Read data at element level for the first evaluated option at node level.
        /// Read data at node level for all remaining options 
        /// </summary>
        /// <param name="dataArray"></param>
        /// <param name="nextIndex"></param>
        private void CompleteTheInitialization(double[] dataArray, int nextIndex = 12)
        {
            // When no option is negative, each option is stored as a one-element array holding its
            // own value.
            if (GeonoOpt >= 0 && FixnoOpt >= 0 && EccnoOpt >= 0 && TransnoOpt >= 0)
            {
                Nfield = 13;
                Geono = new int[] {GeonoOpt};
                Fixno = new int[] {FixnoOpt};
                Eccno = new int[] {EccnoOpt};
                Transno = new int[] {TransnoOpt};
            }
            else
            {
                var i = 0;
                // Only exactly -1 turns on the per-node block; any other negative value is kept as
                // a one-element array, while GetLfData still counts it as per-node.
                if (GeonoOpt == -1)
                {
                    i++;
                    BGeono = true; // Allow for ONE GEONO pr node
                }
                else
                {
                    Geono = new int[] {GeonoOpt};
                    BGeono = false;
                }
                if (FixnoOpt == -1)
                {
                    i++;
                    BFixno = true; // Allow for ONE FIXNO pr node
                }
                else
                {
                    Fixno = new int[] {FixnoOpt};
                    BFixno = false;
                }
                if (EccnoOpt == -1)
                {
                    i++;
                    BEccno = true; // Allow for ONE ECCNO pr node
                }
                else
                {
                    Eccno = new int[] {EccnoOpt};
                    BEccno = false;
                }
                if (TransnoOpt == -1)
                {
                    i++;
                    BTransno = true; // Allow for ONE TRANSNO pr node
                }
                else
                {
                    Transno = new int[] {TransnoOpt};
                    BTransno = false;
                }

                // Reaching here means some option was negative, so at least one -1 is expected; a
                // different negative value alone ends in this exception.
                if (i <= 0)
                {
                    throw new InvalidOperationException("Gelref1::Cannot happen error -- no additional data given - first exit -- elno = " + Elno.ToString(CultureInfo.InvariantCulture));
                }
                int j;
                // Blocks are read one after another from nextIndex, NumberOfNodes values each, in
                // the fixed order Geono, Fixno, Eccno, Transno.
                var n = nextIndex;
                if (BGeono)
                {
                    Geono = new int[NumberOfNodes];
                    for (j = 0; j < NumberOfNodes; j++)
                    {
                        Geono[j] = (int)dataArray[n++];
                    }
                }
                if (BFixno)
                {
                    Fixno = new int[NumberOfNodes];
                    for (j = 0; j < NumberOfNodes; j++)
                    {
                        Fixno[j] = (int)dataArray[n++];
                    }
                }
                if (BEccno)
                {
                    Eccno = new int[NumberOfNodes];
                    for (j = 0; j < NumberOfNodes; j++)
                    {
                        Eccno[j] = (int)dataArray[n++];
                    }
                }
                if (BTransno)
                {
                    Transno = new int[NumberOfNodes];
                    for (j = 0; j < NumberOfNodes; j++)
                    {
                        Transno[j] = (int)dataArray[n++];
                    }
                }

                // With nextIndex 13 and two per-node blocks of 4 nodes, n ends at 21 and Nfield =
                // 21; the default start of 12 adds one more to cover the missing field-count slot.
                if (nextIndex == 12)
                {
                    Nfield = n + 1;
                }
                else
                {
                    Nfield = n;
                }
            }
        }
    }
}
