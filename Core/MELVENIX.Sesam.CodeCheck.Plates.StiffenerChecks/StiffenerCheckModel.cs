using System;
using System.Collections.Generic;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
    /// <summary>
    /// This is a mutable struct, so every assignment or method argument copies the scalar fields,
    /// while Material, Section, GeneralSection and the segment list stay shared references between
    /// those copies.
    /// </summary>
    public struct StiffenerCheckModel : IEntityReferenceProvider
    {
        //! Creates a stiffener check model with default settings.
        public StiffenerCheckModel()
        {
            // Every field is listed because a struct constructor must assign all of them before
            // returning.
            EntityReference = null;
            _PlateGeometry = default;
            _PlateMemberPressuresLoads = default;
            _Material = null;
            _StiffenerLength = 0d;
            // Both ends start Undefined, so GetSupportType returns Undefined until a caller sets
            // at least one of them.
            _FirstCrossSectionSupportType = StiffenerBoundaryConditionOption.Undefined;
            _ThirdCrossSectionSupportType = StiffenerBoundaryConditionOption.Undefined;
            // The defaults switch off the optional behaviour: no tension field, no web shear
            // correction and no z* optimisation.
            _TensionField = TensionFieldOption.NoTensionField;
            _GirderLength = 0d;
            // Zero lengths mean not yet set; callers that divide by StiffenerLength, GirderLength,
            // ef or lT must assign them first.
            _ef = 0d;
            _CapacityModelId = null;
            _CapacityModelName = null;
            _WebShearCorrection = WebShearCorrectionOption.Off;
            _OptimizeZStar = OptimizeZStarOption.Off;
            _SIFSectionType = default;
            _SifSection = null;
            _GeneralSection = null;
            _BeamSegmentAndTransformationInformation = null;
            _EngTransformEccentricityAndSOrientation = default;
            _SectionTypeFabrication = default;
            _lT = 0d;
            // Method1 is the default effective width method; the z* optimisation option is
            // described as belonging to method 3 only.
            _EffectiveWidthMethod = CommonEnums.EffectiveWidthMethod.Method1;
        }

        /// <summary>
        /// EntityReference is the member required by IEntityReferenceProvider and stays null until
        /// assigned.
        /// </summary>
        public string EntityReference { readonly get; set; }

        /// <summary>
        /// Material factor from the yield stress; fy is used as given, in Pa, against 2.35e8 Pa.
        /// Example: fy = 3.55e8 gives sqrt(0.662) ≈ 0.814, and fy = 2.35e8 gives 1.0. Material must
        /// be set first, since the default constructor leaves it null and this getter then throws;
        /// fy of zero gives infinity.
        /// </summary>
        public readonly double Epsilon => Math.Sqrt(2.35e8 / Material.fy);
        

        //! Gets the support type of a stiffener. 
        public static StiffenerBoundaryConditionOption GetSupportType(StiffenerCheckModel stiffenerCheckModel)
        {
            // Sniped is the fallback, so any pair of differing end supports counts as sniped,
            // including Continuous with Undefined.
            var SSupportType = StiffenerBoundaryConditionOption.Sniped;
            // Only when both ends agree is their shared type returned, which may itself be
            // Undefined when neither end was set.
            if (stiffenerCheckModel.FirstCrossSectionSupportType == stiffenerCheckModel.ThirdCrossSectionSupportType)
            {
                SSupportType = stiffenerCheckModel.FirstCrossSectionSupportType;
            }
            return SSupportType;
        }

        /// <summary>
        /// The order of the members fixes their integer values, so LeftHandSide is 0 and
        /// RightHandSide is 1; reordering them changes any stored or compared number.
        /// </summary>
        public enum StiffenerSideOption
        {
            //!Specifies LeftHandSide is side 1 in CapacityModel
            LeftHandSide  ,
            //!Specifies RigtHandSide is side 2 in CapacityModel.
            RightHandSide
        };

        /// <summary>Specifies which end support type in stiffener can be either continuous or sniped.
        /// </summary>
        public enum StiffenerBoundaryConditionOption
        {
            //! Not defined
            Undefined,

            //! End support is sniped 
            Sniped      ,           

            //! End support is continuous 
            Continuous
        };

        /// <summary>Specifies tension field option of plate panel.
        /// 
        /// </summary>
        public enum TensionFieldOption
        {
            //! No tension field is allowed
            NoTensionField      , 

            //! Internal tension field between stiffeners is allowed, in panel.
            InternalTensionField,

            //! External tension field acting on stiffener member (girder).
            ExternalTensionField
        };

        /// <summary>Specifies on/off action of shear correction of effective web plate of stiffener.
        /// </summary>
        public enum WebShearCorrectionOption
        {
            //! No shear correction of web
            Off, 

            //! Shear correction of web are to be performed. 
            On
        };

        /// <summary>Specifies on/off action if the z* (center of effective plate) of the stiffener is to optimized according to effective widht method 3.
        /// </summary>
        public enum OptimizeZStarOption
        {
            //! No optimalization of z*
            Off, 
            //! Optimalization of z*
            On
        };

        //! Gets or sets of the plate panel geometry .
        public CapacityModelPlateGeometry PlateGeometry 
        { 
            readonly get => _PlateGeometry; 
            set => _PlateGeometry = value; 
        }
        /// <summary>
        /// Getters are marked readonly so that reading a property on a readonly instance or an in
        /// parameter does not force a defensive copy of this struct.
        /// </summary>
        CapacityModelPlateGeometry _PlateGeometry;

        //! Gets or sets the plate panel static pressure and loads.
        public CapacityModelPressuresLoads StaticPressuresLoads 
        { 
            readonly get => _PlateMemberPressuresLoads; 
            set => _PlateMemberPressuresLoads = value; 
        }
        CapacityModelPressuresLoads    _PlateMemberPressuresLoads;

        //! Gets or sets the material.
        public Material Material
        {
            readonly get => _Material;
            set => _Material = value;

        }
        Material _Material;

        //! Gets or sets length of stiffener in [mm].
        public double StiffenerLength 
        { 
            readonly get => _StiffenerLength; 
            set => _StiffenerLength = value; 
        }
        double _StiffenerLength;


        //! Gets or sets the boundary condition of stiffener at first cross section e.g in local stiffener neutral axis system this is defined as second end of segment.
        /// In GOD1 format this is CAPP 1
        /// Need to define this way since this is the most general and intuitive.
        public StiffenerBoundaryConditionOption FirstCrossSectionSupportType
        {
            readonly get => _FirstCrossSectionSupportType;
            set => _FirstCrossSectionSupportType = value;
        }
        StiffenerBoundaryConditionOption _FirstCrossSectionSupportType;

        //! Gets or sets the boundary condition of stiffener at third cross section e.g in local stiffener neutral axis system this is defined as first end of segment.
        /// In GOD1 format this is CAPP 2
        /// Need to define this way since this is the most general and intuitive.
        public StiffenerBoundaryConditionOption ThirdCrossSectionSupportType
        {
            readonly get => _ThirdCrossSectionSupportType;
            set => _ThirdCrossSectionSupportType = value;
        }
        StiffenerBoundaryConditionOption _ThirdCrossSectionSupportType;

        //! Gets or sets tension field option of panel connected to stiffener model. Does not effect girders, nor stiffeners with free edge.
        public TensionFieldOption TensionField
        {
            readonly get => _TensionField;
            set => _TensionField = value;
        }

        TensionFieldOption _TensionField;

        //! Gets or sets length of girder l_T in [mm]. 
        public double GirderLength
        {
            readonly get => _GirderLength;
            set => _GirderLength = value;
        }
        double _GirderLength;

        //! Gets or sets the span of local girder ef in [mm]. 
        public double ef
        {
            readonly get => _ef;
            set => _ef = value;
        }
        double _ef;

        /// <summary>
        /// The value is only stored here and is separate from GirderLength, even though that
        /// property is also described as l_T.
        /// </summary>
        public double lT
        {
            readonly get => _lT;
            set => _lT = value;
        }
        double _lT;

        //! Get if it is a capacity model stiffener check. Must be set as GUID if this is the case.
        public string CapacityModelId
        {
            readonly get => _CapacityModelId;
            set => _CapacityModelId = value;
        }
        string _CapacityModelId;

        //! Gets if its a section properties generated from a capacity model.
        /// Must be set as name of capacity model if this is the case
        public string CapacityModelName
        {
            readonly get => _CapacityModelName;
            set => _CapacityModelName = value;
        }
        string _CapacityModelName;

        //! Gets or sets shear correction of web used.
        public WebShearCorrectionOption WebShearCorrection
        {
            readonly get => _WebShearCorrection;
            set => _WebShearCorrection = value;
        }
        WebShearCorrectionOption _WebShearCorrection;
        

        //! Gets or sets whether or not z* is to be optimalized according to effective width method 3
        public OptimizeZStarOption OptimizeZStar
        {
            readonly get => _OptimizeZStar;
            set => _OptimizeZStar = value;
        }
        OptimizeZStarOption _OptimizeZStar;

        //! Stiffener section as defined in Sif-file.
        public EntSectionTypes SectionType
        {
            readonly get => _SIFSectionType;
            set => _SIFSectionType = value;
        }
        EntSectionTypes _SIFSectionType;

        public SectionParametersIndependent Section
        {
            readonly get => _SifSection;
            set => _SifSection = value;
        }
        SectionParametersIndependent _SifSection;

        /// <summary>
        /// Additional section properties for the section used in CapacityCheck
        /// </summary>
        public SectionGeneralProperties GeneralSection
        {
            readonly get => _GeneralSection;
            set => _GeneralSection = value;
        }
        SectionGeneralProperties _GeneralSection;

        /// <summary>
        /// Glt properties of beamsegment
        /// </summary>
        public List<StiffenerModelSegmentInformation> BeamSegmentAndTransformationInformation 
        { 
            readonly get => _BeamSegmentAndTransformationInformation; 
            set => _BeamSegmentAndTransformationInformation = value; 
        }

        List<StiffenerModelSegmentInformation> _BeamSegmentAndTransformationInformation;

        /// <summary>
        /// Gets or sets engineering transformation between left and right segment of section. 
        /// </summary>
        public TransformationEccentricityAndOrientation EngineeringTransformationEccentricityAndSectionOrientation 
        { 
            readonly get => _EngTransformEccentricityAndSOrientation; 
            set => _EngTransformEccentricityAndSOrientation = value; 
        }

        TransformationEccentricityAndOrientation _EngTransformEccentricityAndSOrientation;

        /// <summary>
        /// Gets or sets SectionType. This is the section type used for fabrication of the section. e.g bulb plates should be defined as Beam section type of bulb
        /// </summary>
        public SectionType SectionTypeFabrication 
        { 
            readonly get => _SectionTypeFabrication; 
            set => _SectionTypeFabrication = value; 
        }

        SectionType _SectionTypeFabrication;

        //! Gets effective width method - up to user to determine the method that gets opted for use .
        public CommonEnums.EffectiveWidthMethod EffectiveWidthMethod 
        { 
            readonly get => _EffectiveWidthMethod;
            set
            {
                // Plain store with no validation, so any enum value is accepted here.
                _EffectiveWidthMethod = value;
            } 
        }

        CommonEnums.EffectiveWidthMethod _EffectiveWidthMethod;
    }
}
