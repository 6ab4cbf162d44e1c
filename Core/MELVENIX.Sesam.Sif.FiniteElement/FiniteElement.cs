/*
 * Holds one finite element: its definition and reference records, its nodes and materials and,
 * when built with the full constructor, per-node section, eccentricity and orientation lists. Id
 * and ExternalId are read through ElementDataDefinition on each access, so replacing that property
 * changes them. The three optional lists are exposed only when they were supplied non-null and
 * non-empty; otherwise their getters return null. GetDescription renders the ids, the type, the
 * node count and each node's own description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Marked serializable, so serialization includes the private lists and flags along with the
    /// property values.
    /// </summary>
    [System.Serializable]
    public class  FiniteElement : IFiniteElement
    {
        private readonly List<INodalSection> _section;
        private readonly bool _isSectionSet;
        private readonly List<INodalEccentricities> _eccentricity;
        private readonly bool _isEccentricitySet;
        private readonly List<INodalBeamOrientation> _orientation;
        private readonly bool _isOrientationSet;

        /// <summary>
        /// Starts with empty node and material lists. Section, eccentricity and orientation stay
        /// unset, so their getters return null.
        /// </summary>
        public FiniteElement(IElementDataDefinition gelmnt1, IReferenceToElementData gelref1)
        {
            ElementDataDefinition = gelmnt1;
            ReferenceToElementData = gelref1;
            Nodes = new List<IFiniteElementNode>();
            Material = new List<ISesamCoreMaterial>();
            _isSectionSet = false;
            _isEccentricitySet = false;
            _isOrientationSet = false;
        }

        /// <summary>
        /// Stores the caller's node list itself rather than a copy, so nodes the caller adds later
        /// show up on this element.
        /// </summary>
        public FiniteElement(List<IFiniteElementNode> finiteElementNodes,IElementDataDefinition gelmnt1, IReferenceToElementData gelref1)
        {
            ElementDataDefinition = gelmnt1;
            ReferenceToElementData = gelref1;
            Nodes = finiteElementNodes;
            Material = new List<ISesamCoreMaterial>();
            _isSectionSet = false;
            _isEccentricitySet = false;
            _isOrientationSet = false;
        }

        /// <summary>
        /// material is stored as given, even when it is null. Each optional list sets its flag only
        /// when it is non-null and has at least one entry, so an empty list reads back as null.
        /// </summary>
        public FiniteElement(List<IFiniteElementNode> finiteElementNodes, IElementDataDefinition gelmnt1, IReferenceToElementData gelref1,
            List<ISesamCoreMaterial> material, List<INodalSection> section, List<INodalEccentricities> eccentricity, List<INodalBeamOrientation> orientation)
        {
            ElementDataDefinition = gelmnt1;
            ReferenceToElementData = gelref1;
            Nodes = finiteElementNodes;
            Material = material;
            _section = section;
            _isSectionSet = false;
            if ((_section != null) && (_section.Count > 0))
            {
                _isSectionSet = true;
            }

            _eccentricity = eccentricity;
            _isEccentricitySet = false;
            if ((_eccentricity != null) && (_eccentricity.Count > 0))
            {
                _isEccentricitySet = true;
            }

            _orientation = orientation;
            _isOrientationSet = false;
            if ((_orientation != null) && (_orientation.Count > 0))
            {
                _isOrientationSet = true;
            }
        }

        public int Id
        {
            get { return ElementDataDefinition.ElementNumber; }
        }

        public int ExternalId
        {
            get { return ElementDataDefinition.ExternalElementNumber; }
        }

        public List<IFiniteElementNode> Nodes { get; }

        public List<ISesamCoreMaterial> Material { get; }

        public List<INodalSection> Section
        {
            get
            {
                if (_isSectionSet)
                {
                    return _section;
                }

                return null;
            }
        }

        public List<INodalEccentricities> Eccentricity
        {
            get
            {
                if (_isEccentricitySet)
                {
                    return _eccentricity;
                }

                return null;
            }
        }

        public List<INodalBeamOrientation> Orientation
        {
            get
            {
                if (_isOrientationSet)
                {
                    return _orientation;
                }

                return null;
            }
        }

        /// <summary>
        /// Both records can be replaced after construction; Id, ExternalId and GetDescription read
        /// them fresh each time.
        /// </summary>
        public IElementDataDefinition ElementDataDefinition { get; set; }
        public IReferenceToElementData ReferenceToElementData { get; set; }

        public string GetDescription()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds one line for the ids and one for the type and node count, then appends each
        /// node's description with no separator.
        /// </summary>
        private string ToString(CultureInfo cultureInfo)
        {
            var s = string.Empty;
            s = s + "Id: " + Id + ", ExternalId: " + ExternalId + System.Environment.NewLine;
            s = s + "Element type: " + ElementDataDefinition.ElementType + ", Number of nodes: " + ElementDataDefinition.NumberOfNodes + System.Environment.NewLine;
            s = s + "Element nodes: " + System.Environment.NewLine;
            foreach (var node in Nodes)
            {
                s = s + node.GetDescription();
            }

            // string.ToString with a format provider returns the same string, so the culture
            // argument has no effect on the result here.
            return s.ToString(cultureInfo);
        }
    }
}
