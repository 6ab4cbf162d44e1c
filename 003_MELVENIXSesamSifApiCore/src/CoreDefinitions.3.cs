/*
 * Tells whether a given name is one of a fixed set of NAME constants of CoreDefinitions. The check
 * has no state: the name is normalised to upper case and padded to at least eight characters, then
 * compared in one switch expression. It can be called from any thread and in any order.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns true only when the normalised name equals one of the listed constants exactly,
        /// and false otherwise. Because the first step calls an instance method on name, a null
        /// argument throws NullReferenceException instead of returning false, so callers must pass
        /// a non-null string.
        /// </summary>
        public static bool IsSifModelDataType(string name)
        {
            // Case is folded with the invariant culture so that the result does not depend on the
            // current culture. PadRight adds trailing spaces until the string is eight characters
            // long, and leaves longer strings unchanged. For example, "gnode" becomes "GNODE"
            // followed by three spaces, and a nine-character name keeps all nine. Leading spaces
            // are not removed, so " GNODE" gives a different key and will not match that padded
            // form.
            var sifModelDataType = name.ToUpperInvariant().PadRight(8);
            // Constant string patterns compare by ordinal, case-sensitive equality. This is why
            // the upper-casing and padding above must happen first: a constant matches only if it
            // holds exactly the padded upper-case text. Several patterns joined with "or" share
            // one true arm, so the order of the list does not affect the result. Any value not in
            // the list reaches the discard arm and gives false.
            return sifModelDataType switch
            {
                NAMEACFD or
                NAMEADDATA or
                NAMEAMATRIX or
                NAMEAMDACCL or
                NAMEAMDDAMP or
                NAMEAMDDISP or
                NAMEAMDFREQ or
                NAMEAMDLOAD or
                NAMEAMDMASS or
                NAMEAMDSTIFF or
                NAMEAMDVELO or
                NAMEAME or
                NAMEASTR or
                NAMEBAHAMAS or
                NAMEBEDRAG1 or
                NAMEBEISTE or
                NAMEBELFIX or
                NAMEBELLAX or
                NAMEBELLO2 or
                NAMEBELOAD1 or
                NAMEBEMASS1 or
                NAMEBEUSLO or
                NAMEBEUVLO or
                NAMEBEWAKIN or
                NAMEBEWALO1 or
                NAMEBGRAV or
                NAMEBLDEP or
                NAMEBNACCLO or
                NAMEBNBCD or
                NAMEBNDISPL or
                NAMEBNDOF or
                NAMEBNIEQ or
                NAMEBNINCO or
                NAMEBNLOAD or
                NAMEBNLOAX or
                NAMEBNMASS or
                NAMEBNTEMP or
                NAMEBNTRCOS or
                NAMEBNWALO or
                NAMEBQDP or
                NAMEBRIGAC or
                NAMEBRIGDI or
                NAMEBRIGVE or
                NAMEBROT or
                NAMEBSELL or
                NAMECADATA or
                NAMECPDATA or
                NAMEDATE or
                NAMEGBARM or
                NAMEGBEAMG or
                NAMEGBOX or
                NAMEGCHAN or
                NAMEGCHANR or
                NAMEGCOORD or
                NAMEGCROINT or
                NAMEGDOBO or
                NAMEGECC or
                NAMEGECCEN or
                NAMEGELINT or
                NAMEGELMNT1 or
                NAMEGELMNT2 or
                NAMEGELREF1 or
                NAMEGELSTRP or
                NAMEGELTH or
                NAMEGGELDES or
                NAMEGIORH or
                NAMEGIORHR or
                NAMEGLMASS or
                NAMEGLSEC or
                NAMEGLSECR or
                NAMEGNODE or
                NAMEGPGBOX or
                NAMEGPGDOW or
                NAMEGPIPE or
                NAMEGSEPSPEC or
                NAMEGSETMEMB or
                NAMEGSLAYER or
                NAMEGSLPLATE or
                NAMEGSLSOLID or
                NAMEGSLSTIFF or
                NAMEGTONP or
                NAMEGUNIVEC or
                NAMEGUSYI or
                NAMEHIERARCH or
                NAMEHSUPSTAT or
                NAMEHSUPTRAN or
                NAMEIDENT or
                NAMEIEND or
                NAMEMAXDMP or
                NAMEMAXSPR or
                NAMEMCNT or
                NAMEMGDAMP or
                NAMEMGLDAMP or
                NAMEMGLMASS or
                NAMEMGMASS or
                NAMEMGSPRNG or
                NAMEMISOAL or
                NAMEMISOEML or
                NAMEMISOHL or
                NAMEMISOHNL or
                NAMEMISOPL or
                NAMEMISOSEL or
                NAMEMISTEL or
                NAMEMORSMEL or
                NAMEMORSSEL or
                NAMEMORSSOL or
                NAMEMSHGLSP or
                NAMEMTEMP or
                NAMEMTENONL or
                NAMEMTRMEL or
                NAMEMTRSEL or
                NAMEMTRSOL or
                NAMESCONCEPT or
                NAMESCONMESH or
                NAMESCONPLIS or
                NAMESPROCODE or
                NAMESPROECCE or
                NAMESPROHYDR or
                NAMESPROMATR or
                NAMESPROORIE or
                NAMESPROPILE or
                NAMESPROSECT or
                NAMESPROSEGM or
                NAMESPROSELE or
                NAMESPROSOIL or
                NAMETDELEM or
                NAMETDLOAD or
                NAMETDMATER or
                NAMETDNODE or
                NAMETDRSPNAM or
                NAMETDSCATTE or
                NAMETDSCONC or
                NAMETDSECT or
                NAMETDSETNAM or
                NAMETDSUPNAM or
                NAMETEXT or
                NAMETSLAYER or
                NAMEUNITS or
                NAMEW2MOTDIF or
                NAMEW2MOTSUM => true,
                _ => false
            };
        }
    }
}
