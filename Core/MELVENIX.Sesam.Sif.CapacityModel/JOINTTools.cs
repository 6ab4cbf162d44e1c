/*
 * Turns beam finite-element model data, held in dictionaries keyed by internal element and node
 * ids, into tubular joint descriptions. It decides which pipe element is the chord at each node
 * and which elements act as braces, classifies each brace end as a joint type (YT, X, K, KTT, KTK)
 * with the share of load each type carries, and computes gaps between neighbouring braces. The
 * nested Tools class reads card lists (ISifData) into dictionaries of the shapes these methods
 * take, and supplies vector algebra, eccentric element ends, local beam frames and internal forces
 * at a point along a beam. AutoChord produces ChordAtNode, BraceAtNode and ChordofElmt, which feed
 * CheckMemberChord and JointClassofGeometry; the angles and brace labels from JointClassofGeometry
 * then drive JointClassofLoadpath and WeightedGap. Most lookups call TryGetValue and then index
 * the result directly, so the keys they use must exist in the dictionaries passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Holds no fields: every result comes back through return values or out parameters, and the
    /// only shared state is the dictionaries and writer the caller passes in, some of whose arrays
    /// are changed in place by vector_normalized.
    /// </summary>
    public static class JointTools
    {
        //
        // Returns 1 or 2 when the node is the first or second node of the element (pos 0.0 or 1.0),
        // otherwise 0 (pos -1.0).
        //
        public static int GetElementEnd(IDictionary<int, int[]> GELMT, int mELNO, int nodeid, out double pos)
        {
            // GELMT values follow the layout built by Tools.GetELement: [0] external id, [1]
            // element type, [2] node count, [3] first node, [4] second node; mELNO must be a key
            // of GELMT.
            GELMT.TryGetValue(mELNO, out int[] EL);
            int nnod = EL[2];
            int node1 = EL[3];
            int node2 = EL[4];
            // The first node is tested before the second, so an element whose two node ids are
            // equal reports end 1. Callers subtract 1 from the result to index two-slot per-end
            // arrays, which relies on the node really lying on the element.
            if (nodeid == node1)
            {
                pos = 0.0;
                return 1;
            }
            else if (nodeid == node2)
            {
                pos = 1.0;
                return 2;
            }
            else
            {
                pos = -1.0;
                return 0;
            }
        }
        /// <summary>
        /// Builds, for each internal node id found among NodeMap's values, the list of BEAS element
        /// keys that have that node as their first or second node; a node with no such element maps
        /// to an empty list.
        /// </summary>
        public static IDictionary<int, List<int>> GetElementAtNode(IDictionary<int, int[]> GELMT, IDictionary<int, int> NodeMap, StreamWriter logFile)
        {
            IDictionary<int, List<int>> ElmtatNode = new Dictionary<int, List<int>>();
            // NodeMap maps external node id to internal id (see Tools.GetNodeMap), so the result
            // is keyed by internal node id, and two external ids with the same internal id share
            // one list.
            foreach (KeyValuePair<int, int> entryNode in NodeMap)
            {
                int datakey = entryNode.Value;
                var element_value = new List<int>();

                if (!ElmtatNode.ContainsKey(datakey))
                {
                    ElmtatNode.Add(new KeyValuePair<int, List<int>>(datakey, element_value));
                }

            }

            foreach (KeyValuePair<int, int[]> entry in GELMT)
            {
                var key = entry.Key;
                var data = entry.Value;
                var ELTYP = data[1];
                // Only BEAS elements are counted, so spring, mass or shell elements attached to a
                // node never appear in its list and can never become chords or braces.
                if (ELTYP == (int)CoreDefinitions.SesamFiniteElementType.BEAS)
                {

                    var ielmt = data[0];
                    var ielmtExt = data[1];
                    var nnod = data[2];
                    var node1 = data[3];
                    var node2 = data[4];

                    // An element node that is not among NodeMap's values is skipped, so an element
                    // can be listed at just one of its ends; the list is the same instance as the
                    // one stored, so the write-back leaves the map unchanged.
                    if (ElmtatNode.TryGetValue(node1, out List<int> elementsAtNode1))
                    {
                        elementsAtNode1.Add(key);
                        ElmtatNode[node1] = elementsAtNode1;
                    }
                    if (ElmtatNode.TryGetValue(node2, out List<int> elementsAtNode2))
                    {
                        elementsAtNode2.Add(key);
                        ElmtatNode[node2] = elementsAtNode2;
                    }
                }
            }
            return ElmtatNode;
        }
        /// <summary>
        /// Gives every BEAS element a two-slot end status, one per end node, which AutoChord reads
        /// to decide whether that end may be a chord: 0 marks a GPIPE end shared with other
        /// elements, -1 a non-pipe section, and -3 a free end where this element is the only one at
        /// the node.
        /// </summary>
        public static IDictionary<int, int[]> GetElementJSTA(IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef, IDictionary<int, string> SECTType, IDictionary<int, List<int>> ElemAtNode)
        {
            IDictionary<int, int[]> ElmtJSTA = new Dictionary<int, int[]>();

            foreach (KeyValuePair<int, int[]> entry in GELMT)
            {
                var key = entry.Key;
                var data = entry.Value;
                var IELMT = data[0];
                var ELTYP = data[1];
                var NODE1 = data[3];
                var NODE2 = data[4];
                if (ELTYP == (int)CoreDefinitions.SesamFiniteElementType.BEAS)
                {
                    // ElmtRef slot 9 is the section index; an element whose section is not in
                    // SECTType leaves SECT null, which compares unequal to GPIPE and marks both
                    // ends -1.
                    ElmtRef.TryGetValue(key, out int[] ElmtRefdata);
                    var SECIndex = ElmtRefdata[9];
                    SECTType.TryGetValue(SECIndex, out string SECT);

                    int[] jptype = new int[2];
                    if (SECT != "GPIPE")
                    {
                        jptype[0] = -1;
                        jptype[1] = -1;
                    }
                    else
                    {
                        jptype[0] = 0;
                        jptype[1] = 0;
                    }
                    // The free-end test runs after the section test, so -3 overrides both 0 and
                    // -1. Each node of a BEAS element must be a key of ElemAtNode, as it is when
                    // GetElementAtNode built the map from the same GELMT and NodeMap.
                    ElemAtNode.TryGetValue(NODE1, out List<int> elementsAtNode1);
                    if (elementsAtNode1.Count == 1) jptype[0] = -3;
                    ElemAtNode.TryGetValue(NODE2, out List<int> elementsAtNode2);
                    if (elementsAtNode2.Count == 1) jptype[1] = -3;

                    // GELMT keys are unique, so each BEAS element gets exactly one entry here.
                    if (!ElmtJSTA.ContainsKey(key))
                    {
                        ElmtJSTA.Add(new KeyValuePair<int, int[]>(key, jptype));
                    }

                }
            }
            return ElmtJSTA;
        }
        /// <summary>
        /// Returns the cosine of the angle between two elements that share a node, with each
        /// direction vector turned to point away from that node: collinear elements on opposite
        /// sides of the node give -1, an element folding back along the other gives +1, and -99.0
        /// means one of them does not touch the node.
        /// </summary>
        public static double Angle_Elements(int iel1, int iel2, int node, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
             IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook)
        {
            //
            //iel1 and iel2 are element id(NOT external id)
            //

            GELMT.TryGetValue(iel1, out int[] Elmt);
            // Element vectors run from the first to the second node, both moved by their end
            // eccentricities, so the angle is between the offset axes rather than the node-to-node
            // lines; vector_Elements reads six eccentricity values, which assumes two-node
            // elements.
            var nnod = Elmt[2];
            var node1 = Elmt[3];
            var node2 = Elmt[4];
            if (node1 != node && node2 != node) return -99.0; //no connection indicated
            var ecc1 = Tools.GetElmtEcc(iel1, nnod, ECCBook, ElmtRef);
            NODEXYZ.TryGetValue(node1, out double[] P0);
            NODEXYZ.TryGetValue(node2, out double[] P1);
            var XB = Tools.vector_Elements(P0, P1, ecc1);
            // Flipping when the node is the element's second node makes the vector leave the node.
            // Example: element A runs from x = -1 to the node and element B from the node to x =
            // +1; A's +x vector is flipped to -x, B keeps +x, and the dot product is -1.
            if (node2 == node)
            {
                XB[0] = -XB[0];
                XB[1] = -XB[1];
                XB[2] = -XB[2];
            }
            // Both vectors are normalized before the dot product so the result is a pure cosine; a
            // zero-length element keeps its zero vector and gives 0.
            XB = Tools.vector_normalized(XB, 3);

            GELMT.TryGetValue(iel2, out Elmt);
            nnod = Elmt[2];
            node1 = Elmt[3];
            node2 = Elmt[4];
            // The second element is checked only after the first one's vector is built, so -99.0
            // can come from either element.
            if (node1 != node && node2 != node) return -99.0; //no connection indicated
            ecc1 = Tools.GetElmtEcc(iel2, nnod, ECCBook, ElmtRef);
            NODEXYZ.TryGetValue(node1, out double[] P3);
            NODEXYZ.TryGetValue(node2, out double[] P4);
            var XC = Tools.vector_Elements(P3, P4, ecc1);
            if (node2 == node)
            {
                XC[0] = -XC[0];
                XC[1] = -XC[1];
                XC[2] = -XC[2];
            }
            XC = Tools.vector_normalized(XC, 3);
            return (Tools.dot_product(XB, XC, 3));
        }
        /// <summary>
        /// Computes gap1, the clear distance measured along the chord between the footprints of
        /// braces ibr1 and ibr2 on the outer surface of chord ichd at node, from their directions,
        /// end eccentricities and GPIPE diameters, and writes every intermediate value to logFile.
        /// If any of the three elements does not touch the node, gap1 stays 0.0.
        /// </summary>
        public static void AutoGap(int ibr1, int ibr2, int ichd, int node, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef, IDictionary<int, double[]> NODEXYZ,
                            IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> SECTSize, IDictionary<int, string> SECTType, StreamWriter logFile, out double gap1)
        {
            //compute gap for one pair of two braces at the node.
            gap1 = 0.0;
            // PI is used only in the near-perpendicular test below, whose 1e-6 tolerance is far
            // wider than the difference between this value and pi.
            double PI = 3.1415926;
            GELMT.TryGetValue(ibr1, out int[] Elmt);
            var nnod = Elmt[2];
            var node1 = Elmt[3];
            var node2 = Elmt[4];
            if (node1 != node && node2 != node) return; //no connection indicated
            var ecc1 = Tools.GetElmtEcc(ibr1, nnod, ECCBook, ElmtRef);
            NODEXYZ.TryGetValue(node1, out double[] P0);
            NODEXYZ.TryGetValue(node2, out double[] P1);
            var XB = Tools.vector_Elements(P0, P1, ecc1);
            double[] XB0 = new double[3];
            // index picks which half of the six eccentricity values belongs to the end at this
            // node, 0 for the first node and 3 for the second, so XB0 is the brace's offset at the
            // joint.
            int index = 0;
            if (node2 == node)
            {
                XB[0] = -XB[0];
                XB[1] = -XB[1];
                XB[2] = -XB[2];
                index = 3;
            }
            XB = Tools.vector_normalized(XB, 3);
            // XB0 is the eccentricity of ibr1 at this node; it is later split into chord-aligned
            // components to place the brace axis relative to the chord centre.
            XB0[0] = ecc1[0 + index];
            XB0[1] = ecc1[1 + index];
            XB0[2] = ecc1[2 + index];

            GELMT.TryGetValue(ibr2, out Elmt);
            nnod = Elmt[2];
            node1 = Elmt[3];
            node2 = Elmt[4];
            if (node1 != node && node2 != node) return; //no connection indicated
            ecc1 = Tools.GetElmtEcc(ibr2, nnod, ECCBook, ElmtRef);
            NODEXYZ.TryGetValue(node1, out double[] P3);
            NODEXYZ.TryGetValue(node2, out double[] P4);
            var XC = Tools.vector_Elements(P3, P4, ecc1);
            double[] XC0 = new double[3];
            index = 0;
            if (node2 == node)
            {
                XC[0] = -XC[0];
                XC[1] = -XC[1];
                XC[2] = -XC[2];
                index = 3;
            }
            XC = Tools.vector_normalized(XC, 3);
            XC0[0] = ecc1[0 + index];
            XC0[1] = ecc1[1 + index];
            XC0[2] = ecc1[2 + index];

            //
            GELMT.TryGetValue(ichd, out Elmt);
            nnod = Elmt[2];
            node1 = Elmt[3];
            node2 = Elmt[4];
            if (node1 != node && node2 != node) return; //no connection indicated
            ecc1 = Tools.GetElmtEcc(ichd, nnod, ECCBook, ElmtRef);
            NODEXYZ.TryGetValue(node1, out double[] P5);
            NODEXYZ.TryGetValue(node2, out double[] P6);
            // XH is the chord direction pointing away from the node and becomes the X axis of the
            // local frame in which the gap is measured.
            var XH = Tools.vector_Elements(P5, P6, ecc1);
            if (node2 == node)
            {
                XH[0] = -XH[0];
                XH[1] = -XH[1];
                XH[2] = -XH[2];
            }
            XH = Tools.vector_normalized(XH, 3);
            // cosang values are cosines between each brace and the outward chord direction; Acos
            // turns them into angles in radians (0 to pi) despite the cosb names.
            var cosang1 = Tools.dot_product(XB, XH, 3);
            var cosang2 = Tools.dot_product(XC, XH, 3);
            logFile.WriteLine(Environment.NewLine + " - ibr1= " + ibr1.ToString() + "  ibr2= " + ibr2.ToString() + "  ichd= " + ichd.ToString() + Environment.NewLine +
                "  cosang1=" + cosang1.ToString() + "    cosang2=" + cosang2.ToString());
            var cosb1 = Math.Acos(cosang1);
            var cosb2 = Math.Acos(cosang2);
            logFile.WriteLine("  AngB1= " + cosb1.ToString() + "     AngB2= " + cosb2.ToString());

            var DB1 = 0.0;
            var TB1 = 0.0;
            // Diameter and wall thickness come from GPIPE section slots 3 and 4; any other section
            // type leaves them 0, so a non-pipe brace has no footprint and a non-pipe chord has
            // zero radius.
            ElmtRef.TryGetValue(ibr1, out int[] ElmtRefdata);
            var SECIndex = ElmtRefdata[9];
            SECTType.TryGetValue(SECIndex, out string SECT);
            SECTSize.TryGetValue(SECIndex, out double[] TSECT);
            if (SECT == "GPIPE")
            {
                DB1 = TSECT[3];
                TB1 = TSECT[4];
            }

            var DB2 = 0.0;
            var TB2 = 0.0;
            ElmtRef.TryGetValue(ibr2, out ElmtRefdata);
            SECIndex = ElmtRefdata[9];
            SECTType.TryGetValue(SECIndex, out SECT);
            SECTSize.TryGetValue(SECIndex, out TSECT);
            if (SECT == "GPIPE")
            {
                DB2 = TSECT[3];
                TB2 = TSECT[4];
            }

            var DC = 0.0;
            var TC = 0.0;
            ElmtRef.TryGetValue(ichd, out ElmtRefdata);
            SECIndex = ElmtRefdata[9];
            SECTType.TryGetValue(SECIndex, out SECT);
            SECTSize.TryGetValue(SECIndex, out TSECT);
            if (SECT == "GPIPE")
            {
                DC = TSECT[3];
                TC = TSECT[4];
            }

            logFile.WriteLine("  DB1= " + DB1.ToString() + "     TB1= " + TB1.ToString());
            logFile.WriteLine("  DB2= " + DB2.ToString() + "     TB2= " + TB2.ToString());
            logFile.WriteLine("   DC= " + DC.ToString() + "      TC= " + TC.ToString());


            // Each eccentricity is resolved in a frame tied to the chord: X along XH, Z normal to
            // the brace-chord plane (XH × brace), and Y = Z × XH. ECC1X is the offset of the brace
            // end along the chord.
            var ECC1X = Tools.dot_product(XB0, XH, 3);

            var XTEMP = Tools.cross_product(XH, XB, 3);
            XTEMP = Tools.vector_normalized(XTEMP, 3);
            var ECC1Z = Tools.dot_product(XB0, XTEMP, 3);

            // Z × XH equals the brace direction minus its chord component, so this Y axis lies in
            // the brace-chord plane, at right angles to the chord, pointing toward the side where
            // the brace leaves.
            XTEMP = Tools.cross_product(XTEMP, XH, 3);
            XTEMP = Tools.vector_normalized(XTEMP, 3);
            var ECC1Y = Tools.dot_product(XB0, XTEMP, 3);

            // Brace 2 gets its own plane and frame, so the two braces need not lie in one plane.
            var ECC2X = Tools.dot_product(XC0, XH, 3);

            XTEMP = Tools.cross_product(XH, XC, 3);
            XTEMP = Tools.vector_normalized(XTEMP, 3);
            var ECC2Z = Tools.dot_product(XC0, XTEMP, 3);

            XTEMP = Tools.cross_product(XTEMP, XH, 3);
            XTEMP = Tools.vector_normalized(XTEMP, 3);
            var ECC2Y = Tools.dot_product(XC0, XTEMP, 3);

            logFile.WriteLine("  ECC1X= " + ECC1X.ToString() + "    ECC1Y= " + ECC1Y.ToString() + "    ECC1Z= " + ECC1Z.ToString());
            logFile.WriteLine("  ECC2X= " + ECC2X.ToString() + "    ECC2Y= " + ECC2Y.ToString() + "    ECC2Z= " + ECC2Z.ToString());

            // RC is the distance from the brace end's in-plane offset to the chord surface (chord
            // radius minus ECCY); cc = ECCX + RC / tan(angle) is where the brace axis crosses that
            // surface, measured along the chord. DELTB is the brace's outer radius, and DELTB /
            // sin(angle) is half its footprint length along the chord.
            var RC1 = 0.5 * DC - ECC1Y;
            var RC2 = 0.5 * DC - ECC2Y;
            var DELTB = 0.5 * DB1;
            var DELTB2 = 0.5 * DB2;
            var TANGB1 = 0.0;
            var TANGB2 = 0.0;
            // A brace at right angles to the chord (within 1e-6 rad) gets RC = 0 and tangent
            // 9999.0, so its crossing point is just ECCX; brace 1 is tested first and only one of
            // the two is treated this way.
            if (Math.Abs(cosb1 - PI / 2.0) < 1.0e-06)
            {
                RC1 = 0.0;
                TANGB1 = 9999.0;
                TANGB2 = Math.Tan(cosb2);
            }
            else if (Math.Abs(cosb2 - PI / 2.0) < 1.0e-06)
            {
                RC2 = 0.0;
                TANGB2 = 9999.0;
                TANGB1 = Math.Tan(cosb1);
            }
            else
            {
                TANGB1 = Math.Tan(cosb1);
                TANGB2 = Math.Tan(cosb2);
            }

            var cc1 = ECC1X + RC1 / TANGB1;
            var cc2 = ECC2X + RC2 / TANGB2;

            logFile.WriteLine("  RC1 = " + RC1.ToString() + "  TANGB1 = " + TANGB1.ToString() + "   cc1 = " + cc1.ToString());
            logFile.WriteLine("  RC2 = " + RC2.ToString() + "  TANGB2 = " + TANGB2.ToString() + "   cc2 = " + cc2.ToString());

            // The gap is (crossing point minus half footprint of the brace at the smaller angle)
            // minus (crossing point plus half footprint of the other). Example: DC = 1, no
            // eccentricity, both brace diameters 0.5, angles 45° and 135°: cc1 = 0.5, cc2 = -0.5,
            // each half footprint 0.25 / 0.707 = 0.354, so gap1 = 0.146 + 0.146 = 0.293.
            // Overlapping footprints give a negative gap.
            if (cosb2 > cosb1)
            {
                gap1 = cc1 - DELTB / Math.Sin(cosb1);
                gap1 = gap1 - cc2 - DELTB2 / Math.Sin(cosb2);
            }
            else
            {
                gap1 = cc2 - DELTB2 / Math.Sin(cosb2);
                gap1 = gap1 - cc1 - DELTB / Math.Sin(cosb1);
            }

            logFile.WriteLine("  gap1 = " + gap1.ToString());
        }
        /// <summary>
        /// Picks one gap for brace iKTbrace at node from its gaps to the braces labelled 2 and 3 in
        /// BRACLA, weighing which neighbours carry load that opposes the current brace. braces,
        /// PHIS, THETAS and BRACLA must be index-aligned, as JointClassofGeometry produces them for
        /// the same node.
        /// </summary>
        public static void WeightedGap(int node, int iKTbrace, int ichd, int IRES, List<int> braces, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
                            IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV, IDictionary<int, double[,]> ElmtForces,
                            IDictionary<int, List<double[]>> BELineLoads, IDictionary<int, double[]> SECTSize, IDictionary<int, string> SECTType, double[] PHIS, double[] THETAS, int[] BRACLA,
                             StreamWriter logFile, out double gapw)
        {
            var nbr = braces.Count;
            var QV = new double[nbr];
            var phiKT = 0.0;

            // Each brace's axial force at its end on this node (pos 0.0 or 1.0) for result case
            // IRES is reduced to its component normal to the chord, axial × sin(theta).
            for (var i = 0; i < nbr; i++)
            {

                var mELNO = braces[i];
                int endPos = GetElementEnd(GELMT, mELNO, node, out double pos);

                var elmtF = Tools.GetElementInternalForces(mELNO, pos, IRES, GELMT, ElmtRef, NODEXYZ, ECCBook,
                        ElmtGUNIV, ElmtForces, BELineLoads, logFile);

                var angle = THETAS[i];
                var axialForce = elmtF[0];
                QV[i] = axialForce * Math.Sin(angle);
                // phiKT, the azimuth of the current brace around the chord, fixes the reference
                // plane; if no label-1 brace equals iKTbrace it stays 0.
                if (BRACLA[i] == 1 && mELNO == iKTbrace)
                {
                    phiKT = PHIS[i];
                }
            }

            var QCURR = 0.0;
            var QNEAR2 = 0.0;
            var QNEAR3 = 0.0;
            var QNEARTot = 0.0;
            var brace2 = false;
            var brace3 = false;
            var gap12 = 0.0;
            var gap13 = 0.0;

            for (var i = 0; i < nbr; i++)
            {

                var mELNO = braces[i];
                // Projecting each normal load onto the current brace's plane with cos(phi - phiKT)
                // keeps only the in-plane part; a brace 90° around the chord from the current one
                // contributes nothing.
                var Q1 = QV[i] * Math.Cos(PHIS[i] - phiKT);

                if (BRACLA[i] == 1)
                {
                    QCURR = Q1;
                }
                else if (BRACLA[i] == 2)
                {
                    QNEAR2 = Q1;
                    QNEARTot += Q1;
                    brace2 = true;
                    // AutoGap takes the current brace first in both calls, so gap12 and gap13 are
                    // measured the same way; each stays 0.0 when its brace label is absent.
                    AutoGap(iKTbrace, mELNO, ichd, node, GELMT, ElmtRef, NODEXYZ, ECCBook,
                         SECTSize, SECTType, logFile, out gap12);

                }
                else if (BRACLA[i] == 3)
                {
                    QNEAR3 = Q1;
                    QNEARTot += Q1;
                    brace3 = true;
                    AutoGap(iKTbrace, mELNO, ichd, node, GELMT, ElmtRef, NODEXYZ, ECCBook,
                       SECTSize, SECTType, logFile, out gap13);

                }
            }

            //    Brace1 Load:QCURR
            //    Brace2 Load:QNEAR2
            //    Brace3 Load:QNEAR3

            logFile.WriteLine(Environment.NewLine + " - QCURR=" + QCURR.ToString() + "  QNEAR2= " + QNEAR2.ToString() + "  QNEAR3=" + QNEAR3.ToString()
                  + "  QNEARTot=" + QNEARTot.ToString());
            logFile.WriteLine("   gap12 " + gap12.ToString() + "  gap13 = " + gap13.ToString());

            gapw = 0.0;
            // The weighting needs both neighbours and a current load above 1e-6; otherwise the
            // smaller of the two gaps is used, which is 0.0 or less when one of them was never
            // computed.
            if (brace2 && brace3 && Math.Abs(QCURR) > 1.0e-06)
            {
                if (gap12 > 0.0 && gap13 > 0.0)
                {
                    // Neighbour total with the same sign as the current load: the gap to a single
                    // opposing neighbour is used (brace 2 checked first), or the smaller gap when
                    // both or neither oppose.
                    if (QNEARTot * QCURR > 0.0)
                    {
                        if (QNEAR2 * QCURR < 0.0)
                        {
                            gapw = gap12;
                        }
                        else if (QNEAR3 * QCURR < 0.0)
                        {
                            gapw = gap13;
                        }
                        else
                        {
                            //mix
                            gapw = Math.Min(gap12, gap13);
                        }
                    }
                    else if (QNEAR2 * QCURR < 0.0 && QNEAR3 * QCURR < 0.0)
                    {
                        // Both neighbours oppose the current brace. If together they carry no more
                        // than it, the gaps are averaged by each neighbour's share of their total:
                        // QNEAR2 = -30, QNEAR3 = -10, QCURR = 50 gives 0.75 × gap12 + 0.25 ×
                        // gap13.
                        if (Math.Abs(QNEARTot) <= Math.Abs(QCURR))
                        {
                            gapw = gap12 * Math.Abs(QNEAR2 / QNEARTot) + gap13 * Math.Abs(QNEAR3 / QNEARTot);
                        }
                        else if (gap12 > gap13)
                        {
                            // Neighbours carry more than the current brace: the wider gap is
                            // weighted by its neighbour's load relative to QCURR and the rest goes
                            // to the narrower gap, unless that neighbour alone exceeds QCURR.
                            // Example: gap12 = 40, gap13 = 20, QNEAR2 = QNEAR3 = -30, QCURR = 50
                            // gives 0.6 × 40 + 0.4 × 20 = 32.
                            if (Math.Abs(QNEAR2) <= Math.Abs(QCURR))
                            {
                                gapw = gap12 * Math.Abs(QNEAR2 / QCURR) + gap13 * (1.0 - Math.Abs(QNEAR2 / QCURR));
                            }
                            else
                            {
                                gapw = gap12;
                            }
                        }
                        else
                        {
                            if (Math.Abs(QNEAR3) <= Math.Abs(QCURR))
                            {
                                gapw = gap13 * Math.Abs(QNEAR3 / QCURR) + gap12 * (1.0 - Math.Abs(QNEAR3 / QCURR));
                            }
                            else
                            {
                                gapw = gap13;
                            }
                        }
                    }
                    else
                    {//mix
                        // Mixed signs with the total opposing the current load: the same choice as
                        // in the same-sign case, the gap to the single opposing neighbour or else
                        // the smaller gap.
                        if (QNEAR2 * QCURR < 0.0)
                        {
                            gapw = gap12;
                        }
                        else if (QNEAR3 * QCURR < 0.0)
                        {
                            gapw = gap13;
                        }
                        else
                        {
                            gapw = Math.Min(gap12, gap13);
                        }
                    }
                }
                else
                {
                    // At least one gap is zero or negative (touching or overlapping footprints):
                    // the first positive gap is used, otherwise the smaller, more overlapped one.
                    if (gap12 > 0.0)
                    {
                        gapw = gap12;
                    }
                    else if (gap13 > 0.0)
                    {
                        gapw = gap13;
                    }
                    else
                    {
                        gapw = Math.Min(gap12, gap13);
                    }
                }
            }
            else
            {
                gapw = Math.Min(gap12, gap13);
            }
            logFile.WriteLine("   gapw = " + gapw.ToString());

        }
        /// <summary>
        /// For every node in NodeMap, chooses up to two chord elements and assigns each remaining
        /// pipe element end the chord it joins. ChordAtNode[node] holds [chord, alternative chord],
        /// BraceAtNode[node] the pipe elements there that lean on a chord, and ChordofElmt[element]
        /// the chord id per end (-1 where none). All are keyed by internal ids, and a node where no
        /// chord is found gets no ChordAtNode or BraceAtNode entry.
        /// </summary>
        public static void AutoChord(IDictionary<int, int> NodeMap, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
            IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, int> ElmtIntMap, IDictionary<int, double[]> SECTSize,
            IDictionary<int, string> SECTType, IDictionary<int, int> Elmt_ISCON_Map, StreamWriter logFile, out IDictionary<int, int[]> ChordAtNode,
            out IDictionary<int, List<int>> BraceAtNode, out IDictionary<int, int[]> ChordofElmt)
        {

            //
            // GPIPE members at a node are potential braces; one of them is chosen as chord with several rules.
            // In this subroutine, we label chord candidates as ChordAtNode at the node.
            //

            ChordAtNode = new Dictionary<int, int[]>();
            BraceAtNode = new Dictionary<int, List<int>>();
            ChordofElmt = new Dictionary<int, int[]>();

            // angleT is 15 degrees: an alternative chord must point within 15° of straight
            // opposite the main chord, a cosine at or below -cos 15° ≈ -0.966.
            double angleT = 15.0 * 3.14159 / 180.0;
            var cosangleT = Math.Cos(angleT);
            IDictionary<int, List<int>> ElmtatNode = GetElementAtNode(GELMT, NodeMap, logFile);
            // Logs the external ids of the elements found at each node; GetExtElmtID scans the
            // whole id map for each element.
            foreach (var entryN in ElmtatNode)
            {
                var keyNode = entryN.Key;
                var datalist = entryN.Value;
                var ielNum = datalist.Count;

                logFile.Write("Node Id: " + keyNode.ToString() + " ElmtNum =" + ielNum.ToString() + "[");
                for (var ii = 0; ii < ielNum; ii++)
                {
                    var ielmt = datalist[ii];
                    var ExtId = Tools.GetExtElmtID(ielmt, ElmtIntMap);
                    logFile.Write("  " + ExtId.ToString()); //external Id
                }
                logFile.Write(" ] " + Environment.NewLine);
            }

            // The end status from GetElementJSTA decides below whether an element end may be a
            // chord (0) or is forced to be a brace (-1 non-pipe, -3 free end).
            IDictionary<int, int[]> ElmtJSTA = GetElementJSTA(GELMT, ElmtRef, SECTType, ElmtatNode);

            foreach (KeyValuePair<int, int> entryN in NodeMap)
            {
                var keyNode = entryN.Key;
                var datakey = entryN.Value;

                // datakey is the internal node id; datalist holds the BEAS elements at it and must
                // not be null, which holds when GetElementAtNode built the map from this same
                // NodeMap.
                ElmtatNode.TryGetValue(datakey, out List<int> datalist);
                int ichd = -1;
                int ichdAlto = -1;
                double DCHCON = 0.0;
                double TCHCON = 0.0;

                var braces = new List<int>();

                var braceOrChord = new int[datalist.Count];
                var DChordglob = new double[datalist.Count];
                var TChordglob = new double[datalist.Count];
                for (int k = 0; k < datalist.Count; k++)
                {
                    var ielNo = datalist[k];
                    DChordglob[k] = 0.0;
                    TChordglob[k] = 0.0;

                    // GetElementEnd returns 1 or 2 here because every element in datalist touches
                    // the node; subtracting 1 indexes the two-slot jsta array.
                    int endPos = GetElementEnd(GELMT, ielNo, datakey, out double pos);
                    endPos--;// endPos = 0 (node at start) or 1 (node at end)

                    ElmtJSTA.TryGetValue(ielNo, out int[] jsta);
                    braceOrChord[k] = 0;
                    if (jsta[endPos] != 0)
                    {
                        braceOrChord[k] = 1; //brace
                    }
                    else
                    {
                        ElmtRef.TryGetValue(ielNo, out int[] ElmtRefdata);
                        var SECIndex = ElmtRefdata[9];
                        SECTType.TryGetValue(SECIndex, out string SECT);
                        SECTSize.TryGetValue(SECIndex, out double[] TSECT);
                        if (SECT == "GPIPE")
                        {
                            var Dbrace = TSECT[3];// outer diameter
                            var Tbrace = TSECT[4]; // wall thickness
                            DChordglob[k] = Dbrace;
                            TChordglob[k] = Tbrace;
                            // The main chord is the pipe with the largest outer diameter;
                            // diameters within 0.1% of the current best are split by the larger
                            // wall thickness, while a strictly larger diameter wins even inside
                            // that tolerance. Example: after D 1.0/T 0.05, D 1.0005/T 0.03 wins on
                            // diameter, and D 0.9995/T 0.06 also wins, on thickness.
                            if (Dbrace > DCHCON ||
                                (Math.Abs(Dbrace - DCHCON) < 1.0e-03 * Dbrace && Tbrace > TCHCON))
                            {
                                DCHCON = Dbrace;
                                TCHCON = Tbrace;
                                ichd = ielNo;
                            }
                        }
                    }
                }

                // Find chord

                if (ichd >= 0)
                {
                    // Gathers every non-brace element matching the chord's diameter and thickness
                    // within 0.1%, the main chord included; despite its name, braces here lists
                    // chord candidates.
                    for (int k = 0; k < datalist.Count; k++)
                    { //Second loop for 'alternative chord'
                        if (braceOrChord[k] != 1 && Math.Abs(DChordglob[k] - DCHCON) < 1.0e-03 * DCHCON && Math.Abs(TChordglob[k] - TCHCON) < 1.0e-03 * TCHCON)
                        {
                            //find all other chord candidates(same as ichd)
                            braces.Add(datalist[k]);
                        }

                    }

                    // An alternative chord is searched only when another candidate matches. The
                    // test reduces to cc ≤ -cos 15° and cc below the best so far (starting at 0),
                    // so the most nearly opposite candidate wins; the main chord itself gives +1
                    // and is never picked.
                    if (braces.Count >= 2)
                    {
                        var cobrace = 0.0;
                        for (int k = 0; k < braces.Count; k++)
                        {
                            var ielNo = braces[k];
                            var cc = Angle_Elements(ielNo, ichd, datakey, GELMT, ElmtRef, NODEXYZ, ECCBook);
                            if (cc < cosangleT && cc <= -cosangleT && cc < cobrace)
                            {
                                cobrace = cc;
                                ichdAlto = ielNo;
                            }
                        }
                    }

                    var mynode = datakey;
                    int[] twoChords = new int[2];
                    // Special cases
                    if (datalist.Count == 1)
                    {
                        twoChords[0] = -1;
                        twoChords[1] = -1;
                    }
                    else if (datalist.Count == 2)
                    {
                        // With exactly two elements the node is a plain connection, not a joint,
                        // when they continue one another as matching chord candidates or when
                        // their axes are collinear within 1e-9 in either sense; the chords are
                        // then [-1, -1]. Otherwise the two slots take ichd and ichdAlto.
                        var iel1 = datalist[0];
                        var iel2 = datalist[1];
                        var cos12 = Angle_Elements(iel1, iel2, mynode, GELMT, ElmtRef, NODEXYZ, ECCBook);
                        if (ichd > 0 && ichdAlto > 0 && ichd != ichdAlto)
                        {
                            //special case
                            twoChords[0] = -1;
                            twoChords[1] = -1;
                        }
                        else if (Math.Abs(cos12 - 1.0) < 1.0e-09)
                        {
                            //dependent beams
                            twoChords[0] = -1;
                            twoChords[1] = -1;
                        }
                        else if (Math.Abs(cos12 + 1) < 1.0e-09)
                        {
                            twoChords[0] = -1;
                            twoChords[1] = -1;
                        }
                        else
                        {
                            twoChords[0] = ichd;
                            twoChords[1] = ichdAlto;
                        }
                    }
                    else
                    {
                        twoChords[0] = ichd;
                        twoChords[1] = ichdAlto;
                    }
                    var dt = mynode;

                    // ChordAtNode is keyed by internal node id; if two external ids map to the
                    // same internal node, the first result is kept.
                    if (!ChordAtNode.ContainsKey(dt))
                    {
                        ChordAtNode.Add(new KeyValuePair<int, int[]>(dt, twoChords));
                    }

                    //other braces for dt connected to chords
                    var chordBraces = new List<int>();
                    for (int k = 0; k < datalist.Count; k++)
                    {
                        // Every end that may be a chord (status 0) is examined, the chords
                        // themselves included, so each such element gets a ChordofElmt entry; ends
                        // with status -1 or -3 are never assigned a chord here.
                        if (braceOrChord[k] != 1)
                        {
                            var chords = new int[2];
                            var ielNo = datalist[k];

                            dt = ielNo;
                            // An element is visited once per end node; the values already stored
                            // for its other end are copied so that only the slot for this end
                            // changes.
                            if (ChordofElmt.TryGetValue(dt, out int[] jj))
                            {
                                chords[0] = jj[0];
                                chords[1] = jj[1];
                            }
                            else
                            {
                                chords[0] = -1;
                                chords[1] = -1;
                                ChordofElmt.Add(new KeyValuePair<int, int[]>(dt, chords));
                            }
                            var endPos = GetElementEnd(GELMT, ielNo, datakey, out double epos);
                            endPos--;

                            //Check potential braces
                            if (ielNo != ichd && ielNo != ichdAlto)
                            {
                                // cos12 is the cosine between this element and the main chord,
                                // both pointing away from the node.
                                var cos12 = Angle_Elements(ielNo, ichd, datakey, GELMT, ElmtRef, NODEXYZ, ECCBook);
                                // An element in line with the main chord is a continuation of it,
                                // not a brace, so it gets -1 for this end and is not added to
                                // chordBraces.
                                if (Math.Abs(cos12 - 1.0) < 1.0e-09)
                                { //dependent beams
                                    chords[endPos] = -1;
                                }
                                else if (Math.Abs(cos12 + 1.0) < 1.0e-09)
                                {
                                    chords[endPos] = -1;
                                }
                                else if (Math.Abs(cos12) < 1.0e-09)
                                {
                                    // 90degree
                                    if (ichdAlto < 0)
                                    {
                                        // A brace at exactly 90° (cosine within 1e-9 of 0) leans
                                        // toward neither chord; with a single chord it takes that
                                        // one.
                                        chords[endPos] = ichd;
                                    }
                                    else
                                    { //two candidates
                                        // With two chords the tie is broken in order: the longer
                                        // chord element (lengths differing by more than 1e-6),
                                        // then the one whose first node is this node, then the
                                        // smaller positive Elmt_ISCON_Map value, then the smaller
                                        // positive external id, and otherwise the main chord.
                                        var length1 = Tools.GetElmtLength(ichd, GELMT, ElmtRef, NODEXYZ, ECCBook);
                                        var length2 = Tools.GetElmtLength(ichdAlto, GELMT, ElmtRef, NODEXYZ, ECCBook);
                                        //check ISCON flag
                                        Elmt_ISCON_Map.TryGetValue(ichd, out int iscon1);
                                        Elmt_ISCON_Map.TryGetValue(ichdAlto, out int iscon2);

                                        var endPos1 = GetElementEnd(GELMT, ichd, datakey, out double epos1);
                                        var endPos2 = GetElementEnd(GELMT, ichdAlto, datakey, out double epos2);

                                        var ExtId1 = Tools.GetExtElmtID(ichd, ElmtIntMap);
                                        var ExtId2 = Tools.GetExtElmtID(ichdAlto, ElmtIntMap);

                                        if (Math.Abs(length1 - length2) > 1.0e-06)
                                        {
                                            if (length1 > length2)
                                            {
                                                chords[endPos] = ichd;
                                            }
                                            else
                                            {
                                                chords[endPos] = ichdAlto;
                                            }
                                        }
                                        else if (endPos1 == 1 && endPos2 != 1)
                                        {
                                            chords[endPos] = ichd;
                                        }
                                        else if (endPos1 != 1 && endPos2 == 1)
                                        {
                                            chords[endPos] = ichdAlto;
                                        }
                                        else if (iscon1 > 0 && iscon2 > 0)
                                        {
                                            if (iscon1 < iscon2)
                                            {
                                                chords[endPos] = ichd;
                                            }
                                            else
                                            {
                                                chords[endPos] = ichdAlto;
                                            }
                                        }
                                        else if (ExtId1 > 0 && ExtId2 > 0)
                                        {
                                            if (ExtId1 < ExtId2)
                                            {
                                                chords[endPos] = ichd;
                                            }
                                            else
                                            {
                                                chords[endPos] = ichdAlto;
                                            }
                                        }
                                        else
                                        { //nothing above
                                            chords[endPos] = ichd;
                                        }
                                    }
                                    chordBraces.Add(ielNo);
                                }
                                else
                                {
                                    // Otherwise the brace joins the chord it leans toward: a
                                    // positive cosine means it points along the main chord's
                                    // outward direction, so it takes ichd; a negative one takes
                                    // the alternative chord when there is one (id > 0), else ichd.
                                    if (cos12 > 0.0)
                                    {
                                        chords[endPos] = ichd;
                                        chordBraces.Add(ielNo);
                                    }
                                    else
                                    {
                                        if (ichdAlto > 0)
                                        {
                                            chords[endPos] = ichdAlto;
                                        }
                                        else
                                        {
                                            chords[endPos] = ichd;
                                        }
                                        chordBraces.Add(ielNo);
                                    }
                                }
                            }


                            dt = ielNo;
                            // Written back through the indexer so both a first-visit entry and a
                            // copy made from an earlier end end up stored.
                            ChordofElmt[dt] = chords;
                        }
                    }

                    // chordBraces holds only pipe elements that are not collinear with the main
                    // chord; JointClassofGeometry requires the brace it classifies to be in this
                    // list.
                    if (!BraceAtNode.ContainsKey(datakey))
                    {
                        BraceAtNode.Add(new KeyValuePair<int, List<int>>(datakey, chordBraces));
                    }
                }
            }// node
        }
        /// <summary>
        /// Maps each ISCON (SCONCEPT data[1]) to its two end nodes, found by GetEndsofConceptBeam
        /// for concepts whose data[2] is 3, 6 or 7 and whose data[4] is 0; every other concept gets
        /// [-1, -1], which CheckMemberChord treats as ends without a chord.
        /// </summary>
        public static IDictionary<int, int[]> GetMemberEnds(IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH, IDictionary<int, int[]> GELMT)
        {
            IDictionary<int, int[]> JointID = new Dictionary<int, int[]>();

            foreach (KeyValuePair<int, double[]> entry in SCONCEPT)
            {
                var key = entry.Key;
                var data = entry.Value;
                var ncont = (int)data[0];
                var ISCON = (int)data[1];
                var ILTYPE = (int)data[2];
                var RCONC = data[3];
                var R3 = (int)data[4];
                int[] value = new int[2];
                value[0] = -1;
                value[1] = -1;
                if (ILTYPE == 3 || ILTYPE == 6 || ILTYPE == 7)
                {
                    if (R3 == 0)
                    {
                        GetEndsofConceptBeam(ISCON, SCONCEPT, SCONMESH, GELMT, out value, out bool flip);

                    }
                }

                // The first entry for an ISCON wins; GetSCONC keys SCONCEPT by the same data[1],
                // so repeats do not come from it.
                if (!JointID.ContainsKey(ISCON))
                {
                    JointID.Add(new KeyValuePair<int, int[]>(ISCON, value));
                }

            }
            return JointID;
        }

        // The conceptual beam will define a joint. Members along the conceptual beam should be connected and form a joint as a whole.

        public static void GetEndsofConceptBeam(int ISCON, IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH,
             IDictionary<int, int[]> GELMT, out int[] JointID, out bool flip)
        {
            //determine the end nodes of a conceptual beam, since a conceptual beam can consist of more than one member
            JointID = new int[2];
            // Finds the two outer nodes of the chain of elements listed for ISCON. Each element
            // adds its two nodes and a node seen a second time is negated, so shared inner nodes
            // drop out and the positive ones left are the chain ends; node ids must be positive
            // for this sign marking.
            flip = false;
            JointID[0] = -1;
            JointID[1] = -1;
            int end0 = 0;
            int end1 = 0;
            var ElmtEnds = new List<int>();
            List<int> lists = Tools.GetElementListofConceptBeam(ISCON, SCONCEPT, SCONMESH); //loop for all elements
            for (int j = 0; j < lists.Count; j++)
            {
                var mELNO = lists[j];

                GELMT.TryGetValue(mELNO, out int[] ELEMT);
                var nnod = ELEMT[2];
                // For this member
                if (j == 0)
                {
                    end0 = ELEMT[3];
                    end1 = ELEMT[4];
                }
                // A single element returns its own nodes in element order with flip false.
                if (lists.Count == 1)
                {
                    JointID[0] = end0;
                    JointID[1] = end1;
                    return;
                }
                for (int ii = 0; ii < 2; ii++)
                {
                    int node = ELEMT[ii + 3];
                    if (!ElmtEnds.Contains(node))
                    {
                        ElmtEnds.Add(node);
                    }
                    else
                    {
                        int ind = ElmtEnds.IndexOf(node);
                        ElmtEnds[ind] = -node;
                    }
                }
            }
            // Ends are taken in the order they were first met while walking the list.
            int jj1 = 0;
            for (int ii = 0; ii < ElmtEnds.Count; ii++)
            {
                if (ElmtEnds[ii] > 0)
                {
                    JointID[jj1] = ElmtEnds[ii];
                    jj1++;
                }
            }
            // flip reports that the listed elements run against their node order. Example: A =
            // (n2→n1), B = (n3→n2) gives ends [n1, n3]; since n1 is A's second node, the result
            // becomes [n3, n1] with flip true, so JointID[1] is the outer end of the first listed
            // element.
            if (JointID[0] != end0 && JointID[0] == end1)
            {
                JointID[0] = JointID[1];
                JointID[1] = end1;
                flip = true;
            }
        }
        /// <summary>
        /// For each end of member ISCON, reports whether that end is a chord (isChord) or, if it is
        /// a brace, which chord element it joins (ChordID, -1 when none). It combines MemberEnds
        /// with the AutoChord outputs, and ISCON must be a key of MemberEnds.
        /// </summary>
        public static void CheckMemberChord(int ISCON, IDictionary<int, int[]> MemberEnds, IDictionary<int, int> Elmt_ISCON_Map, IDictionary<int, int[]> ChordAtNode,
            IDictionary<int, int[]> ChordofElmt, IDictionary<int, List<int>> ElmtAtNode, IDictionary<int, int[]> GELMT,
            StreamWriter logFile, out int[] ChordID, out bool[] isChord)
        {
            // At a member end: to see if the member end is a chord or not and if it is a brace which chord it connects to?

            MemberEnds.TryGetValue(ISCON, out int[] nodes);
            ChordID = new int[2];
            isChord = new bool[2];
            isChord[0] = false;
            isChord[1] = false;
            ChordID[0] = -1;
            ChordID[1] = -1;
            for (int jj = 0; jj < 2; jj++)
            { // for both node1 and node2 of a member
                // An end of -1 from GetMemberEnds has no ChordAtNode entry and so falls into the
                // not-a-chord branch.
                var node = nodes[jj];
                ElmtAtNode.TryGetValue(node, out List<int> elements);
                if (!ChordAtNode.TryGetValue(node, out int[] chordAtNode))
                {
                    isChord[jj] = false; // no chord, it is not a chord, so it is a brace
                    ChordID[jj] = -1;
                }
                else
                {
                    var ichd1 = chordAtNode[0];
                    var ichd2 = chordAtNode[1];
                    // A node whose first chord slot is -1, such as a plain two-element connection,
                    // has no joint and no chord.
                    if (ichd1 < 0)
                    {
                        isChord[jj] = false;
                        ChordID[jj] = -1; // not chord candidate, special case or not connected element

                    }
                    else
                    {
                        var len = elements.Count;
                        // Scans the elements at the node that belong to this ISCON; if several do,
                        // the last one scanned decides the result for this end.
                        for (int k = 0; k < len; k++)
                        {
                            var ielmt = elements[k];
                            Elmt_ISCON_Map.TryGetValue(ielmt, out int iscon);
                            if (iscon == ISCON &&  //this element belongs to ISCON
                                ChordofElmt.TryGetValue(ielmt, out int[] chords2))
                            {
                                var pos = GetElementEnd(GELMT, ielmt, node, out double rpos);
                                pos = pos - 1; // 0 for end1 & 1 for end2
                                var actchords = chords2[pos];

                                // The member's element is one of the node's chords: its end is a
                                // chord and has no chord to connect to.
                                if (ielmt == ichd1 || ielmt == ichd2)
                                {
                                    //itself 
                                    isChord[jj] = true;
                                    ChordID[jj] = -1;
                                }
                                else if (actchords > 0)
                                { //A chord for this node(pos)
                                    isChord[jj] = false;
                                    ChordID[jj] = actchords;
                                }
                                else
                                {
                                    isChord[jj] = false;
                                    ChordID[jj] = -1;
                                }
                            }
                        }
                    }
                }// check chord at node
            }
        }

        /// <summary>
        /// Returns the first and last element listed for the concept; the list must be non-empty,
        /// and with one element both slots hold it. The order is the listing order, which
        /// GetEndsofConceptBeam's flip relates to the node ends.
        /// </summary>
        public static int[] GetMemberEndElements(int ISCON, IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH)
        {
            int[] members = new int[2];

            var lists = Tools.GetElementListofConceptBeam(ISCON, SCONCEPT, SCONMESH);
            var len = lists.Count;
            members[0] = lists[0];
            members[1] = lists[len - 1];

            return members;
        }
        /// <summary>
        /// Returns the GPIPE outer diameter and wall thickness (section slots 3 and 4) of the
        /// element of ISCON that sits at node nodej, or zeros for any other section type.
        /// </summary>
        public static void GetBraceChordDT(int ISCON, int nodej, IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH,
            IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef, IDictionary<int, string> SECTType, IDictionary<int, double[]> SECTSize, out double[] DT)
        {
            DT = new double[2];
            GetEndsofConceptBeam(ISCON, SCONCEPT, SCONMESH, GELMT, out int[] ends, out bool flip);

            int[] endElements = GetMemberEndElements(ISCON, SCONCEPT, SCONMESH);
            // The end element is chosen by matching nodej against the chain ends and undoing flip.
            // Example: list [A, B] with ends [n3, n1] and flip true: nodej = n1 picks index 0 (A),
            // nodej = n3 picks index 1 (B). A node that is neither end falls back to index 0.
            int index = 0;
            if (ends[0] != nodej && ends[1] == nodej)
            {
                index = flip ? 0 : 1;
            }
            else if (flip && ends[0] == nodej)
            {
                index = 1;
            }
            int ielno = endElements[index];
            Tools.GetElementSECTType(ielno, ElmtRef, SECTType, out string secttyp);
            Tools.GetElementSECTGeom(ielno, ElmtRef, SECTSize, out double[] sectGeom);
            if (secttyp == "GPIPE")
            {
                DT[0] = sectGeom[3];
                DT[1] = sectGeom[4];
            }
            else
            {
                DT[0] = 0.0;
                DT[1] = 0.0;
            }
        }

        // classify joint and loadpath

        public static void JointClassofGeometry(int node, int IB, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
              IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV,
               IDictionary<int, int[]> ChordofElmt, IDictionary<int, List<int>> BraceAtNode, StreamWriter logFile,
              out double[] ALFAS, out double[] PHIS, out double[] THETAS, out int[] BRACLA, out int NJTYP, out List<string> JTYPE, out List<double> JPER)
        {
            // Classifies the joint seen from brace IB at node by the azimuths of the braces around
            // IB's chord: braces within 5° of IB's azimuth lie on the same side, those within 5°
            // of the opposite azimuth lie across the chord. It fills per-brace angles, the labels
            // BRACLA (1 for IB, 2 and 3 for same-side neighbours, 4 across, 0 otherwise) and the
            // joint-type list JTYPE with percentages JPER.
            var numbrace = 0;
            if (BraceAtNode.TryGetValue(node, out List<int> braces))
            {
                numbrace = braces.Count;
            }
            ALFAS = new double[numbrace];
            PHIS = new double[numbrace];
            THETAS = new double[numbrace];
            BRACLA = new int[numbrace];
            NJTYP = 1;
            JTYPE = new List<string>();
            JPER = new List<double>();

            // IB must have an end at node, since that end number minus 1 indexes the per-end chord
            // array from AutoChord.
            var endPos = GetElementEnd(GELMT, IB, node, out double epos);
            int index = -1;
            if (ChordofElmt.TryGetValue(IB, out int[] tchords))
            {
                index = tchords[endPos - 1]; //auto found chord
            }

            // Without a chord for this end or without braces the outputs keep their defaults:
            // zero-filled arrays, NJTYP 1, and empty JTYPE and JPER.
            if (index < 0 || numbrace == 0)
                return;

            var ii0 = -1;

            for (int ii = 0; ii < numbrace; ii++)
            {

                var IBr = braces[ii];

                var alfa = 0.0;
                var alfa1 = 0.0;
                var alfa2 = 0.0;
                var phi = 0.0;
                var alfa2c = 0.0;

                // With the chord from ChordofElmt, THETAS receives the acute brace-chord angle,
                // PHIS the brace azimuth around the chord (atan2, -pi to pi) and ALFAS the planar
                // angle ALFA1.
                JointTransformAngles(node, IBr, index, GELMT, ElmtRef,
                      NODEXYZ, ECCBook, ElmtGUNIV, logFile,
                    2, out alfa, out alfa1, out alfa2, out phi, out alfa2c);

                ALFAS[ii] = alfa1;
                PHIS[ii] = phi;
                THETAS[ii] = alfa;

                // IB must be in BraceAtNode for this node; otherwise ii0 stays -1 and PHIS[ii0] is
                // out of range.
                if (IBr == IB) ii0 = ii;
            }


            var phi0 = PHIS[ii0];

            var ismin = new List<int>();
            var ismoretan = new List<int>();
            var numfar = 1;
            var numnear = 0;
            ismin.Add(ii0);

            var pi = 3.14159;
            var tol = 5.0 * pi / 180.0;

            // The ±2pi terms catch azimuths on either side of the atan2 cut at ±pi. Example: PHIS
            // 3.12 and -3.12 differ by 6.24, and 6.24 - 2pi ≈ -0.04 lies within 5° (0.087 rad).
            for (int ii = 0; ii < numbrace; ii++)
            {
                if (ii != ii0)
                {
                    if (Math.Abs(PHIS[ii] - phi0) < tol || Math.Abs(PHIS[ii] - phi0 - 2.0 * pi) < tol || Math.Abs(PHIS[ii] - phi0 + 2.0 * pi) < tol)
                    {
                        ismin.Add(ii);
                        numfar++;
                    }
                    else if (Math.Abs(PHIS[ii] - phi0 - pi) < tol || Math.Abs(PHIS[ii] - phi0 + pi) < tol)
                    {
                        ismoretan.Add(ii);
                        numnear++;
                    }
                }
            }

            // Geometry decide the type of the Joints
            var joint_type = " ";

            // numfar counts same-side braces including IB, numnear those across. One same-side
            // brace gives X if any lie across, else YT; two give K; three give KTT when IB has the
            // largest chord angle, else KTK; four or more fall back to YT.
            if (numfar == 1)
            {
                if (numnear >= 1)
                {
                    joint_type = "X";
                }
                else
                {
                    joint_type = "YT";
                }
            }
            else if (numfar == 2)
            {
                joint_type = "K";
            }
            else if (numfar == 3)
            {
                var ich0 = ismin[0];
                var ich1 = ismin[1];
                var ich2 = ismin[2];
                if (THETAS[ich0] > THETAS[ich1] && THETAS[ich0] > THETAS[ich2])
                {
                    joint_type = "KTT";
                }
                else
                {
                    joint_type = "KTK";
                    // For KTK the two neighbours are reordered so ismin[1] has the larger chord
                    // angle; that brace receives label 2.
                    if (THETAS[ich2] > THETAS[ich1])
                    { //re-arrange the brace order
                        var itemp = ismin[1];
                        ismin[1] = ismin[2];
                        ismin[2] = itemp;
                    }
                }
            }
            else
            {
                joint_type = "YT";
            }

            // The primary type is listed at 100%; X adds a YT entry, and K, KTT and KTK add YT
            // plus X when braces lie across, all at 0%. Example: azimuths 0 (IB), 0.02 and pi give
            // K, JTYPE [K, YT, X], NJTYP 3, BRACLA [1, 2, 4]. JointClassofLoadpath computes fresh
            // percentages for these types.
            NJTYP = 1;
            JTYPE.Add(joint_type);
            JPER.Add(100.0);
            if (numfar == 1)
            {
                if (numnear >= 1)
                {
                    NJTYP = 2;
                    JTYPE.Add("YT");
                    JPER.Add(0.0);
                }
            }
            else if (numfar == 2 || numfar == 3)
            {
                NJTYP = 2;
                JTYPE.Add("YT");
                JPER.Add(0.0);
                if (numnear >= 1)
                {
                    NJTYP = 3;
                    JTYPE.Add("X");
                    JPER.Add(0.0);
                }
            }

            logFile.Write(Environment.NewLine + "  numFar=" + numnear.ToString() + "  numNear=" + numfar.ToString() + "  NJTYP=" +
                   NJTYP.ToString() + Environment.NewLine + "  JTYPE =");
            for (int ii = 0; ii < NJTYP; ii++)
            {
                logFile.Write("  " + JTYPE[ii]);
            }
            logFile.Write(Environment.NewLine);

            // Braces in neither group, and same-side braces beyond the third, keep label 0 and
            // enter no load sum.
            BRACLA[ismin[0]] = 1;
            if (numfar == 2 || numfar == 3)
            {
                BRACLA[ismin[1]] = 2;
            }
            if (numfar == 3)
            {
                BRACLA[ismin[2]] = 3;
            }
            for (int ii = 0; ii < numnear; ii++)
            {
                BRACLA[ismoretan[ii]] = 4;
            }

            logFile.Write("  Brace=");
            for (int ii = 0; ii < numbrace; ii++)
            {
                logFile.Write("  " + braces[ii].ToString());
            }
            logFile.Write(Environment.NewLine);
            logFile.Write("  BRACLA=");
            for (int ii = 0; ii < numbrace; ii++)
            {
                logFile.Write("  " + BRACLA[ii].ToString());
            }
            logFile.Write(Environment.NewLine);

        }


        /// <summary>
        /// Recomputes JPER for the types found by JointClassofGeometry from the axial loads of
        /// result case IRES: each brace load is reduced to its chord-normal part in IB's plane and
        /// summed by label, then JointBalance shares the current brace's load among the types.
        /// brace must be the list, in the same order, from which the angle arrays were built.
        /// </summary>
        public static void JointClassofLoadpath(int node, int IB, int IRES, List<int> brace, IDictionary<int, int[]> GELMT,
            IDictionary<int, int[]> ElmtRef, IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV,
              IDictionary<int, double[,]> ElmtForces, IDictionary<int, List<double[]>> BELineLoads, StreamWriter logFile,
               double[] ALFAS, double[] PHIS, double[] THETAS, int[] BRACLA, int NJTYP, List<string> JTYPE, out List<double> JPER)
        {

            JPER = new List<double>();

            //Compute the unit axial load in each brace and the unit lateral load in each brace
            var numbrace = brace.Count;
            var QV = new double[numbrace];
            var phiKT = 0.0;

            for (int ii = 0; ii < numbrace; ii++)
            {

                var mELNO = brace[ii];
                // epos is 0.0 or 1.0, so internal forces are taken at the element end lying on the
                // node.
                var endPos = GetElementEnd(GELMT, mELNO, node, out double epos);

                var elmtF = Tools.GetElementInternalForces(mELNO, epos, IRES, GELMT, ElmtRef, NODEXYZ, ECCBook,
                        ElmtGUNIV, ElmtForces, BELineLoads, logFile);

                var thetabr = THETAS[ii];
                var QBRC = elmtF[0];
                // QV is the load component normal to the chord, axial × sin(theta). Example: an
                // axial force of 100 at theta 30° gives 50.
                QV[ii] = QBRC * Math.Sin(thetabr);
                if (BRACLA[ii] == 1 && mELNO == IB)
                {
                    phiKT = PHIS[ii];
                }
            }


            var QCURR = 0.0;
            var QNEAR2 = 0.0;
            var QNEAR3 = 0.0;
            var QNEARTot = 0.0;
            var QFARTot = 0.0;

            for (int ii = 0; ii < numbrace; ii++)
            {

                // Label-4 loads (across the chord) are summed into QFARTot; unlabelled braces are
                // dropped.
                var Q1 = QV[ii] * Math.Cos(PHIS[ii] - phiKT);
                if (BRACLA[ii] == 1)
                {
                    QCURR = Q1;
                }
                else if (BRACLA[ii] == 2)
                {
                    QNEAR2 = Q1;
                    QNEARTot += Q1;
                }
                else if (BRACLA[ii] == 3)
                {
                    QNEAR3 = Q1;
                    QNEARTot += Q1;
                }
                else if (BRACLA[ii] == 4)
                {
                    QFARTot += Q1;
                }

            }

            // opt 1 makes KTT and KTK balancing count only neighbour loads that oppose the current
            // brace.
            var opt = 1;
            JointBalance(opt, QCURR, QNEAR2, QNEAR3, QNEARTot, QFARTot, NJTYP, JTYPE, logFile, out JPER);

            for (int ii = 0; ii < NJTYP; ii++)
            {
                logFile.Write("  JTYPE  " + JTYPE[ii] + "   " + JPER[ii].ToString() + Environment.NewLine);
            }
            logFile.Write(Environment.NewLine);

        }

        /// <summary>
        /// Splits 100% of the current brace load among the joint types in JTYPE: opposing loads in
        /// neighbours (the K-like entry) or across the chord (the X entry) balance part of it
        /// through QBalance, and the YT entry takes what is left. The three slot indices default to
        /// 0 when a type is not listed.
        /// </summary>
        public static void JointBalance(int opt, double QCURR, double QNEAR2, double QNEAR3, double QNEARTot, double QFARTot, int NJTYP, List<string> JTYPE,
            StreamWriter logFile, out List<double> JPER)
        {
            //Load balance for Nodes

            var currAxialLoadJTYP = 0;
            var far0AxialLoad = 0;
            var near0AxialLoad = 0;

            JPER = new List<double>();

            // QSURP is the part of QCURR not yet balanced; each QBalance call reduces it. QCURR0 =
            // -QCURR always opposes the remainder, so the last YT call takes whatever is left.
            var QCURR0 = -QCURR;
            var QSURP = QCURR;
            var QNEARTotc = 0.0;

            // JPER starts at zero for each type, and the loop remembers the slot of the last YT, X
            // and K-like entry.
            for (var ii = 0; ii < NJTYP; ii++)
            {
                JPER.Add(0.0); // assume no force is on the brace
                if (JTYPE[ii] == "YT")
                {
                    currAxialLoadJTYP = ii;
                }
                else if (JTYPE[ii] == "X")
                {
                    far0AxialLoad = ii;
                }
                else if (JTYPE[ii] == "K")
                {
                    near0AxialLoad = ii;
                }
                else if (JTYPE[ii] == "KTT")
                {
                    near0AxialLoad = ii;
                }
                else if (JTYPE[ii] == "KTK")
                {
                    near0AxialLoad = ii;
                }

            }

            // Dispatch on the primary type; for every type but YT the balancing order is
            // neighbours, then the far side, then YT.
            if (JTYPE[0] == "YT")
            {
                JPER[currAxialLoadJTYP] = 100.0; //all force goes to joint type including brace1
            }
            else if (JTYPE[0] == "X")
            {
                QBalance(NJTYP, JTYPE, ref JPER, far0AxialLoad, QCURR, QFARTot, ref QSURP, out QNEARTotc);

                QBalance(NJTYP, JTYPE, ref JPER, currAxialLoadJTYP, QCURR, QCURR0, ref QSURP, out QNEARTotc);
            }
            else if (JTYPE[0] == "K")
            {

                if (NJTYP == 2)
                {
                    // For a K joint only brace 2 is a neighbour, so its load alone is balanced.
                    QBalance(NJTYP, JTYPE, ref JPER, near0AxialLoad, QCURR, QNEAR2, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, currAxialLoadJTYP, QCURR, QCURR0, ref QSURP, out QNEARTotc);
                }
                else if (NJTYP == 3)
                {
                    QBalance(NJTYP, JTYPE, ref JPER, near0AxialLoad, QCURR, QNEAR2, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, far0AxialLoad, QCURR, QFARTot, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, currAxialLoadJTYP, QCURR, QCURR0, ref QSURP, out QNEARTotc);
                }

            }
            else if (JTYPE[0] == "KTK" || JTYPE[0] == "KTT")
            {  //brace 3 could be either far1 or near0, brace 1 and brace 2 are far


                var QNEARTOT0 = 0.0;
                if (opt == 1)
                { // use brace 2 and 3
                    // With opt 1 only neighbour loads of opposite sign to QCURR are summed, since
                    // neighbours pulling the same way balance nothing.
                    if (QNEAR2 * QCURR < 0.0)
                    {
                        QNEARTOT0 += QNEAR2;
                    }
                    if (QNEAR3 * QCURR < 0.0)
                    {
                        QNEARTOT0 += QNEAR3;
                    }
                }
                else
                {
                    QNEARTOT0 = QNEARTot;
                }

                if (NJTYP == 2)
                {
                    QBalance(NJTYP, JTYPE, ref JPER, near0AxialLoad, QCURR, QNEARTOT0, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, currAxialLoadJTYP, QCURR, QCURR0, ref QSURP, out QNEARTotc);
                }
                else if (NJTYP == 3)
                {

                    QBalance(NJTYP, JTYPE, ref JPER, near0AxialLoad, QCURR, QNEARTOT0, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, far0AxialLoad, QCURR, QFARTot, ref QSURP, out QNEARTotc);

                    QBalance(NJTYP, JTYPE, ref JPER, currAxialLoadJTYP, QCURR, QCURR0, ref QSURP, out QNEARTotc);
                }
            }

            // If the percentages fall outside 99.9 to 100.1, the YT slot absorbs the difference so
            // they add up to 100.
            var perTOT = 0.0;
            for (var mload = 0; mload < NJTYP; mload++)
            {
                perTOT += JPER[mload];
            }
            if (perTOT > 100.1 || perTOT < 99.9)
            {
                JPER[currAxialLoadJTYP] = 100.0 - (perTOT - JPER[currAxialLoadJTYP]);
            }
        }

        /// <summary>
        /// Gives the type at JINDEX its share of the current load QCURR as balanced by load QFROM,
        /// and removes the balanced amount from the running remainder QREST. Nothing is assigned
        /// when the percentages already reach 99.99, when QREST and QFROM have the same sign, or
        /// when QCURR is below 1e-6.
        /// </summary>
        public static void QBalance(int NJTYP, List<string> JTYPE, ref List<double> JPER, int JINDEX, double QCURR, double QFROM, ref double QREST, out double QBAL)
        {
            QBAL = 0.0;
            if (JINDEX < 0 || JINDEX > NJTYP) return;

            var summation = 0.0;
            for (int mload = 0; mload < NJTYP; mload++)
            {
                summation += JPER[mload];
            }
            if (summation > 99.99) return;
            if (JPER[JINDEX] > 0.0)
            {
                JPER[JINDEX] = 0.0;
            }

            // Example on a K joint: QCURR 100, neighbour -60: |QREST| = 100 exceeds 60, so the K
            // slot gets 60% and QREST drops to 40; the YT call with QFROM -100 then finds 40 ≤ 100
            // and takes the remaining 40%.
            if (!(QREST * QFROM > 0.0) && !(Math.Abs(QCURR) < 1e-6))
            {
                if (Math.Abs(QREST) > Math.Abs(QFROM))
                {
                    QBAL = -QFROM;
                    JPER[JINDEX] = 100.0 * Math.Abs(QBAL / QCURR);
                    // The share is capped at the percentage still unassigned when this call began.
                    if (JPER[JINDEX] > 100.0 - summation)
                    {
                        JPER[JINDEX] = 100.0 - summation;
                    }
                }
                else
                {
                    QBAL = QREST;
                    JPER[JINDEX] = 100.0 - summation;
                }
            }
            // QREST stays unchanged when no share was given, because QBAL is then 0.
            QREST -= QBAL;
        }
        public static void JointTransformAngles(int nodeid, int ibrace, int ichord, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
              IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV, StreamWriter logFile,
              int opt, out double theta, out double ALFA1, out double ALFA2, out double PHI, out double ALFA2C)
        {
            //
            // Computes the local angles of a brace relative to its chord at a node.
            // ChordSide and BraceSide tell which ends of the brace and chord element are connected at the node.
            //
            var ChordSide = GetElementEnd(GELMT, ichord, nodeid, out double cpos);
            // Both element frames come from GetElementTransform, with rows x (element axis), y and
            // z in global components.
            var BraceSide = GetElementEnd(GELMT, ibrace, nodeid, out double bpos);

            Tools.GetElementTransform(ibrace, GELMT, ElmtRef, NODEXYZ, ECCBook, ElmtGUNIV, out double[,] TRB);

            Tools.GetElementTransform(ichord, GELMT, ElmtRef, NODEXYZ, ECCBook, ElmtGUNIV, out double[,] TRC);
            // Negating the x and y rows points the chord axis away from the node while keeping the
            // frame right-handed, since two sign changes leave its determinant at +1.
            if (ChordSide == 2)
            {
                //If Chord_EndSide == 2, we have to rotate the chord
                TRC[0, 0] = -TRC[0, 0];
                TRC[0, 1] = -TRC[0, 1];
                TRC[0, 2] = -TRC[0, 2];
                TRC[1, 0] = -TRC[1, 0];
                TRC[1, 1] = -TRC[1, 1];
                TRC[1, 2] = -TRC[1, 2];
            }

            // theta is the acute angle between the brace and chord axes, 0 to pi/2, because the
            // cosine's sign is dropped.
            var cc = Angle_Elements(ibrace, ichord, nodeid, GELMT, ElmtRef, NODEXYZ, ECCBook);
            cc = Math.Abs(cc);
            theta = Math.Acos(cc);

            var vxb = new double[3];
            var vzb = new double[3];
            var vyb = new double[3];

            var vxc = new double[3];
            var vzc = new double[3];
            var vyc = new double[3];

            for (int ii = 0; ii < 3; ii++)
            {
                vxb[ii] = TRB[0, ii];
                vxc[ii] = TRC[0, ii];
                vyb[ii] = TRB[1, ii];
                vyc[ii] = TRC[1, ii];
                vzb[ii] = TRB[2, ii];
                vzc[ii] = TRC[2, ii];
            }

            ALFA1 = PlanarTransformAngle(vxb, vyb, vxc);

            // vBTemp is the same array as vxb, so the flip also changes vxb; ALFA1 has already
            // been computed from the unflipped axis.
            var vBTemp = vxb;
            if (BraceSide == 2)
            {
                // inverted brace vector
                vBTemp[0] = -vBTemp[0];
                vBTemp[1] = -vBTemp[1];
                vBTemp[2] = -vBTemp[2];
            }

            // The outward brace axis is expressed in the chord frame, and PHI = atan2(z, y) is its
            // azimuth around the chord from the chord's y axis, -pi to pi. Example: a brace along
            // the chord y axis gives 0, along its z axis pi/2.
            var vCTemp = Tools.vecTransform(TRC, vBTemp, 3, 3);
            var yCTemp = vCTemp[1];
            var zCTemp = vCTemp[2];
            PHI = Math.Atan2(zCTemp, yCTemp);

            // ALFA2 measures against the brace's own y axis and ALFA2C against the chord's, both
            // with the outward brace direction.
            ALFA2 = PlanarTransformAngle(vBTemp, vyb, vxc);

            ALFA2C = PlanarTransformAngle(vBTemp, vyc, vxc);
        }



        /// <summary>
        /// Rotates components 1 and 2 as one pair and components 4 and 5 as another by ALFA,
        /// passing components 0 and 3 through unchanged. Example: ALFA = 90° turns (1, 0) into (0,
        /// 1).
        /// </summary>
        public static double[] PlanarTranStandard(double ALFA, double[] f)
        { //Used to transform standard element force from the global frame to the local one: ALFA<=0
            var f1 = new double[6];
            var s = Math.Cos(ALFA);
            var r = Math.Sin(ALFA);
            var y = f[1];
            var z = f[2];
            var My = f[4];
            var Mz = f[5];

            var ynew = y * s - z * r;
            var znew = y * r + z * s;
            var Mynew = My * s - Mz * r;
            var Mznew = My * r + Mz * s;

            f1[0] = f[0];
            f1[1] = ynew; f1[2] = znew; f1[3] = f[3]; f1[4] = Mynew; f1[5] = Mznew;

            return f1;
        }

        /// <summary>
        /// Applies the inverse rotation of PlanarTranStandard: ALFA here acts like -ALFA there, so
        /// ALFA = 90° turns (1, 0) into (0, -1), and applying both with the same angle restores the
        /// input.
        /// </summary>
        public static double[] PlanarTransfConv(double ALFA, double[] f)
        { //Transformation for alfa>0                                       
            var f1 = new double[6];
            var s = Math.Cos(ALFA);
            var r = Math.Sin(ALFA);
            var y = f[1];
            var z = f[2];
            var My = f[4];
            var Mz = f[5];

            var ynew = y * s + z * r;
            var znew = -y * r + z * s;
            var Mynew = My * s + Mz * r;
            var Mznew = -My * r + Mz * s;

            f1[0] = f[0];
            f1[1] = ynew; f1[2] = znew; f1[3] = f[3]; f1[4] = Mynew; f1[5] = Mznew;

            return f1;
        }

        /// <summary>
        /// Returns an angle from 0 to 2pi between YB and the normal of the plane spanned by XB and
        /// XC, with the quadrant taken from the signs of two projections. When XB and XC are
        /// parallel the normal stays a zero vector, cosi is 0 and the result is 0.
        /// </summary>
        public static double PlanarTransformAngle(double[] XB, double[] YB, double[] XC)
        {

            var alfa = 0.0;
            var v = Tools.vector_normalized(Tools.cross_product(XB, XC, 3), 3);
            var cosi = Tools.dot_product(v, YB, 3);
            // acos of |cosi| gives a base angle from 0 to pi/2 whatever the sense of the normal.
            alfa = Math.Acos(Math.Abs(cosi));
            var xd = Tools.vector_normalized(Tools.cross_product(v, YB, 3), 3);
            var cosx = Tools.dot_product(xd, XB, 3);
            // xd vanishes when the normal is parallel to YB or is zero; the angle is then 0 or pi
            // from the sign of cosi alone.
            if (Math.Abs(Tools.dot_product(xd, xd, 3)) < 1.0e-09)
            {
                if (cosi >= 0)
                { alfa = 0.0; }
                else
                { alfa = 3.14159; }
            }
            else if (cosx > 0)
            {// positive values of alfa
                // Quadrants for base angle a: cosx > 0 and cosi > 0 keep a; cosx > 0 and cosi ≤ 0
                // give pi - a; cosx ≤ 0 and cosi ≥ 0 give 2pi - a; cosx ≤ 0 and cosi < 0 give pi +
                // a. Example: a = 0.3 with both negative returns 3.44.
                if (cosi <= 0)
                { alfa = (3.14159 - alfa); }
            }
            else  // negative values of alfa
            {
                if (cosi >= 0)
                { alfa = 6.28318 - alfa; }
                else
                { alfa = 3.14159 + alfa; }
            }

            return alfa;
        }

        // Joint helper functions
        public static class Tools
        {

            /// <summary>
            /// Writes each card as a numbered header line followed by its Data values in
            /// left-aligned 20-character scientific fields with five decimals, five values per
            /// line, then a closing bracket.
            /// </summary>
            public static void WriteSifCardList(string SifCardName, List<ISifData> listOfSifCard, TextWriter logFile)
            {
                int i = 0;
                foreach (ISifData data in listOfSifCard)
                {
                    i++;
                    logFile.WriteLine(SifCardName + " " + (i).ToString() + ":[");

                    int j = 0;
                    foreach (var kk in data.Data)
                    {
                        // When a card's value count is a multiple of five the closing bracket
                        // lands alone on a new line; otherwise it follows the last value.
                        logFile.Write(string.Format("{0,-20:E5}", kk));
                        j++;
                        if (j == 5)
                        {
                            logFile.Write(Environment.NewLine); j = 0;
                        }
                    }

                    logFile.WriteLine("]");
                }
            }
            /// <summary>
            /// Same layout as WriteSifCardList, with the card's first text after the number; every
            /// card must carry at least one text.
            /// </summary>
            public static void WriteSifText(string SifCardName, List<ISifData> lSif, TextWriter logFile)
            {
                int i = 0;
                foreach (var data in lSif)
                {
                    i++;
                    logFile.WriteLine(SifCardName + " " + (i).ToString() + ":" + data.TextList[0] + "[");

                    int j = 0;
                    foreach (var kk in data.Data)
                    {
                        logFile.Write(string.Format("{0,-20:E5}", kk));
                        j++;
                        if (j == 5)
                        {
                            logFile.Write(Environment.NewLine); j = 0;
                        }
                    }
                    logFile.WriteLine("]");
                }

            }
            /// <summary>
            /// Reads the TDSCONC texts numbered from 1 to the table dimension and builds both
            /// directions of the name-id map; a repeated name keeps its first id in ConsNameToId,
            /// but every id still gets its name.
            /// </summary>
            public static void GetConceptName(ISifDataReader model, List<ISifData> lSifTDSCONC, out IDictionary<string, int> ConsNameToId, out IDictionary<int, string> ConsId_Name)
            {
                int Num_of_TDSCONC = (int)model.GetTabDimensions("TDSCONC ")[0];
                ConsNameToId = new Dictionary<string, int>(); // For Concept name to Id
                ConsId_Name = new Dictionary<int, string>(); //For concept id to name
                string Name = default;
                for (int i = 1; i <= Num_of_TDSCONC; i++)
                {
                    model.ReadText("TDSCONC ", new long[] { i }, out Name);
                    if (!ConsNameToId.ContainsKey(Name))
                    {
                        ConsNameToId.Add(new KeyValuePair<string, int>(Name, i));
                    }

                    if (!ConsId_Name.ContainsKey(i))
                    {
                        ConsId_Name.Add(new KeyValuePair<int, string>(i, Name));
                    }

                }
            }
            /// <summary>
            /// Returns the displacements of node Inode for load case ILC from the first matching
            /// record: six values from data[5] on when ICPX is 0, twelve otherwise. With no match
            /// it returns six zeros whatever ICPX is.
            /// </summary>
            public static double[] GetNodeDisp(List<ISifData> listOfRVNODDIS, int ILC, int Inode, int ICPX)
            {
                foreach (ISifData x in listOfRVNODDIS)
                {
                    double[] data = x.Data;
                    int ibeload = (int)data[1];
                    int node = (int)data[2];
                    var crd = data[3];
                    var csb = data[4];
                    if (ICPX == 0)
                    {
                        // The array is built before the match test, so every record must hold at
                        // least 11 values, or 17 when ICPX is nonzero.
                        var displacements = new double[] {
                data[5],
                  data[6],
                  data[7],
                  data[8],
                  data[9],
                  data[10]};
                        if (ILC == ibeload && Inode == node)
                        {
                            return displacements;
                        }
                    }
                    else
                    {
                        var displacements = new double[] {
                data[5],data[6],data[7],data[8],data[9],data[10],
                data[11],data[12], data[13],data[14],data[15],data[16]
                };
                        if (ILC == ibeload && Inode == node)
                        {
                            return displacements;
                        }

                    }
                }
                return new double[6];
            }

            /// <summary>
            /// Maps external node id (data[1]) to internal node id (data[2]); a repeated external
            /// id keeps the first record. The joint methods iterate this map and key their node
            /// results by the internal value.
            /// </summary>
            public static IDictionary<int, int> GetNodeMap(List<ISifData> listGC)
            {
                IDictionary<int, int> NodeMap = new Dictionary<int, int>();

                foreach (ISifData x in listGC)
                {
                    double[] data = x.Data;
                    var idNode = data[0];
                    var ExernalId = (int)data[1];
                    var IntId = (int)data[2];
                    var idGeom = data[3];
                    int kk = ExernalId;

                    if (!NodeMap.ContainsKey(kk))
                    {
                        NodeMap.Add(new KeyValuePair<int, int>(kk, IntId));
                    }
                }
                return NodeMap;
            }

            /// <summary>
            /// Maps the node number in data[1] to its coordinates data[2..4], first record per node
            /// winning; this is the shape of the NODEXYZ dictionaries read by GELMT node id.
            /// </summary>
            public static IDictionary<int, double[]> GetNodeCoord(List<ISifData> listGCOORD)
            {
                IDictionary<int, double[]> NodeCoord = new Dictionary<int, double[]>();

                foreach (ISifData x in listGCOORD)
                {
                    double[] data = x.Data;
                    var iVertex = data[0];
                    var node = (int)data[1];
                    var xyz = new double[3];
                    xyz[0] = data[2];
                    xyz[1] = data[3];
                    xyz[2] = data[4];
                    if (!NodeCoord.ContainsKey(node))
                    {
                        NodeCoord.Add(new KeyValuePair<int, double[]>(node, xyz));
                    }

                }
                return NodeCoord;
            }

            // 
            // read member ends's Nodal id and Coords
            //

            public static void GetRDPOINTSdata(List<ISifData> listOfRDPOINTS, int ELNO, IDictionary<int, double[]> XYZ, int ISTAT)
            {
                // Collects result-point ids and coordinates for element ELNO. MPOINT packs three
                // counts in decimal digits: NMP = MPOINT / 10000, NZ = the two digits above the
                // last two, NP = the last two. Example: 10302 gives 1 × 3 × 2 = 6 points, each
                // taking four values from data[9] on: id, then x, y, z.
                ISTAT = 0;
                foreach (ISifData x in listOfRDPOINTS)
                {
                    double[] data = x.Data;

                    var IPOINT = (int)data[2];
                    var ITYPE = (int)data[4];

                    // Only a BEAS record for this element is used, and the search stops at the
                    // first one.
                    if (ELNO == IPOINT && ITYPE == (int)CoreDefinitions.SesamFiniteElementType.BEAS)
                    {
                        var NPOINT = (int)data[5];
                        var MPOINT = (int)data[6];
                        int NMP = (int)(MPOINT / 10000.0);
                        int NZ = (int)((MPOINT % 10000) / 100.0);
                        int NP = MPOINT % 100;
                        int NN = 0;
                        for (int M = 1; M <= NMP; M++)
                        {
                            for (int L = 1; L <= NZ; L++)
                            {
                                for (int N = 1; N <= NP; N++)
                                {
                                    int IREND = (int)data[9 + NN];
                                    var value = new double[] { data[(9 + NN + 1)], data[(9 + NN + 2)], data[(9 + NN + 3)] };
                                    if (!XYZ.ContainsKey(IREND))
                                    {
                                        XYZ.Add(new KeyValuePair<int, double[]>(IREND, value));
                                        NN += 4;
                                    }
                                }
                            }
                        }
                        if (NPOINT != XYZ.Count)
                        {
                            ISTAT = 1;
                        }
                        return;
                    }
                }
                ISTAT = 2;
            }

            //
            // Read element forces end1 and end2
            //

            public static IDictionary<int, double[]> GetFORCES(List<ISifData> listOfRVFORCES, int ILC, int ELNO, int CPLX, int NSP, out int ifound)
            {

                // Returns, keyed 1..NSP, the force values at each result point of element ELNO for
                // load case ILC: six per point when CPLX is 0, twelve otherwise, read
                // consecutively from data[5]. Only the first matching record is used; with no
                // match ifound stays -1, a console line is written and an empty dictionary is
                // returned.
                IDictionary<int, double[]> FORCES1 = new Dictionary<int, double[]>();
                IDictionary<int, double[]> FORCES2 = new Dictionary<int, double[]>();
                ifound = -1;

                foreach (ISifData x in listOfRVFORCES)
                {
                    double[] data = x.Data;
                    int ibeload = (int)data[1];
                    int elmt = (int)data[2];
                    int IPR = 5;
                    if (ELNO == elmt && ILC == ibeload)
                    {
                        ifound = 1;
                        for (int NCP = 1; NCP <= (NSP); NCP++)
                        {

                            if (CPLX == 0)
                            {
                                // six values at an internal point of a member 
                                var key = NCP;
                                var value = new double[6];
                                for (var ij = 0; ij < 6; ij++)
                                {
                                    value[ij] = data[IPR + ij];
                                }
                                if (!FORCES1.ContainsKey(key))
                                {
                                    FORCES1.Add(new KeyValuePair<int, double[]>(key, value));
                                }
                                // IPR advances by the block size, so point NCP starts at data[5 +
                                // 6(NCP - 1)]; for example, point 3 starts at data[17].
                                IPR += 6;
                            }
                            else
                            {
                                var key = NCP;
                                var value = new double[12];
                                for (var ij = 0; ij < 12; ij++)
                                {
                                    value[ij] = data[IPR + ij];
                                }
                                if (!FORCES2.ContainsKey(key))
                                {
                                    FORCES2.Add(new KeyValuePair<int, double[]>(key, value));
                                }
                                IPR += 12;
                            }
                        }
                        if (CPLX == 0)
                        {
                            return FORCES1;
                        }
                        else
                        {
                            return FORCES2;
                        }
                    }
                }
                Console.WriteLine("GetForces ifound:" + ifound.ToString());
                return FORCES1;
            }

            // Combination factor for each fatigue case
            public static IDictionary<int, double[,]> GetRBLODCMB(List<ISifData> listRBLODCMB)
            {
                // Builds, for each combination key data[1], a 3 × data[3] table of factors read as
                // consecutive triplets from data[4]: column j (1-based) holds data[3j + 1..3j +
                // 3]. Example: the second column holds data[7], data[8] and data[9].
                IDictionary<int, double[,]> fatigueCombinFactors = new Dictionary<int, double[,]>();
                foreach (ISifData x in listRBLODCMB)
                {
                    double[] data = x.Data;
                    var nCards = data[0];
                    var nBeamCombin = (int)data[1];
                    var idCombination = data[2];
                    var maxSubLoads = (int)data[3];

                    var key = nBeamCombin;
                    var value = new double[3, maxSubLoads];

                    for (var j = 1; j <= maxSubLoads; j++)
                    {
                        // column index 1-3
                        for (var k = 1; k <= 3; k++)
                        {
                            value[k - 1, j - 1] = data[3 + 3 * (j - 1) + k];
                        }
                    }
                    if (!fatigueCombinFactors.ContainsKey(key))
                    {
                        fatigueCombinFactors.Add(new KeyValuePair<int, double[,]>(key, value));
                    }
                }
                return fatigueCombinFactors;
            }

            //
            // Read Beam's Line Load in LC (all line loads)
            //

            public static List<double[]> GetLLOADSofElmt(List<ISifData> listBeload1, int ELNO, int ILC)
            {
                // Collects every line-load record for element ELNO (data[5]) in load case ILC
                // (data[1]) as a copy of its first data[0] values, so an element may carry several
                // loads. The internal-force routines read offsets from slots 6 and 7 and start and
                // end intensities from slots 10–12 and 13–15.
                var lLOADS = new List<double[]>();

                foreach (ISifData x in listBeload1)
                {
                    var data = x.Data;
                    var nBeload = (int)data[0];
                    int ibeload = (int)data[1];
                    int ibelmt = (int)data[5];
                    if (ELNO == ibelmt && ibeload == ILC)
                    {

                        var value = new double[nBeload];
                        for (int i = 0; i < nBeload; i++)
                        {
                            value[i] = data[i];
                        }
                        lLOADS.Add(value);
                    }
                }
                return lLOADS;
            }
            //
            // Read Beam Forces in each LC for a joint
            //
            public static void GetBeamForces(int IRES, List<ISifData> listOfGELMNT1, StreamWriter logFile, List<ISifData> listRVFORCES,
                List<ISifData> listBELOAD1, List<ISifData> listRDPOINTS, out IDictionary<int, List<double[]>> BELineLoads,
                out IDictionary<int, double[,]> ElmtForces)
            {

                // Builds two per-element dictionaries for result case IRES over the BEAS elements
                // of GELMNT1 (internal id data[2]): BELineLoads with every line load, possibly an
                // empty list, and ElmtForces with a 6 × 3 matrix whose rows are the six force
                // values and whose columns are result points 1, 2 and 3.
                logFile.WriteLine("  ");
                logFile.WriteLine("Get Beam line loads of IRES ");
                // read all line loads for all Beam Elements in current load case

                BELineLoads = new Dictionary<int, List<double[]>>();

                foreach (ISifData x in listOfGELMNT1)
                {
                    double[] data = x.Data;

                    var internalId = (int)data[2];
                    var Etype = (int)data[3];

                    if (Etype != (int)CoreDefinitions.SesamFiniteElementType.BEAS)
                    {
                        logFile.WriteLine("Element Type - " + Etype.ToString() + " not supported.");
                        continue;
                    }
                    // read beam line loads of this elements for current LC
                    var lLOADS = GetLLOADSofElmt(listBELOAD1, internalId, IRES);

                    var loadCount = lLOADS.Count;

                    var key = internalId;
                    if (!BELineLoads.ContainsKey(key))
                    {
                        BELineLoads.Add(new KeyValuePair<int, List<double[]>>(key, lLOADS));
                    }


                }
                logFile.WriteLine("Extract BEAM LineLoads at IRES " + IRES.ToString());

                logFile.WriteLine("  ");
                logFile.WriteLine("Extract member's end forces at IRES");
                // read member forces (on its two ends)
                ElmtForces = new Dictionary<int, double[,]>();
                foreach (ISifData x in listOfGELMNT1)
                {
                    double[] data = x.Data;
                    int ID = (int)data[2];
                    int Etype = (int)data[3];
                    if (Etype != (int)CoreDefinitions.SesamFiniteElementType.BEAS)
                    {
                        logFile.WriteLine("Element Type - " + Etype.ToString() + " not supported.");
                        continue;
                    }
                    IDictionary<int, double[]> XYZ = new Dictionary<int, double[]>();

                    var ISTAT = 0;
                    // The number of points found in RDPOINTS is passed to GetFORCES as NSP; points
                    // 1, 2 and 3 must all come back, because F1, F2 and F3 are indexed directly.
                    GetRDPOINTSdata(listRDPOINTS, ID, XYZ, ISTAT);
                    var NSP = XYZ.Count;
                    var CPLXELMNT = 0;
                    var FORCES = GetFORCES(listRVFORCES, IRES, ID, CPLXELMNT, NSP, out int ifound);
                    FORCES.TryGetValue(1, out double[] F1);
                    FORCES.TryGetValue(2, out double[] F2);
                    FORCES.TryGetValue(3, out double[] F3);
                    var key = ID;
                    var value = new double[6, 3];
                    // Only the first three points are stored; the internal-force routines in this
                    // class read column 0, the values at point 1.
                    for (int i = 0; i < 6; i++)
                    {
                        value[i, 0] = F1[i];
                        value[i, 1] = F2[i];
                        value[i, 2] = F3[i];
                    }
                    if (!ElmtForces.ContainsKey(key))
                    {
                        ElmtForces.Add(key, value);
                    }
                }

                logFile.WriteLine("Extract end force at IRES " + IRES.ToString());
            }

            public static IDictionary<int, double[]> GetGUNIVEC(List<ISifData> listOfGUNIVEC)
            {
                // Maps vector id data[1] to its components data[2..4]; GetElementInternalForces
                // looks these up by ElmtRef slot 12 and normalizes the stored array in place.
                IDictionary<int, double[]> elemId_GunivecXYZ = new Dictionary<int, double[]>();
                foreach (ISifData x in listOfGUNIVEC)
                {
                    double[] data = x.Data;
                    var key = (int)data[1];
                    var xyz = new double[3];
                    xyz[0] = data[2];
                    xyz[1] = data[3];
                    xyz[2] = data[4];
                    if (!elemId_GunivecXYZ.ContainsKey(key))
                    {
                        elemId_GunivecXYZ.Add(new KeyValuePair<int, double[]>(key, xyz));
                    }
                }
                return elemId_GunivecXYZ;
            }
            /// <summary>
            /// Scales the first N entries of a to unit length in place and returns the same array,
            /// so any other holder of that array sees the change. A squared length at or below
            /// 1e-15 leaves the vector untouched, which lets zero vectors pass through as zeros.
            /// </summary>
            public static double[] vector_normalized(double[] a, int N)
            {
                var v = 0.0;

                for (int i = 0; i < N; i++)
                {
                    v += Math.Pow(a[i], 2.0);
                }

                if (v <= 1.0e-15)
                {
                    return a;
                }
                v = Math.Sqrt(v);
                // normalized
                for (int i = 0; i < N; i++)
                {
                    a[i] = a[i] / v;
                }
                return a;
            }
            /// <summary>
            /// Always uses the first three components; N only sets the length of the result, which
            /// must be at least 3.
            /// </summary>
            public static double[] cross_product(double[] a, double[] b, int N)
            {
                var c = new double[N];
                c[0] = a[1] * b[2] - a[2] * b[1];
                c[1] = a[2] * b[0] - a[0] * b[2];
                c[2] = a[0] * b[1] - a[1] * b[0];
                return c;
            }

            /// <summary>
            /// Ignores N and always sums three products.
            /// </summary>
            public static double dot_product(double[] a, double[] b, int N)
            {
                return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
            }
            /// <summary>
            /// Multiplies the m × n matrix T by the n-vector v. With the row-per-axis frames built
            /// here it gives local components of a global vector; for an orthonormal T with rows p,
            /// r, t, v = p gives (1, 0, 0).
            /// </summary>
            public static double[] vecTransform(double[,] T, double[] v, int m, int n)
            {
                // result = T * v
                var result = new double[m];
                for (var i = 0; i < m; i++)
                {
                    result[i] = 0.0;
                    for (var j = 0; j < n; j++)
                    {
                        result[i] = result[i] + T[i, j] * v[j];
                    }
                }
                return result;
            }
            /// <summary>
            /// Projects P onto the infinite line through A and B: t = (P - A)·(B - A) / |B - A|², D
            /// = A + t(B - A), with t free to fall outside 0..1. Example: A (0,0,0), B (2,0,0), P
            /// (1,1,0) gives t = 0.5 and D = (1,0,0). Coincident A and B return A.
            /// </summary>
            public static double[] PointProjonLine(double[] P, double[] A, double[] B)
            {

                var v = 0.0;
                var fraction = 0.0;
                var va = new double[3];
                var vp = new double[3];
                for (var ii = 0; ii < 3; ii++)
                {
                    va[ii] = B[ii] - A[ii];
                    vp[ii] = P[ii] - A[ii];
                    v += va[ii] * va[ii];
                    fraction += vp[ii] * va[ii];
                }

                if (v <= 0.0)
                {
                    fraction = 0.0;
                }
                else
                {
                    fraction = fraction / v;
                }

                var D = new double[3];
                for (var i = 0; i < 3; i++)
                {
                    D[i] = fraction * B[i] + (1.0 - fraction) * A[i];
                }
                return D;
            }
            /// <summary>
            /// Returns the vector from the first eccentric end to the second, (xyz2 + ecc[3..5]) -
            /// (xyz1 + ecc[0..2]). Example: nodes (0,0,0) and (4,0,0) with the second end offset by
            /// (0,1,0) give (4,1,0).
            /// </summary>
            public static double[] vector_Elements(double[] xyz1, double[] xyz2, double[] ecc)
            {
                var x1 = new double[3];
                var x2 = new double[3];
                x1[0] = xyz1[0] + ecc[0];
                x1[1] = xyz1[1] + ecc[1];
                x1[2] = xyz1[2] + ecc[2];
                x2[0] = xyz2[0] + ecc[3];
                x2[1] = xyz2[1] + ecc[4];
                x2[2] = xyz2[2] + ecc[5];
                return new double[3] { x2[0] - x1[0], x2[1] - x1[1], x2[2] - x1[2] };
            }

            /// <summary>
            /// Writes A[j, i] into AT[i, j] for i &lt; m and j &lt; n, with AT allocated m × n, so
            /// A must have at least n rows and m columns.
            /// </summary>
            public static void matrixTranspose(double[,] A, int m, int n, out double[,] AT)
            {
                AT = new double[m, n];
                for (int i = 0; i < m; i++)
                    for (int j = 0; j < n; j++)
                        AT[i, j] = A[j, i];
            }

            //  read RDRESREF to obtain result type and value
            public static IDictionary<int, int[]> GetRDRESREF(List<ISifData> listOfRDRESREF)
            {
                // Maps each result case data[1] to [IEIG data[4], ICOMPL data[5], ILOAD data[3],
                // IRESTYP data[2]], an order that differs from the record's, and throws when
                // data[5] is neither 0 nor 1.
                IDictionary<int, int[]> iLsSubCaseType_Icompl = new Dictionary<int, int[]>();

                foreach (ISifData x in listOfRDRESREF)
                {
                    double[] data = x.Data;

                    var iSubCase = (int)data[1];
                    var IRESTYP = (int)data[2];
                    var ILOAD = (int)data[3];
                    var IEIG = (int)data[4];
                    var ICOMPL = (int)data[5];

                    if (ICOMPL != 0 && ICOMPL != 1)
                        throw new ArgumentOutOfRangeException(nameof(ICOMPL), ICOMPL, message: "Icompl must be 0 (real) or 1 (complex).");

                    var IUNIT = (int)data[6];

                    var key = iSubCase;
                    var value = new int[] { IEIG, ICOMPL, ILOAD, IRESTYP };
                    if (!iLsSubCaseType_Icompl.ContainsKey(key))
                    {
                        iLsSubCaseType_Icompl.Add(new KeyValuePair<int, int[]>(key, value));
                    }


                }
                return iLsSubCaseType_Icompl;
            }
            public static IDictionary<int, double[]> GetRDRESREF2(List<ISifData> listOfRDRESREF)
            {
                // Keeps a raw copy of each record's first data[0] values keyed by data[1]; the
                // first record per key wins.
                IDictionary<int, double[]> idXYZ = new Dictionary<int, double[]>();

                foreach (ISifData x in listOfRDRESREF)
                {
                    double[] data = x.Data;
                    var subCase = (int)data[1];
                    var recordsNum = (int)data[0];
                    int ILC = subCase;
                    var key = ILC;
                    var value = new double[recordsNum];
                    for (int i = 0; i < recordsNum; i++)
                    {
                        value[i] = data[i];
                    }
                    if (!idXYZ.ContainsKey(key))
                    {
                        idXYZ.Add(new KeyValuePair<int, double[]>(key, value));
                    }


                }
                return idXYZ;
            }
            //EIGEN RESULTS IN RDRESREF

            public static IDictionary<int, double> GetEigenFreq(List<ISifData> listOfRDRESREF)
            {
                // For each record whose data[4] is 1, numbers a mode from 1 upward and stores
                // data[8 + j] for the first j (1..data[6]) whose data[6 + j] is 1; a mode with no
                // such j gets no entry but still uses its number. Every record must have data[5]
                // equal to 0 or 1, else it throws.
                IDictionary<int, double> modeFreq = new Dictionary<int, double>();

                var iMode = 0;
                foreach (ISifData x in listOfRDRESREF)
                {
                    double[] data = x.Data;
                    var frequency = data[1];
                    var IEIGVAL = (int)data[4];
                    var ICOMPL = (int)data[5];
                    if (ICOMPL != 0 && ICOMPL != 1)
                        throw new ArgumentOutOfRangeException(nameof(ICOMPL), ICOMPL, message: "Icompl must be 0 (real) or 1 (complex).");

                    var NVEC = (int)data[6];
                    if (IEIGVAL == 1)
                    {
                        iMode = iMode + 1;
                        var key = iMode;
                        for (int j = 1; j <= NVEC; j++)
                        {
                            var degreeFree = (int)data[6 + j];
                            var ratio = data[6 + j + 2];
                            if (degreeFree == 1)
                            {
                                var value = ratio;
                                if (!modeFreq.ContainsKey(key))
                                {
                                    modeFreq.Add(new KeyValuePair<int, double>(key, value));
                                }
                            }
                        }

                    }
                }
                return modeFreq;
            }

            public static IDictionary<int, int> GetModeIres(List<ISifData> listOfRDRESREF)
            {
                // Numbers the same data[4] == 1 records as GetEigenFreq but from 0, mapping each
                // to its result case data[1]; mode n here is mode n + 1 there.
                IDictionary<int, int> iModeIres = new Dictionary<int, int>();

                var iMode = 0;
                foreach (ISifData x in listOfRDRESREF)
                {
                    double[] data = x.Data;
                    var subCase = (int)data[1];
                    var IEIGVAL = (int)data[4];
                    var ICOMPL = (int)data[5];
                    if (ICOMPL != 0 && ICOMPL != 1)
                        throw new ArgumentOutOfRangeException(nameof(ICOMPL), ICOMPL, message: "Icompl must be 0 (real) or 1 (complex).");

                    if (IEIGVAL == 1)
                    {
                        var key = iMode;
                        if (!iModeIres.ContainsKey(key))
                        {
                            iModeIres.Add(new KeyValuePair<int, int>(key, subCase));
                        }
                        iMode++;
                    }
                }
                return iModeIres;
            }


            public static IDictionary<int, int> GetLCNumberIres(List<ISifData> listOfRDRESREF)
            {
                // Maps data[3] to data[1] for records whose data[4] is 0; the first record per
                // data[3] wins.
                IDictionary<int, int> lCNumberIres = new Dictionary<int, int>();

                foreach (ISifData x in listOfRDRESREF)
                {
                    double[] data = x.Data;
                    var ILC = (int)data[1];
                    var IRESTYP = (int)data[4];
                    var desLC = (int)data[3];
                    if (IRESTYP == 0)
                    {
                        var key = desLC;
                        if (!lCNumberIres.ContainsKey(key))
                        {
                            lCNumberIres.Add(new KeyValuePair<int, int>(key, ILC));
                        }
                    }
                }
                return lCNumberIres;
            }

            public static IDictionary<string, int> GetLCNAMEIres(List<ISifData> listTDRESREF)
            {
                // Maps each record's first text, with spaces trimmed at both ends, to data[1]; a
                // repeated name keeps its first value.
                IDictionary<string, int> LC_Name_To_Ires = new Dictionary<string, int>();
                foreach (ISifData x in listTDRESREF)
                {
                    double[] data = x.Data;
                    var ILC = (int)data[1];

                    string buff = x.TextList[0].Trim(' '); //LC name
                    if (!LC_Name_To_Ires.ContainsKey(buff))
                    {
                        LC_Name_To_Ires.Add(new KeyValuePair<string, int>(buff, ILC));
                    }

                }
                return LC_Name_To_Ires;
            }

            /// <summary>
            /// Distance between the two eccentric ends of a two-node element, so offsets change the
            /// length. Example: nodes (0,0,0) and (3,0,0) with end offsets (0,0,0) and (0,4,0) give
            /// 5.
            /// </summary>
            public static double GetElmtLength(int mELNO, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
                IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook)
            {

                GELMT.TryGetValue(mELNO, out int[] EL);
                var ielmt = EL[0]; //internal ID
                var ielmtExt = EL[1]; //element ID (external Model)
                var nnod = EL[2];
                var node1 = EL[3];
                var node2 = EL[4];

                var ecc1 = GetElmtEcc(mELNO, nnod, ECCBook, ElmtRef);

                var x1 = new double[3];
                var x2 = new double[3];

                NODEXYZ.TryGetValue(node1, out double[] X1);
                NODEXYZ.TryGetValue(node2, out double[] X2);
                x1[0] = X1[0] + ecc1[0];
                x1[1] = X1[1] + ecc1[1];
                x1[2] = X1[2] + ecc1[2];
                x2[0] = X2[0] + ecc1[3];
                x2[1] = X2[1] + ecc1[4];
                x2[2] = X2[2] + ecc1[5];

                var v = Math.Sqrt(Math.Pow(x1[0] - x2[0], 2.0) + Math.Pow(x1[1] - x2[1], 2.0) + Math.Pow(x1[2] - x2[2], 2.0));

                return v;
            }

            /// <summary>
            /// ElmtRef slot 9 indexes the section; a section missing from SECTType gives null.
            /// </summary>
            public static void GetElementSECTType(int mELNO, IDictionary<int, int[]> ElmtRef, IDictionary<int, string> SECTType, out string secttyp)
            {
                ElmtRef.TryGetValue(mELNO, out int[] EL); //EL is a data structure related to ElmtRef's key: mELNO
                var sectionIndex = EL[9]; //index[9]: section index
                SECTType.TryGetValue(sectionIndex, out secttyp);
            }
            public static void GetElementSECTGeom(int mELNO, IDictionary<int, int[]> ElmtRef, IDictionary<int, double[]> SECTSize, out double[] sectGeom)
            {
                ElmtRef.TryGetValue(mELNO, out int[] EL); //EL is a data structure related to ElmtRef's key: mELNO
                var sectionIndex = EL[9]; //index[9]: section index
                SECTSize.TryGetValue(sectionIndex, out sectGeom);
            }
            /// <summary>
            /// Returns the elements of concept ISCON in listed order, only when its data[4] is 0:
            /// it walks the data[5] SCONMESH keys stored from data[7] and takes the element ids of
            /// those entries whose slot 0 is 2. Any other data[4] gives an empty list; ISCON and
            /// each key must exist.
            /// </summary>
            public static List<int> GetElementListofConceptBeam(int ISCON, IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH)
            {
                List<int> lists = new List<int>();
                SCONCEPT.TryGetValue(ISCON, out double[] CONC);
                var ncont = CONC[0];
                var ISCON0 = CONC[1];
                var ILTYPE = CONC[2];
                var RCONC = CONC[3];
                var R3 = (int)CONC[4];
                if (R3 == 0)
                {
                    int NDPLST = (int)CONC[5];
                    var DPLSTV = CONC[6];
                    for (var j = 1; j <= NDPLST; j++)
                    {
                        var ICM = (int)CONC[6 + j];
                        SCONMESH.TryGetValue(ICM, out int[] SCONM);
                        var ICompID = SCONM[0];
                        var ICount = SCONM[1];

                        if (ICompID == 2)
                        {
                            for (var jj = 1; jj <= ICount; jj++)
                            {
                                var IELMT = SCONM[1 + jj];
                                lists.Add(IELMT);
                            }
                        }

                    }
                }


                return lists;
            }
            /// <summary>
            /// Finds the internal forces at relative position rpos (0..1) along concept ISCON: it
            /// measures eccentric element lengths, finds the element holding rpos × total length,
            /// and passes the local fraction to GetElementInternalForces. When flip is set the
            /// elements are walked from the last listed to the first.
            /// </summary>
            public static double[] GetBeamPositionalForces(int ISCON, double rpos, int IRES, IDictionary<int, double[]> SCONCEPT,
                IDictionary<int, int[]> SCONMESH, IDictionary<int, int[]> GELMT, IDictionary<int, double[]> NODEXYZ,
                IDictionary<int, double[]> ECCBook, IDictionary<int, int[]> ElmtRef, IDictionary<int, double[]> ElmtGUNIV,
                IDictionary<int, double[,]> ElmtForces, IDictionary<int, List<double[]>> BELineLoads, StreamWriter logFile)
            {

                var F = new double[6];
                var lists = GetElementListofConceptBeam(ISCON, SCONCEPT, SCONMESH);

                var totalLength = 0.0;
                var len = new List<double>();
                foreach (var mELNO in lists)
                {
                    GELMT.TryGetValue(mELNO, out int[] EL);
                    var ielmt = EL[0]; //internal ID
                    var ielmtExt = EL[1]; //element ID (external Model)
                    var nnod = EL[2];
                    var node1 = EL[3];
                    var node2 = EL[4];

                    var ecc1 = GetElmtEcc(mELNO, nnod, ECCBook, ElmtRef);

                    var x1 = new double[3];
                    var x2 = new double[3];

                    NODEXYZ.TryGetValue(node1, out double[] X1);
                    NODEXYZ.TryGetValue(node2, out double[] X2);
                    x1[0] = X1[0] + ecc1[0];
                    x1[1] = X1[1] + ecc1[1];
                    x1[2] = X1[2] + ecc1[2];
                    x2[0] = X2[0] + ecc1[3];
                    x2[1] = X2[1] + ecc1[4];
                    x2[2] = X2[2] + ecc1[5];

                    var v = Math.Pow(x1[0] - x2[0], 2.0) + Math.Pow(x1[1] - x2[1], 2.0) + Math.Pow(x1[2] - x2[2], 2.0);
                    v = Math.Sqrt(v);
                    totalLength += v;
                    len.Add(v);
                }

                logFile.WriteLine(Environment.NewLine + "   Member Length = " + totalLength.ToString() + "   rpos=" + rpos.ToString());

                var ends = new int[2];
                GetEndsofConceptBeam(ISCON, SCONCEPT, SCONMESH, GELMT, out ends, out bool flip);

                logFile.WriteLine("   ISCON= " + ISCON.ToString() + "   End1= " + ends[0].ToString() + "   End2= " + ends[1].ToString() + "  flip=" + flip.ToString());

                var S1 = 0.0;
                var S2 = 0.0;
                var mfoundELNO = 0;
                var rposlocal = 0.0;

                // Example: lengths 2 and 3 (total 5), rpos 0.6: distance 3 falls in the second
                // element's span [2, 5), local fraction (3 - 2) / 3 = 0.333. Walked backward, the
                // same distance lands at the start of the first listed element's span, local
                // fraction 0.
                var nfound = lists.Count;
                if (!flip)
                {
                    for (var i = 0; i < nfound; i++)
                    {
                        var elementNumber = lists[i];
                        var v = len[i];
                        S1 = S2;
                        S2 = S1 + v;
                        // A half-open test, except that the last element also takes its far end
                        // (rpos = 1.0).
                        if (rpos * totalLength >= S1 && (rpos * totalLength < S2 || i == nfound - 1))
                        {
                            mfoundELNO = elementNumber;
                            rposlocal = ((rpos * totalLength) - S1) / v;
                            logFile.WriteLine("   Find position at element " + mfoundELNO.ToString() + " erpos=" + rposlocal.ToString());
                            break;
                        }
                    }
                }
                else
                {
                    for (var i = 0; i < nfound; i++)
                    {
                        var elementNumber = lists[nfound - i - 1];
                        var v = len[nfound - i - 1];
                        S1 = S2;
                        S2 = S1 + v;
                        if (rpos * totalLength >= S1 && (rpos * totalLength < S2 || i == nfound - 1))
                        {
                            mfoundELNO = lists[nfound - i - 1];
                            rposlocal = (rpos * totalLength - S1) / v;
                            logFile.WriteLine("   Find position at element " + mfoundELNO.ToString() + " erpos=" + rposlocal.ToString());
                            break;
                        }
                    }
                }

                if (mfoundELNO < 0)
                    return F;

                F = GetElementInternalForces(mfoundELNO, rposlocal, IRES, GELMT, ElmtRef,
                      NODEXYZ, ECCBook, ElmtGUNIV, ElmtForces, BELineLoads, logFile);
                return F;
            }

            /// <summary>
            /// Returns six internal force values at fraction rpos of element IELNO for one result
            /// case: the values at point 1 in ElmtForces, carried along the axis, plus the effect
            /// of each line load up to that point. Local x runs along the eccentric element axis; y
            /// and z come from the reference vector.
            /// </summary>
            public static double[] GetElementInternalForces(int IELNO, double rpos, int IRES, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
               IDictionary<int, double[]> NODEXYZ,
              IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV,
              IDictionary<int, double[,]> ElmtForces, IDictionary<int, List<double[]>> BELineLoads, StreamWriter logFile)
            {

                ElmtRef.TryGetValue(IELNO, out int[] elemRef);
                GELMT.TryGetValue(IELNO, out int[] EL);
                var ielmt = EL[0]; //internal ID
                var ielmtExt = EL[1]; //element ID (external Model)
                var nnod = EL[2];
                var node1 = EL[3];
                var node2 = EL[4];

                var ecc1 = GetElmtEcc(IELNO, nnod, ECCBook, ElmtRef);

                var x1 = new double[3];
                var x2 = new double[3];

                NODEXYZ.TryGetValue(node1, out double[] X1);
                NODEXYZ.TryGetValue(node2, out double[] X2);
                x1[0] = X1[0] + ecc1[0];
                x1[1] = X1[1] + ecc1[1];
                x1[2] = X1[2] + ecc1[2];
                x2[0] = X2[0] + ecc1[3];
                x2[1] = X2[1] + ecc1[4];
                x2[2] = X2[2] + ecc1[5];

                var p = new double[3];
                var r = new double[3];
                var t = new double[3];

                p[0] = x2[0] - x1[0];
                p[1] = x2[1] - x1[1];
                p[2] = x2[2] - x1[2];
                var v = Math.Sqrt(dot_product(p, p, 3));

                p = vector_normalized(p, 3);
                // ElmtRef slot 12 names a reference vector in ElmtGUNIV; the normalization below
                // acts on the stored array itself.
                var gUniVecID = elemRef[12];

                // check global universal vector
                if (gUniVecID > 0)
                {
                    ElmtGUNIV.TryGetValue(gUniVecID, out t);
                    t = vector_normalized(t, 3);
                    // r = unit(ref × x) and z = x × r give a right-handed orthonormal frame with z
                    // in the plane of x and the reference vector.
                    r = cross_product(t, p, 3);
                    r = vector_normalized(r, 3);
                    t = cross_product(p, r, 3);
                    t = vector_normalized(t, 3);
                }
                else
                {
                    var y = new double[] { 0.0, 1.0, 0.0 };
                    var z = new double[] { 0.0, 0.0, 1.0 };
                    var dt = dot_product(z, p, 3);
                    // Without a reference vector, global z is the reference, replaced by global y
                    // when the axis is parallel to z (squared cosine within 1e-10 of 1), because
                    // the cross product would vanish.
                    if (Math.Abs(dt * dt - 1.0) < 0.0000000001)
                    {
                        t = y;
                        r = cross_product(t, p, 3);
                        r = vector_normalized(r, 3);
                        t = cross_product(p, r, 3);
                        t = vector_normalized(t, 3);
                    }
                    else
                    {
                        r = cross_product(z, p, 3);
                        r = vector_normalized(r, 3);
                        t = cross_product(p, r, 3);
                        t = vector_normalized(t, 3);
                    }
                }

                // Trans [global -> local] coordinates
                var T = new double[3, 3];
                // T holds the local axes as rows, so T × v gives the local components of a global
                // vector.
                for (var i = 0; i < 3; i++)
                {
                    T[0, i] = p[i];
                    T[1, i] = r[i];
                    T[2, i] = t[i];
                }

                BELineLoads.TryGetValue(IELNO, out List<double[]> lLOADS);
                ElmtForces.TryGetValue(IELNO, out double[,] elmtf);
                // Initial forces
                var f0 = new double[6];
                var f = new double[6];
                for (var i = 0; i < 6; i++)
                {
                    f0[i] = elmtf[i, 0]; f[i] = 0.0;
                }

                // A and B are the nodes projected onto the eccentric axis; dA and dB are their
                // distances from the nearer eccentric end, negative when the projection lies
                // inside the element. With no offset along the axis both are 0.
                var A = PointProjonLine(X1, x1, x2); //project node1 to defined line
                var B = PointProjonLine(X2, x1, x2); //project node2 to defined line
                var vA = new double[3];
                var vB = new double[3];
                var vC = new double[3];
                for (var i = 0; i < 3; i++)
                {
                    vA[i] = A[i] - x1[i];
                    vB[i] = B[i] - x1[i];
                    vC[i] = B[i] - x2[i];
                }
                var n1 = dot_product(vA, p, 3) / v;
                var n2 = dot_product(vB, p, 3) / v;
                var dA = dot_product(vA, vA, 3);
                var dB = dot_product(vC, vC, 3);
                dA = Math.Sqrt(dA);
                dB = Math.Sqrt(dB);
                if (n1 > 0.000001)
                {
                    dA = -dA;
                }
                if (n2 < 0.999999)
                {
                    dB = -dB;
                }
                // x is the distance from end 1; two bending values grow with the lever arm, f[4] =
                // f0[4] - f0[2]·x and f[5] = f0[5] + f0[1]·x, while components 0 to 3 carry over.
                var x = v * rpos;
                var My = f0[1];
                var Mz = f0[2];
                f[4] = f0[4] - Mz * x;
                f[5] = f0[5] + My * x;
                f[0] = f0[0];
                f[1] = f0[1];
                f[2] = f0[2];
                f[3] = f0[3];

                var nFound = lLOADS.Count;
                for (var i = 0; i < nFound; i++)
                {
                    var p1 = new double[3];
                    var p2 = new double[3];
                    var p3 = new double[3];
                    var v2 = new double[3];

                    var pdata = lLOADS[i];
                    var alfa0 = pdata[6];
                    var alfa1 = pdata[7];
                    p1[0] = pdata[10];
                    p1[1] = pdata[11];
                    p1[2] = pdata[12];
                    p2[0] = pdata[13];
                    p2[1] = pdata[14];
                    p2[2] = pdata[15];
                    p3 = vecTransform(T, p1, 3, 3);
                    v2 = vecTransform(T, p2, 3, 3);
                    // The load runs from L0 = slot 6 - dA (not below 0) to L1 = length + dB - slot
                    // 7; it is skipped when the section lies before its start or when it ends
                    // before 0.
                    var L0 = alfa0 - dA;
                    if (L0 < 0)
                    {
                        L0 = 0.0;
                    }
                    var L1 = v + dB - alfa1;
                    if (x < L0 || L1 < 0)
                    {
                        continue;
                    }
                    // Intensity varies linearly, q(s) = h0 + k0·s with q(L0) = q0 and q(L1) = q1;
                    // each component adds or subtracts the integral of q from L0 to min(x, L1),
                    // and the moments add the integral of q(s)(x - s).
                    var L = L1 - L0;

                    var y0 = p3[0];
                    var y1 = v2[0];
                    var z0 = p3[1];
                    var z1 = v2[1];
                    var q0 = p3[2];
                    var q1 = v2[2];

                    // Example: uniform component-1 intensity 2 from 0 to 4. At x = 1, f[1] gains 2
                    // and f[5] gains 1; at x = 5 the upper limit is 4, so f[1] gains 8 and f[5]
                    // gains 24.
                    if (x < L1)
                    {
                        var k0 = (y1 - y0) / (L);
                        var h0 = y0 - L0 * (y1 - y0) / (L);
                        f[0] -= h0 * (x - L0) + k0 * (x * x - L0 * L0) / 2.0;
                        k0 = (z1 - z0) / L;
                        h0 = z0 - L0 * (z1 - z0) / (L);
                        f[1] += h0 * (x - L0) + k0 * (x * x - L0 * L0) / 2.0;
                        k0 = (q1 - q0) / L;
                        h0 = q0 - L0 * (q1 - q0) / (L);
                        f[2] -= h0 * (x - L0) + k0 * (x * x - L0 * L0) / 2.0;

                        k0 = (q1 - q0) / L;
                        h0 = q0 - L0 * k0;
                        var w = h0 - x * k0;
                        f[4] += h0 * x * (x - L0) - w * (x * x - L0 * L0) / 2.0 - k0 * (x * x * x - L0 * L0 * L0) / 3.0;

                        k0 = (z1 - z0) / L;
                        h0 = z0 - L0 * k0;
                        w = h0 - x * k0;
                        f[5] += h0 * x * (x - L0) - w * (x * x - L0 * L0) / 2.0 - k0 * (x * x * x - L0 * L0 * L0) / 3.0;
                    }
                    else
                    {
                        // Past the load end the whole load acts: integrals stop at L1 while the
                        // lever arm still uses x.
                        var k0 = (y1 - y0) / (L);
                        var h0 = y0 - L0 * (y1 - y0) / (L);
                        f[0] -= h0 * (L1 - L0) + k0 * (L1 * L1 - L0 * L0) / 2.0;
                        k0 = (z1 - z0) / L;
                        h0 = z0 - L0 * (z1 - z0) / (L);
                        f[1] += h0 * (L1 - L0) + k0 * (L1 * L1 - L0 * L0) / 2.0;
                        k0 = (q1 - q0) / L;
                        h0 = q0 - L0 * (q1 - q0) / (L);
                        f[2] -= h0 * (L1 - L0) + k0 * (L1 * L1 - L0 * L0) / 2.0;

                        k0 = (q1 - q0) / L;
                        h0 = q0 - L0 * k0;
                        var w = h0 - x * k0;
                        f[4] += h0 * x * (L1 - L0) - w * (L1 * L1 - L0 * L0) / 2.0 - k0 * (L1 * L1 * L1 - L0 * L0 * L0) / 3.0;

                        k0 = (z1 - z0) / L;
                        h0 = z0 - L0 * k0;
                        w = h0 - x * k0;
                        f[5] += h0 * x * (L1 - L0) - w * (L1 * L1 - L0 * L0) / 2.0 - k0 * (L1 * L1 * L1 - L0 * L0 * L0) / 3.0;
                    }
                }

                return f;
            }

            /// <summary>
            /// Same computation as GetElementInternalForces for caller-supplied end forces elmtf
            /// and load list LLOADS, with the load integrals moved into LoadIntegral and LoadMoment
            /// and the upper limit set to min(x, L1).
            /// </summary>
            public static double[] CalOneElementInternalForces(int IELNO, double rpos, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
                IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV,
                double[,] elmtf, List<double[]> LLOADS, StreamWriter logFile)
            {
                ElmtRef.TryGetValue(IELNO, out int[] elemRef);
                GELMT.TryGetValue(IELNO, out int[] EL);
                var nnod = EL[2];
                var node1 = EL[3];
                var node2 = EL[4];

                var ecc1 = GetElmtEcc(IELNO, nnod, ECCBook, ElmtRef);

                NODEXYZ.TryGetValue(node1, out double[] X1);
                NODEXYZ.TryGetValue(node2, out double[] X2);
                var x1 = new double[] { X1[0] + ecc1[0], X1[1] + ecc1[1], X1[2] + ecc1[2] };
                var x2 = new double[] { X2[0] + ecc1[3], X2[1] + ecc1[4], X2[2] + ecc1[5] };

                var p = new double[] { x2[0] - x1[0], x2[1] - x1[1], x2[2] - x1[2] };
                var length = Math.Sqrt(dot_product(p, p, 3));
                p = vector_normalized(p, 3);

                double[] r;
                double[] t;
                var gUniVecID = elemRef[12];
                if (gUniVecID > 0)
                {
                    ElmtGUNIV.TryGetValue(gUniVecID, out t);
                    t = vector_normalized(t, 3);
                    r = vector_normalized(cross_product(t, p, 3), 3);
                    t = vector_normalized(cross_product(p, r, 3), 3);
                }
                else
                {
                    var yAxis = new double[] { 0.0, 1.0, 0.0 };
                    var zAxis = new double[] { 0.0, 0.0, 1.0 };
                    var dz = dot_product(zAxis, p, 3);
                    // Reference axis as in GetElementInternalForces: global y when the axis is
                    // parallel to global z, else global z.
                    var refAxis = Math.Abs(dz * dz - 1.0) < 1.0e-10 ? yAxis : zAxis;
                    r = vector_normalized(cross_product(refAxis, p, 3), 3);
                    t = vector_normalized(cross_product(p, r, 3), 3);
                }

                // Trans [global -> local] coordinates
                var T = new double[3, 3];
                for (var i = 0; i < 3; i++)
                {
                    T[0, i] = p[i];
                    T[1, i] = r[i];
                    T[2, i] = t[i];
                }

                var f0 = new double[6];
                for (var i = 0; i < 6; i++)
                {
                    f0[i] = elmtf[i, 0];
                }

                var A = PointProjonLine(X1, x1, x2);
                var B = PointProjonLine(X2, x1, x2);
                var vA = new double[3];
                var vB = new double[3];
                var vC = new double[3];
                for (var i = 0; i < 3; i++)
                {
                    vA[i] = A[i] - x1[i];
                    vB[i] = B[i] - x1[i];
                    vC[i] = B[i] - x2[i];
                }
                var n1 = dot_product(vA, p, 3) / length;
                var n2 = dot_product(vB, p, 3) / length;
                var dA = Math.Sqrt(dot_product(vA, vA, 3));
                var dB = Math.Sqrt(dot_product(vC, vC, 3));
                if (n1 > 0.000001)
                {
                    dA = -dA;
                }
                if (n2 < 0.999999)
                {
                    dB = -dB;
                }

                var x = length * rpos;
                var f = new double[6];
                f[4] = f0[4] - f0[2] * x;
                f[5] = f0[5] + f0[1] * x;
                f[0] = f0[0];
                f[1] = f0[1];
                f[2] = f0[2];
                f[3] = f0[3];

                foreach (var pdata in LLOADS)
                {
                    var qStart = vecTransform(T, new double[] { pdata[10], pdata[11], pdata[12] }, 3, 3);
                    var qEnd = vecTransform(T, new double[] { pdata[13], pdata[14], pdata[15] }, 3, 3);
                    var L0 = pdata[6] - dA;
                    if (L0 < 0.0)
                    {
                        L0 = 0.0;
                    }
                    var L1 = length + dB - pdata[7];
                    if (x < L0 || L1 < 0.0)
                    {
                        continue;
                    }
                    var L = L1 - L0;
                    var upper = x < L1 ? x : L1;

                    f[0] -= LoadIntegral(qStart[0], qEnd[0], L0, L, upper);
                    f[1] += LoadIntegral(qStart[1], qEnd[1], L0, L, upper);
                    f[2] -= LoadIntegral(qStart[2], qEnd[2], L0, L, upper);
                    f[4] += LoadMoment(qStart[2], qEnd[2], L0, L, x, upper);
                    f[5] += LoadMoment(qStart[1], qEnd[1], L0, L, x, upper);
                }

                return f;

                // Integral from L0 to upper of the intensity rising linearly from q0 at L0 to q1
                // at L0 + L.
                static double LoadIntegral(double q0, double q1, double L0, double L, double upper)
                {
                    var k0 = (q1 - q0) / L;
                    var h0 = q0 - L0 * k0;
                    return h0 * (upper - L0) + k0 * (upper * upper - L0 * L0) / 2.0;
                }
                // Integral from L0 to upper of q(s)(x - s), the moment of the load about the
                // section at x.
                static double LoadMoment(double q0, double q1, double L0, double L, double x, double upper)
                {
                    var k0 = (q1 - q0) / L;
                    var h0 = q0 - L0 * k0;
                    var w = h0 - x * k0;
                    return h0 * x * (upper - L0) - w * (upper * upper - L0 * L0) / 2.0 - k0 * (upper * upper * upper - L0 * L0 * L0) / 3.0;
                }
            }

            /// <summary>
            /// Builds the same local frame as the internal-force routines and returns it as TRBEAM,
            /// rows x, y, z in global components; JointTransformAngles uses it for brace and chord.
            /// </summary>
            public static void GetElementTransform(int IELNO, IDictionary<int, int[]> GELMT, IDictionary<int, int[]> ElmtRef,
              IDictionary<int, double[]> NODEXYZ, IDictionary<int, double[]> ECCBook, IDictionary<int, double[]> ElmtGUNIV, out double[,] TRBEAM)
            {

                var mELNO = IELNO;
                ElmtRef.TryGetValue(mELNO, out int[] elemRef);
                GELMT.TryGetValue(mELNO, out int[] EL);
                var ielmt = EL[0]; //internal ID
                var ielmtExt = EL[1]; //element ID (external Model)
                var nnod = EL[2];
                var node1 = EL[3];
                var node2 = EL[4];

                var ecc1 = GetElmtEcc(IELNO, nnod, ECCBook, ElmtRef);

                var x1 = new double[3];
                var x2 = new double[3];

                NODEXYZ.TryGetValue(node1, out double[] X1);
                NODEXYZ.TryGetValue(node2, out double[] X2);
                x1[0] = X1[0] + ecc1[0];
                x1[1] = X1[1] + ecc1[1];
                x1[2] = X1[2] + ecc1[2];
                x2[0] = X2[0] + ecc1[3];
                x2[1] = X2[1] + ecc1[4];
                x2[2] = X2[2] + ecc1[5];

                var p = new double[3];
                var r = new double[3];
                var t = new double[3];

                p[0] = x2[0] - x1[0];
                p[1] = x2[1] - x1[1];
                p[2] = x2[2] - x1[2];
                var v = Math.Sqrt(dot_product(p, p, 3));

                p = vector_normalized(p, 3);
                var gUniVecID = elemRef[12];

                // check global universal vector
                if (gUniVecID > 0)
                {
                    ElmtGUNIV.TryGetValue(gUniVecID, out t);
                    t = vector_normalized(t, 3);
                    r = cross_product(t, p, 3);
                    r = vector_normalized(r, 3);
                    t = cross_product(p, r, 3);
                    t = vector_normalized(t, 3);
                }
                else
                {
                    var x = new double[] { 1.0, 0.0, 0.0 };
                    var y = new double[] { 0.0, 1.0, 0.0 };
                    var z = new double[] { 0.0, 0.0, 1.0 };
                    var dt = dot_product(z, p, 3);
                    if (Math.Abs(dt * dt - 1.0) < 0.0000000001)
                    {
                        t = y;
                        r = cross_product(t, p, 3);
                        r = vector_normalized(r, 3);
                        t = cross_product(p, r, 3);
                        t = vector_normalized(t, 3);
                    }
                    else
                    {
                        r = cross_product(z, p, 3);
                        r = vector_normalized(r, 3);
                        t = cross_product(p, r, 3);
                        t = vector_normalized(t, 3);
                    }
                }

                TRBEAM = new double[3, 3];
                for (var i = 0; i < 3; i++)
                {
                    TRBEAM[0, i] = p[i];
                    TRBEAM[1, i] = r[i];
                    TRBEAM[2, i] = t[i];
                }
            }

            /// <summary>
            /// Estimates a buckling load for a member made of consecutive segments: half the
            /// integral of an assumed shape's squared slope over the full length, divided by the
            /// sum over segments of the shape's squared value over 2EI. This is done for a quartic
            /// shape and a sine shape, and the smaller estimate is returned. The lists are
            /// index-aligned by segment.
            /// </summary>
            public static double GetBeamColumnBucklingLoad(List<double> ElmtLength, List<double> ElmtArea, List<double> ElmtEmod, List<double> ElmtMOI)
            {

                double MemberLength = 0.0;
                var cnum = ElmtLength.Count;
                for (var i = 0; i < cnum; i++)
                {
                    var len = ElmtLength[i];
                    MemberLength += len;
                }

                var Seg_Lbeg = 0.0;
                var Seg_Lend = 0.0;
                var Total_Fixed_Integral = 0.0;
                var Total_Close_Integral = 0.0;
                var PI = 3.1415926;

                var Fixed_End_Term = 0.0;
                var Close_end_closed_term = 0.0;
                for (var i = 0; i < cnum; i++)
                {
                    var Segment_Length = ElmtLength[i];
                    var xmodule = ElmtEmod[i];
                    var Segment_Area = ElmtArea[i];
                    var Segment_MOI = ElmtMOI[i];

                    // Each segment contributes with its own E and moment of inertia over its span
                    // [Seg_Lbeg, Seg_Lend], so a stiffer segment weighs less in the sum.
                    var constCoeff = 1.0 / (2.0 * xmodule * Segment_MOI);
                    
                    Seg_Lbeg = Seg_Lend;
                    Seg_Lend = Seg_Lbeg + Segment_Length;
                    Fixed_End_Term = MathNet.Numerics.Integration.NewtonCotesTrapeziumRule.IntegrateAdaptive(fixedEnd, Seg_Lbeg, Seg_Lend, 1.0e-5);
                    Total_Fixed_Integral = Total_Fixed_Integral + constCoeff * Fixed_End_Term;
                    
                    Close_end_closed_term = MathNet.Numerics.Integration.NewtonCotesTrapeziumRule.IntegrateAdaptive(closedEnd, Seg_Lbeg, Seg_Lend, 1.0e-5);
                    Total_Close_Integral = Total_Close_Integral + constCoeff * Close_end_closed_term;
                }

                // Example, one uniform segment with the sine shape: the squared sine integrates to
                // L/2, giving L/(4EI) below, and the squared slope to pi²/(2L), giving pi²/(4L)
                // above; the ratio is pi²EI/L².
                var Fixed_End_Buckling_Load = 0.5 * MathNet.Numerics.Integration.NewtonCotesTrapeziumRule.IntegrateAdaptive(fixedEndIntegral, 0.0, MemberLength, 1.0e-5) / Total_Fixed_Integral;
                var Closed_End_Integral = 0.5 * MathNet.Numerics.Integration.NewtonCotesTrapeziumRule.IntegrateAdaptive(closedEndIntegral, 0.0, MemberLength, 1.0e-5) / Total_Close_Integral;
                var Buckling_load = Math.Min(Fixed_End_Buckling_Load, Closed_End_Integral);

                return Buckling_load;

                // Quartic shape x⁴ - 2Lx³ + L³x, zero at both ends; fixedEndIntegral is the square
                // of its derivative.
                double fixedEnd(double val)
                {
                    return Math.Pow(Math.Pow(val, 4.0) - 2.0 * MemberLength * Math.Pow(val, 3.0) + Math.Pow(MemberLength, 3.0) * val, 2.0);
                }
                double closedEnd(double val)
                {
                    return Math.Pow(Math.Sin(PI * val / MemberLength), 2.0);
                }
                double fixedEndIntegral(double val)
                {
                    return Math.Pow(4.0 * Math.Pow(val, 3.0) - 6.0 * MemberLength * Math.Pow(val, 2.0) + Math.Pow(MemberLength, 3.0), 2.0);
                }
                double closedEndIntegral(double val)
                {
                    return Math.Pow((PI / MemberLength) * Math.Cos(PI * val / MemberLength), 2.0);
                }
            }

            //SCONCEPT//SCONMESH
            public static IDictionary<int, int> GetElement_ISCON_Map(IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH)
            {
                // Maps each element to the ISCON of the first concept with data[4] = 0 that lists
                // it, in SCONCEPT enumeration order.
                IDictionary<int, int> ELMT_SCONMAP = new Dictionary<int, int>();
                foreach (KeyValuePair<int, double[]> entry in SCONCEPT)
                {
                    var key = entry.Key;
                    var data = entry.Value;
                    var ISCON = (int)data[1];
                    var ILTYPE = (int)data[2];
                    var RCONC = data[3];
                    var R3 = (int)data[4];

                    if (R3 == 0)
                    {
                        var lists = GetElementListofConceptBeam(ISCON, SCONCEPT, SCONMESH);
                        foreach (var elementId in lists)
                        {
                            if (!ELMT_SCONMAP.ContainsKey(elementId))
                            {
                                ELMT_SCONMAP.Add(new KeyValuePair<int, int>(elementId, ISCON));
                            }
                        }

                    }
                }
                return ELMT_SCONMAP;
            }
            public static IDictionary<int, int> GetElement_ChildISCON_Map(IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH)
            {
                // Maps each element id in an SCONMESH entry (slots 2 to count + 1) to that entry's
                // key whatever its component id, whereas GetElementListofConceptBeam takes only
                // entries whose slot 0 is 2.
                IDictionary<int, int> ELMT_ChildSCONMAP = new Dictionary<int, int>();

                foreach (KeyValuePair<int, int[]> entry in SCONMESH)
                {
                    var key = entry.Key;
                    var data = entry.Value;
                    var iComponantID = data[0];
                    var ICount = data[1];

                    for (var j = 2; j <= ICount + 1; j++)
                    {
                        var ieMM = data[j];
                        if (!ELMT_ChildSCONMAP.ContainsKey(ieMM))
                        {
                            ELMT_ChildSCONMAP.Add(new KeyValuePair<int, int>(ieMM, key));
                        }
                    }
                }
                return ELMT_ChildSCONMAP;
            }
            public static IDictionary<int, List<int>> GetISCON_ElmtList_Map(IDictionary<int, double[]> SCONCEPT, IDictionary<int, int[]> SCONMESH, out IDictionary<int, int> ChildISCON_parent)
            {
                // Concepts with data[4] = 0 get their element list; the others are recorded in
                // ChildISCON_parent with their data[4] value.
                IDictionary<int, List<int>> ISCON_ELMT_List_SCONMAP = new Dictionary<int, List<int>>();
                ChildISCON_parent = new Dictionary<int, int>();
                foreach (KeyValuePair<int, double[]> entry in SCONCEPT)
                {
                    var key = entry.Key;
                    var data = entry.Value;
                    var ISCON = (int)data[1];
                    var R3 = (int)data[4];

                    if (R3 == 0)
                    {
                        var lists = GetElementListofConceptBeam(ISCON, SCONCEPT, SCONMESH);

                        if (!ISCON_ELMT_List_SCONMAP.ContainsKey(ISCON))
                        {
                            ISCON_ELMT_List_SCONMAP.Add(new KeyValuePair<int, List<int>>(ISCON, lists));
                        }
                    }
                    else
                    {
                        if (!ChildISCON_parent.ContainsKey(ISCON))
                        {
                            ChildISCON_parent.Add(new KeyValuePair<int, int>(ISCON, R3));
                        }
                    }
                }
                return ISCON_ELMT_List_SCONMAP;
            }


            //Used for Flipping F, G, H, because global element direction go from<-to->
            public static double[] ReverseArray(double[] f)
            {
                // reverse array
                int length = f.Length;
                // Returns a new reversed copy; the input array is not changed.
                double[] reversed = new double[length];
                for (int i = 0; i < length; i++)
                {
                    reversed[i] = f[length - i - 1];
                }

                return reversed;
            }

            // Linear interpolation of the values f in the table (x, y), extrapolated linearly outside the table

            public static double[] SPCInterpolate(double[] f, double[] x, double[] y)
            {
                // Interpolates each f value linearly in the table x → y (x ascending) and extends
                // the first and last segments beyond the table; x and y need at least two points.
                // Example: x [0, 10], y [0, 100]: f 5 gives 50, -2 gives -20, 12 gives 120.
                var n = x.Length;
                var m = f.Length;
                var fx = new double[m];
                for (var i = 0; i < m; i++)
                {
                    if (f[i] < x[0])
                    {
                        fx[i] = y[0] - (x[0] - f[i]) * (y[1] - y[0]) / (x[1] - x[0]);
                    }
                    else if (f[i] > x[n - 1])
                    {
                        fx[i] = y[n - 1] + (f[i] - x[n - 1]) * (y[n - 1] - y[n - 2]) / (x[n - 1] - x[n - 2]);
                    }
                    else
                    {
                        // Every segment containing the value writes it; at a shared breakpoint the
                        // later segment wins, with the same result.
                        for (int j = 0; j < n - 1; j++)
                        {
                            if (f[i] >= x[j] && f[i] <= x[j + 1])
                            {
                                fx[i] = y[j] + (f[i] - x[j]) * (y[j + 1] - y[j]) / (x[j + 1] - x[j]);
                            }
                        }
                    }
                }
                return fx;
            }
            public static IDictionary<int, double[]> GetSCONC(List<ISifData> listOfSCONCEPT)
            {
                // Keeps a copy of each record's first data[0] values keyed by data[1], the ISCON
                // that other methods read back from slot 1; the first record per key wins.
                IDictionary<int, double[]> SCONCEPT = new Dictionary<int, double[]>();
                foreach (ISifData y in listOfSCONCEPT)
                {
                    double[] data = y.Data;
                    int nDataLen = (int)data[0];
                    int iscon0 = (int)data[1];
                    double[] value = new double[nDataLen];
                    for (int j = 0; j < nDataLen; j++)
                    {
                        value[j] = data[j];
                    }
                    if (!SCONCEPT.ContainsKey(iscon0))
                    {
                        SCONCEPT.Add(new KeyValuePair<int, double[]>(iscon0, value));
                    }
                }
                return SCONCEPT;
            }
            public static IDictionary<int, int[]> GetSCONMESH(List<ISifData> listofSCONmesh)
            {
                // Flattens each record into [component id, element count, ids...]: data[2] gives
                // the number of components, each stored as its id, its count and its ids. The ids
                // of all components are appended in order, and slot 0 ends up holding the last
                // component's id.
                IDictionary<int, int[]> SCONMAP = new Dictionary<int, int[]>();
                foreach (ISifData y in listofSCONmesh)
                {
                    double[] data = y.Data;
                    int iLenCard = (int)data[0];
                    int iscon0 = (int)data[1];
                    int ncomp0 = (int)data[2];
                    int key = iscon0;
                    int[] nels0 = new int[iLenCard];
                    int cList = 1;
                    int onePos = 2;
                    for (int ii = 1; ii <= ncomp0; ii++)
                    {
                        int iCompo = (int)data[onePos + 1];
                        nels0[0] = iCompo;
                        //ID
                        int nLenIDs = (int)data[onePos + 2];
                        onePos = onePos + 2;
                        //
                        for (int i0 = 1; i0 <= nLenIDs; i0++)
                        {
                            // cList starts at 1, so the first id lands in slot 2. Example: data
                            // [len, key, 2, c1, 2, e1, e2, c2, 1, e3] gives [c2, 3, e1, e2, e3,
                            // ...].
                            cList = cList + 1;
                            //0: ID
                            //1: NUMsIDs
                            //2+: data
                            nels0[cList] = (int)data[onePos + i0];
                        }
                        onePos = onePos + nLenIDs;
                    }
                    nels0[1] = cList - 1;
                    //
                    if (!SCONMAP.ContainsKey(key))
                    {
                        SCONMAP.Add(new KeyValuePair<int, int[]>(key, nels0));
                    }

                }
                return SCONMAP;
            }
            public static IDictionary<int, int[]> GetELement(List<ISifData> listOfGELMNT1)
            {
                // Keys each element by internal id data[2] and stores [external id data[1], type
                // data[3], node count, node ids from data[5]]. The node count follows the type: 2
                // for BEAS, TESS and GLSH, 1 for GMAS and GSPR, 4 for FQUS, and 0 for others,
                // which then store no nodes.
                IDictionary<int, int[]> GELMT = new Dictionary<int, int[]>();
                foreach (ISifData x in listOfGELMNT1)
                {
                    double[] data = x.Data;

                    int nData = (int)data[0];
                    int IExt = (int)data[1]; //external id
                    int iElmt = (int)data[2]; //internal id
                    int etype = (int)data[3];

                    int keyInt = iElmt;
                    int numNode = 0;
                    switch (etype)
                    {
                        case (int)CoreDefinitions.SesamFiniteElementType.BEAS:
                            numNode = 2;
                            break;
                        case (int)CoreDefinitions.SesamFiniteElementType.TESS:
                            numNode = 2;
                            break;
                        case (int)CoreDefinitions.SesamFiniteElementType.GMAS:
                            numNode = 1;
                            break;
                        case (int)CoreDefinitions.SesamFiniteElementType.GSPR:
                            numNode = 1;
                            break;
                        case (int)CoreDefinitions.SesamFiniteElementType.FQUS:
                            numNode = 4;
                            break;
                        case (int)CoreDefinitions.SesamFiniteElementType.GLSH:
                            numNode = 2;
                            break;
                        default:
                            break;
                    }


                    // Write element connection matrix
                    int[] values = new int[nData];
                    // The array is sized by data[0], the record length, so it has room for these
                    // entries; the remaining slots stay 0.
                    values[0] = IExt; values[1] = etype; values[2] = numNode;
                    for (int j = 1; j <= numNode; j++)
                    {
                        values[2 + j] = (int)data[4 + j]; //j=1 & 2
                    }

                    if (!GELMT.ContainsKey(keyInt))
                    {
                        GELMT.Add(new KeyValuePair<int, int[]>(keyInt, values));
                    }
                }
                return GELMT;
            }
            public static IDictionary<int, int> GetELmtExtInt(List<ISifData> listOfGELMNT1)
            {
                // Maps external to internal element id; the first record per external id wins.
                IDictionary<int, int> ExtInt = new Dictionary<int, int>();
                foreach (ISifData x in listOfGELMNT1)
                {
                    double[] data = x.Data;

                    int nData = (int)data[0];
                    int IExt = (int)data[1]; //external id
                    int iElmt = (int)data[2]; //internal id
                    int keyExt = IExt;
                    if (!ExtInt.ContainsKey(keyExt))
                    {
                        ExtInt.Add(new KeyValuePair<int, int>(keyExt, iElmt));
                    }

                }
                return ExtInt;
            }

            public static int GetExtElmtID(int IELNO, IDictionary<int, int> ExtIntMap)
            {
                // Reverse lookup by linear scan: returns -1 when no external id maps to IELNO, and
                // the first match met when several do.
                var extId = -1;
                foreach (KeyValuePair<int, int> entry in ExtIntMap)
                {
                    var extt = entry.Key;
                    var intern = entry.Value;
                    if (IELNO == intern)
                    {
                        extId = extt;
                        break;
                    }
                }
                return extId;
            }

            public static IDictionary<int, int[]> GetELmtRef(List<ISifData> listOfGELREF1)
            {
                // Keeps each record's first data[0] values truncated to int, keyed by data[1];
                // other methods read slots 9 to 12 and the per-node slots from 13 on.
                IDictionary<int, int[]> GELMTR = new Dictionary<int, int[]>();
                foreach (ISifData x in listOfGELREF1)
                {
                    double[] data = x.Data;
                    var CARDSNUM = (int)data[0];
                    var IELMT = (int)data[1];
                    var IMATU = data[2];
                    var cosy = data[9];
                    var cosz = data[10];
                    var globalrefUnivID = (int)data[11];
                    var cenEccID = (int)data[12];

                    int keyInt = IELMT;
                    int[] value = new int[CARDSNUM];
                    for (var ij = 0; ij < CARDSNUM; ij++)
                    {
                        value[ij] = (int)data[ij];
                    }
                    if (!GELMTR.ContainsKey(keyInt))
                    {
                        GELMTR.Add(keyInt, value);
                    }
                }
                return GELMTR;
            }
            //
            // Read element ecc
            //

            public static double[] GetElmtEcc(int IELNO, int nnod, IDictionary<int, double[]> GECC, IDictionary<int, int[]> Gelref)
            {

                // Returns 3·nnod offsets, three per node. Slot 11 > 0 gives every node the same
                // GECC vector and 0 gives zeros; a negative value reads one GECC id per node from
                // slot 13 on, shifted by nnod for each of slots 9 and 10 that is negative, and an
                // id ≤ 0 means no offset. Example: nnod 2, slot 9 negative, slot 10 not: ids at
                // slots 15 and 16.
                Gelref.TryGetValue(IELNO, out int[] ref1);
                var iflag_yon = ref1[9];
                var iflag_zon = ref1[10];
                var icc_overwr = ref1[11];

                double[] ecc2 = new double[3 * nnod];
                for (var j1 = 0; j1 < ecc2.Length; j1++)
                {
                    ecc2[j1] = 0.0;
                }

                if (icc_overwr > 0)
                {
                    GECC.TryGetValue(icc_overwr, out double[] ecc);
                    for (var j1 = 0; j1 < nnod; j1++)
                    {
                        ecc2[3 * j1 + 0] = ecc[0];
                        ecc2[3 * j1 + 1] = ecc[1];
                        ecc2[3 * j1 + 2] = ecc[2];
                    }
                    return ecc2;
                }
                else if (icc_overwr == 0)
                {
                    return ecc2; //zero ecc2
                }

                var offset = 13;
                if (iflag_yon < 0) { offset += nnod; }
                if (iflag_zon < 0) { offset += nnod; }

                for (var j1 = 0; j1 < nnod; j1++)
                {
                    var ecc_index = ref1[offset + j1];
                    if (ecc_index > 0)
                    {
                        GECC.TryGetValue(ecc_index, out double[] ecc);
                        ecc2[3 * j1 + 0] = ecc[0];
                        ecc2[3 * j1 + 1] = ecc[1];
                        ecc2[3 * j1 + 2] = ecc[2];
                    }
                    else
                    {
                        ecc2[3 * j1 + 0] = 0.0;
                        ecc2[3 * j1 + 1] = 0.0;
                        ecc2[3 * j1 + 2] = 0.0;
                    }
                }
                return ecc2;
            }

            public static IDictionary<int, double[]> GetGECCEN(List<ISifData> listECC)
            {
                // Maps offset id data[1] to vector data[2..4]; the first record per id wins.
                var ECC = new Dictionary<int, double[]>();

                foreach (ISifData x in listECC)
                {
                    double[] data = x.Data;
                    var idEcc = (int)data[1];
                    var xyz = new double[] { data[2], data[3], data[4] };
                    if (!ECC.ContainsKey(idEcc))
                    {
                        ECC.Add(idEcc, xyz);
                    }
                }
                return ECC;
            }

            //
            // Read GBEAMG
            //

            public static IDictionary<int, double[]> GetGBEAMG(List<ISifData> listGBEAMG)
            {
                // Raw copy of each record keyed by data[1]; the first record per key wins.
                IDictionary<int, double[]> BEAMG = new Dictionary<int, double[]>();
                foreach (ISifData x in listGBEAMG)
                {
                    var data = x.Data;
                    int nData = (int)data[0];
                    int Group = (int)data[1];
                    var value = new double[nData];
                    for (int i = 0; i < nData; i++)
                    {
                        value[i] = data[i];
                    }
                    if (!BEAMG.ContainsKey(Group))
                    {
                        BEAMG.Add(Group, value);
                    }
                }
                return BEAMG;
            }

            /// <summary>
            /// Fills the caller's SECTType, SECTSize and SECTName from section cards, one type at a
            /// time in the order GPIPE, GIORH, GBOX, GLSEC, GBARM, GPGDOW, GPGBOX. A section id
            /// already present keeps its first type and values, so entries already in the
            /// dictionaries stay and GPIPE takes precedence over later types.
            /// </summary>
            public static void CheckSectionType(ISifDataReader model, IDictionary<int, string> SECTType, IDictionary<int, double[]> SECTSize, IDictionary<int, string> SECTName, TextWriter logFile)
            {
                long nCards = model.GetCount("GPIPE");
                if (model.GetCount("GPIPE") == 0)
                {
                    logFile.WriteLine("---NumGpipe =" + 0);
                }
                else
                {
                    var n = (int)nCards;

                    logFile.WriteLine("---NumGpipe =" + n.ToString());
                    model.SetFirstTimeReadAll("GPIPE   ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GPIPE   ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GPIPE");
                        }

                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }

                nCards = model.GetCount("GIORH");
                if (nCards == 0)
                {
                    logFile.WriteLine("---NumGIORH =" + 0);
                }
                else
                {
                    var n0 = (int)nCards;
                    logFile.WriteLine("---NumGIORH =" + n0.ToString());
                    model.SetFirstTimeReadAll("GIORH   ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GIORH   ", n0, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GIORH");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }

                nCards = model.GetCount("GBOX");
                if (nCards > 0)
                {
                    var n = (int)nCards;
                    logFile.WriteLine("---NumGBOX =" + n.ToString());
                    model.SetFirstTimeReadAll("GBOX    ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GBOX    ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GBOX");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }

                nCards = model.GetCount("GLSEC");
                if (nCards > 0)
                {
                    var n = (int)nCards;
                    logFile.WriteLine("---NumGLSEC =" + n.ToString());
                    model.SetFirstTimeReadAll("GLSEC   ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GLSEC   ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GLSEC");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }

                nCards = model.GetCount("GBARM");
                if (nCards > 0)
                {
                    var n = (int)nCards;
                    logFile.WriteLine("---NumGBARM =" + n.ToString());
                    model.SetFirstTimeReadAll("GBARM   ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GBARM   ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GBARM");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }
                nCards = model.GetCount("GPGDOW");
                if (nCards > 0)
                {
                    var n = (int)nCards;
                    logFile.WriteLine("---NumGPGDOW =" + n.ToString());
                    model.SetFirstTimeReadAll("GPGDOW  ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GPGDOW  ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GPGDOW");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }
                nCards = model.GetCount("GPGBOX");
                if (nCards > 0)
                {
                    var n = (int)nCards;
                    logFile.WriteLine("---NumGPGBOX =" + n.ToString());
                    model.SetFirstTimeReadAll("GPGBOX  ");
                    bool o;
                    foreach (ISifData x in model.ReadAll("GPGBOX  ", n, out o))
                    {
                        double[] data = x.Data;
                        int nData = (int)data[0];
                        int Group = (int)data[1];
                        if (!SECTType.ContainsKey(Group))
                        {
                            SECTType.Add(Group, "GPGBOX");
                        }
                        var value = new double[nData];
                        for (int i = 0; i < nData; i++)
                        {
                            value[i] = data[i];
                        }
                        if (!SECTSize.ContainsKey(Group))
                        {
                            SECTSize.Add(Group, value);
                        }
                    }
                }

                // get section name 

                string buff = default;
                // Section names come from TDSECT: text i is stored under that record's data[1]; an
                // id already named keeps its first name.
                int numTDSECT = (int)model.GetCount("TDSECT  ");
                for (int i = 1; i <= numTDSECT; i++)
                {
                    model.ReadText("TDSECT  ", new long[] { i }, out buff);
                    var cards = model.ReadData("TDSECT  ", new long[] { i });
                    if (cards.Count > 0)
                    {
                        var data = cards[0].Data;
                        int iData = (int)data[0];
                        int IGEOMSE = (int)data[1];
                        if (!SECTName.ContainsKey(IGEOMSE))
                        {
                            SECTName.Add(IGEOMSE, buff);
                        }
                    }
                }
            }

            public static IDictionary<int, double[]> GetMiso(List<ISifData> lsMiso)
            {
                // Raw copy of each record keyed by data[1]; the first record per key wins.
                var miso = new Dictionary<int, double[]>();
                foreach (ISifData x in lsMiso)
                {
                    double[] data = x.Data;
                    int nData = (int)data[0];
                    int ig = (int)data[1];
                    double[] value = new double[nData];
                    for (int i = 0; i < nData; i++)
                    {
                        value[i] = data[i];
                    }
                    if (!miso.ContainsKey(ig))
                    {
                        miso.Add(ig, value);
                    }
                }
                return miso;
            }
            public static int[] GetRDNODES(List<ISifData> listRDNODES, int IRDVA)
            {
                // Returns the data[2] node ids stored from data[3] on in the first record whose
                // data[1] equals IRDVA, or six zeros when none matches.
                foreach (ISifData x in listRDNODES)
                {
                    double[] data = x.Data;
                    int IRDVL = (int)data[1];
                    if (IRDVA == IRDVL)
                    {
                        int nodeCount = (int)data[2];
                        int[] nodes = new int[nodeCount];
                        for (int i = 0; i < nodeCount; i++)
                        {
                            nodes[i] = (int)data[i + 3];
                        }
                        return nodes;
                    }
                }
                return new int[6];
            }

            // Compute modal correlation factor

            public static double ModalCorrleationRho(double FREQI, double FREQJ, double DAMPI, double DAMPJ)
            {

                // Correlation of two modes from frequencies ω and damping ratios ξ: 2√(ξi ξj)[(ωi
                // + ωj)²(ξi + ξj) + (ωi² - ωj²)(ξi - ξj)] / [4(ωi - ωj)² + (ξi + ξj)²(ωi + ωj)²].
                // Frequencies closer than 1e-8 return 1, the value the formula takes for equal
                // modes.
                var epsil0 = 1.0e-08;
                var dif = Math.Abs(FREQI - FREQJ);
                var result = 0.0;
                if (dif > epsil0)
                {

                    var numh1 = 4.0 * Math.Pow(FREQI - FREQJ, 2.0);
                    var denh1 = Math.Pow((DAMPI + DAMPJ), 2.0) * Math.Pow((FREQI + FREQJ), 2.0);
                    var flmuh2 = 2.0 * Math.Sqrt(DAMPI * DAMPJ);
                    var numh2 = Math.Pow((FREQI + FREQJ), 2.0) * (DAMPI + DAMPJ);
                    var demh2 = (FREQI * FREQI - FREQJ * FREQJ) * (DAMPI - DAMPJ);
                    result = flmuh2 * (numh2 + demh2) / (numh1 + denh1);
                }
                else
                {
                    result = 1.0;
                }
                return result;
            }

            // Modal correlation for Der Kiureghian
            public static double DerKiureghianRho(double FREQI, double FREQJ, double DAMPI, double DAMPJ)
            {

                // With r = FREQI / FREQJ: 8√(ξi ξj)(ξi + r ξj) r^1.5 / [(1 - r²)² + 4 ξi ξj r(1 +
                // r²) + 4(ξi² + ξj²) r²]. At r = 1 this equals 1, matching the close-frequency
                // branch; FREQJ must be nonzero.
                var epsil0 = 1e-08;
                var dif = Math.Abs(FREQI - FREQJ);
                var omegaR = FREQI / FREQJ;
                var result = 0.0;
                if (dif > epsil0)
                {
                    var numh1 = Math.Pow(1 - omegaR * omegaR, 2.0);
                    var numh2 = 4 * DAMPI * DAMPJ * omegaR * (1 + omegaR * omegaR);
                    var demh1 = 4 * (DAMPI * DAMPI + DAMPJ * DAMPJ) * omegaR * omegaR;
                    var flumh1 = 8 * Math.Sqrt(DAMPI * DAMPJ);
                    var flumh2 = (DAMPI + omegaR * DAMPJ) * Math.Pow(omegaR, 1.5);
                    result = flumh1 * flumh2 / (numh1 + numh2 + demh1);
                }
                else
                {
                    result = 1.0;
                }
                return result;
            }
        }
    }
}
