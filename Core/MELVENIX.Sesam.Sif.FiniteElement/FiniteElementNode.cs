using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class contains an finite element node representation
/// </summary>
/// <remarks>This is a rather simple representation of a finite element node which does not require access to finite element properties.</remarks>
[Serializable]
public class FiniteElementNode : IFiniteElementNode
{
    /// <summary>
    /// Provides the constructor of the FiniteElementNode class
    /// </summary>
    /// <param name="gnode">The GNODE card</param>
    /// <param name="gcoord">The GCOORD card</param>
    /// <param name="gelth">The GELTH card</param>
    /// <param name="listOfBntrcos">List of BNTRCOS card. One for nodal, two for translational degrees of freedoms</param>
    public FiniteElementNode(INodalSpecification gnode, INodalCoordinates gcoord, INodalThickness? gelth = null,
        List<INodalTransformation>? listOfBntrcos = null)
    {
        // Holds node cards read from the interface file. Thickness and Transformation throw when
        // the matching data is absent, so check HasThickness and HasTransformation first.
        NodalSpecification = gnode;
        Coordinates = gcoord;
        _gelth = gelth;
        HasThickness = gelth != null;
        HasTransformation = false;
        NonTrivialBoundaryCondition = false;
        // A null or empty list leaves the node without a transformation.
        if (listOfBntrcos is { Count: > 0 })
        {
            HasTransformation = true;
            // Two cards are stored under keys 1 and 2 in list order; a single card goes under key
            // 3. Cards past the second are ignored.
            Transformation = listOfBntrcos.Count > 1 ?
                new SortedDictionary<int, INodalTransformation>
                {
                    { 1, listOfBntrcos[0] }, { 2, listOfBntrcos[1] }
                }
              : new SortedDictionary<int, INodalTransformation>
                {
                    { 3, listOfBntrcos[0] }
                };
        }
    }

    /// <summary>
    /// Provides with list of composite finite elements
    /// </summary>
    public List<IFiniteElement> Elements { get; } = [];

    /// <summary>
    /// Provides with internal node number (unique)
    /// </summary>
    /// <value>
    /// Internal number of type int
    /// </value>
    public int Id => NodalSpecification.NodeNumber;

    /// <summary>
    /// Provides the node number in the model
    /// </summary>
    public int ExternalId => NodalSpecification.ExternalNodeNumber;

    /// <summary>
    /// Provides the coordinates of the node
    /// </summary>
    public INodalCoordinates Coordinates { get; set; }

    /// <summary>
    /// Provides the thickness of the node
    /// </summary>
    public INodalThickness Thickness
    {
        get
        {
            if (HasThickness)
            {
                // HasThickness is set only when _gelth is non-null, so the null-forgiving operator
                // holds.
                return _gelth!;
            }
            throw new ApplicationException("FiniteElementNode.Thickness - Node has no thickness.");
        }
    }

    /// <summary>
    /// The flag controlling if there exists a thickness for the node
    /// </summary>
    public bool HasThickness { get; }

    /// <summary>
    /// Provides the specified degrees of freedom of the node
    /// </summary>
    public INodalSpecification NodalSpecification { get; set; }

    /// <summary>
    /// Provides the boundary conditions of the node
    /// </summary>
    /// <value>
    /// Integer array of six elements
    /// </value>
    public INodalBoundaryConditions? BoundaryConditions
    {
        get
        {
            // Returns null until a value has been set, even if the field holds data.
            return NonTrivialBoundaryCondition ? _bnbcd : null;
        }
        set
        {
            // Setting null still marks the node as having boundary conditions, so the getter then
            // returns null while the flag is true.
            NonTrivialBoundaryCondition = true;
            _bnbcd = value;
        }
    }

    /// <summary>
    /// The flag controlling if there are boundary conditions at the node
    /// </summary>
    /// <value>
    /// Boolean flag
    /// </value>
    public bool NonTrivialBoundaryCondition { get; private set; }

    /// <summary>
    /// Provides the transformation matrix of the node
    /// </summary>
    /// <value>
    /// A sorted dictionary of Bntrcos cards
    /// </value>
    public SortedDictionary<int, INodalTransformation>? Transformation
    {
        get
        {
            if (HasTransformation)
            {
                return _listOfBntrcos;
            }
            // Any read throws when no transformation was given, so the nullable type only shows up
            // when null was assigned through the setter.
            throw new ApplicationException("FiniteElementNode.Thickness - Node has no transformation.");
        }
        set
        {
            // Assigning null still sets HasTransformation to true.
            HasTransformation = true;
            _listOfBntrcos = value;
        }
    }

    /// <summary>
    /// The flag controlling if there are transformation matrices at the node
    /// </summary>
    /// <value>
    /// Boolean flag
    /// </value>
    public bool HasTransformation { get; private set; }

    /// <summary>
    /// This method provides a finite element node string description
    /// </summary>
    /// <returns>String description</returns>
    public string GetDescription()
    {
        return ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Builds a multi-line text with id, degrees of freedom, coordinates and, when set, the
    /// boundary condition codes separated by commas.
    /// </summary>
    private string ToString(CultureInfo cultureInfo)
    {
        var description = string.Empty;
        description = description + "Id: " + Id + ", ExternalId: " + ExternalId + Environment.NewLine;
        description = description + "Number of dofs: " + NodalSpecification.NumberOfDegreesOfFreedom +
                      ", Dof specification: " + NodalSpecification.DegreesOfFreedom + Environment.NewLine;

        description += "Coordinates: ";
        description = description + "X: " + Coordinates.X;
        description = description + ", Y: " + Coordinates.Y;
        description = description + ", Z: " + Coordinates.Z;
        var nodeBcs = BoundaryConditions;
        if (NonTrivialBoundaryCondition)
        {
            description += Environment.NewLine;
            description += "Bcs: ";
            for (var i = 0; i < nodeBcs.BoundaryConditionCodes.Length; i++)
            {
                description += nodeBcs.BoundaryConditionCodes[i];

                if (i < nodeBcs.BoundaryConditionCodes.Length - 1)
                {
                    description += ", ";
                }
            }
        }
        description += Environment.NewLine;
        // String.ToString with a culture returns the same string; numbers were already formatted
        // with the current culture by the concatenations above.
        return description.ToString(cultureInfo);
    }

    private INodalBoundaryConditions? _bnbcd;
    private readonly INodalThickness? _gelth;
    private SortedDictionary<int, INodalTransformation>? _listOfBntrcos;
}
