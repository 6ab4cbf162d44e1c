// Constants of CoreDefinitions that the decoder and other callers use: byte and word sizes of
// the SIN header, the SIN header record names, and the card names without their NAME prefix.

namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    public const int Zero = 0;
    public const int One = 1;
    public const int Four = 4;
    public const int Eight = 8;

    /// <summary>Length of a SIN header record name; its fields start this many bytes after the name.</summary>
    public const int Limit8 = 8;

    public const string SifHeaderIend = "IEND    ";
    public const string SifHeaderExtend = "EXTEND  ";
    public const string SifHeaderFilename = "FILENAME";
    public const string SifHeaderIext = "IEXT    ";
    public const string SifHeaderResults = "RESULTS ";

    /// <summary>Fields of the full IEXT header: NFIELD, a word not used, NIPRL, NIPREA, MRC (two words) and a word not used.</summary>
    public const int SifIextNumberOfFields = 7;

    public const string BAHAMAS = NAMEBAHAMAS;
    public const string BEDRAG1 = NAMEBEDRAG1;
    public const string BEISTE = NAMEBEISTE;
    public const string BELLAX = NAMEBELLAX;
    public const string BELLO2 = NAMEBELLO2;
    public const string BELOAD1 = NAMEBELOAD1;
    public const string BEMASS1 = NAMEBEMASS1;
    public const string BEUSLO = NAMEBEUSLO;
    public const string BEUVLO = NAMEBEUVLO;
    public const string BEWAKIN = NAMEBEWAKIN;
    public const string BEWALO1 = NAMEBEWALO1;
    public const string BLDEP = NAMEBLDEP;
    public const string BNACCLO = NAMEBNACCLO;
    public const string BNBCD = NAMEBNBCD;
    public const string BNDISPL = NAMEBNDISPL;
    public const string BNDOF = NAMEBNDOF;
    public const string BNIEQ = NAMEBNIEQ;
    public const string BNINCO = NAMEBNINCO;
    public const string BNLOAD = NAMEBNLOAD;
    public const string BNLOAX = NAMEBNLOAX;
    public const string BNMASS = NAMEBNMASS;
    public const string BNTEMP = NAMEBNTEMP;
    public const string BNWALO = NAMEBNWALO;
    public const string BQDP = NAMEBQDP;
    public const string GCOORD = NAMEGCOORD;
    public const string GELMNT1 = NAMEGELMNT1;
    public const string GELREF1 = NAMEGELREF1;
    public const string GNODE = NAMEGNODE;
    public const string GSETMEMB = NAMEGSETMEMB;
    public const string HIERARCH = NAMEHIERARCH;
    public const string HSUPTRAN = NAMEHSUPTRAN;
    public const string PVFATDAM = NAMEPVFATDAM;
    public const string RDPOINTS = NAMERDPOINTS;
    public const string RVELNFOR = NAMERVELNFOR;
    public const string RVFATDAM = NAMERVFATDAM;
    public const string RVFATDMG = NAMERVFATDMG;
    public const string RVFATPRP = NAMERVFATPRP;
    public const string RVFORCES = NAMERVFORCES;
    public const string RVNODACC = NAMERVNODACC;
    public const string RVNODDIS = NAMERVNODDIS;
    public const string RVNODREA = NAMERVNODREA;
    public const string RVNODVEL = NAMERVNODVEL;
    public const string RVSTRAIN = NAMERVSTRAIN;
    public const string RVSTRESS = NAMERVSTRESS;
    public const string SCONCEPT = NAMESCONCEPT;
    public const string SCONMESH = NAMESCONMESH;
    public const string SCONPLIS = NAMESCONPLIS;
    public const string TDELEM = NAMETDELEM;
    public const string TDFATDAM = NAMETDFATDAM;
    public const string TDNODE = NAMETDNODE;
    public const string TDSCONC = NAMETDSCONC;
    public const string WHYCOEL = NAMEWHYCOEL;
    public const string WHYPREL = NAMEWHYPREL;
}
