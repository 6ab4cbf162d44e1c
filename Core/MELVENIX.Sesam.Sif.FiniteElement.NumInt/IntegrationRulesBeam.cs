/*
 * Evaluates integrals as weighted sums over (Weight, Abscis) lists such as those from
 * GaussQuadrature. The interval versions map each abscissa from [-1, 1] onto [a, b] and scale the
 * sum by (b - a)/2. The 2D versions take the tensor product of an x list and a y list. Empty lists
 * give 0, and a > b flips the sign.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public static class IntegrationRulesBeam
{
   #region methods

  /// <summary>
  /// No mapping is applied, so this integrates over the rule's own interval from -1 to 1.
  /// </summary>
  public static double Gauss1D(Function1D f, List<(double Weight, double Abscis)> pairs)
  {
    double integral = 0.0;


    // The foreach tuple names replace the list's names by position, so the first element must be
    // the weight.
    foreach ( (double weight, double abscis) twin in pairs )
    {
      double we = twin.weight;
      double ab = twin.abscis;

      integral += we * f(ab);
    }

    return integral;
  }


  /// <summary>
  /// Example: a = 0, b = 2, f(x) = x with Gauss02Point gives abMinus = 1 and abPlus = 1. The points
  /// are 0.4226 and 1.5774, their sum is 2, and 2 × 1 = 2 is the exact integral.
  /// </summary>
  public static double Gauss1D(double a, double b, Function1D f, List<(double Weight, double Abscis)> pairs)
  {
    double integral = 0.0;

    double abMinus  = (b - a) / 2.0;
    double abPlus   = (b + a) / 2.0;


    foreach ( (double weight, double abscis) twin in pairs )
    {
      double we = twin.weight;
      double ab = twin.abscis;

      integral += we * f(ab * abMinus + abPlus);
    }

    return integral*abMinus;
  }


  public static double Gauss1D2f(double a, double b, Function1D f1, Function1D f2, List<(double Weight, double Abscis)> pairs)
  {
    double integral  = 0.0;

    double abMinus = (b - a) / 2.0;
    double abPlus  = (b + a) / 2.0;


    foreach ( ( double weight, double abscis ) twin in pairs )
    {
      double we = twin.weight;
      double ab = twin.abscis;

      // f1 and f2 are each called once per point at the same mapped x, so the product of the two
      // is integrated.
      integral += we * f1(ab*abMinus + abPlus) * f2(ab*abMinus + abPlus);
    }

    return integral*abMinus;
  }


  public static double Gauss2D(double ax, double bx, double ay, double by, Function2D f, List<(double Weight, double Abscis)> rx, List<(double Weight, double Abscis)> ry)
  {
    double integral = 0.0;       // The integral value
    double h        = (by-ay)/2; // The Minus value linear transformation
    double k        = (by+ay)/2; // The Plus value linear transformation

    double hx       = (bx-ax)/2; // The Minus value linear transformation fo x
    double kx       = (bx+ax)/2; // The Plus value linear transformation for x

    // The outer loop runs over y points and the inner over x points, so f is called rx.Count ×
    // ry.Count times. For example, 2 × 2 points on [0,1] × [0,2] with f = 1 sum their weights to
    // 4, and 4 × 0.5 × 1 gives the area 2.
    foreach ( (double weight, double abscis) twin in ry )
    {
      double we = twin.weight;
      double ab = twin.abscis;

      foreach ( (double weight, double abscis) wA in rx )
      {
        double weX = wA.weight;
        double abX = wA.abscis;

        integral = integral + we * weX * f(hx*abX + kx, h*ab + k);
      }
    }

    return integral * hx * h;
  }


  public static double Gauss2D2f(double ax, double bx, double ay, double by, Function2D f1, Function2D f2, List<(double Weight, double Abscis)> rx, List<(double Weight, double Abscis)> ry)
  {
    double integral = 0.0;       // The integral value
    double h        = (by-ay)/2; // The Minus value linear transformation
    double k        = (by+ay)/2; // The Plus value linear transformation

    double hx       = (bx-ax)/2; // The Minus value linear transformation fo x
    double kx       = (bx+ax)/2; // The Plus value linear transformation for x

    foreach ( (double weight, double abscis) twin in ry )
    {
      double we = twin.weight;
      double ab = twin.abscis;

      foreach ( (double weight, double abscis) wA in rx )
      {
        double weX = wA.weight;
        double abX = wA.abscis;

        // Same tensor-product sum as Gauss2D, using the product of f1 and f2 at each point.
        integral = integral + we * weX * f1(hx*abX + kx, h*ab + k) * f2(hx*abX + kx, h*ab + k);
      }
    }

    return integral * hx * h;
  }


  #endregion methods
}
