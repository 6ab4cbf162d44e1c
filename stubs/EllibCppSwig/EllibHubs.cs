// Stand-in for the element routines of the native library Ellib (see EllibCppSwigPINVOKE.cs).
// The element stress and load routines are not rebuilt here: a call raises the pending exception that
// the 102 proxy rethrows, so no caller gets made-up numbers.
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public static partial class EllibCppSwigPINVOKE
{
  private static void NotInStandIn(string routine) =>
    SWIGPendingException.Set(new NotSupportedException($"Ellib {routine}: this element routine is not part of the EllibCppSwig stand-in."));

  public static void EllibCpp_fqus32Hub(HandleRef input, HandleRef output) => NotInStandIn("fqus32");
  public static void EllibCpp_ftrs32Hub(HandleRef input, HandleRef output) => NotInStandIn("ftrs32");
  public static void EllibCpp_scts32Hub(HandleRef input, HandleRef output) => NotInStandIn("scts32");
  public static void EllibCpp_scqs32Hub(HandleRef input, HandleRef output) => NotInStandIn("scqs32");
  public static void EllibCpp_btss32Hub(HandleRef input, HandleRef output) => NotInStandIn("btss32");
  public static void EllibCpp_beas33Hub(HandleRef input, HandleRef output) => NotInStandIn("beas33");
  public static void EllibCpp_btss33Hub(HandleRef input, HandleRef output) => NotInStandIn("btss33");
}
