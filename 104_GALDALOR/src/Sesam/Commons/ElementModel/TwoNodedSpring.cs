/*
 * A spring element is modelled here as a stiffness matrix with no mass. SetReferences fetches the
 * stiffness matrix from the loader, and the StiffnessMatrix property exposes it. The element
 * yields no label positions and reports itself in every load case. Both mass matrix requests
 * return the unsupported marker, whatever plane or density is given.
 */
using System;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class TwoNodedSpring : Element
    {
        private ElementStiffnessMatrix _stiffnessMatrix;

        public ElementStiffnessMatrix StiffnessMatrix
        {
            get
            {
                return this._stiffnessMatrix;
            }
            set
            {
                this._stiffnessMatrix = value;
            }
        }

        /// <summary>
        /// Codes 101, 102, 103, 105 and 106 have two nodes and 104 has four; any other code throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int GetNumberOfNodes(int eltyp)
        {
            switch (eltyp)
            {
            case 101:
            case 102:
            case 103:
            case 105: return 2;
            case 104: return 4;
            case 106: return 2;
            }
            throw new ArgumentOutOfRangeException(String.Format("Unknown W element type {0}", eltyp));
        }

        public override IEnumerable<LabelPosition> GetLabelPositions(SuperElement parent, int loadCase)
        {
            yield break;
        }

        /// <summary>
        /// The plane and density are ignored, and the unsupported result is built from 0.0.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, double? inputDensity = null)
        {
            return (0.0).GetUnsupportedMassMatrix();
        }

        public override MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, double? inputDensity = null)
        {
            return (0.0).GetUnsupportedMassMatrix();
        }

        public override bool IsContainedInLoadCase(int llc)
        {
            return true;
        }

        /// <summary>
        /// The element reference is cast to int and used as the key into the loader's stiffness
        /// matrices, replacing whatever matrix was stored before.
        /// </summary>
        internal override void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData)
        {
            this._stiffnessMatrix = temporaryData.GetElementStiffnessMatrix((int)elref);
        }
    }
}
