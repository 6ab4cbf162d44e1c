// MELVENIX.Sesam.Sif.FiniteElement.FiniteElementBeamProperties.


using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;


/// <summary>
/// Implementation type FiniteElementBeamProperties.
/// </summary>
public class FiniteElementBeamProperties : IFiniteElementBeamProperties
{
   /// <summary>
   /// Starts with empty section, orientation and eccentricity lists, so the properties are never
   /// null and can be filled later; Delta gets a fixed default of 0.16.
   /// </summary>
   public FiniteElementBeamProperties()
   {
      this.Sections = new List<INodalSection>();
      this.NodalOrientations = new List<Point>();
      this.NodalEccentricities = new List<Point>();
      this.Delta = 0.16;
   }

   /// <summary>
   /// Constructor wih construction list values.
   /// </summary>
   public FiniteElementBeamProperties(List<INodalSection>? sections, List<Point>? nodalOrientations
      , List<Point>? nodalEccentricities, double delta)
   {
      // A null argument is replaced by a new empty list. A non-null list is stored by reference,
      // so later changes the caller makes to that list show through these properties.
      this.Sections = sections ?? new List<INodalSection>();
      this.NodalOrientations = nodalOrientations ?? new List<Point>();
      this.NodalEccentricities = nodalEccentricities ?? new List<Point>();
      this.Delta = delta;
   }

   /// <summary>
   /// Sections are kept as given, but orientation and eccentricity records are converted into Point
   /// values, one per record in input order. A null or empty input list leaves the matching
   /// property empty.
   /// </summary>
   public FiniteElementBeamProperties(List<INodalSection>? sections, List<INodalBeamOrientation>? nodalOrientations
      , List<INodalEccentricities>? nodalEccentricities, double delta)
   {
      this.Sections = sections ?? new List<INodalSection>();

      this.NodalOrientations = new List<Point>();
      if ((nodalOrientations != null) && (nodalOrientations.Count > 0))
      {
         foreach (INodalBeamOrientation orientation in nodalOrientations)
         {
            this.NodalOrientations.Add(new Point( orientation.BeamOrientationNumber, orientation.Xu, orientation.Yu, orientation.Zu, Point.PointType.BeamOrientation));
         }
      }

      this.NodalEccentricities = new List<Point>();
      if ((nodalEccentricities != null) && (nodalEccentricities.Count > 0))
      {
         foreach (INodalEccentricities eccentricity in nodalEccentricities)
         {
            // Entries flagged CreatedZeroEccentricity are tagged ZeroEccentricity instead of
            // Eccentricity, so consumers can tell them apart from read offsets while each keeps
            // its place in the list.
            Point.PointType point_type = eccentricity.CreatedZeroEccentricity ? Point.PointType.ZeroEccentricity : Point.PointType.Eccentricity;
            this.NodalEccentricities.Add(new Point(eccentricity.EccentricityNumber, eccentricity.Xe, eccentricity.Ye, eccentricity.Ze, point_type));
         }
      }
      this.Delta = delta;
   }

   /// <summary>
   /// Section properties.
   /// </summary>
   public List<INodalSection> Sections
   {
      // Get-only: the list reference is fixed after construction, but its contents can still be
      // changed.
      get;
   }

   /// <summary>
   /// Point defining beam directions.
   /// </summary>
   public List<Point> NodalOrientations
   {
      get;
   }

   /// <summary>
   /// Element eccentricity data.
   /// </summary>
   public List<Point> NodalEccentricities
   {
      get;
   }
  
   /// <summary>
   /// Eccentricity scaling.
   /// </summary>
   public double Delta
   {
      get;
   }
}
