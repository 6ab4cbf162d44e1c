/*
 * Tests whether a record name belongs to a fixed set of SIF data type names, held as constants on
 * the partial CoreDefinitions class. The single static method first normalizes the input to upper
 * case and a minimum width of eight characters. It then compares the result by exact match against
 * every constant in one switch statement. It reads and writes no state beyond its argument, so
 * calls need no particular order. A match returns true, and any other name falls through to false.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns true when the normalized name equals one of the case labels and false otherwise.
        /// A null name is not handled here: calling ToUpperInvariant on it throws
        /// NullReferenceException before any comparison is made. Matching is exact, so the result
        /// depends on the constants being stored in the same upper-case, padded form this method
        /// produces.
        /// </summary>
        public static bool IsSifDataType(string name)
        {
            // Upper-casing uses the invariant culture, so the same input always gives the same key
            // whatever the current thread culture is, with no culture-specific mappings such as
            // the Turkish dotted i. PadRight(8) appends spaces only up to eight characters and
            // never truncates. For example, "gnode" becomes "GNODE" followed by three spaces, the
            // eight-letter "gsetmemb" becomes "GSETMEMB" with no padding, and a ten-character name
            // keeps all ten characters. Surrounding whitespace is not trimmed, so " gnode" becomes
            // " GNODE" followed by two spaces.
            string _name = name.ToUpperInvariant().PadRight(8);

            // A switch on a string requires every case label to be a compile-time constant, so
            // each NAME member referenced below is a const string. The comparison is
            // case-sensitive and ordinal, which is why the normalization above has to happen
            // before this point.
            switch (_name)
            {
                //GENERATED SWITCH BLOCK - DO NOT MODIFY
                // This method recognizes all known SIF data types
                case NAMEACFD:
                // Case labels with no statements between them all share the single return at the
                // end of the stack. Recognizing another type therefore takes one more label here.
                // Two labels whose constants hold the same value would be rejected at compile time
                // as duplicate case labels.
                case NAMEADDATA:
                case NAMEAMATRIX:
                case NAMEAMDACCL:
                case NAMEAMDDAMP:
                case NAMEAMDDISP:
                case NAMEAMDFREQ:
                case NAMEAMDLOAD:
                case NAMEAMDMASS:
                case NAMEAMDSTIFF:
                case NAMEAMDVELO:
                case NAMEAME:
                case NAMEASTR:
                case NAMEBAHAMAS:
                case NAMEBEDRAG1:
                case NAMEBEISTE:
                case NAMEBELFIX:
                case NAMEBELLAX:
                case NAMEBELLO2:
                case NAMEBELOAD1:
                case NAMEBEMASS1:
                case NAMEBEUSLO:
                case NAMEBEUVLO:
                case NAMEBEWAKIN:
                case NAMEBEWALO1:
                case NAMEBGRAV:
                case NAMEBLDEP:
                case NAMEBNACCLO:
                case NAMEBNBCD:
                case NAMEBNDISPL:
                case NAMEBNDOF:
                case NAMEBNIEQ:
                case NAMEBNINCO:
                case NAMEBNLOAD:
                case NAMEBNLOAX:
                case NAMEBNMASS:
                case NAMEBNTEMP:
                case NAMEBNTRCOS:
                case NAMEBNWALO:
                case NAMEBQDP:
                case NAMEBRIGAC:
                case NAMEBRIGDI:
                case NAMEBRIGVE:
                case NAMEBROT:
                case NAMEBSELL:
                case NAMECADATA:
                case NAMECPDATA:
                case NAMEDATE:
                case NAMEGBARM:
                case NAMEGBEAMG:
                case NAMEGBOX:
                case NAMEGCHAN:
                case NAMEGCHANR:
                case NAMEGCOORD:
                case NAMEGCROINT:
                case NAMEGDOBO:
                case NAMEGECC:
                case NAMEGECCEN:
                case NAMEGELINT:
                case NAMEGELMNT1:
                case NAMEGELMNT2:
                case NAMEGELREF1:
                case NAMEGELSTRP:
                case NAMEGELTH:
                case NAMEGGELDES:
                case NAMEGIORH:
                case NAMEGIORHR:
                case NAMEGLMASS:
                case NAMEGLSEC:
                case NAMEGLSECR:
                case NAMEGNODE:
                case NAMEGPGBOX:
                case NAMEGPGDOW:
                case NAMEGPIPE:
                case NAMEGSETMEMB:
                case NAMEGSLAYER:
                case NAMEGSLPLATE:
                case NAMEGSLSOLID:
                case NAMEGSLSTIFF:
                case NAMEGTONP:
                case NAMEGUNIVEC:
                case NAMEGUSYI:
                case NAMEHIERARCH:
                case NAMEHSUPSTAT:
                case NAMEHSUPTRAN:
                case NAMEIDENT:
                case NAMEIEND:
                case NAMEMAXDMP:
                case NAMEMAXSPR:
                case NAMEMCNT:
                case NAMEMGDAMP:
                case NAMEMGLDAMP:
                case NAMEMGLMASS:
                case NAMEMGMASS:
                case NAMEMGSPRNG:
                case NAMEMISOAL:
                case NAMEMISOEML:
                case NAMEMISOHL:
                case NAMEMISOHNL:
                case NAMEMISOPL:
                case NAMEMISOSEL:
                case NAMEMISTEL:
                case NAMEMORSMEL:
                case NAMEMORSSEL:
                case NAMEMORSSOL:
                case NAMEMSHGLSP:
                case NAMEMTEMP:
                case NAMEMTENONL:
                case NAMEMTRMEL:
                case NAMEMTRSEL:
                case NAMEMTRSOL:
                case NAMEPDFATPRP:
                case NAMEPDSTRESS:
                case NAMEPVFATDAM:
                case NAMEPVSTRESS:
                case NAMERBLODCMB:
                case NAMERDELLOAD:
                case NAMERDELNFOR:
                case NAMERDFATDMG:
                case NAMERDFORCES:
                case NAMERDIELCOR:
                case NAMERDMLFACT:
                case NAMERDNODBOC:
                case NAMERDNODREA:
                case NAMERDNODRES:
                case NAMERDNODSUM:
                case NAMERDPOINTS:
                case NAMERDRESCMB:
                case NAMERDRESREF:
                case NAMERDSERIES:
                case NAMERDSOIDSP:
                case NAMERDSOILDI:
                case NAMERDSOIPRF:
                case NAMERDSTRAIN:
                case NAMERDSTRESS:
                case NAMERDTRANS:
                case NAMERSUMLOAD:
                case NAMERSUMMASS:
                case NAMERSUMREAC:
                case NAMERSUPTRAN:
                case NAMERVABSCIS:
                case NAMERVELLOAD:
                case NAMERVELNFOR:
                case NAMERVFATDAM:
                case NAMERVFATDMG:
                case NAMERVFATDMH:
                case NAMERVFATPRP:
                case NAMERVFORCES:
                case NAMERVMCCRUN:
                case NAMERVMPCCR:
                case NAMERVMPFOR:
                case NAMERVMPMAP:
                case NAMERVNODACC:
                case NAMERVNODDIS:
                case NAMERVNODREA:
                case NAMERVNODVEL:
                case NAMERVORDINA:
                case NAMERVSERIES:
                case NAMERVSNCURV:
                case NAMERVSOILAY:
                case NAMERVSOILBM:
                case NAMERVSOILBS:
                case NAMERVSOILDM:
                case NAMERVSOILPY:
                case NAMERVSOILQZ:
                case NAMERVSOILTZ:
                case NAMERVSTRAIN:
                case NAMERVSTRESS:
                case NAMESCONCEPT:
                case NAMESCONMESH:
                case NAMESCONPLIS:
                case NAMESPROCODE:
                case NAMESPROECCE:
                case NAMESPROHYDR:
                case NAMESPROMATR:
                case NAMESPROORIE:
                case NAMESPROPILE:
                case NAMESPROSECT:
                case NAMESPROSEGM:
                case NAMESPROSELE:
                case NAMESPROSOIL:
                case NAMETDBODNAM:
                case NAMETDCCNOM:
                case NAMETDCCRUN:
                case NAMETDELEM:
                case NAMETDFATDAM:
                case NAMETDGELTH:
                case NAMETDLOAD:
                case NAMETDMATER:
                case NAMETDNODE:
                case NAMETDPVFATD:
                case NAMETDRESREF:
                case NAMETDRSNAM:
                case NAMETDRSPNAM:
                case NAMETDSCATTE:
                case NAMETDSCONC:
                case NAMETDSECT:
                case NAMETDSERIES:
                case NAMETDSETNAM:
                case NAMETDSNCURV:
                case NAMETDSUPNAM:
                case NAMETEXT:
                case NAMETSCATTER:
                case NAMETSLAYER:
                case NAMETSOILPRF:
                case NAMEUNITS:
                case NAMEW0SFORCE:
                case NAMEW1ACCELE:
                case NAMEW1EXFORC:
                case NAMEW1MATRIX:
                case NAMEW1MOTION:
                case NAMEW1PANEL:
                case NAMEW1PANPRE:
                case NAMEW1POINT:
                case NAMEW1SEXFRC:
                case NAMEW1SFORCE:
                case NAMEW1SMATRX:
                case NAMEW1VELOCI:
                case NAMEW2EXFDIF:
                case NAMEW2EXFSUM:
                case NAMEW2FLUDIF:
                case NAMEW2FLUSUM:
                case NAMEW2HDRIFT:
                case NAMEW2MDRIFT:
                case NAMEW2MOTDIF:
                case NAMEW2MOTSUM:
                case NAMEW2WDDMAT:
                case NAMEWBODCON:
                case NAMEWBODY:
                case NAMEWCURRPRF:
                case NAMEWDRESREF:
                case NAMEWDWACHAR:
                case NAMEWFKPOINT:
                case NAMEWFLUIDKN:
                case NAMEWGLOBDEF:
                case NAMEWGRESPON:
                case NAMEWHYCOEL:
                case NAMEWHYPREL:
                case NAMEWINPUT:
                case NAMEWMRPOINT:
                case NAMEWSCATTER:
                case NAMEWSECTION:
                case NAMEWSURFACE:
                case NAMEWWASUMLO:
                case NAMEWWAWIKIN:
                case NAMEWWGTBUOY:
                case NAMEWWINDPRF:
                    // Reached for every label above, and the method returns at once without
                    // reaching the false path.
                    return true;
                default:
                    // Names that equal no constant leave the switch here. These include inputs
                    // that kept a stray leading or trailing space, and longer names that match
                    // only after some other trimming.
                    break;
            }
            // Single false exit for every normalized name that did not equal any case label.
            return false;
        }
    }
}
