namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Decodes the data group table type definition code and provides access to sub-components such as
    /// IREC (repeat mode), IPRE (prefix flag) and NREF (reference count).
    /// </summary>
    public class DataGroupTableTypeDecoder
    {
        /// <summary>
        /// Initializes a new instance using individual component values.
        /// </summary>
        /// <param name="nref">Reference count (0.. 9).</param>
        /// <param name="irec">Record / repeat mode code.</param>
        /// <param name="ipre">Prefix flag (0 or 1).</param>
        public DataGroupTableTypeDecoder(long nref, long irec, long ipre)
        {
            Nref = nref;
            Irec = irec;
            Ipre = ipre;
            // The code packs the parts as decimal digits, IPRE * 100 + IREC * 10 + NREF. Example:
            // ipre 1, irec 2, nref 3 gives 123. Values of nref or irec at 10 or above spill into
            // the higher digits.
            Irtab = Ipre * 100 + Irec * 10 + Nref;
        }

        /// <summary>
        /// Gets the computed table definition code (derived from the encoded components).
        /// </summary>
        public long Irtab { get; }

        /// <summary>
        /// Initializes a new instance from a combined table definition code (IRTAB).
        /// </summary>
        /// <param name="dataGroupTableTypeDefinitionCode">The combined encoded code.</param>
        public DataGroupTableTypeDecoder(long dataGroupTableTypeDefinitionCode)
        {
            Irtab = dataGroupTableTypeDefinitionCode;
            // This splits the code back into its digits. Example: 123 gives NREF 3, IREC 2 and
            // IPRE 1.
            Nref = GetNref(Irtab);
            Irec = GetIrec(Irtab);
            Ipre = GetIpre(Irtab);
        }

        /// <summary>
        /// Gets the IPRE component (prefix flag).
        /// </summary>
        public long Ipre { get; }

        /// <summary>
        /// Gets the IREC component (record mode).
        /// </summary>
        public long Irec { get; }

        /// <summary>
        /// Gets the NREF component.
        /// </summary>
        public long Nref { get; }

        /// <summary>
        /// Extracts the NREF component from a combined table definition code.
        /// </summary>
        /// <param name="irtab">The combined table definition code.</param>
        /// <returns>The NREF component (0.. 9).</returns>
        public static long GetNref(long irtab)
        {
            // This is the lowest decimal digit. A negative code gives a negative or zero
            // remainder.
            return (irtab % 10);
        }

        /// <summary>
        /// Extracts the IREC component from a combined table definition code.
        /// </summary>
        /// <param name="irtab">The combined table definition code.</param>
        /// <returns>The record / repeat mode code.</returns>
        public static long GetIrec(long irtab)
        {
            // This is the tens digit. Example: 123 gives 23 / 10 = 2.
            return (irtab % 100) / 10;
        }

        /// <summary>
        /// Extracts the IPRE component from a combined table definition code.
        /// </summary>
        /// <param name="irtab">The combined table definition code.</param>
        /// <returns>The prefix flag.</returns>
        private static long GetIpre(long irtab)
        {
            // This is everything above the tens digit, so codes of 200 or more give IPRE values
            // greater than 1.
            return irtab / 100;
        }
    }
}
