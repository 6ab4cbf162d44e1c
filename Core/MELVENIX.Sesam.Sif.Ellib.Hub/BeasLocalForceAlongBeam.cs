using System;
using MELVENIX.Sesam.Sif.Ellib.Cpp;

namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
  /// <summary>
  /// Turns beam end reactions into section forces at relative positions along the beam, six values
  /// (three forces, three moments) per position.
  /// </summary>
  public static class BeasLocalForceAlongBeam
  {
    /// <summary>
    /// positions are fractions of beamLength, so 0.5 gives a lever arm of 0.5 * beamLength. An
    /// empty positions array returns an empty array, and the node-i writes below then throw.
    /// </summary>
    public static double[] Elfo78Variant(double shearCenterY, double shearCenterZ, double[] eccentricityInFirstNode,
      double[] TglobToLoc, double beamLength, double[] reactionForceInFirstNode, double[] positions)
    {
      var forcesInLocalPointCoordinateSystemP = new double[6 * positions.Length];

      // Two passes: n = 0 rotates the forces (0..2) and n = 1 the moments (3..5), each with the
      // transpose of TglobToLoc.
      for (var n = 0; n < 2; n++)
      {
        var o = 3 * n;

        // force in local coordinate system in node i/j
        for (var i = 0; i < 3; i++)
        {
          var index = o + i;
          for (var j = 0; j < 3; j++)
            forcesInLocalPointCoordinateSystemP[index] += TglobToLoc[3 * j + i] *
                                                          reactionForceInFirstNode[o + j];
        }
      }

      // move force/moment from node i to node P
      forcesInLocalPointCoordinateSystemP[3] -=
        eccentricityInFirstNode[2] * forcesInLocalPointCoordinateSystemP[1] -
        eccentricityInFirstNode[1] * forcesInLocalPointCoordinateSystemP[2];
      // The signs match r x F with r = eccentricity: M += -(e x F), with the x and z components
      // written as -= and y as +=.
      forcesInLocalPointCoordinateSystemP[4] +=
        eccentricityInFirstNode[2] * forcesInLocalPointCoordinateSystemP[0] -
        eccentricityInFirstNode[0] * forcesInLocalPointCoordinateSystemP[2];
      forcesInLocalPointCoordinateSystemP[5] -=
        eccentricityInFirstNode[1] * forcesInLocalPointCoordinateSystemP[0] -
        eccentricityInFirstNode[0] * forcesInLocalPointCoordinateSystemP[1];

      // move force/moment from node i to node P, add moment from shear force
      // in elfo78 the shear force positive x direction only, no negative x direction.
      forcesInLocalPointCoordinateSystemP[0] = -forcesInLocalPointCoordinateSystemP[0];
      // Torsion also picks up the moment of the shear forces about the shear center. For example,
      // with shearCenterY = 0.1 and F3 = 10, 1.0 is added.
      forcesInLocalPointCoordinateSystemP[3] = -forcesInLocalPointCoordinateSystemP[3] +
                                               shearCenterY * forcesInLocalPointCoordinateSystemP[2] -
                                               shearCenterZ * forcesInLocalPointCoordinateSystemP[1];
      forcesInLocalPointCoordinateSystemP[5] = -forcesInLocalPointCoordinateSystemP[5];

      // copy forces to all positions (all equal)
      for (var n = 1; n < positions.Length; n++)
        Array.ConstrainedCopy(forcesInLocalPointCoordinateSystemP, 0, forcesInLocalPointCoordinateSystemP, n * 6, 6);

      // change M2 and M3 correspondingly
      for (var n = 0; n < positions.Length; n++)
      {
        // The offset from node i grows with the position, so the bending moments change linearly.
        // For example, 0.25 * 8 m gives dm = 2 m.
        var dm = positions[n] * beamLength;
        // Uses F3 before its sign is flipped below, so this must stay ahead of the negation.
        forcesInLocalPointCoordinateSystemP[4 + n * 6] += dm * forcesInLocalPointCoordinateSystemP[2 + n * 6];
        forcesInLocalPointCoordinateSystemP[5 + n * 6] += dm * forcesInLocalPointCoordinateSystemP[1 + n * 6];

        // change sign on m2 
        forcesInLocalPointCoordinateSystemP[2 + n * 6] *= -1;
      }

      return forcesInLocalPointCoordinateSystemP;
    }
  }
}
