/*
 * Maps a finite element type, a fatigue element check and a check point side to a result point
 * interpretation, built through FiniteElementResultPointInterpretationFactory.Create. Membranes
 * accepts only element types for which Is2DElementMembrane holds, and fixes formulation and action
 * from that. ShellsAndSolids picks a shell or solid formulation and action from the element type,
 * then sets area, side and method for each check. Both methods throw ApplicationException for
 * element types outside their family, and ShellsAndSolids also throws for checks or sides it has
 * no mapping for. Neither method keeps state, so the order of calls does not change any result.
 */
using System;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
    public static class FiniteElementResultPointInterpreter
    {
        /// <summary>
        /// Builds the interpretation for membrane elements, where the side in the result is always
        /// ElementSideInBetween.
        /// </summary>
        public static IFiniteElementResultPointInterpretation Membranes(SesamFiniteElementType elementType,
            SesamFatigueElementCheck elementCheck, SesamFatigueCheckPointSide checkPointSide)
        {
            SesamFiniteElementTypeDimension formulation;
            CoreDefinitions.Action action;
            // Any element type that fails Is2DElementMembrane stops here with an
            // ApplicationException naming the type, before the check is looked at.
            if (Is2DElementMembrane(elementType))
            {
                formulation = SesamFiniteElementTypeDimension.SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TWO_DIMENSIONAL; // 21;
                action = CoreDefinitions.Action.Membrane;
            }
            else
            {
                throw new ApplicationException("FiniteElementResultPointInterpreter.Membranes - " +
                                               "Not legal element type in this context, element type " +
                                               elementType.ToString());
            }

            // These defaults stand for any check the switch does not list, so an unlisted check
            // gives PlaneStress, ElementSideInBetween and SET rather than throwing, unlike
            // ShellsAndSolids.
            Area area = Area.PlaneStress;
            ElementSide side = ElementSide.ElementSideInBetween;
            CoreDefinitions.Method method = CoreDefinitions.Method.SET;
            // Only area and method depend on the check here. For example, CHECK_2_NORMAL_STRESS
            // yields InPlane with SET, while the CHECK_06 coiled tubing check switches to EWM with
            // XY_area.
            switch (elementCheck)
            {
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_4_Z_DIRECTION_LS:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_5_TRESCA_LS_INSIDE:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_02_AUTOSTRESS_INSIDE:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_03_AUTOSTRESS_OUTSIDE:
                    area = Area.PlaneStress;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_2_NORMAL_STRESS:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_3_SHEAR_STRESS:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_01_AUTOSTRESS_INPLANE:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_04_AUTOSTRESS_XY:
                    area = Area.InPlane;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_06_COILED_TUBING_CT_FATIGUE_CHECK:
                    method = CoreDefinitions.Method.EWM;
                    area = Area.XY_area;
                    break;
            }

            return FiniteElementResultPointInterpretationFactory.Create(formulation, action, area, side, method);
        }

        /// <summary>
        /// Builds the interpretation for shell or solid elements. For example, a shell type with
        /// CHECK_01_AUTOSTRESS_INPLANE and side TOP gives TREE_DIMENSIONAL_SHELL, Action.Shell,
        /// InPlane, ElementSideOutside and EWM.
        /// </summary>
        public static IFiniteElementResultPointInterpretation ShellsAndSolids(
            SesamFiniteElementType elementType,
            SesamFatigueElementCheck elementCheck,
            SesamFatigueCheckPointSide checkPointSide,
            SesamCoreContext sesamCoreContext = SesamCoreContext.UNDEFINED)
        {
            SesamFiniteElementTypeDimension formulation;
            CoreDefinitions.Action action;
            // Shell is tested before solid, so a type that satisfied both tests would be taken as
            // a shell; a type that matches neither throws.
            if (Is2DElementShell(elementType))
            {
                formulation = SesamFiniteElementTypeDimension.SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TREE_DIMENSIONAL_SHELL; // 2;
                action = CoreDefinitions.Action.Shell;
            }
            else if (Is3DElement(elementType))
            {
                formulation = SesamFiniteElementTypeDimension.SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TREE_DIMENSIONAL_SOLID; // 3;
                action = CoreDefinitions.Action.Solid;
            }
            else
            {
                throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                               "Not legal element type in this context, element type " +
                                               elementType.ToString());
            }

            // These locals have no defaults, so each case below must assign area, side and method
            // or else throw. Action keeps the value chosen above unless a case overrides it for
            // shells.
            Area area;
            ElementSide side;
            CoreDefinitions.Method method;
            switch (elementCheck)
            {
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_2_NORMAL_STRESS:
                    area = Area.InPlane;
                    // For this check BOTTOM and TOP map to the element's bottom and top sides, and
                    // EITHER becomes ElementSideBottomOrTop. Any other side value throws, with
                    // both the side and the check in the message.
                    switch (checkPointSide)
                    {
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM:
                            side = ElementSide.ElementSideBottom;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_TOP:
                            side = ElementSide.ElementSideTop;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER:
                            side = ElementSide.ElementSideBottomOrTop;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                           "Illegal check point side = " + checkPointSide.ToString()
                                                           + ", for element check = " + elementCheck.ToString());
                    }

                    method = CoreDefinitions.Method.SET;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_01_AUTOSTRESS_INPLANE:
                    area = Area.InPlane;
                    // Unlike CHECK_2, here BOTTOM and TOP map to the inside and outside surfaces
                    // rather than to bottom and top, and the method is EWM.
                    switch (checkPointSide)
                    {
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM:
                            side = ElementSide.ElementSideInside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_TOP:
                            side = ElementSide.ElementSideOutside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER:
                            side = ElementSide.ElementSideInsideOrOutside;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                           "Illegal check point side = " + checkPointSide.ToString()
                                                           + ", for element check = " + elementCheck.ToString());
                    }

                    method = CoreDefinitions.Method.EWM;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_06_COILED_TUBING_CT_FATIGUE_CHECK:
                    area = Area.XY_area;
                    // Same side mapping and method as CHECK_01, but with XY_area in place of
                    // InPlane.
                    switch (checkPointSide)
                    {
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM:
                            side = ElementSide.ElementSideInside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_TOP:
                            side = ElementSide.ElementSideOutside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER:
                            side = ElementSide.ElementSideInsideOrOutside;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                           "Illegal check point side = " + checkPointSide.ToString()
                                                           + ", for element check = " + elementCheck.ToString());
                    }

                    method = CoreDefinitions.Method.EWM;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_4_Z_DIRECTION_LS:
                    area = Area.PlaneStress;
                    // Same bottom and top mapping and SET method as CHECK_2, but with PlaneStress
                    // as the area.
                    switch (checkPointSide)
                    {
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM:
                            side = ElementSide.ElementSideBottom;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_TOP:
                            side = ElementSide.ElementSideTop;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER:
                            side = ElementSide.ElementSideBottomOrTop;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                           "Illegal check point side = " + checkPointSide.ToString()
                                                           + ", for element check = " + elementCheck.ToString());
                    }

                    method = CoreDefinitions.Method.SET;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_5_TRESCA_LS_INSIDE:
                    area = Area.PlaneStress;
                    // Sides map to inside and outside as in CHECK_01; the error message here names
                    // only the side, not the check.
                    switch (checkPointSide)
                    {
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM:
                            side = ElementSide.ElementSideInside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_TOP:
                            side = ElementSide.ElementSideOutside;
                            break;
                        case SesamFatigueCheckPointSide.SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER:
                            side = ElementSide.ElementSideInsideOrOutside;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                           "Illegal SesamFatigueCheckPointSide = " +
                                                           checkPointSide.ToString());
                    }

                    method = CoreDefinitions.Method.EWM;
                    break;
                // From here on each check fixes its own side and never reads checkPointSide, so no
                // side value can make these cases throw.
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_3_SHEAR_STRESS:
                    area = Area.InPlane;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.EXT;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_04_AUTOSTRESS_XY:
                    // Only shell elements switch to Membrane action here; a solid element keeps
                    // Action.Solid for this check.
                    if (Is2DElementShell(elementType))
                        action = CoreDefinitions.Action.Membrane;

                    area = Area.InPlane;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.EXT;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_02_AUTOSTRESS_INSIDE:
                    area = Area.PlaneStress;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.EXT;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_03_AUTOSTRESS_OUTSIDE:
                    // As with CHECK_04, shells are read as Membrane while solids keep Solid, and
                    // the area is PlaneStress rather than InPlane.
                    if (Is2DElementShell(elementType))
                        action = CoreDefinitions.Action.Membrane;

                    area = Area.PlaneStress;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.EXT;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_09_3D_3_NORMAL_STRESS:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_11_3D_3_SHEAR_STRESS:
                    // Shell elements take Bending action for these two checks, and the side is
                    // always ElementSideBottom whatever checkPointSide holds.
                    if (Is2DElementShell(elementType))
                        action = CoreDefinitions.Action.Bending;

                    area = Area.InPlane;
                    side = ElementSide.ElementSideBottom;
                    method = CoreDefinitions.Method.SET;
                    break;
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_10_3D_4_SIGMA_X_BEAM:
                case SesamFatigueElementCheck.SESAM_FATIGUE_ELEMENT_CHECK_12_3D_4_TAU_BEAM:
                    // As with CHECK_04 and CHECK_03, shells are read as Membrane here, while
                    // solids keep Solid.
                    if (Is2DElementShell(elementType))
                        action = CoreDefinitions.Action.Membrane;

                    area = Area.InPlane;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.EXT;
                    break;
                // The SesamCore checks: the element's stress computer gives the stresses at the check's
                // result points themselves, so they pass untransformed.
                case SesamFatigueElementCheck.ElementStress:
                case SesamFatigueElementCheck.ElementSurfaceStress:
                case SesamFatigueElementCheck.NodalElementStress:
                case SesamFatigueElementCheck.CentreElementStress:
                case SesamFatigueElementCheck.CentreElementSurfaceStress:
                    // These five checks share one result: the whole section, both sides and
                    // NoAction as the method, with the action left as the element type set it.
                    area = Area.WholeSection;
                    side = ElementSide.Both;
                    method = CoreDefinitions.Method.NoAction;
                    break;
                case SesamFatigueElementCheck.MiddlePlaneElementStress:
                case SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress:
                case SesamFatigueElementCheck.CentroidalElementStress:
                case SesamFatigueElementCheck.CentroidalElementSurfaceStress:
                    // The middle-plane and centroidal checks differ from the group above only in
                    // area Middle and side InBetween.
                    area = Area.Middle;
                    side = ElementSide.ElementSideInBetween;
                    method = CoreDefinitions.Method.NoAction;
                    break;
                default:
                    // Any check not listed ends here, whereas Membranes falls back to its defaults
                    // for unlisted checks.
                    throw new ApplicationException("FiniteElementResultPointInterpreter.ShellsAndSolids - " +
                                                   "Illegal SesamFatigueElementCheck = " + elementCheck.ToString());
            }

            // The action passed here may differ from the one chosen from the element type, because
            // some checks override it for shells.
            return FiniteElementResultPointInterpretationFactory.Create(formulation, action, area, side, method);
        }
    }
}
