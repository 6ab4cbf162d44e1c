namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Possible element types.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// Beam slender profile.
        /// </summary>
        BEPS = 2,

        /// <summary>
        /// 3-node Constant strain triangle.
        /// </summary>
        CSTA = 3,

        /// <summary>
        /// Inhomogeneous isoparametric 6-node triangular thick shell element.
        /// </summary>
        ILST = 6,

        /// <summary>
        /// Inhomogeneous isoparametric 8-node quadrilateral thick shell element.
        /// </summary>
        IQQE = 8,

        /// <summary>
        /// Linear 4-node quadrilateral thick shell element.
        /// </summary>
        LQUA = 9,

        /// <summary>
        /// Truss slender profile.
        /// </summary>
        TRUSS = 10, 

        /// <summary>
        /// Discrete mass matrix in a 6-D global coordinate system.
        /// </summary>
        GMAS = 11, 

        /// <summary>
        /// Discrete 3-D translational/rotational dash-pot matrix.
        /// </summary>
        GLMA = 12, 

        /// <summary>
        /// Discrete 3-D stiffness matrix.
        /// </summary>
        GLDA = 13, 

        /// <summary>
        /// 3-D beam slender profile with 7 degrees of freedom per node.
        /// </summary>
        BEAS = 15, 

        /// <summary>
        /// 1-D axisymmetric bar element with A constant inside an element.
        /// </summary>
        AXIS = 16, 

        /// <summary>
        /// 1-D axisymmetric bar element with A variable inside the element.
        /// </summary>
        AXDA = 17, 

        /// <summary>
        /// Discrete spring matrix.
        /// </summary>
        GSPR = 18, 

        /// <summary>
        /// Discrete 6-D dash-pot matrix.
        /// </summary>
        GDAM = 19,

        /// <summary>
        /// Eight noded solid brick.
        /// </summary>
        IHEX = 20,

        /// <summary>
        /// Eight noded solid brick.
        /// </summary>
        LHEX = 21,

        /// <summary>
        /// The element that represents a beam with a generalized cross-section.
        /// </summary>
        SECB = 22,

        /// <summary>
        /// Special Stiffened triangular element that contains the whole topology
        /// of the Stiffened shell element.
        /// </summary>
        BTSS = 23,

        /// <summary>
        /// Quadrilateral midplane shell element for soft flexible materials.
        /// 4=nodes(3 translations+rotation), 3 constant stress and 5 higher order
        /// strain terms.
        /// </summary>
        FQUS = 24, 

        /// <summary>
        /// 6-Node triangular Gauss element for soft materials. 6=nodes
        ///  (3 translations), 10-terms complete 2nd order terms in stress.
        /// </summary>
        FTRS = 25,

        /// <summary>
        /// Complete quadratic triangular shell element. 6-nodes (3 translations + rotation)
        /// 5 constant stress terms (capable to model finite strains).
        /// </summary>
        SCTS = 26,

        /// <summary>
        /// Quadratic triangular membrane element. 6-nodes (3 translations)
        /// 3-constant stress terms (cannot model finite strains).
        /// </summary>
        MCTS = 27,

        /// <summary>
        /// Complete quadratic quadrilateral shell element. 9-nodes (3 translations + rotation)
        /// 5 constant stress terms (capable to model finite strains).
        /// </summary>
        SCQS = 28,

        /// <summary>
        /// Quadratic quadrilateral membrane element. 8-nodes (3 translations)
        /// 3-constant stress terms (cannot model finite strains).
        /// </summary>
        MCQS = 29,

        /// <summary>
        /// Quadratic triangular prism element. 6-nodes (3 translations).
        /// 5-constant termperature terms 3-constant stress terms inside the element.
        /// </summary>
        IPRI = 30,

        /// <summary>
        /// Complete quadratic tetrahedron element. 10-nodes (3 translations).
        /// </summary>
        ITET = 31,

        /// <summary>
        /// Quadratic triangular prism element. 15-nodes (3 translations).
        /// </summary>
        TPRI = 32,

        /// <summary>
        /// Linear tetrahedron element with 4-nodes (3 translations).
        /// </summary>
        TETR = 33,

        /// <summary>
        /// 2-noded line contact element with large sliding, friction and gap.
        /// </summary>
        LCTS = 34,

        /// <summary>
        /// 3-noded line contact element with large sliding, friction and gap.
        /// </summary>
        LCQS = 35,

        /// <summary>
        /// 27 noded solid brick naive order, incompatible modes.
        /// </summary>
        TRSI36 = 36,

        /// <summary>
        /// 27 noded solid brick optimal order incompatible modes.
        /// </summary>
        TRSI37 = 37,

        /// <summary>
        /// 27 noded solid brick, incompatible modes with explicit static condensation.
        /// </summary>
        TRSI38 = 38,

        /// <summary>
        /// Single layer anisotropic shell element with 5 degrees of freedom in each node. The fifth
        /// degree of freedom represents the independent static rotational number.
        /// </summary>
        GLSH = 40,

        /// <summary>
        /// 2-node bar element with linear or quadratic distribution of axial displacement.
        /// </summary>
        AXCS = 41,

        /// <summary>
        /// 3-node bar element with quadratic distribution of axial displacement.
        /// </summary>
        AXLQ = 42,

        /// <summary>
        /// 2-node bar element with linear distribution of axial displacement.
        /// </summary>
        AXLS = 43,

        /// <summary>
        /// 4-node bar element with cubic distribution of axial displacement.
        /// </summary>
        AXQQ = 44,

        /// <summary>
        ///  Triangular “point contact” element. This element can be used to connect two triangular plate elements.
        /// With small movements/rotations it can also be used in rational kinematic configurations.
        /// </summary>
        CTCP = 51,

        /// <summary>
        ///  Triangular “line contact” element. 
        /// </summary>
        CTCL = 52,

        /// <summary>
        ///  Quadrilateral line contact element developed for finite rotations.
        /// </summary>
        CTAL = 53,

        /// <summary>
        /// Triangular “area contact” element for general 3-D contact.
        /// </summary>
        CTCC = 54,

        /// <summary>
        ///  Element must be used  between a plate/shell/ and a volume mesh  
        /// </summary>
        CTAQ = 55,

        /// <summary>
        ///  Element must be used between a beam and a plate/shell/ or a beam  
        /// </summary>
        CTLQ = 56,

        /// <summary>
        ///  Element must be used between 2 plate/shell elements  
        /// </summary>
        CTCQ = 57,

        /// <summary>
        ///  Element must be used between 2 volume mesh elements  
        /// </summary>
        CTMQ = 58,

        /// <summary>
        ///  Very flexible axisymmetric triangular membrane element. 5 serendipty type displacement field nodes. Element used for soft materials.
        /// </summary>
        FTAS = 59,

        /// <summary>
        /// Very flexible axisymmetric quadrilateral membrane element. 9 serendipty type displacement field nodes. Element used for soft materials.
        /// </summary>
        FQUS2 = 60,

        /// <summary>
        /// Hybrid Stress  CQS Quad (applies to  both plane stress and plane strain).
        /// </summary>
        HCQS = 61,

        /// <summary>
        /// Superelement Matrix Import.
        /// </summary>
        MATR = 70,

        /// <summary>
        /// Higher order hexahedron with 100 degress of freedom.
        /// </summary>
        GHEX100 = 100, 

        /// <summary>
        /// Higher order hexahedron with 163 degress of freedom.
        /// </summary>
        GHEX163 = 163, 

        /// <summary>
        /// Element type not defined.
        /// </summary>
        UNDEF = 999
    }
}
