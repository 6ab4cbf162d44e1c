/*
 * Decides whether a string is one of a fixed list of data type names that can appear in the model
 * data of a .SIF file. The method first normalises the input to upper case and a minimum width of
 * eight characters. It then compares the result against the NAME constants of this partial class
 * in a switch. It keeps no state, so callers need no particular order of calls, and the result
 * depends only on the input text and those constants.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Check if a name is a valid name of a Sesam data type in model data of a .SIF file.
        /// </summary>
        public static bool IsSifModelDataType(string name)
        {
            // Upper-casing with the invariant culture gives the same result under every machine
            // locale, so a lower-case name such as "gnode" still matches. PadRight(8) adds
            // trailing spaces up to eight characters, so "GNODE" becomes "GNODE" followed by three
            // spaces. An eight-character name such as "GSEPSPEC", or anything longer, is left
            // unchanged. Leading spaces are not removed, so " GNODE" does not match. A null name
            // throws at ToUpperInvariant instead of returning false.
            string str = name.ToUpperInvariant().PadRight(8);
            // A switch on a string compares ordinally and case-sensitively, which is why the
            // upper-casing above must come first.
            switch (str)
            {
                // Every case label must be a compile-time constant, and no two labels may hold the
                // same value, or the code will not compile. Recognising one more name takes one
                // more label in this fall-through group.
                case NAMEACFD:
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
                case NAMEGSEPSPEC:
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
                case NAMETDELEM:
                case NAMETDGELTH:
                case NAMETDLOAD:
                case NAMETDMATER:
                case NAMETDNODE:
                case NAMETDRSPNAM:
                case NAMETDSCATTE:
                case NAMETDSCONC:
                case NAMETDSECT:
                case NAMETDSETNAM:
                case NAMETDSUPNAM:
                case NAMETEXT:
                case NAMETSLAYER:
                case NAMEUNITS:
                case NAMEW2MOTDIF:
                case NAMEW2MOTSUM:
                    // All the labels above share this single return, so their order has no effect
                    // on the result.
                    return true;
                default:
                    // Any other text ends here, including a name that would match only after
                    // trimming or after changing its width.
                    return false;
            }
        }
    }
}
