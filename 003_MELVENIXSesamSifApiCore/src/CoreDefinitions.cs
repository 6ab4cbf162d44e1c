/*
 * Checks whether a given name is one of a fixed set of SIF data type names, which are held as
 * constants on the partial class. The name is upper-cased and padded to eight characters before an
 * exact string comparison, so callers can pass short or lowercase names. No state is kept between
 * calls, and no other call has to come first.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns true when the normalized name equals one of the case labels, and false
        /// otherwise. A null name throws NullReferenceException from ToUpperInvariant before any
        /// comparison is made. An empty string becomes eight spaces and is then compared like any
        /// other value.
        /// </summary>
        public static bool IsSifDataType(string name)
        {
            // ToUpperInvariant gives the same result under any current culture, so "gnode" becomes
            // "GNODE" on every machine. PadRight(8) then adds spaces up to eight characters,
            // giving "GNODE" followed by three spaces. PadRight never shortens a string, so a name
            // of nine or more characters keeps its full length. Such a name can only match a
            // constant of exactly that length. Leading spaces are not removed, so " GNODE" stays
            // different from "GNODE   ".
            string dname = name.ToUpperInvariant().PadRight(8);
            // A switch on a string uses ordinal equality, so the padded value must match a
            // constant character for character, including trailing spaces and case. Case labels
            // must be compile-time constants. Two labels with the same value would not compile, so
            // each constant listed here has a distinct value.
            switch (dname)
            {
                // Every label falls through to the single return true at the end of the list. A
                // new data type only counts once its constant is added as another label here. That
                // constant must equal the uppercase, space-padded form the normalization above
                // produces, or the lookup will return false for that name without any error.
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
                case NAMEW1ACCELE:
                case NAMEW1EXFORC:
                case NAMEW1MATRIX:
                case NAMEW1MOTION:
                case NAMEW1PANEL:
                case NAMEW1PANPRE:
                case NAMEW1POINT:
                case NAMEW1SEXFRC:
                case NAMEW1SFORCE:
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
                    // Reached for any label above. The order of the labels does not affect the
                    // result, because the values are distinct and at most one of them can equal
                    // the normalized name.
                    return true;
            }
            // Reached when no label matches. This includes names with a leading space and names
            // with more trailing spaces than a constant holds. For example, "GNODE" followed by
            // five spaces is ten characters long, PadRight leaves it unchanged, and it does not
            // equal an eight-character constant.
            return false;
        }
    }
}
