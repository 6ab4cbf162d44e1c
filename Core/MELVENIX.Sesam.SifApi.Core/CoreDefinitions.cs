/*
 * Holds shared name constants and static helpers for reading and writing SIF data. Most name
 * constants are blank-padded to eight characters, the width of NAMEBLANK. The helpers pad card
 * text to a fixed width and turn doubles into 4-byte floats. They read integers and ASCII strings
 * out of byte buffers and normalise raw data arrays so that they start with an nField count. They
 * also sort SesamFiniteElementType values by dimension, shape, midside nodes and unit-domain
 * reference points. The methods keep no state, but GetFloatsFromData writes into a buffer the
 * caller supplies, and GetIntegerArrayFromBytes moves the caller's read position forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;
using Debug = System.Diagnostics.Debug;

namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    public const int n75 = 75;
    public const int n130 = 130;
    public const string NAMEFORMAT16 = "FORMAT16";
    public const string NAMEFORMAT24 = "FORMAT24";
    public const string NAMESINEXT = ".SIN";
    /// <summary>
    /// A value of -1 lies outside every zero-based array index, so it cannot be mistaken for a real
    /// position.
    /// </summary>
    public const int NotInitializedSifIndex = -1;

    /// <summary>
    /// The length of this constant, eight, is the width that NormaliseData pads type names to
    /// before it tests them.
    /// </summary>
    public const string NAMEBLANK = "        ";
    public const string NAMEBNDOFTOP = "BNDOFTOP";
    public const string NAMEBNTRCOSTOP = "BNTRCOSTOP";
	/// <summary>
	/// Each name from here on is padded with trailing blanks to exactly eight characters, so it
	/// only matches an equally padded string; trim it before comparing with unpadded keys such as
	/// the case labels in GetExpectedNfield.
	/// </summary>
	public const string NAMEACFD = "ACFD    ";
	public const string NAMEADDATA = "ADDATA  ";
	public const string NAMEAMATRIX = "AMATRIX ";
	public const string NAMEAMDACCL = "AMDACCL ";
	public const string NAMEAMDDAMP = "AMDDAMP ";
	public const string NAMEAMDDISP = "AMDDISP ";
	public const string NAMEAMDFREQ = "AMDFREQ ";
	public const string NAMEAMDLOAD = "AMDLOAD ";
	public const string NAMEAMDMASS = "AMDMASS ";
	public const string NAMEAMDSTIFF = "AMDSTIFF";
	public const string NAMEAMDVELO = "AMDVELO ";
	public const string NAMEAME = "AME     ";
	public const string NAMEASTR = "ASTR    ";
	public const string NAMEBAHAMAS = "BAHAMAS ";
	public const string NAMEBEDRAG1 = "BEDRAG1 ";
	public const string NAMEBEISTE = "BEISTE  ";
	public const string NAMEBELFIX = "BELFIX  ";
	public const string NAMEBELLAX = "BELLAX  ";
	public const string NAMEBELLO2 = "BELLO2  ";
	public const string NAMEBELOAD1 = "BELOAD1 ";
	public const string NAMEBEMASS1 = "BEMASS1 ";
	public const string NAMEBEUSLO = "BEUSLO  ";
	public const string NAMEBEUVLO = "BEUVLO  ";
	public const string NAMEBEWAKIN = "BEWAKIN ";
	public const string NAMEBEWALO1 = "BEWALO1 ";
	public const string NAMEBGRAV = "BGRAV   ";
	public const string NAMEBLDEP = "BLDEP   ";
	public const string NAMEBNACCLO = "BNACCLO ";
	public const string NAMEBNBCD = "BNBCD   ";
	public const string NAMEBNDISPL = "BNDISPL ";
	public const string NAMEBNDOF = "BNDOF   ";
	public const string NAMEBNIEQ = "BNIEQ   ";
	public const string NAMEBNINCO = "BNINCO  ";
	public const string NAMEBNLOAD = "BNLOAD  ";
	public const string NAMEBNLOAX = "BNLOAX  ";
	public const string NAMEBNMASS = "BNMASS  ";
	public const string NAMEBNTEMP = "BNTEMP  ";
	public const string NAMEBNTRCOS = "BNTRCOS ";
	public const string NAMEBNWALO = "BNWALO  ";
	public const string NAMEBQDP = "BQDP    ";
	public const string NAMEBRIGAC = "BRIGAC  ";
	public const string NAMEBRIGDI = "BRIGDI  ";
	public const string NAMEBRIGVE = "BRIGVE  ";
	public const string NAMEBROT = "BROT    ";
	public const string NAMEBSELL = "BSELL   ";
	public const string NAMECADATA = "CADATA  ";
	public const string NAMECPDATA = "CPDATA  ";
	public const string NAMEDATE = "DATE    ";
	public const string NAMEGBARM = "GBARM   ";
	public const string NAMEGBEAMG = "GBEAMG  ";
	public const string NAMEGBOX = "GBOX    ";
	public const string NAMEGCHAN = "GCHAN   ";
	public const string NAMEGCHANR = "GCHANR  ";
	public const string NAMEGCOORD = "GCOORD  ";
	public const string NAMEGCROINT = "GCROINT ";
	public const string NAMEGDOBO = "GDOBO   ";
	public const string NAMEGECC = "GECC    ";
	public const string NAMEGECCEN = "GECCEN  ";
	public const string NAMEGELINT = "GELINT  ";
	public const string NAMEGELMNT1 = "GELMNT1 ";
	public const string NAMEGELMNT2 = "GELMNT2 ";
	public const string NAMEGELREF1 = "GELREF1 ";
	public const string NAMEGELSTRP = "GELSTRP ";
	public const string NAMEGELTH = "GELTH   ";
	public const string NAMEGGELDES = "GGELDES ";
	public const string NAMEGIORH = "GIORH   ";
	public const string NAMEGIORHR = "GIORHR  ";
	public const string NAMEGLMASS = "GLMASS  ";
	public const string NAMEGLSEC = "GLSEC   ";
	public const string NAMEGLSECR = "GLSECR  ";
	public const string NAMEGNODE = "GNODE   ";
	public const string NAMEGPGBOX = "GPGBOX  ";
	public const string NAMEGPGDOW = "GPGDOW  ";
	public const string NAMEGPIPE = "GPIPE   ";
	public const string NAMEGSEPSPEC = "GSEPSPEC";
	public const string NAMEGSETMEMB = "GSETMEMB";
	public const string NAMEGSLAYER = "GSLAYER ";
	public const string NAMEGSLPLATE = "GSLPLATE";
	public const string NAMEGSLSOLID = "GSLSOLID";
	public const string NAMEGSLSTIFF = "GSLSTIFF";
	public const string NAMEGTONP = "GTONP   ";
	public const string NAMEGUNIVEC = "GUNIVEC ";
	public const string NAMEGUSYI = "GUSYI   ";
	public const string NAMEHIERARCH = "HIERARCH";
	public const string NAMEHSUPSTAT = "HSUPSTAT";
	public const string NAMEHSUPTRAN = "HSUPTRAN";
	public const string NAMEIDENT = "IDENT   ";
	public const string NAMEIEND = "IEND    ";
	public const string NAMEMAXDMP = "MAXDMP  ";
	public const string NAMEMAXSPR = "MAXSPR  ";
	public const string NAMEMCNT = "MCNT    ";
	public const string NAMEMGDAMP = "MGDAMP  ";
	public const string NAMEMGLDAMP = "MGLDAMP ";
	public const string NAMEMGLMASS = "MGLMASS ";
	public const string NAMEMGMASS = "MGMASS  ";
	public const string NAMEMGSPRNG = "MGSPRNG ";
	public const string NAMEMISOAL = "MISOAL  ";
	public const string NAMEMISOEML = "MISOEML ";
	public const string NAMEMISOHL = "MISOHL  ";
	public const string NAMEMISOHNL = "MISOHNL ";
	public const string NAMEMISOPL = "MISOPL  ";
	public const string NAMEMISOSEL = "MISOSEL ";
	public const string NAMEMISTEL = "MISTEL  ";
	public const string NAMEMORSMEL = "MORSMEL ";
	public const string NAMEMORSSEL = "MORSSEL ";
	public const string NAMEMORSSOL = "MORSSOL ";
	public const string NAMEMSHGLSP = "MSHGLSP ";
	public const string NAMEMTEMP = "MTEMP   ";
	public const string NAMEMTENONL = "MTENONL ";
	public const string NAMEMTRMEL = "MTRMEL  ";
	public const string NAMEMTRSEL = "MTRSEL  ";
	public const string NAMEMTRSOL = "MTRSOL  ";
	public const string NAMEPDFATPRP = "PDFATPRP";
	public const string NAMEPDSTRESS = "PDSTRESS";
	public const string NAMEPVFATDAM = "PVFATDAM";
	public const string NAMEPVSTRESS = "PVSTRESS";
	public const string NAMERBLODCMB = "RBLODCMB";
	public const string NAMERDELLOAD = "RDELLOAD";
	public const string NAMERDELNFOR = "RDELNFOR";
	public const string NAMERDFATDMG = "RDFATDMG";
	public const string NAMERDFORCES = "RDFORCES";
	public const string NAMERDIELCOR = "RDIELCOR";
	public const string NAMERDMLFACT = "RDMLFACT";
	public const string NAMERDNODBOC = "RDNODBOC";
	public const string NAMERDNODREA = "RDNODREA";
	public const string NAMERDNODRES = "RDNODRES";
	public const string NAMERDNODSUM = "RDNODSUM";
	public const string NAMERDPOINTS = "RDPOINTS";
	public const string NAMERDRESCMB = "RDRESCMB";
	public const string NAMERDRESREF = "RDRESREF";
	public const string NAMERDSERIES = "RDSERIES";
	public const string NAMERDSOIDSP = "RDSOIDSP";
	public const string NAMERDSOILDI = "RDSOILDI";
	public const string NAMERDSOIPRF = "RDSOIPRF";
	public const string NAMERDSTRAIN = "RDSTRAIN";
	public const string NAMERDSTRESS = "RDSTRESS";
	public const string NAMERDTRANS = "RDTRANS ";
	public const string NAMERSUMLOAD = "RSUMLOAD";
	public const string NAMERSUMMASS = "RSUMMASS";
	public const string NAMERSUMREAC = "RSUMREAC";
	public const string NAMERSUPTRAN = "RSUPTRAN";
	public const string NAMERVABSCIS = "RVABSCIS";
	public const string NAMERVELLOAD = "RVELLOAD";
	public const string NAMERVELNFOR = "RVELNFOR";
	public const string NAMERVFATDAM = "RVFATDAM";
	public const string NAMERVFATDMG = "RVFATDMG";
	public const string NAMERVFATDMH = "RVFATDMH";
	public const string NAMERVFATPRP = "RVFATPRP";
	public const string NAMERVFORCES = "RVFORCES";
	public const string NAMERVMCCRUN = "RVMCCRUN";
	public const string NAMERVMPCCR = "RVMPCCR ";
	public const string NAMERVMPFOR = "RVMPFOR ";
	public const string NAMERVMPMAP = "RVMPMAP ";
	public const string NAMERVNODACC = "RVNODACC";
	public const string NAMERVNODDIS = "RVNODDIS";
	public const string NAMERVNODREA = "RVNODREA";
	public const string NAMERVNODVEL = "RVNODVEL";
	public const string NAMERVORDINA = "RVORDINA";
	public const string NAMERVSERIES = "RVSERIES";
	public const string NAMERVSNCURV = "RVSNCURV";
	public const string NAMERVSOILAY = "RVSOILAY";
	public const string NAMERVSOILBM = "RVSOILBM";
	public const string NAMERVSOILBS = "RVSOILBS";
	public const string NAMERVSOILDM = "RVSOILDM";
	public const string NAMERVSOILPY = "RVSOILPY";
	public const string NAMERVSOILQZ = "RVSOILQZ";
	public const string NAMERVSOILTZ = "RVSOILTZ";
	public const string NAMERVSTRAIN = "RVSTRAIN";
	public const string NAMERVSTRESS = "RVSTRESS";
	public const string NAMESCONCEPT = "SCONCEPT";
	public const string NAMESCONMESH = "SCONMESH";
	public const string NAMESCONPLIS = "SCONPLIS";
	public const string NAMESPROCODE = "SPROCODE";
	public const string NAMESPROECCE = "SPROECCE";
	public const string NAMESPROHYDR = "SPROHYDR";
	public const string NAMESPROMATR = "SPROMATR";
	public const string NAMESPROORIE = "SPROORIE";
	public const string NAMESPROPILE = "SPROPILE";
	public const string NAMESPROSECT = "SPROSECT";
	public const string NAMESPROSEGM = "SPROSEGM";
	public const string NAMESPROSELE = "SPROSELE";
	public const string NAMESPROSOIL = "SPROSOIL";
	public const string NAMETDBODNAM = "TDBODNAM";
	public const string NAMETDCCNOM = "TDCCNOM ";
	public const string NAMETDCCRUN = "TDCCRUN ";
	public const string NAMETDELEM = "TDELEM  ";
	public const string NAMETDFATDAM = "TDFATDAM";
	public const string NAMETDGELTH = "TDGELTH ";
	public const string NAMETDLOAD = "TDLOAD  ";
	public const string NAMETDMATER = "TDMATER ";
	public const string NAMETDNODE = "TDNODE  ";
	public const string NAMETDPVFATD = "TDPVFATD";
	public const string NAMETDRESREF = "TDRESREF";
	public const string NAMETDRSNAM = "TDRSNAM ";
	public const string NAMETDRSPNAM = "TDRSPNAM";
	public const string NAMETDSCATTE = "TDSCATTE";
	public const string NAMETDSCONC = "TDSCONC ";
	public const string NAMETDSECT = "TDSECT  ";
	public const string NAMETDSERIES = "TDSERIES";
	public const string NAMETDSETNAM = "TDSETNAM";
	public const string NAMETDSNCURV = "TDSNCURV";
	public const string NAMETDSUPNAM = "TDSUPNAM";
	public const string NAMETEXT = "TEXT    ";
	public const string NAMETSCATTER = "TSCATTER";
	public const string NAMETSLAYER = "TSLAYER ";
	public const string NAMETSOILPRF = "TSOILPRF";
	public const string NAMEUNITS = "UNITS   ";
	public const string NAMEW0SFORCE = "W0SFORCE";
	public const string NAMEW1ACCELE = "W1ACCELE";
	public const string NAMEW1EXFORC = "W1EXFORC";
	public const string NAMEW1MATRIX = "W1MATRIX";
	public const string NAMEW1MOTION = "W1MOTION";
	public const string NAMEW1PANEL = "W1PANEL ";
	public const string NAMEW1PANPRE = "W1PANPRE";
	public const string NAMEW1POINT = "W1POINT ";
	public const string NAMEW1SEXFRC = "W1SEXFRC";
	public const string NAMEW1SFORCE = "W1SFORCE";
	public const string NAMEW1SMATRX = "W1SMATRX";
	public const string NAMEW1VELOCI = "W1VELOCI";
	public const string NAMEW2EXFDIF = "W2EXFDIF";
	public const string NAMEW2EXFSUM = "W2EXFSUM";
	public const string NAMEW2FLUDIF = "W2FLUDIF";
	public const string NAMEW2FLUSUM = "W2FLUSUM";
	public const string NAMEW2HDRIFT = "W2HDRIFT";
	public const string NAMEW2MDRIFT = "W2MDRIFT";
	public const string NAMEW2MOTDIF = "W2MOTDIF";
	public const string NAMEW2MOTSUM = "W2MOTSUM";
	public const string NAMEW2WDDMAT = "W2WDDMAT";
	public const string NAMEWBODCON = "WBODCON ";
	public const string NAMEWBODY = "WBODY   ";
	public const string NAMEWCURRPRF = "WCURRPRF";
	public const string NAMEWDRESREF = "WDRESREF";
	public const string NAMEWDWACHAR = "WDWACHAR";
	public const string NAMEWFKPOINT = "WFKPOINT";
	public const string NAMEWFLUIDKN = "WFLUIDKN";
	public const string NAMEWGLOBDEF = "WGLOBDEF";
	public const string NAMEWGRESPON = "WGRESPON";
	public const string NAMEWHYCOEL = "WHYCOEL ";
	public const string NAMEWHYPREL = "WHYPREL ";
	public const string NAMEWINPUT = "WINPUT  ";
	public const string NAMEWMRPOINT = "WMRPOINT";
	public const string NAMEWSCATTER = "WSCATTER";
	public const string NAMEWSECTION = "WSECTION";
	public const string NAMEWSURFACE = "WSURFACE";
	public const string NAMEWWASUMLO = "WWASUMLO";
	public const string NAMEWWAWIKIN = "WWAWIKIN";
	public const string NAMEWWGTBUOY = "WWGTBUOY";
	public const string NAMEWWINDPRF = "WWINDPRF";


    /// <summary>
    /// Returns a new array one element longer, with the old values moved up by one and element 0
    /// set to the new total length, so the count includes itself: [7, 8] becomes [3, 7, 8].
    /// </summary>
    public static double[] ResizeAndShiftRight(double[] arrayIn)
    {
        // An empty input gets no length prefix and comes back as the same instance.
        if (arrayIn.Length == 0)
        {
            return arrayIn;
        }
        else
        {
            var output = new double[arrayIn.Length + 1];
            System.Array.Copy(arrayIn, 0, output, 1, arrayIn.Length);
            output[0] = output.Length;
            return output;
        }
    }

    /// <summary>
    /// Undoes the prefix by returning a copy without its first element: [3, 7, 8] becomes [7, 8].
    /// </summary>
    public static double[] ResizeAndShiftLeft(double[] arrayIn)
    {
        // Arrays of length 0 or 1 are returned as the same instance, so a single-element array
        // keeps its only value instead of becoming empty.
        if (arrayIn.Length <= 1)
        {
            return arrayIn;
        }
        else
        {
            var output = new double[arrayIn.Length - 1];
            System.Array.Copy(arrayIn, 1, output, 0, output.Length);
            return output;
        }
    }

    /// <summary>
    /// Normalises a raw double[] data array loaded from a SIF file so that it starts with its nField count.
    /// The leading value of the raw array is dropped first; the remainder is either trimmed to its record
    /// boundary when it already starts with a valid nField, or prefixed with the expected nField.
    /// </summary>
    public static double[] NormaliseData(string dataType, double[] rawData)
    {
        // Null or empty input is returned as it is, with no copy made.
        if (rawData == null || rawData.Length == 0)
        {
            return rawData;
        }

        // A null type name is treated as empty. The name is upper-cased and trimmed, then padded
        // to eight characters; a name longer than eight is left at its full length.
        var normalisedDataType = (dataType ?? string.Empty).ToUpperInvariant().Trim();
        if (normalisedDataType.Length < CoreDefinitions.NAMEBLANK.Length)
        {
            normalisedDataType = normalisedDataType.PadRight(CoreDefinitions.NAMEBLANK.Length);
        }

        // Types that IsLengthFirstDataType accepts are returned untouched, keeping their leading
        // value.
        if (IsLengthFirstDataType(normalisedDataType))
        {
            return rawData;
        }

        // This drops the leading raw value. Because of how ResizeAndShiftLeft works, a one-element
        // input comes back whole, and its single value is then treated as data.
        var shiftedData = ResizeAndShiftLeft(rawData);
        if (shiftedData.Length == 0)
        {
            return new double[1];
        }

        // GetExpectedNfield is given the trimmed name because its case labels have no padding:
        // "gnode" becomes "GNODE   ", then "GNODE", which gives 5.
        var expectedNfield = GetExpectedNfield(normalisedDataType.TrimEnd());

        // Is the array already correctly structured?
        bool alreadyHasRecords = false;
        // For a known type, the int cast truncates, so a first value of 5.7 counts as 5. For
        // GNODE, the shifted array [5, 1, 2, 3, 4, 9] passes: its first value is 5 and its length
        // of 6 is greater than 5.
        if (expectedNfield > 0)
        {
            // Known type: first value must equal the expected nField.
            alreadyHasRecords = ((int)shiftedData[0] == expectedNfield && shiftedData.Length > expectedNfield);
        }
        else
        {
            // Unknown type: first value must be an integer fitting the array in blocks of four.
            int firstVal = (int)shiftedData[0];
            // For an unknown type, the first value must be a positive whole number within 1e-9 and
            // smaller than the array length.
            if (firstVal > 0
                && firstVal < shiftedData.Length
                && Math.Abs(shiftedData[0] - firstVal) < 1e-9)
            {
                // The integer division rounds firstVal + 1 up to a multiple of four, so the array
                // must fill whole four-value blocks. A firstVal of 6 or 7 needs length 8, and a
                // firstVal of 8 needs length 12.
                int blockCount = (firstVal + 4) / 4;
                alreadyHasRecords = shiftedData.Length == blockCount * 4;
            }
        }

        // The kept length is the count plus the values it counts, and anything after that is cut
        // off. An unknown array whose first value is 6 and whose length is 8 is cut to 7; GNODE
        // [5, 1, 2, 3, 4, 9, 0] is cut to 6.
        if (alreadyHasRecords)
        {
            // Data is already correctly formatted - trim to exact record boundary.
            int validLen = Math.Min((int)shiftedData[0] + 1, shiftedData.Length);
            // When nothing follows the counted values, the shifted array itself is returned
            // without a further copy.
            if (validLen == shiftedData.Length)
            {
                return shiftedData;
            }
            var trimmed = new double[validLen];
            Array.Copy(shiftedData, trimmed, validLen);
            return trimmed;
        }

        // Prepend the expected nField (or the array length when unknown).
        int nFieldToUse = expectedNfield > 0 ? expectedNfield : shiftedData.Length;
        var fixed_data = new double[shiftedData.Length + 1];
        fixed_data[0] = nFieldToUse;
        Array.Copy(shiftedData, 0, fixed_data, 1, shiftedData.Length);
        return fixed_data;
    }

    /// <summary>
    /// Returns the expected nField for a well-known data type, or -1 if unknown.
    /// </summary>
	private static int GetExpectedNfield(string dataType)
	{
		// Matching is exact and case-sensitive against upper-case unpadded names. Any other
		// string, including a padded one, gives -1, which NormaliseData handles as an unknown
		// type.
		switch (dataType)
		{
			// nField = 5
			case "GCOORD": return 5;
			case "GNODE": return 5;
			case "GUNIVEC": return 5;
			case "GECCEN": return 5;
			case "GELTH": return 5;
			// nField = 11: BNTRCOS
			case "BNTRCOS": return 11;
			// nField = 4: BNDOF
			case "BNDOF": return 4;
			// nField = 9: GPIPE
			case "GPIPE": return 9;
			// nField = 20: GBEAMG
			case "GBEAMG": return 20;
			// nField = 13: GIORH
			case "GIORH": return 13;
			// nField = 15: GIORHR
			case "GIORHR": return 15;
			// nField = 11: GBOX
			case "GBOX": return 11;
			// nField = 11: GLSEC
			case "GLSEC": return 11;
			// nField = 12: GLSECR
			case "GLSECR": return 12;
			// nField = 12: GCHAN
			case "GCHAN": return 12;
			// nField = 13: GCHANR
			case "GCHANR": return 13;
			// nField = 9: GBARM
			case "GBARM": return 9;
			// nField = 13: GTONP
			case "GTONP": return 13;
			// nField = 15: GUSYI
			case "GUSYI": return 15;
			// nField = 11: GDOBO
			case "GDOBO": return 11;
			// nField = 9: MISOSEL
			case "MISOSEL": return 9;
			// nField = 18: MORSMEL
			case "MORSMEL": return 18;
			// nField = 8: BGRAV
			case "BGRAV": return 8;
			case "IDENT": return 4;
			case "IEND": return 2;
			default: return -1;
		}
	}

	/// <summary>
	/// The card text is padded on the right with spaces to the given length and encoded as ASCII,
	/// where each non-ASCII character becomes '?'. PadRight never shortens, so text longer than the
	/// length yields more bytes than length.
	/// </summary>
	public static byte[] GetTheBytes(string lineToWrite, CardType cardType, int length)
    {
      const string tab = "        ";
      string outputSt;
      // For GROUP_FIXED_NOT_ELEMENT, eight spaces come before the text and count toward the
      // length. "ABC" with length 10 then gives 11 bytes, since the 11 characters already exceed
      // 10.
      if (cardType == CardType.GROUP_FIXED_NOT_ELEMENT)
      {
        outputSt = (tab + lineToWrite).PadRight(length);
      }
      else
      {
        outputSt =  lineToWrite.PadRight(length);
      }
      return Encoding.ASCII.GetBytes(outputSt);
    }

    /// <summary>
    /// Allocates exactly four bytes per value and fills them from offset 0 using the overload
    /// below. The result is the byte array itself, returned as an IEnumerable.
    /// </summary>
    public static IEnumerable<byte> GetFloatsFromData(double[] data)
    {
      var byteList = new byte[4 * data.Length];
      GetFloatsFromData(data, ref byteList, 0);
      return byteList;
    }


    /// <summary>
    /// Each double is narrowed to a float, which loses precision; values beyond float range become
    /// infinity. The floats are then copied as raw bytes in machine byte order.
    /// </summary>
    public static unsafe void GetFloatsFromData(double[] data, ref byte[] byteList, int offsetBytes)
    {
      var floatData = new float[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        floatData[i] = (float)data[i];
      }
      // The caller must pass a non-empty data array and a buffer holding at least offsetBytes + 4
      // × data.Length bytes. Taking the address of element 0 of an empty array throws, and
      // MemoryCopy only checks against the size stated here, not the real buffer.
      fixed (byte* bp = &byteList[offsetBytes])
      fixed (float* src = &floatData[0])
          System.Buffer.MemoryCopy(source: src, destination: bp, destinationSizeInBytes: 4 * data.Length, sourceBytesToCopy: 4 * data.Length);
    }

    /// <summary>
    /// Reads arrayLength consecutive 4-byte integers in machine byte order, starting at
    /// nextPosition. Because nextPosition is passed by ref and moved forward 4 bytes per value, the
    /// caller can keep reading after the array.
    /// </summary>
    public static int[] GetIntegerArrayFromBytes(int arrayLength, ref byte[] headerAreaBytes, ref int nextPosition)
    {
        var integerArray = new int[arrayLength];
        // Starting at position 8 with length 3, this reads offsets 8, 12 and 16 and leaves
        // nextPosition at 20. A length of 0 returns an empty array and leaves the position
        // unchanged.
        for (int i = 0; i < arrayLength; i++)
        {
            integerArray[i] = BitConverter.ToInt32(headerAreaBytes, nextPosition);
            nextPosition = nextPosition + sizeof(int);
        }
        return integerArray;
    }

    /// <summary>
    /// Gets the string from a byte array. The array is supposed to contain ASCII values and the conversion is done as is
    /// without any protection wrt other types of encoding.
    /// </summary>
    /// <param name="inputDataBytes">The input data bytes.</param>
    /// <param name="startIndex">The start index.</param>
    /// <param name="lengthOfString">The length of string.</param>
    /// <returns></returns>
    public static string GetStringFromByteArray(byte[] inputDataBytes, int startIndex, int lengthOfString)
    {
        // Convert.ToChar maps each byte straight to the character with the same code, so bytes
        // above 127 become Latin-1 characters rather than raising errors. Reading past the end of
        // the array throws IndexOutOfRangeException.
        string outputStr = string.Empty;
        for (int i = startIndex; i < startIndex + lengthOfString; i++)
        {
            outputStr = outputStr + Convert.ToChar(inputDataBytes[i]);
        }
        return outputStr;
    }


    /// <summary>
    /// Sorts each element type into one dimension class; the names of these classes are used as
    /// they stand.
    /// </summary>
    public static SesamFiniteElementTypeDimension GetSesamFiniteElementTypeDimension(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.BEAS:
            case SesamFiniteElementType.SECB:
            case SesamFiniteElementType.BTSS:
                return SesamFiniteElementTypeDimension.Dim1Db;
            case SesamFiniteElementType.TESS:
                return SesamFiniteElementTypeDimension.Dim1Dm;
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.SCQS:
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THTS:
            case SesamFiniteElementType.THQS:
                return SesamFiniteElementTypeDimension.Dim2Ds;
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.LQUA:
                return SesamFiniteElementTypeDimension.Dim2Dm;
            case SesamFiniteElementType.IHEX:
            case SesamFiniteElementType.LHEX:
            case SesamFiniteElementType.IPRI:
            case SesamFiniteElementType.ITET:
            case SesamFiniteElementType.TPRI:
            case SesamFiniteElementType.TETR:
                return SesamFiniteElementTypeDimension.Dim3D;
            // The types listed here and any type not listed both give NoDimension, so adding a
            // type to this list does not change its result.
            case SesamFiniteElementType.GMAS:
            case SesamFiniteElementType.GLMA:
            case SesamFiniteElementType.GLDA:
            case SesamFiniteElementType.AXIS:
            case SesamFiniteElementType.AXDA:
            case SesamFiniteElementType.GSPR:
            case SesamFiniteElementType.GDAM:
            case SesamFiniteElementType.MCTS:
            case SesamFiniteElementType.MCQS:
                return SesamFiniteElementTypeDimension.NoDimension;
            default:
                return SesamFiniteElementTypeDimension.NoDimension;
        }
    }

    /// <summary>
    /// Returns true if the element type is supported by SESTRA.
    /// The element (should) have its own prototype and is not some user defined element (USmacro).
    /// </summary>
    /// <param name="elementType"></param>
    /// <returns></returns>
    public static bool IsImplementedInSestra(SesamFiniteElementType elementType)
    {
        // GSPR and GLSH return true here, yet GetSesamFiniteElementTypeDimension gives both
        // NoDimension, so being in this set says nothing about an element's dimension.
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.LQUA:
            case SesamFiniteElementType.TESS:
            case SesamFiniteElementType.BEAS:
            case SesamFiniteElementType.GSPR:
            case SesamFiniteElementType.IHEX:
            case SesamFiniteElementType.LHEX:
            case SesamFiniteElementType.BTSS:
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.SCQS:
            case SesamFiniteElementType.IPRI:
            case SesamFiniteElementType.ITET:
            case SesamFiniteElementType.TPRI:
            case SesamFiniteElementType.TETR:
            case SesamFiniteElementType.GLSH:
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THTS:
            case SesamFiniteElementType.THQS:
                return true;
            default:
                return false;
        }
    }


    /// <summary>
    /// Only the eight listed types return true; every other value returns false, including types
    /// this method does not know.
    /// </summary>
    public static bool GetElementHasMidsideNodes(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.ILST:
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.IHEX:
            case SesamFiniteElementType.BTSS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.SCQS:
            case SesamFiniteElementType.IPRI:
            case SesamFiniteElementType.ITET:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns a new two-point list each call: point 1 at (0, 0, -1) and point 2 at (0, 0, 1).
    /// Triangles and quadrilaterals get the same in-plane origin here, whereas the centre and
    /// centroid methods below give triangles (1/3, 1/3).
    /// </summary>
    public static List<Point> GetUnitDomainBottomAndTopCoordinates(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.LQUA:
            case SesamFiniteElementType.IHEX:
            case SesamFiniteElementType.LHEX:
            // In Area
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.SCQS:
            // In Volume
            case SesamFiniteElementType.IPRI:
            case SesamFiniteElementType.ITET:
            case SesamFiniteElementType.TPRI:
            case SesamFiniteElementType.TETR:
            // Shell
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THTS:
            case SesamFiniteElementType.THQS:
                return [new Point(idIn: 1, xIn: 0, yIn: 0, zIn: -1), new Point(idIn: 2, xIn: 0, yIn: 0, zIn: 1)];
            default:
                // Any type not listed, such as a beam, spring or mass element, throws
                // NotImplementedException instead of returning an empty list.
                throw new NotImplementedException("CoreDefinitions.GetUnitDomainBottomAndTopCoordinates -- Illegal element type -- elementType = " + elementType.ToString());
        }
    }


    /// <summary>
    /// Accepts only the triangle and quadrilateral area and shell types, and returns a new
    /// two-point list with ids 1 and 2.
    /// </summary>
    public static List<Point> GetUnitDomainLowerAndUpperCentreNaturalCoordinates(SesamFiniteElementType elementType)
    {
        // Triangles use (1/3, 1/3) in-plane and quadrilaterals use (0, 0), each with z = -1 for
        // the lower point and z = +1 for the upper point.
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            // In Area
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            // Shell
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.THTS:
                return [new Point(idIn: 1, xIn: 1 / (double)3, yIn: 1 / (double)3, zIn: -1), new Point(idIn: 2, xIn: 1 / (double)3, yIn: 1 / (double)3, zIn: 1)];
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.LQUA:
            // In Area
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.SCQS:
            // Shell
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THQS:
                return [new Point(idIn: 1, xIn: 0, yIn: 0, zIn: -1), new Point(idIn: 2, xIn: 0, yIn: 0, zIn: 1)];
            default:
                // Solids such as IHEX, LHEX, ITET and TETR are accepted by
                // GetUnitDomainBottomAndTopCoordinates but throw here, so callers must first
                // narrow the type to a 2D one.
                throw new NotImplementedException("CoreDefinitions.GetUnitDomainLowerAndUpperCentreNaturalCoordinates -- Illegal element type -- elementType = " + elementType.ToString());
        }
    }


    /// <summary>
    /// The same in-plane points as the lower/upper centre method, but with z = 0, and as a single
    /// point with id 1; it supports and rejects the same types.
    /// </summary>
    public static Point GetUnitDomainCentroidNaturalCoordinates(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            // In Area
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            // Shell
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.THTS:
                return new Point(idIn: 1, xIn: 1 / (double)3, yIn: 1 / (double)3, zIn: 0);
            case SesamFiniteElementType.IQQE:
            case SesamFiniteElementType.LQUA:
            // In Area
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.SCQS:
            // Shell
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THQS:
                return new Point(idIn: 1, xIn: 0, yIn: 0, zIn: 0);
            default:
                throw new NotImplementedException("CoreDefinitions.GetUnitDomainCentroidNaturalCoordinates -- Illegal element type -- elementType = " + elementType.ToString());
        }
    }

    /// <summary>
    /// Returns true for exactly the six types that the centre and centroid methods place at (1/3,
    /// 1/3), so it can pick a branch before calling them.
    /// </summary>
    public static bool IsATriangle(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            // In Area
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            // Shell
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.THTS:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns true for exactly the six types that GetSesamFiniteElementTypeDimension maps to
    /// Dim3D.
    /// </summary>
    public static bool IsASolid(SesamFiniteElementType elementType)
    {
        switch (elementType)
        {
            case SesamFiniteElementType.IHEX:
            case SesamFiniteElementType.LHEX:
            case SesamFiniteElementType.ITET:
            case SesamFiniteElementType.IPRI:
            case SesamFiniteElementType.TETR:
            case SesamFiniteElementType.TPRI:
                return true;
            default:
                return false;
        }
    }



    /// <summary>
    /// Converts the unit domain coordinates (-1 &lt; xi &lt; 1; -1 &lt; eta &lt; 1) for 4-noded quadratic general element
    /// to Sesams local coordinates. (0 &lt; qsi &lt; 1; 0 &lt; eta &lt; 1)
    /// </summary>
    /// <param name="xiEta"></param>
    /// <returns></returns>
    public  static  Point ConvertXiEtaToAreaUnitCoordinatesSesam(Point xiEta)
    {
        // Id and Z pass through unchanged and only X and Y are mapped. (xi, eta) = (0, 0) gives
        // (0.25, 0.25), (-1, -1) gives (1, 0), (1, -1) gives (0, 1), and (1, 1) gives (-0.5, 0.5).
        return new Point(xiEta.Id, 0.25 * (1 - 2 * xiEta.X - xiEta.Y), 0.25 * (1 + 2 * xiEta.X - xiEta.Y), xiEta.Z);
    }

}
