/*
 * Holds the inputs for a two-node beam element in one of two forms: a material with a pipe
 * section, optionally with its two end nodes, or eight arrays copied at construction. The two
 * forms fill separate members, so anything a constructor does not set stays null, and code reading
 * this class must know which constructor built it. The array getters return the internal copies
 * themselves, so writing through them changes this object.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Data
{
    using MELVENIX.Sesam.SifApi.DataTypes;
    using System.Collections.Generic;

    public class BeamElement2NodesData
    {
        public double FlexibleElementLength;
        public double ElementLength;
        private readonly double[] _x;
        private readonly double[] _y;
        private readonly double[] _z;
        private readonly double[] _ep;
        private readonly double[] _ca;
        private readonly double[] _xs;
        private readonly double[] _xp;
        private readonly double[] _xn;

        /// <summary>
        /// Section is taken from the section's SectionParameters rather than from the Gpipe itself,
        /// and Nodes stays null here.
        /// </summary>
        public BeamElement2NodesData(Misosel material, Gpipe section)
        {
            this.Material = material;
            this.SetSection(section);
        }

        public BeamElement2NodesData(Misosel material, Gpipe section, Gcoord node1, Gcoord node2)
        {
            this.Material = material;
            this.SetSection(section);
            // Node order is kept: node1 sits at index 0 and node2 at index 1.
            this.Nodes = new List<Gcoord> { node1, node2 };
        }
        /// <summary>
        /// Material
        /// </summary>
        public Misosel Material { get; private set; }
        /// <summary>
        /// Section as Gbeamg
        /// </summary>
        public Gbeamg Section { get; private set; }
        public List<Gcoord> Nodes { get; private set; }
        
        /// <summary>
        /// Generic over SectionGeometry, so any section type that exposes SectionParameters can be
        /// stored as a Gbeamg.
        /// </summary>
        private void SetSection<T>(T t) where T : SectionGeometry
        {
            this.Section = t.SectionParameters;
        }
        #region Methods relating to BeamElement2NodesData
        #region Constructors
        //Constructor for which 1d element reference is input.
        public BeamElement2NodesData(double[] x, double[] y, double[] z, double[] ep, double[] ca, double[] xs, double[] xp, double[] xn)
        {
            // Each array is copied, so later changes to the caller's arrays do not reach this
            // object. A null argument throws NullReferenceException inside InitializeArray.
            // Material, Section and Nodes stay null with this constructor.
            InitializeArray(x, out this._x);
            InitializeArray(y, out this._y);
            InitializeArray(z, out this._z);
            InitializeArray(ep, out this._ep);
            InitializeArray(ca, out this._ca);
            InitializeArray(xs, out this._xs);
            InitializeArray(xp, out this._xp);
            InitializeArray(xn, out this._xn);
        }
        #endregion

        #region Properties
        public double[] X
        {
            get { return _x; }
        }

        public double[] Y
        {
            get { return _y; }
        }

        public double[] Z
        {
            get { return _z; }
        }

        public double[] Ep
        {
            get { return _ep; }
        }

        public double[] Ca
        {
            get { return _ca; }
        }

        public double[] Xs
        {
            get { return _xs; }
        }

        public double[] Xp
        {
            get { return _xp; }
        }

        public double[] Xn
        {
            get { return _xn; }
        }
        #endregion

        /// <summary>
        /// Copies element by element into a new array of the same length, and an empty input gives
        /// an empty array.
        /// </summary>
        private void InitializeArray(double[] input, out double[] output)
        {
            int dim = input.Length;
            output = new double[dim];
            for (int i = 0; i < dim; i++)
            {
                output[i] = input[i];
            }
        }
        #endregion
    }
}
