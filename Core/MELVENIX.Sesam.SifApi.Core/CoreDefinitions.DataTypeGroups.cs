/*
 * Sorts SESAM interface file data type names into groups (result, result definition, hydro, load,
 * material, section, and load types to convert) through static predicates on the partial
 * CoreDefinitions class. Each predicate normalises its input the same way, uppercasing with
 * invariant culture and right-padding to eight characters, then matches it in a switch against
 * name constants declared elsewhere in the class. The predicates share no state and need no call
 * order; each is a standalone lookup that returns false for any name outside its own list. Several
 * lists overlap, so one name can belong to more than one group.
 */
using System;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {

#pragma warning disable SA1310 // Field names must not contain underscore - disable this warning for the constants in this class, as they follow SESAM datatype names which may contain underscores

        #region SIF result datatypes

        /// <summary>
        /// Checks if the input name is a result data type name defined in 'SESAM interface file specification' manual. 
        /// Comparison is case insensitive and ignores any trailing spaces in the data type name, 
        /// so e.g. 'rvmpfor', 'TDBODNAM', 'rsuptran' are all considered valid result data type names.
        /// </summary>
        public static bool IsSifResultDataType(string name)
        {
            // Every predicate here normalises the same way: 'rvmpfor' becomes 'RVMPFOR' and then
            // 'RVMPFOR ' with one trailing space, so a match needs the constant to equal that
            // padded eight-character form. PadRight only adds spaces and never trims or truncates,
            // so an input that is already eight characters or longer is compared unchanged. A null
            // name throws NullReferenceException from ToUpperInvariant instead of returning false.
            // Invariant uppercasing keeps the result the same whatever the current culture is.
            var name8char = name.ToUpperInvariant().PadRight(8);
            // A string switch compares ordinally against compile-time constants, so every case
            // label must be a const field, and two labels with the same value in one switch fail
            // to compile; a new name that duplicates an existing label value is therefore caught
            // at build time.
            switch (name8char)
            {
                // The constants are grouped by prefix, with R first and then TD, PV and W blocks
                // separated by blank lines; the order of labels inside the switch has no effect on
                // the result.
                case NAMERDRESCMB: return true;
                case NAMERDSERIES: return true;
                case NAMERDMLFACT: return true;
                case NAMERSUPTRAN: return true;
                case NAMERSUMLOAD: return true;
                case NAMERSUMREAC: return true;
                case NAMERVFORCES: return true;
                case NAMERVMPFOR: return true;
                case NAMERVSTRESS: return true;
                case NAMERVSTRAIN: return true;
                case NAMERVFATDMG: return true;
                case NAMERVFATDMH: return true;
                case NAMERVFATDAM: return true;
                case NAMERVSOILAY: return true;
                case NAMERVNODDIS: return true;
                case NAMERVNODVEL: return true;
                case NAMERVNODACC: return true;
                case NAMERVNODREA: return true;
                case NAMERVELLOAD: return true;
                case NAMERVELNFOR: return true;
                case NAMERVMPCCR: return true;
                case NAMERBLODCMB: return true;
                case NAMERDRESREF: return true;
                case NAMERVSERIES: return true;
                case NAMERVABSCIS: return true;

                // These TD constants are classed as result data; TDCCNOM is in
                // IsSifResultDefinitionDataType and TDLOAD is in IsSifLoadDataType instead.
                case NAMETDRSNAM: return true;
                case NAMETDCCRUN: return true;
                case NAMETDFATDAM: return true;
                case NAMETDPVFATD: return true;
                case NAMETDSNCURV: return true;
                case NAMETDBODNAM: return true;
                case NAMETDRESREF: return true;
                case NAMETDSERIES: return true;
                case NAMETSOILPRF: return true;
                case NAMETSCATTER: return true;

                // The PV constants are the only P-prefixed entries in this switch; the PD-prefixed
                // ones appear only in IsSifResultDefinitionDataType.
                case NAMEPVFATDAM: return true;
                case NAMEPVSTRESS: return true;

                // Each of these 25 W constants is also a case in IsSifHydroDataType, so a name
                // accepted here is accepted by that predicate as well.
                case NAMEW0SFORCE: return true;
                case NAMEW1SEXFRC: return true;
                case NAMEW1SFORCE: return true;
                case NAMEW1SMATRX: return true;
                case NAMEW1ACCELE: return true;
                case NAMEWWASUMLO: return true;
                case NAMEWWAWIKIN: return true;
                case NAMEWWGTBUOY: return true;
                case NAMEW1EXFORC: return true;
                case NAMEW2EXFDIF: return true;
                case NAMEW2EXFSUM: return true;
                case NAMEW1MATRIX: return true;
                case NAMEW1MOTION: return true;
                case NAMEW2MDRIFT: return true;
                case NAMEW1PANPRE: return true;
                case NAMEW1VELOCI: return true;
                case NAMEW2FLUDIF: return true;
                case NAMEW2FLUSUM: return true;
                case NAMEW2HDRIFT: return true;
                case NAMEW2WDDMAT: return true;
                case NAMEWSURFACE: return true;
                case NAMEWDRESREF: return true;
                case NAMEWFLUIDKN: return true;
                case NAMEWGRESPON: return true;
                case NAMEWSCATTER: return true;
            }

            // Reached for any name that matched no label, for example a load, material or section
            // name.
            return false;
        }

        /// <summary>
        /// Checks if the input name is a result definition data type name defined in 'SESAM interface file specification' manual. 
        /// Comparison is case insensitive and ignores any trailing spaces in the data type name, 
        /// so e.g. 'rvmpmap', 'RDSTRESS', 'rvorDINA' are all considered valid result definition data type names.
        /// </summary>
        public static bool IsSifResultDefinitionDataType(string name)
        {
            // Uses the same normalisation as IsSifResultDataType, so the same padding,
            // no-truncation and null behaviour apply.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                case NAMERDELLOAD: return true;
                case NAMERDELNFOR: return true;
                case NAMERDFATDMG: return true;
                case NAMERDFORCES: return true;
                case NAMERDIELCOR: return true;
                case NAMERDNODBOC: return true;
                case NAMERDNODREA: return true;
                case NAMERDNODRES: return true;
                case NAMERDNODSUM: return true;
                case NAMERDPOINTS: return true;
                case NAMERDSOIDSP: return true;
                case NAMERDSOILDI: return true;
                case NAMERDSOIPRF: return true;
                case NAMERDSTRAIN: return true;
                case NAMERDSTRESS: return true;
                case NAMERDTRANS: return true;
                case NAMERSUMMASS: return true;
                case NAMERVFATPRP: return true;
                case NAMERVMCCRUN: return true;
                case NAMERVMPMAP: return true;
                case NAMERVORDINA: return true;
                case NAMERVSNCURV: return true;
                case NAMERVSOILBM: return true;
                case NAMERVSOILBS: return true;
                case NAMERVSOILDM: return true;
                case NAMERVSOILQZ: return true;
                case NAMERVSOILTZ: return true;
                case NAMERVSOILPY: return true;

                // TDCCNOM is the only TD constant in this switch, so the TD names are split
                // between the two result predicates and the load predicate.
                case NAMETDCCNOM: return true;

                case NAMEPDFATPRP: return true;
                case NAMEPDSTRESS: return true;

                // These 14 W constants together with the 25 W constants in IsSifResultDataType
                // make up exactly the 39 cases of IsSifHydroDataType.
                case NAMEWBODCON: return true;
                case NAMEWBODY: return true;
                case NAMEW1PANEL: return true;
                case NAMEW1POINT: return true;
                case NAMEWINPUT: return true;
                case NAMEWGLOBDEF: return true;
                case NAMEWSECTION: return true;
                case NAMEWMRPOINT: return true;
                case NAMEWFKPOINT: return true;
                case NAMEWCURRPRF: return true;
                case NAMEWHYCOEL: return true;
                case NAMEWHYPREL: return true;
                case NAMEWDWACHAR: return true;
                case NAMEWWINDPRF: return true;
            }

            // Reached for any name outside the result definition list, including names that
            // IsSifResultDataType accepts.
            return false;
        }
        #endregion SIF result datatypes

        #region SIF Hydro datatypes

        /// <summary>
        /// HYDRO DATA GROUP [HYDROGROUPS-W0SFORCE: HYDROGROUPS-W1SEXFRC: HYDROGROUPS-W1SFORCE: HYDROGROUPS-W1SMATRX: 
        /// HYDROGROUPS-W1ACCELE: HYDROGROUPS-WWWASUMLO: HYDROGROUPS-WWWAWIKIN: HYDROGROUPS-W1EXFORC: 
        /// HYDROGROUPS-W2EXFDIF: HYDROGROUPS-W2EXFSUM: HYDROGROUPS-WSECTION: HYDROGROUPS-W1MATRIX: HYDROGROUPS-W1MOTION: 
        /// HYDROGROUPS-W2MDRIFT: HYDROGROUPS-W1PANEL: HYDROGROUPS-W1PANPRE: HYDROGROUPS-W1POINT: HYDROGROUPS-W1VELOCI: 
        /// HYDROGROUPS-W2FLUDIF: HYDROGROUPS-W2FLUSUM: HYDROGROUPS-W2HDRIFT: HYDROGROUPS-W2WDDMAT: HYDROGROUPS-WDWACHAR: 
        /// HYDROGROUPS-WBODCON: HYDROGROUPS-WBODY: HYDROGROUPS-WCURRPRF: HYDROGROUPS-WSURFACE: HYDROGROUPS-WDRESREF: 
        /// HYDROGROUPS-WGRESPON: HYDROGROUPS-WMRPOINT: HYDROGROUPS-WFKPOINT: HYDROGROUPS-WFLUIDKN: HYDROGROUPS-WGLOBDEF: 
        /// HYDROGROUPS-WHYCOEL: HYDROGROUPS-WHYPREL: HYDROGROUPS-WINPUT: HYDROGROUPS-WSCATTER: HYDROGROUPS-WWGTBUOY: 
        /// HYDROGROUPS-WWINDPRF]
        /// </summary>
        public static bool IsSifHydroDataType(string name)
        {
            // Same normalisation step as the result predicates, so for example 'wbody' becomes
            // 'WBODY' followed by three spaces.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                // Stacked case labels fall through to one shared return true, which behaves the
                // same as the one-return-per-case style of the other switches. Every label here
                // also appears in IsSifResultDataType or IsSifResultDefinitionDataType, so a true
                // here always comes with a true from one of those two; adding a hydro name here
                // without adding it to one of them would end that overlap.
                case NAMEW0SFORCE:
                case NAMEW1SEXFRC:
                case NAMEW1SFORCE:
                case NAMEW1SMATRX:
                case NAMEW1ACCELE:
                case NAMEWWASUMLO:
                case NAMEWWAWIKIN:
                case NAMEWWGTBUOY:
                case NAMEW1EXFORC:
                case NAMEW2EXFDIF:
                case NAMEW2EXFSUM:
                case NAMEWSECTION:
                case NAMEW1MATRIX:
                case NAMEW1MOTION:
                case NAMEW2MDRIFT:
                case NAMEW1PANEL:
                case NAMEW1PANPRE:
                case NAMEW1POINT:
                case NAMEW1VELOCI:
                case NAMEW2FLUDIF:
                case NAMEW2FLUSUM:
                case NAMEW2HDRIFT:
                case NAMEW2WDDMAT:
                case NAMEWDWACHAR:
                case NAMEWBODCON:
                case NAMEWBODY:
                case NAMEWCURRPRF:
                case NAMEWSURFACE:
                case NAMEWDRESREF:
                case NAMEWGRESPON:
                case NAMEWMRPOINT:
                case NAMEWFKPOINT:
                case NAMEWFLUIDKN:
                case NAMEWGLOBDEF:
                case NAMEWHYCOEL:
                case NAMEWHYPREL:
                case NAMEWINPUT:
                case NAMEWSCATTER:
                case NAMEWWINDPRF: return true;
            }
            // Returned for any name outside the 39 hydro constants.
            return false;
        }

        #endregion SIF Hydro datatypes

        #region SIF Load data types

        /// <summary>
        /// LOAD DATA GROUP [LOADGROUPS-BEISTE: LOADGROUPS-BELLAX: LOADGROUPS-BELLO2: LOADGROUPS-BELOAD1: 
        /// LOADGROUPS-BEUSLO: LOADGROUPS-BEUVLO: LOADGROUPS-BEWAKIN: LOADGROUPS-BEWALO1: LOADGROUPS-BGRAV: 
        /// LOADGROUPS-BNACCLO: LOADGROUPS-BNDISPL: LOADGROUPS-BNLOAD: LOADGROUPS-BNLOAX: LOADGROUPS-BNTEMP: 
        /// LOADGROUPS-BNWALO: LOADGROUPS-BRIGAC: LOADGROUPS-BRIGDI: LOADGROUPS-BRIGVE: LOADGROUPS-TDLOAD]
        /// </summary>
        public static bool IsSifLoadDataType(string name)
        {
            // Same normalisation; 'bgrav' becomes 'BGRAV' followed by three spaces before it is
            // matched.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                case NAMEBEISTE: return true;
                case NAMEBELLAX: return true;
                case NAMEBELLO2: return true;
                case NAMEBELOAD1: return true;
                case NAMEBEUSLO: return true;
                case NAMEBEUVLO: return true;
                case NAMEBEWAKIN: return true;
                case NAMEBEWALO1: return true;
                case NAMEBGRAV: return true;
                case NAMEBNACCLO: return true;
                case NAMEBNDISPL: return true;
                case NAMEBNLOAD: return true;
                case NAMEBNLOAX: return true;
                case NAMEBNTEMP: return true;
                case NAMEBNWALO: return true;
                case NAMEBRIGAC: return true;
                case NAMEBRIGDI: return true;
                case NAMEBRIGVE: return true;
                // TDLOAD is the one constant in this group that does not start with B, and it is
                // absent from both result predicates, unlike the other TD constants.
                case NAMETDLOAD: return true;
            }
            return false;
        }

        #endregion SIF Load data types

        #region SIF Material data types

        /// <summary>
        /// MATERIAL DATA GROUP [MATERIALS-MAXDMP: MATERIALS-MAXSPR: MATERIALS-MCNT: MATERIALS-MGDAMP: 
        /// MATERIALS-MGLDAMP: MATERIALS-MGLMASS: MATERIALS-MGMASS: MATERIALS-MGSPRNG: MATERIALS-MISOAL: 
        /// MATERIALS-MISOEML: MATERIALS-MISOHL: MATERIALS-MISOHNL: MATERIALS-MISOPL: MATERIALS-MISOSEL: 
        /// MATERIALS-MISTEL: MATERIALS-MORSMEL: MATERIALS-MORSSEL: MATERIALS-MORSSOL: MATERIALS-MSHGLSP: 
        /// MATERIALS-MTEMP: MATERIALS-MTENONL: MATERIALS-MTRMEL: MATERIALS-MTRSEL: MATERIALS-MTRSOL]
        /// </summary>
        public static bool IsSifMaterialDataType(string name)
        {
            // Same normalisation; 'mcnt' becomes 'MCNT' followed by four spaces before it is
            // matched.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                // None of these 24 M constants is used by any other predicate in this file, so the
                // material group does not overlap with the other groups here.
                case NAMEMAXDMP: return true;
                case NAMEMAXSPR: return true;
                case NAMEMCNT: return true;
                case NAMEMGDAMP: return true;
                case NAMEMGLDAMP: return true;
                case NAMEMGLMASS: return true;
                case NAMEMGMASS: return true;
                case NAMEMGSPRNG: return true;
                case NAMEMISOAL: return true;
                case NAMEMISOEML: return true;
                case NAMEMISOHL: return true;
                case NAMEMISOHNL: return true;
                case NAMEMISOPL: return true;
                case NAMEMISOSEL: return true;
                case NAMEMISTEL: return true;
                case NAMEMORSMEL: return true;
                case NAMEMORSSEL: return true;
                case NAMEMORSSOL: return true;
                case NAMEMSHGLSP: return true;
                case NAMEMTEMP: return true;
                case NAMEMTENONL: return true;
                case NAMEMTRMEL: return true;
                case NAMEMTRSEL: return true;
                case NAMEMTRSOL: return true;
            }
            return false;
        }

        #endregion SIF Material data types

        #region SIF Section data types

        /// <summary>
        /// SECTION DATA GROUP [SECTIONS-GBARM: SECTIONS-GIORH: SECTIONS-GIORHR: SECTIONS-GBEAMG: 
        /// SECTIONS-GCHAN: SECTIONS-GCHANR: SECTIONS-GBOX: SECTIONS-GDOBO: SECTIONS-GPGBOX: SECTIONS-GLSEC: 
        /// SECTIONS-GLSECR: SECTIONS-GPGDOW: SECTIONS-GPIPE: SECTIONS-GTONP: SECTIONS-GUSYI]
        /// </summary>
        public static bool IsSifSectionDataType(string name)
        {
            // Same normalisation as the other predicates, so a null name throws here as well.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                // The 15 section constants share one return through stacked labels; like the
                // material group, none of them is used by another predicate here.
                case NAMEGBARM:
                case NAMEGIORH:
                case NAMEGIORHR:
                case NAMEGBEAMG:
                case NAMEGCHAN:
                case NAMEGCHANR:
                case NAMEGBOX:
                case NAMEGDOBO:
                case NAMEGPGBOX:
                case NAMEGLSEC:
                case NAMEGLSECR:
                case NAMEGPGDOW:
                case NAMEGPIPE:
                case NAMEGTONP:
                case NAMEGUSYI: return true;
            }
            return false;
        }

        #endregion SIF Section data types

        #region Load type conversions

        /// <summary>
        /// Checks if the input name is a load definition type name that can be converted to a TDLOAD when 
        /// transferring the load definitions from a Splice group to a Basic group.
        /// Comparison is case insensitive and ignores any trailing spaces in the type name, so e.g. 'bgrav', 
        /// 'BNACCLO', 'brigAC' are all considered valid type names.
        /// </summary>
        public static bool IsSifLoadTypeToConvertToBeamElementLoad(string name)
        {
            // Same normalisation; 'brigAC' becomes 'BRIGAC' followed by two spaces before it is
            // matched.
            var name8char = name.ToUpperInvariant().PadRight(8);
            switch (name8char)
            {
                // All three labels are also cases in IsSifLoadDataType, so this predicate accepts
                // a strict subset of the load group; every other load name, TDLOAD included, falls
                // through and returns false.
                case NAMEBGRAV:
                case NAMEBNACCLO:
                case NAMEBRIGAC:
                    return true;
            }
            return false;
        }
        #endregion #region Load type conversions
#pragma warning restore SA1310
    }
}
