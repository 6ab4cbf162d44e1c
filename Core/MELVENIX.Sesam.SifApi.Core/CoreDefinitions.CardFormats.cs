/*
 * Classifies a SIF card name by checking it against fixed sets of name constants, one static
 * predicate per category: length-first dynamic format, basic text, the Td special text and
 * index-ordered cards. Each predicate uppercases the name and pads it to eight characters first,
 * then matches it against its own list. The predicates share no state and can be called in any
 * order. Every name in the Td text set is also in the length-first set, so both can return true
 * for the same card.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.SifApi.Core
{
	public partial class CoreDefinitions
	{
		/// <summary>
		/// Returns true if this card name has the length-first dynamic format variant.
		/// </summary>
		public static bool IsLengthFirstDataType(string name)
		{
			// Uppercasing uses the invariant culture so matching does not change with the current
			// culture. Padding right-fills with spaces to eight characters, so "amdmass" becomes
			// "AMDMASS " before comparison. PadRight never truncates, so a name longer than eight
			// characters keeps its full length and can only match an equally long constant. A null
			// name throws here.
			string uppercaseName = name.ToUpperInvariant().PadRight(8);

			// The match is an exact ordinal string comparison against the constants, so leading
			// spaces or trailing text beyond the padding make it fall to false. Each listed name
			// maps to true and anything else reaches the discard arm.
			return uppercaseName switch
			{
				NAMEAMATRIX => true,
				NAMEAMDACCL => true,
				NAMEAMDDAMP => true,
				NAMEAMDDISP => true,
				NAMEAMDFREQ => true,
				NAMEAMDLOAD => true,
				NAMEAMDMASS => true,
				NAMEAMDSTIFF => true,
				NAMEAMDVELO => true,
				NAMEGPGBOX => true,
				NAMEGPGDOW => true,
				NAMEGSETMEMB => true,
				NAMEHIERARCH => true,
				NAMEHSUPSTAT => true,
				NAMEHSUPTRAN => true,
				NAMEPDFATPRP => true,
				NAMEPDSTRESS => true,
				NAMEPVFATDAM => true,
				NAMEPVSTRESS => true,
				NAMERBLODCMB => true,
				NAMERDELLOAD => true,
				NAMERDELNFOR => true,
				NAMERDFATDMG => true,
				NAMERDFORCES => true,
				NAMERDIELCOR => true,
				NAMERDMLFACT => true,
				NAMERDNODBOC => true,
				NAMERDNODREA => true,
				NAMERDNODRES => true,
				NAMERDNODSUM => true,
				NAMERDPOINTS => true,
				NAMERDRESCMB => true,
				NAMERDRESREF => true,
				NAMERDSERIES => true,
				NAMERDSOIDSP => true,
				NAMERDSOILDI => true,
				NAMERDSOIPRF => true,
				NAMERDSTRAIN => true,
				NAMERDSTRESS => true,
				NAMERDTRANS => true,
				NAMERSUMLOAD => true,
				NAMERSUMMASS => true,
				NAMERSUMREAC => true,
				NAMERSUPTRAN => true,
				NAMERVABSCIS => true,
				NAMERVELLOAD => true,
				NAMERVELNFOR => true,
				NAMERVFATDAM => true,
				NAMERVFATDMG => true,
				NAMERVFATDMH => true,
				NAMERVFATPRP => true,
				NAMERVFORCES => true,
				NAMERVMCCRUN => true,
				NAMERVMPCCR => true,
				NAMERVMPFOR => true,
				NAMERVMPMAP => true,
				NAMERVNODACC => true,
				NAMERVNODDIS => true,
				NAMERVNODREA => true,
				NAMERVNODVEL => true,
				NAMERVORDINA => true,
				NAMERVSERIES => true,
				NAMERVSNCURV => true,
				NAMERVSOILAY => true,
				NAMERVSOILBM => true,
				NAMERVSOILBS => true,
				NAMERVSOILDM => true,
				NAMERVSOILPY => true,
				NAMERVSOILQZ => true,
				NAMERVSOILTZ => true,
				NAMERVSTRAIN => true,
				NAMERVSTRESS => true,
				NAMESCONCEPT => true,
				NAMESCONMESH => true,
				NAMESCONPLIS => true,
				NAMESPROCODE => true,
				NAMESPROECCE => true,
				NAMESPROHYDR => true,
				NAMESPROMATR => true,
				NAMESPROORIE => true,
				NAMESPROPILE => true,
				NAMESPROSECT => true,
				NAMESPROSEGM => true,
				NAMESPROSELE => true,
				NAMESPROSOIL => true,
				NAMETDBODNAM => true,
				NAMETDCCNOM => true,
				NAMETDCCRUN => true,
				NAMETDELEM => true,
				NAMETDFATDAM => true,
				NAMETDGELTH => true,
				NAMETDLOAD => true,
				NAMETDMATER => true,
				NAMETDNODE => true,
				NAMETDPVFATD => true,
				NAMETDRESREF => true,
				NAMETDRSNAM => true,
				NAMETDSCONC => true,
				NAMETDSECT => true,
				NAMETDSERIES => true,
				NAMETDSETNAM => true,
				NAMETDSNCURV => true,
				NAMETDSUPNAM => true,
				NAMETSCATTER => true,
				NAMETSLAYER => true,
				NAMETSOILPRF => true,
				NAMEUNITS => true,
				NAMEW0SFORCE => true,
				NAMEW1ACCELE => true,
				NAMEW1EXFORC => true,
				NAMEW1MATRIX => true,
				NAMEW1MOTION => true,
				NAMEW1PANEL => true,
				NAMEW1PANPRE => true,
				NAMEW1POINT => true,
				NAMEW1SEXFRC => true,
				NAMEW1SFORCE => true,
				NAMEW1SMATRX => true,
				NAMEW1VELOCI => true,
				NAMEW2EXFDIF => true,
				NAMEW2EXFSUM => true,
				NAMEW2FLUDIF => true,
				NAMEW2FLUSUM => true,
				NAMEW2HDRIFT => true,
				NAMEW2MDRIFT => true,
				NAMEW2WDDMAT => true,
				NAMEWBODCON => true,
				NAMEWBODY => true,
				NAMEWCURRPRF => true,
				NAMEWDRESREF => true,
				NAMEWDWACHAR => true,
				NAMEWFKPOINT => true,
				NAMEWFLUIDKN => true,
				NAMEWGLOBDEF => true,
				NAMEWGRESPON => true,
				NAMEWHYCOEL => true,
				NAMEWHYPREL => true,
				NAMEWINPUT => true,
				NAMEWMRPOINT => true,
				NAMEWSCATTER => true,
				NAMEWSECTION => true,
				NAMEWSURFACE => true,
				NAMEWWASUMLO => true,
				NAMEWWAWIKIN => true,
				NAMEWWGTBUOY => true,
				NAMEWWINDPRF => true,
				_ => false,
			};
		}

		/// <summary>
		/// Returns true if this card name has data type is SIF Basic Text.
		/// </summary>
		public static bool IsSifBasicTextDataType(string name)
		{
			// The name is normalized the same way as in the other predicates, so "text" and "TEXT"
			// give the same result. Only the DATE and TEXT constants return true. Neither is in
			// the length-first set, so a true result here means false there.
			return name.ToUpperInvariant().PadRight(8) switch
			{
				NAMEDATE => true,
				NAMETEXT => true,
				_ => false,
			};
		}

		/// <summary>
		/// Returns true if this card name has data type is Sif Td special Text.
		/// </summary>
		public static bool IsSifTdTextDataType(string name)
		{
			// This list is a subset of the length-first list: all its TD-prefixed names and the
			// TSCATTER, TSLAYER and TSOILPRF names also return true from IsLengthFirstDataType. A
			// name added here must also be added there to keep that overlap.
			return name.ToUpperInvariant().PadRight(8) switch
			{
				NAMETDBODNAM => true,
				NAMETDCCNOM => true,
				NAMETDCCRUN => true,
				NAMETDELEM => true,
				NAMETDFATDAM => true,
				NAMETDGELTH => true,
				NAMETDLOAD => true,
				NAMETDMATER => true,
				NAMETDNODE => true,
				NAMETDPVFATD => true,
				NAMETDRESREF => true,
				NAMETDRSNAM => true,
				NAMETDSCONC => true,
				NAMETDSECT => true,
				NAMETDSERIES => true,
				NAMETDSETNAM => true,
				NAMETDSNCURV => true,
				NAMETDSUPNAM => true,
				NAMETSCATTER => true,
				NAMETSLAYER => true,
				NAMETSOILPRF => true,
				_ => false,
			};
		}

		/// <summary>
		/// Returns true if this card name is using ordered index order.
		/// </summary>
		public static bool IsOrderedOnIndex(string cardName)
		{
			// The normalization matches the other predicates, so "gnode" becomes "GNODE   " before
			// comparison. A null cardName throws here.
			string uppercaseName = cardName.ToUpperInvariant().PadRight(8);

			// Only GCOORD, GELMNT1, GELREF1 and GNODE return true. None of these is in the
			// length-first or text sets, so this category does not overlap them.
			return uppercaseName switch
			{
				NAMEGCOORD => true,
				NAMEGELMNT1 => true,
				NAMEGELREF1 => true,
				NAMEGNODE => true,
				_ => false,
			};
		}
	}
}
