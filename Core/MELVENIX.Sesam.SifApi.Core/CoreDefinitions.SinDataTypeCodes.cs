/*
 * Classifies SIF data type names by index type and tests whether a name is blank.
 * GetSinDataTypeDefinitionCode upper-cases the name and pads it to eight characters. It then
 * matches the result against the CoreDefinitions name constants and returns the SinDataIndexType
 * of the group that holds it. IsBlank applies the same normalization before it compares with
 * NAMEBLANK. IsSifDataTypeOrBlank accepts a name if IsBlank accepts it and otherwise asks
 * IsSifDataType. The constants and the enum live in other parts of the partial class.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core
{
    /// <summary>
    /// Definitions of the SIF data type names and their index types
    /// </summary>
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns the index type of a SIF data type name, with one switch that gives a single
        /// answer per name. C# requires each case label to be a compile-time constant and rejects
        /// two labels with the same value. So each normalized name can sit in only one group, and
        /// moving a constant between groups is the only way to change its result. A null name
        /// throws when ToUpperInvariant is called on it, before the switch is reached.
        /// </summary>
        public static SinDataIndexType GetSinDataTypeDefinitionCode(string name)
        {
            // Callers may pass lower- or mixed-case names, or names without trailing spaces. For
            // example, "gnode" becomes "GNODE" followed by three spaces, eight characters in all,
            // and it matches only a constant with exactly that text. PadRight leaves strings of
            // eight or more characters unchanged, so a longer name is compared as given and is
            // never truncated.
            switch (name.ToUpperInvariant().PadRight(8))
            {
                // CoreDefinitions.SinDataIndexType.NoIndexTypeDefined
                case CoreDefinitions.NAMETDRSPNAM:
                // Case labels that share one return fall through together, so the order of labels
                // inside a group, and of the groups themselves, does not affect the result.
                case CoreDefinitions.NAMETDSCATTE:
                case CoreDefinitions.NAMEW2MOTSUM:
                case CoreDefinitions.NAMEW2MOTDIF:
                    // A name added to the SIF definitions must also get a case label in one of
                    // these groups, or the lookup reaches the default branch and throws.
                    return CoreDefinitions.SinDataIndexType.NoIndexTypeDefined;

                // CoreDefinitions.SinDataIndexType.NoReference
                case CoreDefinitions.NAMEASTR:
                case CoreDefinitions.NAMECADATA:
                case CoreDefinitions.NAMECPDATA:
                case CoreDefinitions.NAMEGGELDES:
                case CoreDefinitions.NAMEIEND:
                case CoreDefinitions.NAMERSUMMASS:
                case CoreDefinitions.NAMEUNITS:
                    // Each group ends in its own return statement, so no group falls through into
                    // the next one.
                    return CoreDefinitions.SinDataIndexType.NoReference;

                // CoreDefinitions.SinDataIndexType.OneDimensional
                case CoreDefinitions.NAMEAMATRIX:
                case CoreDefinitions.NAMEAMDFREQ:
                case CoreDefinitions.NAMEGPGBOX:
                case CoreDefinitions.NAMEGPGDOW:
                case CoreDefinitions.NAMEHIERARCH:
                case CoreDefinitions.NAMEHSUPSTAT:
                case CoreDefinitions.NAMEHSUPTRAN:
                case CoreDefinitions.NAMEPDFATPRP:
                case CoreDefinitions.NAMEPDSTRESS:
                case CoreDefinitions.NAMERBLODCMB:
                case CoreDefinitions.NAMERDELLOAD:
                case CoreDefinitions.NAMERDELNFOR:
                case CoreDefinitions.NAMERDFORCES:
                case CoreDefinitions.NAMERDIELCOR:
                case CoreDefinitions.NAMERDMLFACT:
                case CoreDefinitions.NAMERDNODBOC:
                case CoreDefinitions.NAMERDNODREA:
                case CoreDefinitions.NAMERDNODRES:
                case CoreDefinitions.NAMERDNODSUM:
                case CoreDefinitions.NAMERDRESCMB:
                case CoreDefinitions.NAMERDRESREF:
                case CoreDefinitions.NAMERDSERIES:
                case CoreDefinitions.NAMERDSOIDSP:
                case CoreDefinitions.NAMERDSOIPRF:
                case CoreDefinitions.NAMERDSTRAIN:
                case CoreDefinitions.NAMERDSTRESS:
                case CoreDefinitions.NAMERDTRANS:
                case CoreDefinitions.NAMERSUMLOAD:
                case CoreDefinitions.NAMERSUMREAC:
                case CoreDefinitions.NAMERSUPTRAN:
                case CoreDefinitions.NAMERVFATDMH:
                case CoreDefinitions.NAMERVFATPRP:
                case CoreDefinitions.NAMERVMCCRUN:
                case CoreDefinitions.NAMERVMPMAP:
                case CoreDefinitions.NAMERVSERIES:
                case CoreDefinitions.NAMERVSNCURV:
                case CoreDefinitions.NAMESCONCEPT:
                case CoreDefinitions.NAMESCONMESH:
                case CoreDefinitions.NAMESCONPLIS:
                case CoreDefinitions.NAMESPROCODE:
                case CoreDefinitions.NAMESPROECCE:
                case CoreDefinitions.NAMESPROHYDR:
                case CoreDefinitions.NAMESPROMATR:
                case CoreDefinitions.NAMESPROORIE:
                case CoreDefinitions.NAMESPROPILE:
                case CoreDefinitions.NAMESPROSECT:
                case CoreDefinitions.NAMESPROSEGM:
                case CoreDefinitions.NAMESPROSELE:
                case CoreDefinitions.NAMESPROSOIL:
                case CoreDefinitions.NAMEW1MATRIX:
                case CoreDefinitions.NAMEW1SMATRX:
                case CoreDefinitions.NAMEWBODCON:
                case CoreDefinitions.NAMEWBODY:
                case CoreDefinitions.NAMEWDRESREF:
                case CoreDefinitions.NAMEWFKPOINT:
                case CoreDefinitions.NAMEWMRPOINT:
                    // This group has the most members of any group in the switch. Keeping the
                    // labels sorted makes a duplicate or a missing name easier to spot by eye, but
                    // the compiler does not require that order.
                    return CoreDefinitions.SinDataIndexType.OneDimensional;

                // CoreDefinitions.SinDataIndexType.TwoDimensional
                case CoreDefinitions.NAMEPVFATDAM:
                case CoreDefinitions.NAMEPVSTRESS:
                case CoreDefinitions.NAMERDFATDMG:
                case CoreDefinitions.NAMERDPOINTS:
                case CoreDefinitions.NAMERDSOILDI:
                case CoreDefinitions.NAMERVABSCIS:
                case CoreDefinitions.NAMERVELLOAD:
                case CoreDefinitions.NAMERVELNFOR:
                case CoreDefinitions.NAMERVFATDAM:
                case CoreDefinitions.NAMERVFATDMG:
                case CoreDefinitions.NAMERVFORCES:
                case CoreDefinitions.NAMERVMPCCR:
                case CoreDefinitions.NAMERVMPFOR:
                case CoreDefinitions.NAMERVNODACC:
                case CoreDefinitions.NAMERVNODDIS:
                case CoreDefinitions.NAMERVNODREA:
                case CoreDefinitions.NAMERVNODVEL:
                case CoreDefinitions.NAMERVORDINA:
                case CoreDefinitions.NAMERVSOILAY:
                case CoreDefinitions.NAMERVSTRAIN:
                case CoreDefinitions.NAMERVSTRESS:
                case CoreDefinitions.NAMEW1ACCELE:
                case CoreDefinitions.NAMEW1EXFORC:
                case CoreDefinitions.NAMEW1MOTION:
                case CoreDefinitions.NAMEW1PANEL:
                case CoreDefinitions.NAMEW1POINT:
                case CoreDefinitions.NAMEW1SEXFRC:
                case CoreDefinitions.NAMEW1VELOCI:
                case CoreDefinitions.NAMEW2EXFDIF:
                case CoreDefinitions.NAMEW2EXFSUM:
                case CoreDefinitions.NAMEW2FLUDIF:
                case CoreDefinitions.NAMEW2FLUSUM:
                case CoreDefinitions.NAMEW2HDRIFT:
                case CoreDefinitions.NAMEW2MDRIFT:
                case CoreDefinitions.NAMEW2WDDMAT:
                case CoreDefinitions.NAMEWFLUIDKN:
                case CoreDefinitions.NAMEWSCATTER:
                case CoreDefinitions.NAMEWSECTION:
                case CoreDefinitions.NAMEWSURFACE:
                    // The groups with one, two and three dimensions are kept apart only by which
                    // constants they list. A name's dimensionality here is decided wholly by its
                    // placement, not computed from the name.
                    return CoreDefinitions.SinDataIndexType.TwoDimensional;

                // CoreDefinitions.SinDataIndexType.ThreeDimensional
                case CoreDefinitions.NAMEAMDACCL:
                case CoreDefinitions.NAMEAMDDAMP:
                case CoreDefinitions.NAMEAMDDISP:
                case CoreDefinitions.NAMEAMDLOAD:
                case CoreDefinitions.NAMEAMDMASS:
                case CoreDefinitions.NAMEAMDSTIFF:
                case CoreDefinitions.NAMEAMDVELO:
                case CoreDefinitions.NAMEGSETMEMB:
                case CoreDefinitions.NAMERVSOILBM:
                case CoreDefinitions.NAMERVSOILBS:
                case CoreDefinitions.NAMERVSOILDM:
                case CoreDefinitions.NAMERVSOILPY:
                case CoreDefinitions.NAMERVSOILQZ:
                case CoreDefinitions.NAMERVSOILTZ:
                case CoreDefinitions.NAMEW0SFORCE:
                case CoreDefinitions.NAMEW1PANPRE:
                case CoreDefinitions.NAMEW1SFORCE:
                case CoreDefinitions.NAMEWGRESPON:
                    return CoreDefinitions.SinDataIndexType.ThreeDimensional;

                // CoreDefinitions.SinDataIndexType.IIFNoReference
                case CoreDefinitions.NAMEACFD:
                case CoreDefinitions.NAMEBROT:
                case CoreDefinitions.NAMEGBARM:
                case CoreDefinitions.NAMEGBEAMG:
                case CoreDefinitions.NAMEGBOX:
                case CoreDefinitions.NAMEGCHAN:
                case CoreDefinitions.NAMEGCHANR:
                case CoreDefinitions.NAMEGDOBO:
                case CoreDefinitions.NAMEGIORH:
                case CoreDefinitions.NAMEGIORHR:
                case CoreDefinitions.NAMEGLMASS:
                case CoreDefinitions.NAMEGLSEC:
                case CoreDefinitions.NAMEGLSECR:
                case CoreDefinitions.NAMEGPIPE:
                case CoreDefinitions.NAMEGTONP:
                case CoreDefinitions.NAMEGUSYI:
                case CoreDefinitions.NAMEIDENT:
                case CoreDefinitions.NAMEMAXDMP:
                case CoreDefinitions.NAMEMAXSPR:
                case CoreDefinitions.NAMEMCNT:
                case CoreDefinitions.NAMEMGDAMP:
                case CoreDefinitions.NAMEMGLDAMP:
                case CoreDefinitions.NAMEMGLMASS:
                case CoreDefinitions.NAMEMGMASS:
                case CoreDefinitions.NAMEMGSPRNG:
                case CoreDefinitions.NAMEMISOAL:
                case CoreDefinitions.NAMEMISOEML:
                case CoreDefinitions.NAMEMISOHL:
                case CoreDefinitions.NAMEMISOHNL:
                case CoreDefinitions.NAMEMISOPL:
                case CoreDefinitions.NAMEMISOSEL:
                case CoreDefinitions.NAMEMISTEL:
                case CoreDefinitions.NAMEMORSMEL:
                case CoreDefinitions.NAMEMORSSEL:
                case CoreDefinitions.NAMEMORSSOL:
                case CoreDefinitions.NAMEMSHGLSP:
                case CoreDefinitions.NAMEMTENONL:
                case CoreDefinitions.NAMEWCURRPRF:
                case CoreDefinitions.NAMEWDWACHAR:
                case CoreDefinitions.NAMEWGLOBDEF:
                case CoreDefinitions.NAMEWHYCOEL:
                case CoreDefinitions.NAMEWHYPREL:
                case CoreDefinitions.NAMEWINPUT:
                case CoreDefinitions.NAMEWWASUMLO:
                case CoreDefinitions.NAMEWWAWIKIN:
                case CoreDefinitions.NAMEWWGTBUOY:
                case CoreDefinitions.NAMEWWINDPRF:
                    // The groups whose index types begin with IIF follow those whose index types
                    // carry no such prefix. Each group still maps straight to its enum value, with
                    // no further checks on the name.
                    return CoreDefinitions.SinDataIndexType.IIFNoReference;

                // CoreDefinitions.SinDataIndexType.IIFOneReference1DataField
                case CoreDefinitions.NAMEADDATA:
                case CoreDefinitions.NAMEBAHAMAS:
                case CoreDefinitions.NAMEBELFIX:
                case CoreDefinitions.NAMEBNBCD:
                case CoreDefinitions.NAMEBNDOF:
                case CoreDefinitions.NAMEBNTRCOS:
                case CoreDefinitions.NAMEBQDP:
                case CoreDefinitions.NAMEBRIGDI:
                case CoreDefinitions.NAMEBRIGVE:
                case CoreDefinitions.NAMEGCOORD:
                case CoreDefinitions.NAMEGCROINT:
                case CoreDefinitions.NAMEGECC:
                case CoreDefinitions.NAMEGECCEN:
                case CoreDefinitions.NAMEGELINT:
                case CoreDefinitions.NAMEGELMNT2:
                case CoreDefinitions.NAMEGELREF1:
                case CoreDefinitions.NAMEGELSTRP:
                case CoreDefinitions.NAMEGELTH:
                case CoreDefinitions.NAMEGSEPSPEC:
                case CoreDefinitions.NAMEGSLAYER:
                case CoreDefinitions.NAMEGSLPLATE:
                case CoreDefinitions.NAMEGSLSOLID:
                case CoreDefinitions.NAMEGSLSTIFF:
                case CoreDefinitions.NAMEGUNIVEC:
                case CoreDefinitions.NAMEMTEMP:
                case CoreDefinitions.NAMEMTRMEL:
                case CoreDefinitions.NAMEMTRSEL:
                case CoreDefinitions.NAMEMTRSOL:
                    // The enum member names separate the one-reference groups from each other and
                    // from the two-reference groups. To change the result for a name, move its
                    // case label to the group with the wanted enum value.
                    return CoreDefinitions.SinDataIndexType.IIFOneReference1DataField;

                // CoreDefinitions.SinDataIndexType.IIFTwoReference12DataField
                case CoreDefinitions.NAMEAME:
                case CoreDefinitions.NAMEBEWAKIN:
                case CoreDefinitions.NAMEBEWALO1:
                case CoreDefinitions.NAMEBNWALO:
                case CoreDefinitions.NAMEBSELL:
                    return CoreDefinitions.SinDataIndexType.IIFTwoReference12DataField;

                // CoreDefinitions.SinDataIndexType.IIFOneReference2DataField
                case CoreDefinitions.NAMEBEDRAG1:
                case CoreDefinitions.NAMEBEMASS1:
                case CoreDefinitions.NAMEGELMNT1:
                case CoreDefinitions.NAMEGNODE:
                    return CoreDefinitions.SinDataIndexType.IIFOneReference2DataField;

                // CoreDefinitions.SinDataIndexType.IIFNoReferenceDateText
                case CoreDefinitions.NAMEDATE:
                case CoreDefinitions.NAMETEXT:
                    // Only two constants map to IIFNoReferenceDateText, which makes it the
                    // smallest group in the switch.
                    return CoreDefinitions.SinDataIndexType.IIFNoReferenceDateText;

                // CoreDefinitions.SinDataIndexType.RIFOneReference
                case CoreDefinitions.NAMETDBODNAM:
                case CoreDefinitions.NAMETDCCNOM:
                case CoreDefinitions.NAMETDCCRUN:
                case CoreDefinitions.NAMETDELEM:
                case CoreDefinitions.NAMETDFATDAM:
                case CoreDefinitions.NAMETDGELTH:
                case CoreDefinitions.NAMETDLOAD:
                case CoreDefinitions.NAMETDMATER:
                case CoreDefinitions.NAMETDNODE:
                case CoreDefinitions.NAMETDPVFATD:
                case CoreDefinitions.NAMETDRESREF:
                case CoreDefinitions.NAMETDRSNAM:
                case CoreDefinitions.NAMETDSCONC:
                case CoreDefinitions.NAMETDSECT:
                case CoreDefinitions.NAMETDSERIES:
                case CoreDefinitions.NAMETDSETNAM:
                case CoreDefinitions.NAMETDSNCURV:
                case CoreDefinitions.NAMETDSUPNAM:
                case CoreDefinitions.NAMETSCATTER:
                case CoreDefinitions.NAMETSLAYER:
                case CoreDefinitions.NAMETSOILPRF:
                    // The constants in this group map to RIFOneReference, the only index type here
                    // whose name begins with RIF.
                    return CoreDefinitions.SinDataIndexType.RIFOneReference;

                // CoreDefinitions.SinDataIndexType.IIFOneReference1ManyWithTheSameReference
                case CoreDefinitions.NAMEBGRAV:
                case CoreDefinitions.NAMEBLDEP:
                case CoreDefinitions.NAMEBNIEQ:
                case CoreDefinitions.NAMEBNMASS:
                case CoreDefinitions.NAMEBRIGAC:
                    return CoreDefinitions.SinDataIndexType.IIFOneReference1ManyWithTheSameReference;

                // CoreDefinitions.SinDataIndexType.IIFTwoReference15ManyWithTheSameReference
                case CoreDefinitions.NAMEBEISTE:
                case CoreDefinitions.NAMEBELLAX:
                case CoreDefinitions.NAMEBELLO2:
                case CoreDefinitions.NAMEBELOAD1:
                case CoreDefinitions.NAMEBEUSLO:
                case CoreDefinitions.NAMEBEUVLO:
                case CoreDefinitions.NAMEBNACCLO:
                case CoreDefinitions.NAMEBNDISPL:
                case CoreDefinitions.NAMEBNINCO:
                case CoreDefinitions.NAMEBNLOAD:
                case CoreDefinitions.NAMEBNLOAX:
                case CoreDefinitions.NAMEBNTEMP:
                    // This is the last group before the default branch.
                    return CoreDefinitions.SinDataIndexType.IIFTwoReference15ManyWithTheSameReference;

                // Any name that matches no case label ends here. Callers that need a non-throwing
                // test should check the name first, for example with IsSifDataTypeOrBlank.
                default:
                    // The message includes the caller's original text, not the upper-cased, padded
                    // form that was compared, so the reported value may differ in case and
                    // trailing spaces from the switch key.
                    throw new System.NotImplementedException("NotImplementedException -- CoreDefinitions.GetSinDataTypeDefinitionCode -- Not implemented data type = " + name);
            }
        }
        /// <summary>
        /// IsSifDataTypeOrBlank checks if the name contains 8 blank characters or is a SIF data type name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsSifDataTypeOrBlank(string name)
        {
            // The blank test runs first and returns early. IsSifDataType is therefore never called
            // for a name that normalizes to NAMEBLANK.
            if (IsBlank(name))
            {
                return true;
            }
            // A non-blank name is accepted only if IsSifDataType accepts it, and that method's own
            // rules decide the outcome.
            if (IsSifDataType(name))
            {
                return true;
            }
            // A name that fails both tests, such as an unknown type name, gives false here and is
            // not an exception.
            return false;
        }
        /// <summary>
        /// IsBlank checks is the name contains 8 blank characters
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsBlank(string name)
        {
            // The normalization is the same as in GetSinDataTypeDefinitionCode, so case does not
            // matter. Padding fills with spaces, so an empty input and any all-space input shorter
            // than eight characters become one and the same eight-space string before the
            // comparison. An input of more than eight characters is not shortened, so it stays
            // longer than eight. A null name throws rather than returning false.
            if (name.ToUpperInvariant().PadRight(8) == CoreDefinitions.NAMEBLANK)
            {
                return true;
            }
            return false;
        }
    }
}
