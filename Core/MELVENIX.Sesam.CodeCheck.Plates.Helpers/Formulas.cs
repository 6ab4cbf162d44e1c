/*
 * Stateless girder formulas: ILimit sums three products of tp, hwG, twG, tfG and bG, and Agsimp
 * sums 40 tp² with hwG*twG and bG*tfG.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.Helpers
{
  public class Formulas
  {
    public static double ILimit(double tp, double hwG, double tfG, double bG, double twG)
    {
      return 10 * tp * tp * hwG * hwG + hwG * hwG * hwG * twG / 12 + tfG * bG * hwG * hwG / 4;
    }

    public static double Agsimp(double tp, double hwG, double tfG, double bG, double twG)
    {
      return 40 * tp * tp + hwG * twG + bG * tfG;
    }
  }
}
