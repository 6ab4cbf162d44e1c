/*
 * Maps a Sif data type name to a fixed integer place in a merge order, or to -1 when the name is
 * not recognised. The caller's string is upper-cased and right-padded to eight characters, then
 * compared against the NAME constants of CoreDefinitions by a single switch. Each recognised name
 * returns a literal place, except two cases that return the fields n75 and n130. Nothing is stored
 * between calls, so the method can be called in any order and from any number of places.
 */
using System;


namespace MELVENIX.Sesam.SifApi.Core {

    public partial class CoreDefinitions {
        /// <summary>
        /// Returns the merge place for one data type name. A null name throws
        /// NullReferenceException at the ToUpperInvariant call, before any case is tried. An empty
        /// name becomes eight spaces and falls through to -1 unless one of the constants happens to
        /// equal that text.
        /// </summary>
        public static int GetSifDataTypeMergeOrder(string name) {
            // Upper-casing makes the lookup case-insensitive, and the invariant culture keeps it
            // from depending on the machine's locale. PadRight(8) adds trailing spaces only to
            // names shorter than eight characters, so "date" becomes "DATE" followed by four
            // spaces. A short name therefore matches only a constant that carries the same
            // trailing spaces. Names of eight or more characters are compared unchanged, so
            // "GSEPSPEC" matches NAMEGSEPSPEC only if that constant is exactly those eight
            // letters.
            switch (name.ToUpperInvariant().PadRight(8)) 
            {
                // Case order here follows the name, not the place, so the returned numbers jump
                // around. For example ACFD returns 230 while BAHAMAS, a few lines below, returns
                // 67. The place number alone sets the position; moving a case line changes
                // nothing.
                case NAMEACFD:      return 230;
                case NAMEADDATA:    return 231;
                case NAMEAMATRIX:   return 232;
                case NAMEAMDACCL:   return 233;
                case NAMEAMDDAMP:   return 234;
                case NAMEAMDDISP:   return 235;
                case NAMEAMDFREQ:   return 236;
                case NAMEAMDLOAD:   return 237;
                case NAMEAMDMASS:   return 238;
                case NAMEAMDSTIFF:  return 239;
                case NAMEAMDVELO:   return 240;
                case NAMEAME:       return 241;
                case NAMEASTR:      return 242;
                // The BE and BN groups fall in the 56 to 98 band, interleaved with G records. For
                // example BNDISPL returns 57 and BNDOF returns 58, while BEMASS1 returns 70,
                // between GECC's 72 and BELFIX's 69 in numeric order.
                case NAMEBAHAMAS:   return 67;
                case NAMEBEDRAG1:   return 68;
                case NAMEBEISTE:    return 91;
                case NAMEBELFIX:    return 69;
                case NAMEBELLAX:    return 92;
                case NAMEBELLO2:    return 93;
                case NAMEBELOAD1:   return 94;
                case NAMEBEMASS1:   return 70;
                case NAMEBEUSLO:    return 95;
                case NAMEBEUVLO:    return 96;
                case NAMEBEWAKIN:   return 97;
                case NAMEBEWALO1:   return 98;
                case NAMEBGRAV:     return 82;
                case NAMEBLDEP:     return 56;
                case NAMEBNACCLO:   return 86;
                case NAMEBNBCD:     return 59;
                case NAMEBNDISPL:   return 57;
                case NAMEBNDOF:     return 58;
                case NAMEBNIEQ:     return 60;
                case NAMEBNINCO:    return 61;
                case NAMEBNLOAD:    return 87;
                case NAMEBNLOAX:    return 88;
                case NAMEBNMASS:    return 62;
                case NAMEBNTEMP:    return 89;
                // BNTRCOS sits at 5, well ahead of the other BN records (56 and up), right after
                // DATE at 4 and before GUNIVEC at 6.
                case NAMEBNTRCOS:   return 5;
                case NAMEBNWALO:    return 90;
                case NAMEBQDP:      return 63;
                case NAMEBRIGAC:    return 83;
                case NAMEBRIGDI:    return 84;
                case NAMEBRIGVE:    return 85;
                // BROT returns 243 and so joins the 230 to 246 band that also holds the A records,
                // CADATA, CPDATA and GSEPSPEC. This band comes after every R, T and W record with
                // a literal place.
                case NAMEBROT:      return 243;
                case NAMEBSELL:     return 116;
                case NAMECADATA:    return 244;
                case NAMECPDATA:    return 245;
                // DATE is 4 in the opening run HIERARCH 1, IDENT 2, UNITS 3, DATE 4.
                case NAMEDATE:      return 4;
                case NAMEGBARM:     return 32;
                case NAMEGBEAMG:    return 52;
                case NAMEGBOX:      return 33;
                case NAMEGCHAN:     return 34;
                case NAMEGCHANR:    return 35;
                case NAMEGCOORD:    return 65;
                case NAMEGCROINT:   return 71;
                case NAMEGDOBO:     return 36;
                case NAMEGECC:      return 72;
                case NAMEGECCEN:    return 73;
                case NAMEGELINT:    return 74;
                case NAMEGELMNT1:   return 77;
                case NAMEGELMNT2:   return 119;
                case NAMEGELREF1:   return 78;
                // GELSTRP returns the value of n75 rather than a literal. Its place therefore
                // follows that field, and no ordering claim made here about literal places covers
                // it.
                case NAMEGELSTRP:   return CoreDefinitions.n75;
                case NAMEGELTH:     return 37;
                case NAMEGGELDES:   return 38;
                case NAMEGIORH:     return 39;
                case NAMEGIORHR:    return 40;
                case NAMEGLMASS:    return 76;
                case NAMEGLSEC:     return 41;
                case NAMEGLSECR:    return 42;
                case NAMEGNODE:     return 64;
                case NAMEGPGBOX:    return 43;
                case NAMEGPGDOW:    return 44;
                case NAMEGPIPE:     return 45;
                case NAMEGSEPSPEC:  return 246;
                case NAMEGSETMEMB:  return 114;
                case NAMEGSLAYER:   return 47;
                case NAMEGSLPLATE:  return 46;
                case NAMEGSLSOLID:  return 48;
                case NAMEGSLSTIFF:  return 49;
                case NAMEGTONP:     return 50;
                case NAMEGUNIVEC:   return 6;
                case NAMEGUSYI:     return 51;
                // HIERARCH returns 1, the smallest literal place in the switch, so it orders ahead
                // of every other recognised name that has a literal place.
                case NAMEHIERARCH:  return 1;
                case NAMEHSUPSTAT:  return 117;
                case NAMEHSUPTRAN:  return 118;
                case NAMEIDENT:     return 2;
                // IEND gets 248 and TEXT gets 247, the largest literal places here. Both therefore
                // come after every other record that has a literal place, with IEND last.
                case NAMEIEND:      return 248;
                // The M records occupy the consecutive band 7 to 30 in alphabetical order, from
                // MAXDMP 7 to MTRSOL 30. TDMATER follows directly at 31.
                case NAMEMAXDMP:    return 7;
                case NAMEMAXSPR:    return 8;
                case NAMEMCNT:      return 9;
                case NAMEMGDAMP:    return 10;
                case NAMEMGLDAMP:   return 11;
                case NAMEMGLMASS:   return 12;
                case NAMEMGMASS:    return 13;
                case NAMEMGSPRNG:   return 14;
                case NAMEMISOAL:    return 15;
                case NAMEMISOEML:   return 16;
                case NAMEMISOHL:    return 17;
                case NAMEMISOHNL:   return 18;
                case NAMEMISOPL:    return 19;
                case NAMEMISOSEL:   return 20;
                case NAMEMISTEL:    return 21;
                case NAMEMORSMEL:   return 22;
                case NAMEMORSSEL:   return 23;
                case NAMEMORSSOL:   return 24;
                case NAMEMSHGLSP:   return 25;
                case NAMEMTEMP:     return 26;
                case NAMEMTENONL:   return 27;
                case NAMEMTRMEL:    return 28;
                case NAMEMTRSEL:    return 29;
                case NAMEMTRSOL:    return 30;
                // The P records split in two. PDFATPRP and PDSTRESS take 121 and 122 next to the
                // RD records, while PVFATDAM and PVSTRESS take 142 and 143 between RDTRANS 141 and
                // RSUMLOAD 144.
                case NAMEPDFATPRP:  return 121;
                case NAMEPDSTRESS:  return 122;
                case NAMEPVFATDAM:  return 142;
                case NAMEPVSTRESS:  return 143;
                // RBLODCMB (81) and RDRESREF (80) are placed far ahead of the other R records,
                // which start at 123. They sit beside the BRIG and BGRAV entries in the 80s.
                case NAMERBLODCMB:  return 81;
                case NAMERDELLOAD:  return 123;
                case NAMERDELNFOR:  return 124;
                case NAMERDFATDMG:  return 125;
                case NAMERDFORCES:  return 126;
                case NAMERDIELCOR:  return 127;
                case NAMERDMLFACT:  return 128;
                case NAMERDNODBOC:  return 129;
                // RDNODREA returns the field n130 instead of a literal. Its position between
                // RDNODBOC 129 and RDNODRES 131 holds only if that field carries a value in that
                // range.
                case NAMERDNODREA:  return CoreDefinitions.n130;
                case NAMERDNODRES:  return 131;
                case NAMERDNODSUM:  return 132;
                case NAMERDPOINTS:  return 133;
                case NAMERDRESCMB:  return 134;
                case NAMERDRESREF:  return 80;
                case NAMERDSERIES:  return 135;
                case NAMERDSOIDSP:  return 136;
                case NAMERDSOILDI:  return 137;
                case NAMERDSOIPRF:  return 138;
                case NAMERDSTRAIN:  return 139;
                case NAMERDSTRESS:  return 140;
                case NAMERDTRANS:   return 141;
                case NAMERSUMLOAD:  return 144;
                case NAMERSUMMASS:  return 145;
                case NAMERSUMREAC:  return 146;
                case NAMERSUPTRAN:  return 147;
                case NAMERVABSCIS:  return 148;
                case NAMERVELLOAD:  return 149;
                case NAMERVELNFOR:  return 150;
                case NAMERVFATDAM:  return 151;
                case NAMERVFATDMG:  return 152;
                case NAMERVFATDMH:  return 153;
                case NAMERVFATPRP:  return 154;
                case NAMERVFORCES:  return 155;
                case NAMERVMCCRUN:  return 156;
                case NAMERVMPCCR:   return 157;
                case NAMERVMPFOR:   return 158;
                case NAMERVMPMAP:   return 159;
                case NAMERVNODACC:  return 160;
                case NAMERVNODDIS:  return 161;
                case NAMERVNODREA:  return 162;
                case NAMERVNODVEL:  return 163;
                case NAMERVORDINA:  return 164;
                case NAMERVSERIES:  return 165;
                case NAMERVSNCURV:  return 166;
                case NAMERVSOILAY:  return 167;
                case NAMERVSOILBM:  return 168;
                case NAMERVSOILBS:  return 169;
                case NAMERVSOILDM:  return 170;
                case NAMERVSOILPY:  return 171;
                case NAMERVSOILQZ:  return 172;
                case NAMERVSOILTZ:  return 173;
                case NAMERVSTRAIN:  return 174;
                case NAMERVSTRESS:  return 175;
                // The S records take 100 to 112, but SCONCEPT is 112 while the SPRO records run
                // 102 to 111. That puts SCONCEPT after the SPRO records even though it sorts
                // before them by name.
                case NAMESCONCEPT:  return 112;
                case NAMESCONMESH:  return 100;
                case NAMESCONPLIS:  return 101;
                case NAMESPROCODE:  return 102;
                case NAMESPROECCE:  return 103;
                case NAMESPROHYDR:  return 104;
                case NAMESPROMATR:  return 105;
                case NAMESPROORIE:  return 106;
                case NAMESPROPILE:  return 107;
                case NAMESPROSECT:  return 108;
                case NAMESPROSEGM:  return 109;
                case NAMESPROSELE:  return 110;
                case NAMESPROSOIL:  return 111;
                // TDBODNAM returns 228, far from the other TD records (31 to 185 spread out). It
                // sits just before TSCATTER 229 and after WWINDPRF 227.
                case NAMETDBODNAM:  return 228;
                case NAMETDCCNOM:   return 176;
                case NAMETDCCRUN:   return 177;
                case NAMETDELEM:    return 79;
                case NAMETDFATDAM:  return 185;
                case NAMETDGELTH:   return 53;
                case NAMETDLOAD:    return 99;
                case NAMETDMATER:   return 31;
                case NAMETDNODE:    return 66;
                case NAMETDPVFATD:  return 178;
                case NAMETDRESREF:  return 179;
                case NAMETDRSNAM:   return 180;
                case NAMETDRSPNAM:  return 181;
                case NAMETDSCATTE:  return 182;
                case NAMETDSCONC:   return 113;
                case NAMETDSECT:    return 54;
                case NAMETDSERIES:  return 183;
                case NAMETDSETNAM:  return 115;
                case NAMETDSNCURV:  return 184;
                case NAMETDSUPNAM:  return 120;
                // TEXT returns 247, one below IEND.
                case NAMETEXT:      return 247;
                case NAMETSCATTER:  return 229;
                case NAMETSLAYER:   return 55;
                case NAMETSOILPRF:  return 186;
                // UNITS returns 3, so it orders right after IDENT (2) and before DATE (4).
                case NAMEUNITS:     return 3;
                // The W records run from 187 up to 227 in name order, with one exception, noted at
                // WINPUT below.
                case NAMEW0SFORCE:  return 187;
                case NAMEW1ACCELE:  return 188;
                case NAMEW1EXFORC:  return 189;
                case NAMEW1MATRIX:  return 190;
                case NAMEW1MOTION:  return 191;
                case NAMEW1PANEL:   return 192;
                case NAMEW1PANPRE:  return 193;
                case NAMEW1POINT:   return 194;
                case NAMEW1SEXFRC:  return 195;
                case NAMEW1SFORCE:  return 196;
                case NAMEW1SMATRX:  return 197;
                case NAMEW1VELOCI:  return 198;
                case NAMEW2EXFDIF:  return 199;
                case NAMEW2EXFSUM:  return 200;
                case NAMEW2FLUDIF:  return 201;
                case NAMEW2FLUSUM:  return 202;
                case NAMEW2HDRIFT:  return 203;
                case NAMEW2MDRIFT:  return 204;
                case NAMEW2MOTDIF:  return 205;
                case NAMEW2MOTSUM:  return 206;
                case NAMEW2WDDMAT:  return 207;
                case NAMEWBODCON:   return 208;
                case NAMEWBODY:     return 209;
                case NAMEWCURRPRF:  return 211;
                case NAMEWDRESREF:  return 212;
                case NAMEWDWACHAR:  return 213;
                case NAMEWFKPOINT:  return 214;
                case NAMEWFLUIDKN:  return 215;
                case NAMEWGLOBDEF:  return 216;
                case NAMEWGRESPON:  return 217;
                case NAMEWHYCOEL:   return 218;
                case NAMEWHYPREL:   return 219;
                // WINPUT returns 210, out of alphabetical sequence. It is placed between WBODY 209
                // and WCURRPRF 211, so it orders before the WD, WF, WG and later W records despite
                // its name.
                case NAMEWINPUT:    return 210;
                case NAMEWMRPOINT:  return 220;
                case NAMEWSCATTER:  return 221;
                case NAMEWSECTION:  return 222;
                case NAMEWSURFACE:  return 223;
                case NAMEWWASUMLO:  return 224;
                case NAMEWWAWIKIN:  return 225;
                case NAMEWWGTBUOY:  return 226;
                case NAMEWWINDPRF:  return 227;
                // Any name that matches no case, such as a misspelling or a type not listed,
                // returns -1. Because the smallest literal place is 1, -1 never collides with a
                // recognised name's literal place.
                default:
                    return -1;
            }
        }
    }
}
