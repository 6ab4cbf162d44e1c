namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// Time-shifted Hamming function. alpha0 = 0.5434782608695652
   /// </summary>
   public class WindowHamming : WindowHann
   {
      public WindowHamming(double ti, double N) : base(ti, 0.5434782608695652, N)
      {
      }
   }
}
