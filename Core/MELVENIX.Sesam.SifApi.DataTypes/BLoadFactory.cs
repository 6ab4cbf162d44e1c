/*
 * Maps a load card type name to a new instance of the matching card class. The name is upper-cased
 * with the invariant culture and right-padded with spaces to eight characters before matching. For
 * example, "bgrav" becomes "BGRAV   " and selects Bgrav. Any name not in the list yields null.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    ///     Load factory for BLoads type container.
    /// </summary>
    public static class BLoadFactory
    {
        /// <summary>
        ///     Returns CLoad-type instance corresponding to the passed name of the type
        /// </summary>
        /// <param name="name">Name of the type</param>
        /// <returns></returns>
        public static LoadCard GetLoadCard(string name)
        {
            LoadCard item;
            // A null name throws a NullReferenceException at the ToUpperInvariant call. PadRight
            // never shortens a string, so a name longer than eight characters matches no case and
            // falls through to the default.
            switch (name.ToUpperInvariant().PadRight(8))
            {
                // Each case string is exactly eight characters wide, the same width as the padded
                // key, so a case written at any other width could never match.
                case "BEISTE  ":
                    item = new Beiste();
                    break;
                case "BELLAX  ":
                    item = new Bellax();
                    break;
                case "BELLO2  ":
                    item = new Bello2();
                    break;
                case "BELOAD1 ":
                    item = new Beload1();
                    break;
                case "BEUSLO  ":
                    item = new Beuslo();
                    break;
                case "BEUVLO  ":
                    item = new Beuvlo();
                    break;
                case "BEWAKIN ":
                    item = new Bewakin();
                    break;
                case "BEWALO1 ":
                    item = new Bewalo1();
                    break;
                case "BGRAV   ":
                    item = new Bgrav();
                    break;
                case "BNACCLO ":
                    item = new Bnacclo();
                    break;
                case "BNDISPL ":
                    item = new Bndispl();
                    break;
                case "BNLOAD  ":
                    item = new Bnload();
                    break;
                case "BNLOAX  ":
                    item = new Bnloax();
                    break;
                case "BNTEMP  ":
                    item = new Bntemp();
                    break;
                case "BNWALO  ":
                    item = new Bnwalo();
                    break;
                case "BRIGAC  ":
                    item = new Brigac();
                    break;
                case "BRIGDI  ":
                    item = new Brigdi();
                    break;
                case "BRIGVE  ":
                    item = new Brigve();
                    break;
                // Unknown names return null instead of throwing, so callers must check the result
                // before using it.
                default:
                    item = null;
                    break;
            }
            return item;
        }
    }
}
