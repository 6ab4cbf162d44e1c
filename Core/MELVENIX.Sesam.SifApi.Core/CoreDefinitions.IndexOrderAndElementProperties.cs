/*
 * Static lookup helpers for SIF data. They decide whether a data type name stores its index set in
 * reversed order, and cut a default index order to a given count, reversing it if asked. They also
 * list the property and load record names tied to each finite element type, and turn stress
 * components into text, with a range-checked conversion from an integer. The methods share no
 * state and each call builds a fresh array or list. The bool from
 * IsSifDataTypeWithReversedIndexSetOrder fits the reversed parameter of GetSifIndexSetOrder, but
 * GetSifIndexSetOrder never looks the name up itself.
 */
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns true only when the name, after normalising, equals one of the listed data type
        /// constants. Any other name, including an empty one, gives false. A null name throws on
        /// the ToUpperInvariant call rather than returning false.
        /// </summary>
        public static bool IsSifDataTypeWithReversedIndexSetOrder(string name)
        {
            // Case is folded with the invariant culture, so upper- and lower-case spellings give
            // the same answer. Names shorter than eight characters get trailing spaces up to eight
            // before matching. Longer names are not cut, so they must equal a constant exactly.
            return name.ToUpperInvariant().PadRight(8) switch
            {
                NAMEACFD or NAMEBEWAKIN or NAMEBEWALO1 or NAMEBNWALO or NAMEBSELL or NAMEBEISTE or NAMEBELLAX or 
                NAMEBELLO2 or NAMEBELOAD1 or NAMEBEUSLO or NAMEBEUVLO or NAMEBNACCLO or NAMEBNDISPL or NAMEBNINCO or 
                NAMEBNLOAD or NAMEBNLOAX or NAMEBNTEMP or NAMEPVFATDAM or NAMEPVSTRESS or NAMERDFATDMG or NAMERDPOINTS or 
                NAMERDSOIDSP or NAMERDSOILDI or NAMERVABSCIS or NAMERVELNFOR or NAMERVFATDAM or NAMERVFATDMG or 
                NAMERVFORCES or NAMERVMPCCR or NAMERVMPFOR or NAMERVNODACC or NAMERVNODDIS or NAMERVNODREA or NAMERVNODVEL or 
                NAMERVORDINA or NAMERVSOILAY or NAMERVSTRAIN or NAMERVSTRESS or NAMEW1ACCELE or NAMEW1EXFORC or NAMEW1MOTION or 
                NAMEW1PANEL or NAMEW1POINT or NAMEW1VELOCI or NAMEW2EXFDIF or NAMEW2FLUDIF or NAMEW2FLUSUM or NAMEW2HDRIFT or 
                NAMEW2MDRIFT or NAMEW2WDDMAT or NAMEWFLUIDKN or NAMEWSCATTER or NAMEWSECTION or NAMEWSURFACE => true,             
                _ => false,
            };
        }

        /// <summary>
        /// Builds a new array from the first infoAboutIndexOrder entries of
        /// defaultSifIndexSetOrder, reversed when reversed is true. The name is used only in the
        /// exception text. Only counts 1 to 3 are accepted; any other count, including 0 or a
        /// negative one, throws ApplicationException. The default array must hold at least that
        /// many entries or indexing throws. Entries past the count are ignored.
        /// </summary>
        public static int[] GetSifIndexSetOrder(bool reversed, string name, int[] defaultSifIndexSetOrder, int infoAboutIndexOrder)
        {
            int[] sifIndexOrder;

            // Reverse
            if (reversed)
            {
                // Worked example: default {4, 7, 9} with count 2 gives {7, 4}, and with count 3
                // gives {9, 7, 4}. A count of 1 gives {4} whether reversed or not.
                sifIndexOrder = infoAboutIndexOrder switch
                {
                    1 => [defaultSifIndexSetOrder[0]],
                    2 => [defaultSifIndexSetOrder[1], defaultSifIndexSetOrder[0]],
                    3 => [defaultSifIndexSetOrder[2], defaultSifIndexSetOrder[1], defaultSifIndexSetOrder[0]],
                    _ => throw new System.ApplicationException("CoreDefinitions.GetSifIndexOrder -- For data type = " + name + ": Not legal number of indices -- number of indices = " + infoAboutIndexOrder.ToString(CultureInfo.InvariantCulture)),
                };

                // Returning here keeps the non-reversed switch below from overwriting the result.
                // The caller's array is never modified; only its values are copied into the new
                // one.
                return sifIndexOrder;
            }
            
            // Not reverse
            sifIndexOrder = infoAboutIndexOrder switch
            {
                1 => [defaultSifIndexSetOrder[0]],
                2 => [defaultSifIndexSetOrder[0], defaultSifIndexSetOrder[1]],
                3 => [defaultSifIndexSetOrder[0], defaultSifIndexSetOrder[1], defaultSifIndexSetOrder[2]],
                _ => throw new System.ApplicationException("CoreDefinitions.GetSifIndexOrder -- For data type = " + name + ": Not legal number of indices -- number of indices = " + infoAboutIndexOrder.ToString(CultureInfo.InvariantCulture)),
            };

            // Same default {4, 7, 9} with count 2 and reversed false gives {4, 7}, a new array
            // rather than the caller's own.
            return sifIndexOrder;
        }

        /// <summary>
        /// Returns the record names tied to finite element nodes. A new list is built on each call,
        /// so a caller that edits it does not change what later callers receive.
        /// </summary>
        public static List<string> GetFiniteElementNodeProperties()
        {
            return [NAMEBNBCD, NAMEBNDOF];
        }

        /// <summary>
        /// Maps an element type to the names of the property records it uses. Several types share
        /// one arm: for example CSTA and the FQUS, FTRS, FTAS, FQAS, THTS and THQS group all get
        /// the same four names.
        /// </summary>
        public static List<string> GetFiniteElementProperties(SesamFiniteElementType elementType)
        {

            // Any element type without an arm, or an undefined enum value, gets an empty list
            // rather than null or an exception, so callers can loop over the result without a
            // check. BEPS and BEAS return the same twelve names in a different order. BEPS ends
            // with NAMEGUNIVEC, NAMEGECCEN, NAMEMISOSEL, while BEAS puts NAMEMISOSEL before those
            // two, which matters to any caller that depends on position.
            return elementType switch
            {                
                SesamFiniteElementType.BEPS => [NAMEGBEAMG, NAMEGIORH, NAMEGUSYI, NAMEGCHAN, NAMEGBOX, NAMEGPIPE, NAMEGBARM, NAMEGTONP, NAMEGDOBO, NAMEGUNIVEC, NAMEGECCEN, NAMEMISOSEL],
                // TDNS
                SesamFiniteElementType.CSTA => [NAMEGELTH, NAMEMISOSEL, NAMEMORSMEL, NAMEMTRMEL],
                SesamFiniteElementType.LQUA or SesamFiniteElementType.ILST or SesamFiniteElementType.IQQE => [NAMEGELTH, NAMEGELINT, NAMEMISOSEL, NAMEMORSMEL, NAMEMTRMEL],
                // TDBE
                SesamFiniteElementType.TESS => [NAMEGBEAMG, NAMEMISOSEL],
                // TDUN
                SesamFiniteElementType.GMAS => [NAMEBNTRCOS, NAMEGECCEN, NAMEMGMASS],
                SesamFiniteElementType.GLMA => [NAMEBNTRCOS, NAMEMGLMASS],
                SesamFiniteElementType.GLDA => [NAMEBNTRCOS, NAMEMGLDAMP],
                // TDBE
                SesamFiniteElementType.BEAS => [NAMEGBEAMG, NAMEGIORH, NAMEGUSYI, NAMEGCHAN, NAMEGBOX, NAMEGPIPE, NAMEGBARM, NAMEGTONP, NAMEGDOBO, NAMEMISOSEL, NAMEGUNIVEC, NAMEGECCEN],
                // TDUN
                SesamFiniteElementType.AXIS => [NAMEMAXSPR],
                SesamFiniteElementType.AXDA => [NAMEMAXDMP],
                SesamFiniteElementType.GSPR => [NAMEBNTRCOS, NAMEMGSPRNG],
                SesamFiniteElementType.GDAM => [NAMEBNTRCOS, NAMEMGDAMP],
                // THEX
                SesamFiniteElementType.IHEX => [NAMEGELSTRP, NAMEMISOSEL, NAMEMISOPL, NAMEMORSSOL, NAMEMTRSOL],
                SesamFiniteElementType.LHEX => [NAMEMISOSEL, NAMEMORSSOL],
                // TSFW
                SesamFiniteElementType.SECB => [NAMEMISOSEL, NAMEGUNIVEC, NAMEGECCEN, NAMEGELINT, NAMEGBARM],
                SesamFiniteElementType.BTSS => [NAMEMISOSEL, NAMEGUNIVEC, NAMEGECCEN, NAMEGBEAMG, NAMEGIORH, NAMEGUSYI, NAMEGCHAN, NAMEGBOX, NAMEGPIPE, NAMEGBARM, NAMEGTONP, NAMEGDOBO],
                // TDCO
                SesamFiniteElementType.FQUS or SesamFiniteElementType.FTRS or SesamFiniteElementType.FTAS or SesamFiniteElementType.FQAS or SesamFiniteElementType.THTS
                    or SesamFiniteElementType.THQS => [NAMEGELTH, NAMEMISOSEL, NAMEMORSMEL, NAMEMTRMEL],
                SesamFiniteElementType.SCTS => [NAMEGELINT, NAMEGELTH, NAMEGELSTRP, NAMEMISOSEL, NAMEMORSSEL, NAMEMTRSEL],
                SesamFiniteElementType.MCTS or SesamFiniteElementType.MCQS => [NAMEGELINT, NAMEGELTH, NAMEGELSTRP, NAMEMORSSEL, NAMEMTRSEL],
                SesamFiniteElementType.SCQS => [NAMEGELINT, NAMEGELTH, NAMEGELSTRP, NAMEMISOSEL, NAMEMISOPL, NAMEMORSSEL, NAMEMTRSEL],
                SesamFiniteElementType.IPRI or SesamFiniteElementType.ITET => [NAMEGELINT, NAMEGELSTRP, NAMEMISOSEL, NAMEMORSSOL, NAMEMTRSOL],
                SesamFiniteElementType.TPRI => [NAMEMISOSEL, NAMEMORSSOL, NAMEMTRSOL],
                SesamFiniteElementType.TETR => [NAMEMISOSEL, NAMEMORSSOL],
                SesamFiniteElementType.LCTS or SesamFiniteElementType.LCQS => [NAMEGBARM, NAMEGBEAMG, NAMEGECC, NAMEGELINT, NAMEGELSTRP, NAMEGELTH, NAMEGSLAYER, NAMEGSLPLATE, NAMEGSLSTIFF,
                    NAMEGSEPSPEC, NAMEMISOSEL, NAMEMORSSEL, NAMETSLAYER],
                SesamFiniteElementType.TRSI18 or SesamFiniteElementType.TRSI15 or SesamFiniteElementType.TRSI12 => [NAMEGELTH, NAMEGELINT, NAMEGELSTRP, NAMEMISOSEL, NAMEMISOPL, NAMEMORSSOL, NAMEMTRSOL],
                //TFLU
                SesamFiniteElementType.GLSH => [NAMEBNTRCOS, NAMEMSHGLSP],
                //TAXS
                SesamFiniteElementType.AXCS => [NAMEMISOSEL, NAMEMORSMEL, NAMEMTRMEL],
                SesamFiniteElementType.AXLQ or SesamFiniteElementType.AXLS or SesamFiniteElementType.AXQQ => [NAMEGELINT, NAMEMISOSEL, NAMEMORSMEL, NAMEMTRMEL],
                //TCNT
                SesamFiniteElementType.CTCP or SesamFiniteElementType.CTCL or SesamFiniteElementType.CTAL or SesamFiniteElementType.CTCC or SesamFiniteElementType.CTAQ or SesamFiniteElementType.CTLQ or SesamFiniteElementType.CTCQ or SesamFiniteElementType.CTMQ => [NAMEGELTH, NAMEGELINT, NAMEMCNT],
                SesamFiniteElementType.HCQS => [NAMEGELINT, NAMEGELTH, NAMEGELSTRP, NAMEMISOSEL, NAMEMISOPL, NAMEMORSSEL, NAMEMTRSEL],
                // TGMT
                SesamFiniteElementType.MATR => [NAMEAMATRIX, NAMEAMDSTIFF, NAMEAMDDAMP, NAMEAMDMASS, NAMEAMDLOAD, NAMEAMDDISP, NAMEAMDFREQ, NAMEAMDVELO, NAMEAMDACCL, NAMEGELMNT2],
                SesamFiniteElementType.GHEX => [NAMEGELSTRP, NAMEMISOSEL, NAMEMISOPL, NAMEMORSSOL, NAMEMTRSOL],
                _ => [],
            };
        }

        /// <summary>
        /// Maps an element type to the load record names that can apply to it. Each call builds a
        /// new list.
        /// </summary>
        public static List<string> GetFiniteElementLoadTypes(SesamFiniteElementType elementType)
        {
            // Types with no arm get an empty list. This includes GMAS, GLMA, GSPR, AXIS, GLSH and
            // MATR, which appear in GetFiniteElementProperties but have no loads here. For
            // example, AXQQ returns the AXCS, AXLQ and AXLS list with NAMEBELLO2 added at the end.
            return elementType switch
            {
                SesamFiniteElementType.BEPS => [NAMEBELOAD1, NAMEBGRAV, NAMEBNACCLO, NAMEBEISTE, NAMEBELFIX],
                SesamFiniteElementType.CSTA or SesamFiniteElementType.ILST or SesamFiniteElementType.IQQE or SesamFiniteElementType.LQUA => [NAMEBELLO2, NAMEBGRAV, NAMEBNACCLO, NAMEBEISTE],
                SesamFiniteElementType.TESS => [NAMEBEISTE],
                SesamFiniteElementType.BEAS => [NAMEBEISTE, NAMEBEDRAG1, NAMEBEMASS1, NAMEBELOAD1, NAMEBGRAV, NAMEBNACCLO, NAMEBELFIX],
                SesamFiniteElementType.IHEX or SesamFiniteElementType.LHEX or SesamFiniteElementType.FQUS or SesamFiniteElementType.FTRS or SesamFiniteElementType.SCTS or SesamFiniteElementType.MCTS
                    or SesamFiniteElementType.SCQS or SesamFiniteElementType.MCQS or SesamFiniteElementType.IPRI or SesamFiniteElementType.TPRI or SesamFiniteElementType.TETR
                    or SesamFiniteElementType.LCTS or SesamFiniteElementType.LCQS or SesamFiniteElementType.TRSI18 or SesamFiniteElementType.TRSI15 or SesamFiniteElementType.TRSI12
                    or SesamFiniteElementType.FTAS or SesamFiniteElementType.FQAS or SesamFiniteElementType.HCQS or SesamFiniteElementType.THTS or SesamFiniteElementType.THQS => [NAMEBEISTE, NAMEBEUSLO, NAMEBELLO2, NAMEBGRAV, NAMEBNACCLO],
                SesamFiniteElementType.SECB => [NAMEBELLO2, NAMEBGRAV, NAMEBNACCLO],
                SesamFiniteElementType.BTSS => [NAMEBEISTE, NAMEBELLO2, NAMEBGRAV, NAMEBNACCLO],
                SesamFiniteElementType.ITET => [NAMEBEISTE, NAMEBEUSLO, NAMEBGRAV, NAMEBNACCLO],
                SesamFiniteElementType.AXCS or SesamFiniteElementType.AXLQ or SesamFiniteElementType.AXLS => [NAMEBEISTE, NAMEBELLAX, NAMEBGRAV, NAMEBNACCLO],
                SesamFiniteElementType.AXQQ => [NAMEBEISTE, NAMEBELLAX, NAMEBGRAV, NAMEBNACCLO, NAMEBELLO2],
                SesamFiniteElementType.GHEX => [NAMEBEISTE, NAMEBEUSLO, NAMEBELLO2, NAMEBGRAV, NAMEBNACCLO],
                _ => []
            };
        }

        /// <summary>
        /// Gives a fixed English description for each named stress component. A value with no arm,
        /// such as an integer cast to the enum that matches no member, throws ApplicationException.
        /// For such a value the message holds the number, since that is what enum ToString returns.
        /// </summary>
        public static string RdstressCompRefDescription(RdstressCompRef component)
        {
            return component switch
            {
                RdstressCompRef.Sigxx => "Normal stress x-direction",
                RdstressCompRef.Sigyy => "Normal stress y-direction",
                RdstressCompRef.Sigzz => "Normal stress z-direction",
                RdstressCompRef.Tauxy => "Shear stress in y-direction, yz-plane",
                RdstressCompRef.Tauxz => "Shear stress in z-direction, yz-plane",
                RdstressCompRef.Tauyz => "Shear stress in z-direction, xz-plane",
                RdstressCompRef.Sigmx => "Membrane stress x-direction",
                RdstressCompRef.Sigmy => "Membrane stress y-direction",
                RdstressCompRef.Sigbyx => "Normal bending stress, yz-plane, around y",
                RdstressCompRef.Sigbzx => "Normal bending stress, yz-plane, around z",
                RdstressCompRef.Sigbxy => "Normal bending stress, xz-plane, around x",
                RdstressCompRef.Sigbzy => "Normal bending stress, xz-plane, around z",
                RdstressCompRef.Sigbxz => "Normal bending stress, xy-plane, around x",
                RdstressCompRef.Sigbyz => "Normal bending stress, xy-plane, around y",
                RdstressCompRef.Taubxy => "Shear bending stress, yz-plane, y-direction",
                RdstressCompRef.Taubxz => "Shear bending stress, yz-plane, z-direction",
                RdstressCompRef.Taubyx => "Shear bending stress, xz-plane, x-direction",
                RdstressCompRef.Taubyz => "Shear bending stress, xz-plane, z-direction",
                RdstressCompRef.Taubzx => "Shear bending stress, xy-plane, x-direction",
                RdstressCompRef.Taubzy => "Shear bending stress, xy-plane, y-direction",
                RdstressCompRef.Tautxy => "Torsional shear, yz-plane, y-direction",
                RdstressCompRef.Tautxz => "Torsional shear, yz-plane, z-direction",
                RdstressCompRef.Tautzy => "Torsional shear, xy-plane, y-direction",
                RdstressCompRef.Sigrr => "Normal stress radial direction",
                RdstressCompRef.Taurz => "Shear stress for axis-symmetry",
                RdstressCompRef.Hoop => "Hoop stress for axis-symmetry",
                RdstressCompRef.PSig1 => "First principal stress component",
                RdstressCompRef.PSig2 => "Second principal stress component",
                RdstressCompRef.PSig3 => "Third principal stress component",
                _ => throw new System.ApplicationException("CoreDefinitions.RdstressCompRefDescription - Unknown element stress component - " + component.ToString()),
            };
        }

        /// <summary>
        /// Converts an integer to a stress component, rejecting anything outside 1 to 29 inclusive.
        /// </summary>
        public static RdstressCompRef RdstressCompRefComponentOnIndex(int component)
        {
            // Both bounds are strict: 0 and 30 fail, while 1 and 29 pass.
            if ( 0 < component && component < 30 )
            {
                // The cast does not check that the value is a declared member of RdstressCompRef.
                // Passing the result to RdstressCompRefDescription throws for any value without a
                // named case.
                return (RdstressCompRef)component;
            }

            // Reached for 0, negative values and anything from 30 up. The message carries the
            // rejected integer.
            throw new System.ApplicationException("CoreDefinitions.RdstressCompRefComponentOnIndex - Unknown element stress component - " + component.ToString());
        }
    }
}
