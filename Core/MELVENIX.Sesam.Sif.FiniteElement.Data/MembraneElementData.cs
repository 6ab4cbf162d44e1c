/*
 * Holds the data for one membrane element: the element record, a thickness list, an isotropic
 * material, and global and local node coordinate lists. It also holds three matrices that other
 * code computes and passes in through the Set methods.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Data
{
    /// <summary>
    /// Class represeting element data for an membrane element which has 
    /// zero bending stiffness.  
    /// </summary>
    public class MembraneElementData
    {
        public MembraneElementData(Gelmnt1 element, Gelth thickness, Misosel material)
        {
            this.Element = element;
            // A single thickness is wrapped in a list so that both constructors expose the same
            // shape.
            this.Thickness = new List<Gelth>();
            this.Thickness.Add(thickness);
            this.Material = material;
            this.Coordinates = new List<Gcoord>();
            this.LocalCoordinates = new List<Gcoord>();
        }
        public MembraneElementData(Gelmnt1 element, List<Gelth> thickness, Misosel material)
        {
            this.Element = element;
            this.Thickness = new List<Gelth>();
            // Entries are copied into a new list, so later adds or removes on the caller's list do
            // not reach this object.
            this.Thickness.AddRange(thickness);
            this.Material = material;
            // The coordinate lists start empty and have private setters, so they are filled by
            // adding to the lists the getters return.
            this.Coordinates = new List<Gcoord>();
            this.LocalCoordinates = new List<Gcoord>();
        }
        public List<Gelth> Thickness { get; private set; }
        public Misosel Material { get; private set; }
        public Gelmnt1 Element { get; private set; }
        public List<Gcoord> Coordinates { get; private set; }
        public List<Gcoord> LocalCoordinates { get; private set; }
        public double[] TransformationMatrix { get; private set; }
        public double[] PlainStressElasticityMatrix { get; private set; }
        public double[] InterpolationMatrix { get; private set; }

        /// <summary>
        /// The array is stored as given, not copied. Each of the three matrices stays null until
        /// its setter is called.
        /// </summary>
        public void SetPlainStressElasticityMatrix(double[] elasticityMatrix)
        {
            this.PlainStressElasticityMatrix = elasticityMatrix;
        }
        public void SetTransformationMatrix(double[] transformationMatrix)
        {
            this.TransformationMatrix = transformationMatrix;
        }

        public void SetInterpolationMatrix(double[] interpolation)
        {
            this.InterpolationMatrix = interpolation;
        }
        
    }
}
