using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core
{
    public partial class CoreDefinitions
    {
        /// <summary>
        /// Returns <c>true</c> if name is a data type identifier and the number of index lookups in the <c>data</c> string array is set in indexInfo[], otherwise <c>false</c>.
        /// </summary>
        /// <param name="name">Name of sif data type e.g. "MISTEL"</param>
        /// <param name="indexInfo">List of index values determined by the 8 character data type name and taken from <c>data</c> array (if <c>true</c>) - otherwise <c>unchanged</c></param>
        /// <exception cref="NotImplementedException"></exception>
        public static bool GetIndexToIndexInfo(string name, out int[] indexInfo)
        {
            // Returns the positions within a line's values where the index keys sit, not the key
            // values themselves. GetIndexInfo reads its keys from these same positions, so each
            // group here must stay in step with the matching group there. For example, "MISTEL"
            // gives {0, -1, -1} and "RVSTRESS" gives {1, 2, -1}.
            bool found = false;
            // Unused slots stay -1, so callers can count the keys by stopping at the first -1. The
            // out array is always a new array, even when false is returned, so the caller's
            // earlier array is never reused.
            indexInfo = new int[3] { -1, -1, -1 };

            // all the newStypes
            switch (name.ToUpperInvariant().PadRight(8))
            {
                // This group has one key, taken from the first value of the line.
                case NAMEADDATA: // "ADDATA"
                case NAMEBAHAMAS: // "BAHAMAS"
                case NAMEBELFIX: // "BELFIX"
                case NAMEBGRAV: // "BGRAV"
                case NAMEBLDEP: // "BLDEP"
                case NAMEBNBCD: // "BNBCD"
                case NAMEBNDOF: // "BNDOF"
                case NAMEBNIEQ: // "BNIEQ"
                case NAMEBNMASS: // "BNMASS"
                case NAMEBNTRCOS: // "BNTRCOS"
                case NAMEBQDP: // "BQDP"
                case NAMEBRIGAC: // "BRIGAC"
                case NAMEBRIGDI: // "BRIGDI"
                case NAMEBRIGVE: // "BRIGVE"
                case NAMEGBARM: // "GBARM"
                case NAMEGBEAMG: // "GBEAMG"
                case NAMEGBOX: // "GBOX"
                case NAMEGCHAN: // "GCHAN"
                case NAMEGCHANR: // "GCHANR"
                case NAMEGCOORD: // "GCOORD"
                case NAMEGCROINT: // "GCROINT"
                case NAMEGDOBO: // "GDOBO"
                case NAMEGECC: // "GECC"
                case NAMEGECCEN: // "GECCEN"
                case NAMEGELINT: // "GELINT"
                case NAMEGELMNT2: // "GELMNT2"
                case NAMEGELREF1: // "GELREF1"
                case NAMEGELSTRP: // "GELSTRP"
                case NAMEGELTH: // "GELTH"
                case NAMEGIORH: // "GIORH"
                case NAMEGIORHR: // "GIORHR"
                case NAMEGLSEC: // "GLSEC"
                case NAMEGLSECR: // "GLSECR"
                case NAMEGPIPE: // "GPIPE"
                case NAMEGSLAYER: // "GSLAYER"
                case NAMEGSLPLATE: // "GSLPLATE"
                case NAMEGSLSTIFF: // "GSLSTIFF"
                case NAMEGTONP: // "GTONP"
                case NAMEGUNIVEC: // "GUNIVEC"
                case NAMEGUSYI: // "GUSYI"
                case NAMEMAXDMP: // "MAXDMP"
                case NAMEMAXSPR: // "MAXSPR"
                case NAMEMCNT: // "MCNT"
                case NAMEMGDAMP: // "MGDAMP"
                case NAMEMGLDAMP: // "MGLDAMP"
                case NAMEMGLMASS: // "MGLMASS"
                case NAMEMGMASS: // "MGMASS"
                case NAMEMGSPRNG: // "MGSPRNG"
                case NAMEMISOAL: // "MISOAL"
                case NAMEMISOEML: // "MISOEML"
                case NAMEMISOHL: // "MISOHL"
                case NAMEMISOHNL: // "MISOHNL"
                case NAMEMISOPL: // "MISOPL"
                case NAMEMISOSEL: // "MISOSEL"
                case NAMEMISTEL: // "MISTEL"
                case NAMEMORSMEL: // "MORSMEL"
                case NAMEMORSSEL: // "MORSSEL"
                case NAMEMORSSOL: // "MORSSOL"
                case NAMEMSHGLSP: // "MSHGLSP"
                case NAMEMTEMP: // "MTEMP"
                case NAMEMTENONL: // "MTENONL"
                case NAMEMTRMEL: // "MTRMEL"
                case NAMEMTRSEL: // "MTRSEL"
                case NAMEMTRSOL: // "MTRSOL"
                    {
                        found = true;
                        indexInfo[0] = 0; // 1 index lookup
                        // Every indexed group jumps to the shared tail so there is a single return
                        // point. The tail returns the found flag set here.
                        goto case NAMEAME; // "AME"
                    }
                // This group has two keys, taken from the first and second values.
                case NAMEACFD: // "ACFD"
                case NAMEBEWAKIN: // "BEWAKIN"
                case NAMEBEWALO1: // "BEWALO1"
                case NAMEBNWALO: // "BNWALO"
                case NAMEBSELL: // "BSELL"
                    {
                        found = true;
                        indexInfo[0] = 0; // 2 index lookups
                        indexInfo[1] = 1;
                        goto case NAMEAME; // "AME"
                    }
                // This group has two keys that are not next to each other. They are the first
                // value and the fifth value, with three values between them.
                case NAMEBEISTE: // "BEISTE"
                case NAMEBELLAX: // "BELLAX"
                case NAMEBELLO2: // "BELLO2"
                case NAMEBELOAD1: // "BELOAD1"
                case NAMEBEUSLO: // "BEUSLO"
                case NAMEBEUVLO: // "BEUVLO"
                case NAMEBNACCLO: // "BNACCLO"
                case NAMEBNDISPL: // "BNDISPL"
                case NAMEBNINCO: // "BNINCO"
                case NAMEBNLOAD: // "BNLOAD"
                case NAMEBNLOAX: // "BNLOAX"
                case NAMEBNTEMP: // "BNTEMP"
                    {
                        found = true;
                        indexInfo[0] = 0; // 2 index lookups many data
                        indexInfo[1] = 4;
                        goto case NAMEAME; // "AME"
                    }
                // This group has one key, taken from the second value. The first value is not part
                // of the key.
                case NAMEAMATRIX: // "AMATRIX"
                case NAMEAMDFREQ: // "AMDFREQ"
                case NAMEBEDRAG1: // "BEDRAG1"
                case NAMEBEMASS1: // "BEMASS1"
                case NAMEGELMNT1: // "GELMNT1"
                case NAMEGNODE: // "GNODE"
                case NAMEGPGBOX: // "GPGBOX"
                case NAMEGPGDOW: // "GPGDOW"
                case NAMEHIERARCH: // "HIERARCH"
                case NAMEHSUPSTAT: // "HSUPSTAT"
                case NAMEHSUPTRAN: // "HSUPTRAN"
                case NAMEPDFATPRP: // "PDFATPRP"
                case NAMEPDSTRESS: // "PDSTRESS"
                case NAMERBLODCMB: // "RBLODCMB"
                case NAMERDELLOAD: // "RDELLOAD"
                case NAMERDELNFOR: // "RDELNFOR"
                case NAMERDFORCES: // "RDFORCES"
                case NAMERDIELCOR: // "RDIELCOR"
                case NAMERDMLFACT: // "RDMLFACT"
                case NAMERDNODBOC: // "RDNODBOC"
                case NAMERDNODREA: // "RDNODREA"
                case NAMERDNODRES: // "RDNODRES"
                case NAMERDNODSUM: // "RDNODSUM"
                case NAMERDRESCMB: // "RDRESCMB"
                case NAMERDRESREF: // "RDRESREF"
                case NAMERDSERIES: // "RDSERIES"
                case NAMERDSOIPRF: // "RDSOIPRF"
                case NAMERDSTRAIN: // "RDSTRAIN"
                case NAMERDSTRESS: // "RDSTRESS"
                case NAMERDTRANS: // "RDTRANS"
                case NAMERSUMLOAD: // "RSUMLOAD"
                case NAMERSUMREAC: // "RSUMREAC"
                case NAMERSUPTRAN: // "RSUPTRAN"
                case NAMERVFATDMH: // "RVFATDMH"
                case NAMERVFATPRP: // "RVFATPRP"
                case NAMERVMCCRUN: // "RVMCCRUN"
                case NAMERVMPMAP: // "RVMPMAP"
                case NAMERVSERIES: // "RVSERIES"
                case NAMERVSNCURV: // "RVSNCURV"
                case NAMESCONCEPT: // "SCONCEPT"
                case NAMESCONMESH: // "SCONMESH"
                case NAMESCONPLIS: // "SCONPLIS"
                case NAMESPROCODE: // "SPROCODE"
                case NAMESPROECCE: // "SPROECCE"
                case NAMESPROHYDR: // "SPROHYDR"
                case NAMESPROMATR: // "SPROMATR"
                case NAMESPROORIE: // "SPROORIE"
                case NAMESPROPILE: // "SPROPILE"
                case NAMESPROSECT: // "SPROSECT"
                case NAMESPROSEGM: // "SPROSEGM"
                case NAMESPROSELE: // "SPROSELE"
                case NAMESPROSOIL: // "SPROSOIL"
                case NAMETDBODNAM: // "TDBODNAM"
                case NAMETDCCNOM: // "TDCCNOM"
                case NAMETDCCRUN: // "TDCCRUN"
                case NAMETDELEM: // "TDELEM"
                case NAMETDFATDAM: // "TDFATDAM"
                case NAMETDGELTH: // "TDGELTH"
                case NAMETDLOAD: // "TDLOAD"
                case NAMETDMATER: // "TDMATER"
                case NAMETDNODE: // "TDNODE"
                case NAMETDPVFATD: // "TDPVFATD"
                case NAMETDRESREF: // "TDRESREF"
                case NAMETDRSNAM: // "TDRSNAM"
                case NAMETDSCONC: // "TDSCONC"
                case NAMETDSECT: // "TDSECT"
                case NAMETDSERIES: // "TDSERIES"
                case NAMETDSETNAM: // "TDSETNAM"
                case NAMETDSNCURV: // "TDSNCURV"
                case NAMETDSUPNAM: // "TDSUPNAM"
                case NAMETSCATTER: // "TSCATTER"
                case NAMETSLAYER: // "TSLAYER"
                case NAMETSOILPRF: // "TSOILPRF"
                case NAMEUNITS: // "UNITS"
                case NAMEW1MATRIX: // "W1MATRIX"
                case NAMEW1SMATRX: // "W1SMATRX"
                case NAMEW2EXFSUM: // "W2EXFSUM"
                case NAMEWBODCON: // "WBODCON"
                case NAMEWBODY: // "WBODY"
                case NAMEWDRESREF: // "WDRESREF"
                case NAMEWFKPOINT: // "WFKPOINT"
                case NAMEWHYCOEL: // "WHYCOEL"
                case NAMEWHYPREL: // "WHYPREL"
                case NAMEWINPUT: // "WINPUT"
                case NAMEWMRPOINT: // "WMRPOINT"
                    {
                        found = true;
                        indexInfo[0] = 1; // 1 index lookup
                        goto case NAMEAME; // "AME"
                    }
                // This group has two keys, taken from the second and third values.
                case NAMEPVFATDAM: // "PVFATDAM"
                case NAMEPVSTRESS: // "PVSTRESS"
                case NAMERDFATDMG: // "RDFATDMG"
                case NAMERDPOINTS: // "RDPOINTS"
                case NAMERDSOIDSP: // "RDSOIDSP"
                case NAMERDSOILDI: // "RDSOILDI"
                case NAMERVABSCIS: // "RVABSCIS"
                case NAMERVELLOAD: // "RVELLOAD"
                case NAMERVELNFOR: // "RVELNFOR"
                case NAMERVFATDAM: // "RVFATDAM"
                case NAMERVFATDMG: // "RVFATDMG"
                case NAMERVFORCES: // "RVFORCES"
                case NAMERVMPCCR: // "RVMPCCR"
                case NAMERVMPFOR: // "RVMPFOR"
                case NAMERVNODACC: // "RVNODACC"
                case NAMERVNODDIS: // "RVNODDIS"
                case NAMERVNODREA: // "RVNODREA"
                case NAMERVNODVEL: // "RVNODVEL"
                case NAMERVORDINA: // "RVORDINA"
                case NAMERVSOILAY: // "RVSOILAY"
                case NAMERVSTRAIN: // "RVSTRAIN"
                case NAMERVSTRESS: // "RVSTRESS"
                case NAMEW0SFORCE: // "W0SFORCE"
                case NAMEW1ACCELE: // "W1ACCELE"
                case NAMEW1EXFORC: // "W1EXFORC"
                case NAMEW1MOTION: // "W1MOTION"
                case NAMEW1PANEL: // "W1PANEL"
                case NAMEW1POINT: // "W1POINT"
                case NAMEW1SEXFRC: // "W1SEXFRC"
                case NAMEW1VELOCI: // "W1VELOCI"
                case NAMEW2EXFDIF: // "W2EXFDIF"
                case NAMEW2FLUDIF: // "W2FLUDIF"
                case NAMEW2FLUSUM: // "W2FLUSUM"
                case NAMEW2HDRIFT: // "W2HDRIFT"
                case NAMEW2MDRIFT: // "W2MDRIFT"
                case NAMEW2WDDMAT: // "W2WDDMAT"
                case NAMEWFLUIDKN: // "WFLUIDKN"
                case NAMEWSCATTER: // "WSCATTER"
                case NAMEWSECTION: // "WSECTION"
                case NAMEWSURFACE: // "WSURFACE"
                    {
                        found = true;
                        indexInfo[0] = 1; // 2 index lookups
                        indexInfo[1] = 2;
                        goto case NAMEAME; // "AME"
                    }
                // This group has three keys, taken from the second, third and fourth values. This
                // is the only group that fills all three slots.
                case NAMEAMDACCL: // "AMDACCL"
                case NAMEAMDDAMP: // "AMDDAMP"
                case NAMEAMDDISP: // "AMDDISP"
                case NAMEAMDLOAD: // "AMDLOAD"
                case NAMEAMDMASS: // "AMDMASS"
                case NAMEAMDSTIFF: // "AMDSTIFF"
                case NAMEAMDVELO: // "AMDVELO"
                case NAMEGSETMEMB: // "GSETMEMB"
                case NAMERVSOILBM: // "RVSOILBM"
                case NAMERVSOILBS: // "RVSOILBS"
                case NAMERVSOILDM: // "RVSOILDM"
                case NAMERVSOILPY: // "RVSOILPY"
                case NAMERVSOILQZ: // "RVSOILQZ"
                case NAMERVSOILTZ: // "RVSOILTZ"
                case NAMEW1PANPRE: // "W1PANPRE"
                case NAMEW1SFORCE: // "W1SFORCE"
                case NAMEWGRESPON: // "WGRESPON"
                    {
                        found = true;
                        indexInfo[0] = 1; // 3 index lookups
                        indexInfo[1] = 2;
                        indexInfo[2] = 3;
                        goto case NAMEAME; // "AME"
                    }
                // These types have no key lookup. They reach here directly with found still false,
                // so the result is false and indexInfo is {-1, -1, -1}. Indexed types also end
                // here after setting found, and they return true.
                case NAMEAME: // "AME"
                case NAMEASTR: // "ASTR"
                case NAMEBROT: // "BROT"
                case NAMECADATA: // "CADATA"
                case NAMECPDATA: // "CPDATA"
                case NAMEDATE: // "DATE"
                case NAMEGGELDES: // "GGELDES"
                case NAMEGLMASS: // "GLMASS"
                case NAMEGSLSOLID: // "GSLSOLID"
                case NAMEIDENT: // "IDENT"
                case NAMEIEND: // "IEND"
                case NAMERSUMMASS: // "RSUMMASS"
                case NAMETDRSPNAM: // "TDRSPNAM"
                case NAMETDSCATTE: // "TDSCATTE"
                case NAMETEXT: // "TEXT"
                case NAMEW2MOTDIF: // "W2MOTDIF"
                case NAMEW2MOTSUM: // "W2MOTSUM"
                case NAMEWCURRPRF: // "WCURRPRF"
                case NAMEWDWACHAR: // "WDWACHAR"
                case NAMEWGLOBDEF: // "WGLOBDEF"
                case NAMEWWASUMLO: // "WWASUMLO"
                case NAMEWWAWIKIN: // "WWAWIKIN"
                case NAMEWWGTBUOY: // "WWGTBUOY"
                case NAMEWWINDPRF: // "WWINDPRF"
                    {
                        return found;
                    }
                // An unknown name throws rather than returning false. Callers therefore get false
                // only for the known types that have no key.
                default:
                    throw new NotImplementedException("NotImplementedException -- CoreDefinitions.GetIndexInfo -- Not implemented data type = " + name);
            }
        }

        /// <summary>
        /// Returns <c>true</c> if the name is data type identifier and the number of index lookups and their positions in the <c>data</c> array is set in indexInfo[], otherwise <c>false</c>
        /// </summary>
        /// <param name="name">Name of sif data type e.g. "MISOSTL"</param>
        /// <param name="data">sif file line split into numeric values</param>
        /// <param name="indexInfo"> List of index values used to index into a 2d string[,] dataArray taken from array <c>data</c> if return is <c>true</c> otherwise <c>unchanged</c></param>
        /// <exception cref="NotImplementedException"></exception>
        public static bool GetIndexInfo(string name, double[] data, out int[] indexInfo)
        {
            // Uses the same grouping as GetIndexToIndexInfo. Here each key is the value read at
            // that position in data, converted to int. A type added to one method must be added to
            // the other with the same positions.
            bool found = false;
            // Slots a group does not use stay -1. A key of -1 cannot be told apart from an unused
            // slot, so this relies on keys never being -1.
            indexInfo = new int[3] { -1, -1, -1 };

            // all the newStypes
            switch (name.ToUpperInvariant().PadRight(8))
            {
                case NAMEADDATA: // "ADDATA"
                case NAMEBAHAMAS: // "BAHAMAS"
                case NAMEBELFIX: // "BELFIX"
                case NAMEBGRAV: // "BGRAV"
                case NAMEBLDEP: // "BLDEP"
                case NAMEBNBCD: // "BNBCD"
                case NAMEBNDOF: // "BNDOF"
                case NAMEBNIEQ: // "BNIEQ"
                case NAMEBNMASS: // "BNMASS"
                case NAMEBNTRCOS: // "BNTRCOS"
                case NAMEBQDP: // "BQDP"
                case NAMEBRIGAC: // "BRIGAC"
                case NAMEBRIGDI: // "BRIGDI"
                case NAMEBRIGVE: // "BRIGVE"
                case NAMEGBARM: // "GBARM"
                case NAMEGBEAMG: // "GBEAMG"
                case NAMEGBOX: // "GBOX"
                case NAMEGCHAN: // "GCHAN"
                case NAMEGCHANR: // "GCHANR"
                case NAMEGCOORD: // "GCOORD"
                case NAMEGCROINT: // "GCROINT"
                case NAMEGDOBO: // "GDOBO"
                case NAMEGECC: // "GECC"
                case NAMEGECCEN: // "GECCEN"
                case NAMEGELINT: // "GELINT"
                case NAMEGELMNT2: // "GELMNT2"
                case NAMEGELREF1: // "GELREF1"
                case NAMEGELSTRP: // "GELSTRP"
                case NAMEGELTH: // "GELTH"
                case NAMEGIORH: // "GIORH"
                case NAMEGIORHR: // "GIORHR"
                case NAMEGLSEC: // "GLSEC"
                case NAMEGLSECR: // "GLSECR"
                case NAMEGPIPE: // "GPIPE"
                case NAMEGSLAYER: // "GSLAYER"
                case NAMEGSLPLATE: // "GSLPLATE"
                case NAMEGSLSTIFF: // "GSLSTIFF"
                case NAMEGTONP: // "GTONP"
                case NAMEGUNIVEC: // "GUNIVEC"
                case NAMEGUSYI: // "GUSYI"
                case NAMEMAXDMP: // "MAXDMP"
                case NAMEMAXSPR: // "MAXSPR"
                case NAMEMCNT: // "MCNT"
                case NAMEMGDAMP: // "MGDAMP"
                case NAMEMGLDAMP: // "MGLDAMP"
                case NAMEMGLMASS: // "MGLMASS"
                case NAMEMGMASS: // "MGMASS"
                case NAMEMGSPRNG: // "MGSPRNG"
                case NAMEMISOAL: // "MISOAL"
                case NAMEMISOEML: // "MISOEML"
                case NAMEMISOHL: // "MISOHL"
                case NAMEMISOHNL: // "MISOHNL"
                case NAMEMISOPL: // "MISOPL"
                case NAMEMISOSEL: // "MISOSEL"
                case NAMEMISTEL: // "MISTEL"
                case NAMEMORSMEL: // "MORSMEL"
                case NAMEMORSSEL: // "MORSSEL"
                case NAMEMORSSOL: // "MORSSOL"
                case NAMEMSHGLSP: // "MSHGLSP"
                case NAMEMTEMP: // "MTEMP"
                case NAMEMTENONL: // "MTENONL"
                case NAMEMTRMEL: // "MTRMEL"
                case NAMEMTRSEL: // "MTRSEL"
                case NAMEMTRSOL: // "MTRSOL"
                    {
                        found = true;
                        // The cast truncates toward zero, so 12.0 gives 12 and 12.9 also gives 12.
                        // There is no range check, so a value outside the int range is not caught
                        // here. data must have at least one value, or an IndexOutOfRangeException
                        // is thrown.
                        indexInfo[0] = (int)data[0]; // 1 index lookup
                        goto case NAMEAME; // "AME"
                    }
                case NAMEACFD: // "ACFD"
                case NAMEBEWAKIN: // "BEWAKIN"
                case NAMEBEWALO1: // "BEWALO1"
                case NAMEBNWALO: // "BNWALO"
                case NAMEBSELL: // "BSELL"
                    {
                        found = true;
                        // data must have at least two values for this group.
                        indexInfo[0] = (int)data[0]; // 2 index lookups
                        indexInfo[1] = (int)data[1];
                        goto case NAMEAME; // "AME"
                    }
                case NAMEBEISTE: // "BEISTE"
                case NAMEBELLAX: // "BELLAX"
                case NAMEBELLO2: // "BELLO2"
                case NAMEBELOAD1: // "BELOAD1"
                case NAMEBEUSLO: // "BEUSLO"
                case NAMEBEUVLO: // "BEUVLO"
                case NAMEBNACCLO: // "BNACCLO"
                case NAMEBNDISPL: // "BNDISPL"
                case NAMEBNINCO: // "BNINCO"
                case NAMEBNLOAD: // "BNLOAD"
                case NAMEBNLOAX: // "BNLOAX"
                case NAMEBNTEMP: // "BNTEMP"
                    {
                        found = true;
                        // The second key is read from data[4], so data must have at least five
                        // values. For example, data {3, 0, 0, 0, 7} gives {3, 7, -1}.
                        indexInfo[0] = (int)data[0]; // 2 index lookups many data
                        indexInfo[1] = (int)data[4];
                        goto case NAMEAME; // "AME"
                    }
                case NAMEAMATRIX: // "AMATRIX"
                case NAMEAMDFREQ: // "AMDFREQ"
                case NAMEBEDRAG1: // "BEDRAG1"
                case NAMEBEMASS1: // "BEMASS1"
                case NAMEGELMNT1: // "GELMNT1"
                case NAMEGNODE: // "GNODE"
                case NAMEGPGBOX: // "GPGBOX"
                case NAMEGPGDOW: // "GPGDOW"
                case NAMEHIERARCH: // "HIERARCH"
                case NAMEHSUPSTAT: // "HSUPSTAT"
                case NAMEHSUPTRAN: // "HSUPTRAN"
                case NAMEPDFATPRP: // "PDFATPRP"
                case NAMEPDSTRESS: // "PDSTRESS"
                case NAMERBLODCMB: // "RBLODCMB"
                case NAMERDELLOAD: // "RDELLOAD"
                case NAMERDELNFOR: // "RDELNFOR"
                case NAMERDFORCES: // "RDFORCES"
                case NAMERDIELCOR: // "RDIELCOR"
                case NAMERDMLFACT: // "RDMLFACT"
                case NAMERDNODBOC: // "RDNODBOC"
                case NAMERDNODREA: // "RDNODREA"
                case NAMERDNODRES: // "RDNODRES"
                case NAMERDNODSUM: // "RDNODSUM"
                case NAMERDRESCMB: // "RDRESCMB"
                case NAMERDRESREF: // "RDRESREF"
                case NAMERDSERIES: // "RDSERIES"
                case NAMERDSOIPRF: // "RDSOIPRF"
                case NAMERDSTRAIN: // "RDSTRAIN"
                case NAMERDSTRESS: // "RDSTRESS"
                case NAMERDTRANS: // "RDTRANS"
                case NAMERSUMLOAD: // "RSUMLOAD"
                case NAMERSUMREAC: // "RSUMREAC"
                case NAMERSUPTRAN: // "RSUPTRAN"
                case NAMERVFATDMH: // "RVFATDMH"
                case NAMERVFATPRP: // "RVFATPRP"
                case NAMERVMCCRUN: // "RVMCCRUN"
                case NAMERVMPMAP: // "RVMPMAP"
                case NAMERVSERIES: // "RVSERIES"
                case NAMERVSNCURV: // "RVSNCURV"
                case NAMESCONCEPT: // "SCONCEPT"
                case NAMESCONMESH: // "SCONMESH"
                case NAMESCONPLIS: // "SCONPLIS"
                case NAMESPROCODE: // "SPROCODE"
                case NAMESPROECCE: // "SPROECCE"
                case NAMESPROHYDR: // "SPROHYDR"
                case NAMESPROMATR: // "SPROMATR"
                case NAMESPROORIE: // "SPROORIE"
                case NAMESPROPILE: // "SPROPILE"
                case NAMESPROSECT: // "SPROSECT"
                case NAMESPROSEGM: // "SPROSEGM"
                case NAMESPROSELE: // "SPROSELE"
                case NAMESPROSOIL: // "SPROSOIL"
                case NAMETDBODNAM: // "TDBODNAM"
                case NAMETDCCNOM: // "TDCCNOM"
                case NAMETDCCRUN: // "TDCCRUN"
                case NAMETDELEM: // "TDELEM"
                case NAMETDFATDAM: // "TDFATDAM"
                case NAMETDGELTH: // "TDGELTH"
                case NAMETDLOAD: // "TDLOAD"
                case NAMETDMATER: // "TDMATER"
                case NAMETDNODE: // "TDNODE"
                case NAMETDPVFATD: // "TDPVFATD"
                case NAMETDRESREF: // "TDRESREF"
                case NAMETDRSNAM: // "TDRSNAM"
                case NAMETDSCONC: // "TDSCONC"
                case NAMETDSECT: // "TDSECT"
                case NAMETDSERIES: // "TDSERIES"
                case NAMETDSETNAM: // "TDSETNAM"
                case NAMETDSNCURV: // "TDSNCURV"
                case NAMETDSUPNAM: // "TDSUPNAM"
                case NAMETSCATTER: // "TSCATTER"
                case NAMETSLAYER: // "TSLAYER"
                case NAMETSOILPRF: // "TSOILPRF"
                case NAMEUNITS: // "UNITS"
                case NAMEW1MATRIX: // "W1MATRIX"
                case NAMEW1SMATRX: // "W1SMATRX"
                case NAMEW2EXFSUM: // "W2EXFSUM"
                case NAMEWBODCON: // "WBODCON"
                case NAMEWBODY: // "WBODY"
                case NAMEWDRESREF: // "WDRESREF"
                case NAMEWFKPOINT: // "WFKPOINT"
                case NAMEWHYCOEL: // "WHYCOEL"
                case NAMEWHYPREL: // "WHYPREL"
                case NAMEWINPUT: // "WINPUT"
                case NAMEWMRPOINT: // "WMRPOINT"
                    {
                        found = true;
                        // The key comes from data[1], so data needs at least two values. For
                        // example, data {0, 25} gives {25, -1, -1}.
                        indexInfo[0] = (int)data[1]; // 1 index lookup
                        goto case NAMEAME; // "AME"
                    }
                case NAMEPVFATDAM: // "PVFATDAM"
                case NAMEPVSTRESS: // "PVSTRESS"
                case NAMERDFATDMG: // "RDFATDMG"
                case NAMERDPOINTS: // "RDPOINTS"
                case NAMERDSOIDSP: // "RDSOIDSP"
                case NAMERDSOILDI: // "RDSOILDI"
                case NAMERVABSCIS: // "RVABSCIS"
                case NAMERVELLOAD: // "RVELLOAD"
                case NAMERVELNFOR: // "RVELNFOR"
                case NAMERVFATDAM: // "RVFATDAM"
                case NAMERVFATDMG: // "RVFATDMG"
                case NAMERVFORCES: // "RVFORCES"
                case NAMERVMPCCR: // "RVMPCCR"
                case NAMERVMPFOR: // "RVMPFOR"
                case NAMERVNODACC: // "RVNODACC"
                case NAMERVNODDIS: // "RVNODDIS"
                case NAMERVNODREA: // "RVNODREA"
                case NAMERVNODVEL: // "RVNODVEL"
                case NAMERVORDINA: // "RVORDINA"
                case NAMERVSOILAY: // "RVSOILAY"
                case NAMERVSTRAIN: // "RVSTRAIN"
                case NAMERVSTRESS: // "RVSTRESS"
                case NAMEW0SFORCE: // "W0SFORCE"
                case NAMEW1ACCELE: // "W1ACCELE"
                case NAMEW1EXFORC: // "W1EXFORC"
                case NAMEW1MOTION: // "W1MOTION"
                case NAMEW1PANEL: // "W1PANEL"
                case NAMEW1POINT: // "W1POINT"
                case NAMEW1SEXFRC: // "W1SEXFRC"
                case NAMEW1VELOCI: // "W1VELOCI"
                case NAMEW2EXFDIF: // "W2EXFDIF"
                case NAMEW2FLUDIF: // "W2FLUDIF"
                case NAMEW2FLUSUM: // "W2FLUSUM"
                case NAMEW2HDRIFT: // "W2HDRIFT"
                case NAMEW2MDRIFT: // "W2MDRIFT"
                case NAMEW2WDDMAT: // "W2WDDMAT"
                case NAMEWFLUIDKN: // "WFLUIDKN"
                case NAMEWSCATTER: // "WSCATTER"
                case NAMEWSECTION: // "WSECTION"
                case NAMEWSURFACE: // "WSURFACE"
                    {
                        found = true;
                        // data needs at least three values for this group.
                        indexInfo[0] = (int)data[1]; // 2 index lookups
                        indexInfo[1] = (int)data[2];
                        goto case NAMEAME; // "AME"
                    }
                case NAMEAMDACCL: // "AMDACCL"
                case NAMEAMDDAMP: // "AMDDAMP"
                case NAMEAMDDISP: // "AMDDISP"
                case NAMEAMDLOAD: // "AMDLOAD"
                case NAMEAMDMASS: // "AMDMASS"
                case NAMEAMDSTIFF: // "AMDSTIFF"
                case NAMEAMDVELO: // "AMDVELO"
                case NAMEGSETMEMB: // "GSETMEMB"
                case NAMERVSOILBM: // "RVSOILBM"
                case NAMERVSOILBS: // "RVSOILBS"
                case NAMERVSOILDM: // "RVSOILDM"
                case NAMERVSOILPY: // "RVSOILPY"
                case NAMERVSOILQZ: // "RVSOILQZ"
                case NAMERVSOILTZ: // "RVSOILTZ"
                case NAMEW1PANPRE: // "W1PANPRE"
                case NAMEW1SFORCE: // "W1SFORCE"
                case NAMEWGRESPON: // "WGRESPON"
                    {
                        found = true;
                        // data needs at least four values. For example, data {0, 4, 5, 6} gives
                        // {4, 5, 6}.
                        indexInfo[0] = (int)data[1]; // 3 index lookups
                        indexInfo[1] = (int)data[2];
                        indexInfo[2] = (int)data[3];
                        goto case NAMEAME; // "AME"
                    }
                // This is the shared return point. For a type with no key, data is never read, so
                // data may be empty or null for these names.
                case NAMEAME: // "AME"
                case NAMEASTR: // "ASTR"
                case NAMEBROT: // "BROT"
                case NAMECADATA: // "CADATA"
                case NAMECPDATA: // "CPDATA"
                case NAMEDATE: // "DATE"
                case NAMEGGELDES: // "GGELDES"
                case NAMEGLMASS: // "GLMASS"
                case NAMEGSLSOLID: // "GSLSOLID"
                case NAMEIDENT: // "IDENT"
                case NAMEIEND: // "IEND"
                case NAMERSUMMASS: // "RSUMMASS"
                case NAMETDRSPNAM: // "TDRSPNAM"
                case NAMETDSCATTE: // "TDSCATTE"
                case NAMETEXT: // "TEXT"
                case NAMEW2MOTDIF: // "W2MOTDIF"
                case NAMEW2MOTSUM: // "W2MOTSUM"
                case NAMEWCURRPRF: // "WCURRPRF"
                case NAMEWDWACHAR: // "WDWACHAR"
                case NAMEWGLOBDEF: // "WGLOBDEF"
                case NAMEWWASUMLO: // "WWASUMLO"
                case NAMEWWAWIKIN: // "WWAWIKIN"
                case NAMEWWGTBUOY: // "WWGTBUOY"
                case NAMEWWINDPRF: // "WWINDPRF"
                    {
                        return found;
                    }
                default:
                    // Only the shown type lists are accepted. Any other name ends here, including
                    // names that match only after truncation.
                    throw new NotImplementedException("NotImplementedException -- CoreDefinitions.GetIndexInfo -- Not implemented data type = " + name);
            }
        }

        /// <summary>
        /// Variant of GetIndexInfo for lines whose values start with one extra leading value. Every
        /// key position is therefore one higher than in GetIndexInfo: data[0] becomes data[1],
        /// data[1] becomes data[2], and data[4] becomes data[5]. For example, a GNODE line {n, x,
        /// 12} gives {12, -1, -1} here, while GetIndexInfo would read data[1] from the unshifted
        /// layout. Only the groups listed below are accepted. Every other type, including those
        /// GetIndexInfo handles, throws.
        /// </summary>
        public static bool GetIndexInfoAlwaysLengthFirstData(string name, double[] data, out int[] indexInfo)
        {
            bool found = false;
            // As in the other methods, slots a group does not use stay -1.
            indexInfo = new int[3] { -1, -1, -1 };

            // all the newStypes
            switch (name.ToUpperInvariant().PadRight(8))
            {
                case NAMEADDATA: // "ADDATA"
                case NAMEBAHAMAS: // "BAHAMAS"
                case NAMEBELFIX: // "BELFIX"
                case NAMEBGRAV: // "BGRAV"
                case NAMEBLDEP: // "BLDEP"
                case NAMEBNBCD: // "BNBCD"
                case NAMEBNDOF: // "BNDOF"
                case NAMEBNIEQ: // "BNIEQ"
                case NAMEBNMASS: // "BNMASS"
                case NAMEBNTRCOS: // "BNTRCOS"
                case NAMEBQDP: // "BQDP"
                case NAMEBRIGAC: // "BRIGAC"
                case NAMEBRIGDI: // "BRIGDI"
                case NAMEBRIGVE: // "BRIGVE"
                case NAMEGBARM: // "GBARM"
                case NAMEGBEAMG: // "GBEAMG"
                case NAMEGBOX: // "GBOX"
                case NAMEGCHAN: // "GCHAN"
                case NAMEGCHANR: // "GCHANR"
                case NAMEGCOORD: // "GCOORD"
                case NAMEGCROINT: // "GCROINT"
                case NAMEGDOBO: // "GDOBO"
                case NAMEGECC: // "GECC"
                case NAMEGECCEN: // "GECCEN"
                case NAMEGELINT: // "GELINT"
                case NAMEGELMNT2: // "GELMNT2"
                case NAMEGELREF1: // "GELREF1"
                case NAMEGELSTRP: // "GELSTRP"
                case NAMEGELTH: // "GELTH"
                case NAMEGIORH: // "GIORH"
                case NAMEGIORHR: // "GIORHR"
                case NAMEGLSEC: // "GLSEC"
                case NAMEGLSECR: // "GLSECR"
                case NAMEGPIPE: // "GPIPE"
                case NAMEGSLAYER: // "GSLAYER"
                case NAMEGSLPLATE: // "GSLPLATE"
                case NAMEGSLSTIFF: // "GSLSTIFF"
                case NAMEGTONP: // "GTONP"
                case NAMEGUNIVEC: // "GUNIVEC"
                case NAMEGUSYI: // "GUSYI"
                case NAMEMAXDMP: // "MAXDMP"
                case NAMEMAXSPR: // "MAXSPR"
                case NAMEMCNT: // "MCNT"
                case NAMEMGDAMP: // "MGDAMP"
                case NAMEMGLDAMP: // "MGLDAMP"
                case NAMEMGLMASS: // "MGLMASS"
                case NAMEMGMASS: // "MGMASS"
                case NAMEMGSPRNG: // "MGSPRNG"
                case NAMEMISOAL: // "MISOAL"
                case NAMEMISOEML: // "MISOEML"
                case NAMEMISOHL: // "MISOHL"
                case NAMEMISOHNL: // "MISOHNL"
                case NAMEMISOPL: // "MISOPL"
                case NAMEMISOSEL: // "MISOSEL"
                case NAMEMISTEL: // "MISTEL"
                case NAMEMORSMEL: // "MORSMEL"
                case NAMEMORSSEL: // "MORSSEL"
                case NAMEMORSSOL: // "MORSSOL"
                case NAMEMSHGLSP: // "MSHGLSP"
                case NAMEMTEMP: // "MTEMP"
                case NAMEMTENONL: // "MTENONL"
                case NAMEMTRMEL: // "MTRMEL"
                case NAMEMTRSEL: // "MTRSEL"
                case NAMEMTRSOL: // "MTRSOL"
                    {
                        // The key comes from data[1], so data needs at least two values.
                        found = true;
                        indexInfo[0] = (int)data[1]; // 1 index lookup
                        goto case NAMEAME; // "AME"
                    }
                case NAMEACFD: // "ACFD"
                case NAMEBEWAKIN: // "BEWAKIN"
                case NAMEBEWALO1: // "BEWALO1"
                case NAMEBNWALO: // "BNWALO"
                case NAMEBSELL: // "BSELL"
                    {
                        // The keys come from data[1] and data[2], so data needs at least three
                        // values.
                        found = true;
                        indexInfo[0] = (int)data[1]; // 2 index lookups
                        indexInfo[1] = (int)data[2];
                        goto case NAMEAME; // "AME"
                    }
                case NAMEBEISTE: // "BEISTE"
                case NAMEBELLAX: // "BELLAX"
                case NAMEBELLO2: // "BELLO2"
                case NAMEBELOAD1: // "BELOAD1"
                case NAMEBEUSLO: // "BEUSLO"
                case NAMEBEUVLO: // "BEUVLO"
                case NAMEBNACCLO: // "BNACCLO"
                case NAMEBNDISPL: // "BNDISPL"
                case NAMEBNINCO: // "BNINCO"
                case NAMEBNLOAD: // "BNLOAD"
                case NAMEBNLOAX: // "BNLOAX"
                case NAMEBNTEMP: // "BNTEMP"
                    {
                        // The keys come from data[1] and data[5], so data needs at least six
                        // values. For example, {L, 3, 0, 0, 0, 7} gives {3, 7, -1}.
                        found = true;
                        indexInfo[0] = (int)data[1]; // 2 index lookups many data
                        indexInfo[1] = (int)data[5];
                        goto case NAMEAME; // "AME"
                    }
                // These four types are the only ones taken from the single-key group that starts
                // at the second value. Here their key moves to data[2], so data needs at least
                // three values.
                case NAMEBEDRAG1: // "BEDRAG1"
                case NAMEBEMASS1: // "BEMASS1"
                case NAMEGELMNT1: // "GELMNT1"
                case NAMEGNODE: // "GNODE"
                    {
                        found = true;
                        indexInfo[0] = (int)data[2]; // 1 index lookup
                        goto case NAMEAME; // "AME"
                    }
                // In C# the order of case sections does not change matching, so placing default
                // before the terminal labels still sends only unlisted names here. This throw also
                // covers known types that are not listed in this method.
                default:
                    throw new NotImplementedException("NotImplementedException -- CoreDefinitions.GetIndexInfoAlwaysLengthFirstData -- This data type " + name + " is either not defined or is length first. This function should not be used for length first data types.");
                // This list is shorter than the one in GetIndexInfo. RSUMMASS, WCURRPRF, WDWACHAR,
                // WGLOBDEF, WWASUMLO, WWAWIKIN, WWGTBUOY and WWINDPRF reach default here and throw
                // instead of returning false.
                case NAMEAME: // "AME"
                case NAMEASTR: // "ASTR"
                case NAMEBROT: // "BROT"
                case NAMECADATA: // "CADATA"
                case NAMECPDATA: // "CPDATA"
                case NAMEDATE: // "DATE"
                case NAMEGGELDES: // "GGELDES"
                case NAMEGLMASS: // "GLMASS"
                case NAMEGSLSOLID: // "GSLSOLID"
                case NAMEIDENT: // "IDENT"
                case NAMEIEND: // "IEND"
                case NAMETDRSPNAM: // "TDRSPNAM"
                case NAMETDSCATTE: // "TDSCATTE"
                case NAMETEXT: // "TEXT"
                case NAMEW2MOTDIF: // "W2MOTDIF"
                case NAMEW2MOTSUM: // "W2MOTSUM"
                    {
                        // The result is false only when a type is reached directly with no key
                        // lookup. When a group above jumps here, found is already true.
                        return found;
                    }
            }
        }

        /// <summary>
        /// Builds a new list on every call, so a caller may change the returned list without
        /// affecting other callers. The list is in alphabetical order and holds each type once. It
        /// includes every name either GetIndexInfo method accepts, so every entry can be passed to
        /// GetIndexToIndexInfo and GetIndexInfo without reaching their default throw. Entries are
        /// the padded, upper-case constants, so to compare raw names from a file against them,
        /// first apply ToUpperInvariant().PadRight(8) as the lookup methods do.
        /// </summary>
        public static List<string> GetListOfAllSifDataTypes()
        {
            return [ // these data names are .ToUpperInvariant() and padded to length 8 with trailing space chars
                    CoreDefinitions.NAMEACFD, // "ACFD"
                    CoreDefinitions.NAMEADDATA, // "ADDATA"
                    CoreDefinitions.NAMEAMATRIX, // "AMATRIX"
                    CoreDefinitions.NAMEAMDACCL, // "AMDACCL"
                    CoreDefinitions.NAMEAMDDAMP, // "AMDDAMP"
                    CoreDefinitions.NAMEAMDDISP, // "AMDDISP"
                    CoreDefinitions.NAMEAMDFREQ, // "AMDFREQ"
                    CoreDefinitions.NAMEAMDLOAD, // "AMDLOAD"
                    CoreDefinitions.NAMEAMDMASS, // "AMDMASS"
                    CoreDefinitions.NAMEAMDSTIFF, // "AMDSTIFF"
                    CoreDefinitions.NAMEAMDVELO, // "AMDVELO"
                    CoreDefinitions.NAMEAME, // "AME"
                    CoreDefinitions.NAMEASTR, // "ASTR"
                    CoreDefinitions.NAMEBAHAMAS, // "BAHAMAS"
                    CoreDefinitions.NAMEBEDRAG1, // "BEDRAG1"
                    CoreDefinitions.NAMEBEISTE, // "BEISTE"
                    CoreDefinitions.NAMEBELFIX, // "BELFIX"
                    CoreDefinitions.NAMEBELLAX, // "BELLAX"
                    CoreDefinitions.NAMEBELLO2, // "BELLO2"
                    CoreDefinitions.NAMEBELOAD1, // "BELOAD1"
                    CoreDefinitions.NAMEBEMASS1, // "BEMASS1"
                    CoreDefinitions.NAMEBEUSLO, // "BEUSLO"
                    CoreDefinitions.NAMEBEUVLO, // "BEUVLO"
                    CoreDefinitions.NAMEBEWAKIN, // "BEWAKIN"
                    CoreDefinitions.NAMEBEWALO1, // "BEWALO1"
                    CoreDefinitions.NAMEBGRAV, // "BGRAV"
                    CoreDefinitions.NAMEBLDEP, // "BLDEP"
                    CoreDefinitions.NAMEBNACCLO, // "BNACCLO"
                    CoreDefinitions.NAMEBNBCD, // "BNBCD"
                    CoreDefinitions.NAMEBNDISPL, // "BNDISPL"
                    CoreDefinitions.NAMEBNDOF, // "BNDOF"
                    CoreDefinitions.NAMEBNIEQ, // "BNIEQ"
                    CoreDefinitions.NAMEBNINCO, // "BNINCO"
                    CoreDefinitions.NAMEBNLOAD, // "BNLOAD"
                    CoreDefinitions.NAMEBNLOAX, // "BNLOAX"
                    CoreDefinitions.NAMEBNMASS, // "BNMASS"
                    CoreDefinitions.NAMEBNTEMP, // "BNTEMP"
                    CoreDefinitions.NAMEBNTRCOS, // "BNTRCOS"
                    CoreDefinitions.NAMEBNWALO, // "BNWALO"
                    CoreDefinitions.NAMEBQDP, // "BQDP"
                    CoreDefinitions.NAMEBRIGAC, // "BRIGAC"
                    CoreDefinitions.NAMEBRIGDI, // "BRIGDI"
                    CoreDefinitions.NAMEBRIGVE, // "BRIGVE"
                    CoreDefinitions.NAMEBROT, // "BROT"
                    CoreDefinitions.NAMEBSELL, // "BSELL"
                    CoreDefinitions.NAMECADATA, // "CADATA"
                    CoreDefinitions.NAMECPDATA, // "CPDATA"
                    CoreDefinitions.NAMEDATE, // "DATE"
                    CoreDefinitions.NAMEGBARM, // "GBARM"
                    CoreDefinitions.NAMEGBEAMG, // "GBEAMG"
                    CoreDefinitions.NAMEGBOX, // "GBOX"
                    CoreDefinitions.NAMEGCHAN, // "GCHAN"
                    CoreDefinitions.NAMEGCHANR, // "GCHANR"
                    CoreDefinitions.NAMEGCOORD, // "GCOORD"
                    CoreDefinitions.NAMEGCROINT, // "GCROINT"
                    CoreDefinitions.NAMEGDOBO, // "GDOBO"
                    CoreDefinitions.NAMEGECC, // "GECC"
                    CoreDefinitions.NAMEGECCEN, // "GECCEN"
                    CoreDefinitions.NAMEGELINT, // "GELINT"
                    CoreDefinitions.NAMEGELMNT1, // "GELMNT1"
                    CoreDefinitions.NAMEGELMNT2, // "GELMNT2"
                    CoreDefinitions.NAMEGELREF1, // "GELREF1"
                    CoreDefinitions.NAMEGELSTRP, // "GELSTRP"
                    CoreDefinitions.NAMEGELTH, // "GELTH"
                    CoreDefinitions.NAMEGGELDES, // "GGELDES"
                    CoreDefinitions.NAMEGIORH, // "GIORH"
                    CoreDefinitions.NAMEGIORHR, // "GIORHR"
                    CoreDefinitions.NAMEGLMASS, // "GLMASS"
                    CoreDefinitions.NAMEGLSEC, // "GLSEC"
                    CoreDefinitions.NAMEGLSECR, // "GLSECR"
                    CoreDefinitions.NAMEGNODE, // "GNODE"
                    CoreDefinitions.NAMEGPGBOX, // "GPGBOX"
                    CoreDefinitions.NAMEGPGDOW, // "GPGDOW"
                    CoreDefinitions.NAMEGPIPE, // "GPIPE"
                    CoreDefinitions.NAMEGSETMEMB, // "GSETMEMB"
                    CoreDefinitions.NAMEGSLAYER, // "GSLAYER"
                    CoreDefinitions.NAMEGSLPLATE, // "GSLPLATE"
                    CoreDefinitions.NAMEGSLSOLID, // "GSLSOLID"
                    CoreDefinitions.NAMEGSLSTIFF, // "GSLSTIFF"
                    CoreDefinitions.NAMEGTONP, // "GTONP"
                    CoreDefinitions.NAMEGUNIVEC, // "GUNIVEC"
                    CoreDefinitions.NAMEGUSYI, // "GUSYI"
                    CoreDefinitions.NAMEHIERARCH, // "HIERARCH"
                    CoreDefinitions.NAMEHSUPSTAT, // "HSUPSTAT"
                    CoreDefinitions.NAMEHSUPTRAN, // "HSUPTRAN"
                    CoreDefinitions.NAMEIDENT, // "IDENT"
                    CoreDefinitions.NAMEIEND, // "IEND"
                    CoreDefinitions.NAMEMAXDMP, // "MAXDMP"
                    CoreDefinitions.NAMEMAXSPR, // "MAXSPR"
                    CoreDefinitions.NAMEMCNT, // "MCNT"
                    CoreDefinitions.NAMEMGDAMP, // "MGDAMP"
                    CoreDefinitions.NAMEMGLDAMP, // "MGLDAMP"
                    CoreDefinitions.NAMEMGLMASS, // "MGLMASS"
                    CoreDefinitions.NAMEMGMASS, // "MGMASS"
                    CoreDefinitions.NAMEMGSPRNG, // "MGSPRNG"
                    CoreDefinitions.NAMEMISOAL, // "MISOAL"
                    CoreDefinitions.NAMEMISOEML, // "MISOEML"
                    CoreDefinitions.NAMEMISOHL, // "MISOHL"
                    CoreDefinitions.NAMEMISOHNL, // "MISOHNL"
                    CoreDefinitions.NAMEMISOPL, // "MISOPL"
                    CoreDefinitions.NAMEMISOSEL, // "MISOSEL"
                    CoreDefinitions.NAMEMISTEL, // "MISTEL"
                    CoreDefinitions.NAMEMORSMEL, // "MORSMEL"
                    CoreDefinitions.NAMEMORSSEL, // "MORSSEL"
                    CoreDefinitions.NAMEMORSSOL, // "MORSSOL"
                    CoreDefinitions.NAMEMSHGLSP, // "MSHGLSP"
                    CoreDefinitions.NAMEMTEMP, // "MTEMP"
                    CoreDefinitions.NAMEMTENONL, // "MTENONL"
                    CoreDefinitions.NAMEMTRMEL, // "MTRMEL"
                    CoreDefinitions.NAMEMTRSEL, // "MTRSEL"
                    CoreDefinitions.NAMEMTRSOL, // "MTRSOL"
                    CoreDefinitions.NAMEPDFATPRP, // "PDFATPRP"
                    CoreDefinitions.NAMEPDSTRESS, // "PDSTRESS"
                    CoreDefinitions.NAMEPVFATDAM, // "PVFATDAM"
                    CoreDefinitions.NAMEPVSTRESS, // "PVSTRESS"
                    CoreDefinitions.NAMERBLODCMB, // "RBLODCMB"
                    CoreDefinitions.NAMERDELLOAD, // "RDELLOAD"
                    CoreDefinitions.NAMERDELNFOR, // "RDELNFOR"
                    CoreDefinitions.NAMERDFATDMG, // "RDFATDMG"
                    CoreDefinitions.NAMERDFORCES, // "RDFORCES"
                    CoreDefinitions.NAMERDIELCOR, // "RDIELCOR"
                    CoreDefinitions.NAMERDMLFACT, // "RDMLFACT"
                    CoreDefinitions.NAMERDNODBOC, // "RDNODBOC"
                    CoreDefinitions.NAMERDNODREA, // "RDNODREA"
                    CoreDefinitions.NAMERDNODRES, // "RDNODRES"
                    CoreDefinitions.NAMERDNODSUM, // "RDNODSUM"
                    CoreDefinitions.NAMERDPOINTS, // "RDPOINTS"
                    CoreDefinitions.NAMERDRESCMB, // "RDRESCMB"
                    CoreDefinitions.NAMERDRESREF, // "RDRESREF"
                    CoreDefinitions.NAMERDSERIES, // "RDSERIES"
                    CoreDefinitions.NAMERDSOIDSP, // "RDSOIDSP"
                    CoreDefinitions.NAMERDSOILDI, // "RDSOILDI"
                    CoreDefinitions.NAMERDSOIPRF, // "RDSOIPRF"
                    CoreDefinitions.NAMERDSTRAIN, // "RDSTRAIN"
                    CoreDefinitions.NAMERDSTRESS, // "RDSTRESS"
                    CoreDefinitions.NAMERDTRANS, // "RDTRANS"
                    CoreDefinitions.NAMERSUMLOAD, // "RSUMLOAD"
                    CoreDefinitions.NAMERSUMMASS, // "RSUMMASS"
                    CoreDefinitions.NAMERSUMREAC, // "RSUMREAC"
                    CoreDefinitions.NAMERSUPTRAN, // "RSUPTRAN"
                    CoreDefinitions.NAMERVABSCIS, // "RVABSCIS"
                    CoreDefinitions.NAMERVELLOAD, // "RVELLOAD"
                    CoreDefinitions.NAMERVELNFOR, // "RVELNFOR"
                    CoreDefinitions.NAMERVFATDAM, // "RVFATDAM"
                    CoreDefinitions.NAMERVFATDMG, // "RVFATDMG"
                    CoreDefinitions.NAMERVFATDMH, // "RVFATDMH"
                    CoreDefinitions.NAMERVFATPRP, // "RVFATPRP"
                    CoreDefinitions.NAMERVFORCES, // "RVFORCES"
                    CoreDefinitions.NAMERVMCCRUN, // "RVMCCRUN"
                    CoreDefinitions.NAMERVMPCCR, // "RVMPCCR"
                    CoreDefinitions.NAMERVMPFOR, // "RVMPFOR"
                    CoreDefinitions.NAMERVMPMAP, // "RVMPMAP"
                    CoreDefinitions.NAMERVNODACC, // "RVNODACC"
                    CoreDefinitions.NAMERVNODDIS, // "RVNODDIS"
                    CoreDefinitions.NAMERVNODREA, // "RVNODREA"
                    CoreDefinitions.NAMERVNODVEL, // "RVNODVEL"
                    CoreDefinitions.NAMERVORDINA, // "RVORDINA"
                    CoreDefinitions.NAMERVSERIES, // "RVSERIES"
                    CoreDefinitions.NAMERVSNCURV, // "RVSNCURV"
                    CoreDefinitions.NAMERVSOILAY, // "RVSOILAY"
                    CoreDefinitions.NAMERVSOILBM, // "RVSOILBM"
                    CoreDefinitions.NAMERVSOILBS, // "RVSOILBS"
                    CoreDefinitions.NAMERVSOILDM, // "RVSOILDM"
                    CoreDefinitions.NAMERVSOILPY, // "RVSOILPY"
                    CoreDefinitions.NAMERVSOILQZ, // "RVSOILQZ"
                    CoreDefinitions.NAMERVSOILTZ, // "RVSOILTZ"
                    CoreDefinitions.NAMERVSTRAIN, // "RVSTRAIN"
                    CoreDefinitions.NAMERVSTRESS, // "RVSTRESS"
                    CoreDefinitions.NAMESCONCEPT, // "SCONCEPT"
                    CoreDefinitions.NAMESCONMESH, // "SCONMESH"
                    CoreDefinitions.NAMESCONPLIS, // "SCONPLIS"
                    CoreDefinitions.NAMESPROCODE, // "SPROCODE"
                    CoreDefinitions.NAMESPROECCE, // "SPROECCE"
                    CoreDefinitions.NAMESPROHYDR, // "SPROHYDR"
                    CoreDefinitions.NAMESPROMATR, // "SPROMATR"
                    CoreDefinitions.NAMESPROORIE, // "SPROORIE"
                    CoreDefinitions.NAMESPROPILE, // "SPROPILE"
                    CoreDefinitions.NAMESPROSECT, // "SPROSECT"
                    CoreDefinitions.NAMESPROSEGM, // "SPROSEGM"
                    CoreDefinitions.NAMESPROSELE, // "SPROSELE"
                    CoreDefinitions.NAMESPROSOIL, // "SPROSOIL"
                    CoreDefinitions.NAMETDBODNAM, // "TDBODNAM"
                    CoreDefinitions.NAMETDCCNOM, // "TDCCNOM"
                    CoreDefinitions.NAMETDCCRUN, // "TDCCRUN"
                    CoreDefinitions.NAMETDELEM, // "TDELEM"
                    CoreDefinitions.NAMETDFATDAM, // "TDFATDAM"
                    CoreDefinitions.NAMETDGELTH, // "TDGELTH"
                    CoreDefinitions.NAMETDLOAD, // "TDLOAD"
                    CoreDefinitions.NAMETDMATER, // "TDMATER"
                    CoreDefinitions.NAMETDNODE, // "TDNODE"
                    CoreDefinitions.NAMETDPVFATD, // "TDPVFATD"
                    CoreDefinitions.NAMETDRESREF, // "TDRESREF"
                    CoreDefinitions.NAMETDRSNAM, // "TDRSNAM"
                    CoreDefinitions.NAMETDRSPNAM, // "TDRSPNAM"
                    CoreDefinitions.NAMETDSCATTE, // "TDSCATTE"
                    CoreDefinitions.NAMETDSCONC, // "TDSCONC"
                    CoreDefinitions.NAMETDSECT, // "TDSECT"
                    CoreDefinitions.NAMETDSERIES, // "TDSERIES"
                    CoreDefinitions.NAMETDSETNAM, // "TDSETNAM"
                    CoreDefinitions.NAMETDSNCURV, // "TDSNCURV"
                    CoreDefinitions.NAMETDSUPNAM, // "TDSUPNAM"
                    CoreDefinitions.NAMETEXT, // "TEXT"
                    CoreDefinitions.NAMETSCATTER, // "TSCATTER"
                    CoreDefinitions.NAMETSLAYER, // "TSLAYER"
                    CoreDefinitions.NAMETSOILPRF, // "TSOILPRF"
                    CoreDefinitions.NAMEUNITS, // "UNITS"
                    CoreDefinitions.NAMEW0SFORCE, // "W0SFORCE"
                    CoreDefinitions.NAMEW1ACCELE, // "W1ACCELE"
                    CoreDefinitions.NAMEW1EXFORC, // "W1EXFORC"
                    CoreDefinitions.NAMEW1MATRIX, // "W1MATRIX"
                    CoreDefinitions.NAMEW1MOTION, // "W1MOTION"
                    CoreDefinitions.NAMEW1PANEL, // "W1PANEL"
                    CoreDefinitions.NAMEW1PANPRE, // "W1PANPRE"
                    CoreDefinitions.NAMEW1POINT, // "W1POINT"
                    CoreDefinitions.NAMEW1SEXFRC, // "W1SEXFRC"
                    CoreDefinitions.NAMEW1SFORCE, // "W1SFORCE"
                    CoreDefinitions.NAMEW1SMATRX, // "W1SMATRX"
                    CoreDefinitions.NAMEW1VELOCI, // "W1VELOCI"
                    CoreDefinitions.NAMEW2EXFDIF, // "W2EXFDIF"
                    CoreDefinitions.NAMEW2EXFSUM, // "W2EXFSUM"
                    CoreDefinitions.NAMEW2FLUDIF, // "W2FLUDIF"
                    CoreDefinitions.NAMEW2FLUSUM, // "W2FLUSUM"
                    CoreDefinitions.NAMEW2HDRIFT, // "W2HDRIFT"
                    CoreDefinitions.NAMEW2MDRIFT, // "W2MDRIFT"
                    CoreDefinitions.NAMEW2MOTDIF, // "W2MOTDIF"
                    CoreDefinitions.NAMEW2MOTSUM, // "W2MOTSUM"
                    CoreDefinitions.NAMEW2WDDMAT, // "W2WDDMAT"
                    CoreDefinitions.NAMEWBODCON, // "WBODCON"
                    CoreDefinitions.NAMEWBODY, // "WBODY"
                    CoreDefinitions.NAMEWCURRPRF, // "WCURRPRF"
                    CoreDefinitions.NAMEWDRESREF, // "WDRESREF"
                    CoreDefinitions.NAMEWDWACHAR, // "WDWACHAR"
                    CoreDefinitions.NAMEWFKPOINT, // "WFKPOINT"
                    CoreDefinitions.NAMEWFLUIDKN, // "WFLUIDKN"
                    CoreDefinitions.NAMEWGLOBDEF, // "WGLOBDEF"
                    CoreDefinitions.NAMEWGRESPON, // "WGRESPON"
                    CoreDefinitions.NAMEWHYCOEL, // "WHYCOEL"
                    CoreDefinitions.NAMEWHYPREL, // "WHYPREL"
                    CoreDefinitions.NAMEWINPUT, // "WINPUT"
                    CoreDefinitions.NAMEWMRPOINT, // "WMRPOINT"
                    CoreDefinitions.NAMEWSCATTER, // "WSCATTER"
                    CoreDefinitions.NAMEWSECTION, // "WSECTION"
                    CoreDefinitions.NAMEWSURFACE, // "WSURFACE"
                    CoreDefinitions.NAMEWWASUMLO, // "WWASUMLO"
                    CoreDefinitions.NAMEWWAWIKIN, // "WWAWIKIN"
                    CoreDefinitions.NAMEWWGTBUOY, // "WWGTBUOY"
                    CoreDefinitions.NAMEWWINDPRF // "WWINDPRF"
            ];
        }
    }
}
