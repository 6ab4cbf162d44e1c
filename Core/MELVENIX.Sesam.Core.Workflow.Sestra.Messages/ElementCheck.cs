/*
 * Represents one fatigue check point on one screened element and builds the analysis object for
 * it. The constructor stores the services, the external element and check point IDs, and a weld
 * normal line derived once from the screening element. ElementProperties must be assigned before
 * CreateFatigueCheckPointElement is called, because the builder dereferences it without a check.
 * The build creates the check point element through FatigueCheckPointFactory. It then attaches the
 * stress computer as the result adapter, together with the check point layers for the element
 * type, and applies stress-type K factors when a mapper was given. FatigueCheckPoint and
 * InternalElementId are set only after that.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using ISnCurveLibrary = MELVENIX.Sesam.SifApi.CapacityModel.ISnCurveLibrary;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ElementCheck
    {
        private readonly ISnCurveLibrary snCurveLibrary;

        private readonly IUnitAdapter unitAdapter;

        private readonly IWeldNormalLine weldNormalLine;

        /// <summary>
        /// Passed to the factory on every build, together with the SN curve library and unit
        /// adapter.
        /// </summary>
        private readonly SesamCoreContext sesamCoreContext;

        /// <summary>
        /// Forwarded to the factory as the screening method, whichever factory overload is chosen.
        /// </summary>
        private readonly SesamFatigueCheckPointElementMethod elementScreeningMethod;

        private readonly SesamFatigueSectorMethod sectorMethod;

        /// <summary>
        /// Optional mapper; when it is null the build skips K-factor assignment entirely.
        /// </summary>
        private readonly ElementMapper<StressTypeKFactorsSpecification>? stressTypeKFactorsAssignments;

        /// <summary>
        /// The sector method, weld line flag and sector angle are consumed here by the weld normal
        /// line helper. Only the helper's result decides how later builds create the check point.
        /// </summary>
        public ElementCheck(
            SifScreeningElementJson elementScreening,
            int checkPointNumber,
            ISnCurveLibrary snCurveLibrary,
            IUnitAdapter unitAdapter,
            ElementMapper<StressTypeKFactorsSpecification>? stressTypeKFactorsAssignments,
            SesamCoreContext sesamCoreContext,
            SesamFatigueCheckPointElementMethod elementScreeningMethod = SesamFatigueCheckPointElementMethod.StructuralFatigueElementMethod,
            SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.SingleSectorOnElementBasis,
            bool useWeldNormalLine = true,
            double sectorAngleDegrees = 45.0)
        {
            this.snCurveLibrary = snCurveLibrary;
            this.unitAdapter = unitAdapter;
            this.stressTypeKFactorsAssignments = stressTypeKFactorsAssignments;

            ElementId = elementScreening.Element;
            CheckPointId = elementScreening.CheckPointId;
            CheckPointNumber = checkPointNumber;

            // Built once at construction; whether the result is null decides which factory
            // overload the build uses.
            weldNormalLine = ScreeningWeldNormalLineHelper.CreateFromScreeningElement(
                elementScreening,
                sectorMethod,
                elementScreeningMethod,
                useWeldNormalLine,
                sectorAngleDegrees);
            this.sesamCoreContext = sesamCoreContext;
            this.elementScreeningMethod = elementScreeningMethod;
            this.sectorMethod = sectorMethod;
        }

        /// <summary>
        /// FEM external element number.
        /// </summary>
        public int ElementId { get; }

        /// <summary>
        /// FEM internal element ID.
        /// </summary>
        public int InternalElementId { get; private set; }

        /// <summary>
        /// External check point ID. Typically equal to FEM element external number.
        /// </summary>
        public int CheckPointId { get; }

        /// <summary>
        /// Check point number.
        /// </summary>
        public int CheckPointNumber { get; }

        /// <summary>
        /// The check point element assembled in CreateCheckPointElement
        /// </summary>
        public IFatigueCheckPointElement? FatigueCheckPoint { get; private set; }

        public SestraElementProperties? ElementProperties { get; set; }

        /// <summary>
        /// A null specification falls back to the default element check on both sides. Otherwise
        /// the specification's element check and side are passed through unchanged.
        /// </summary>
        public void CreateFatigueCheckPointElement(ISesamCoreElementStressComputer stressComputer, FatigueCheckPointSpecificationSestra? checkPointSpecification)
        {
            if (checkPointSpecification == null)
            {
                CreateFatigueCheckPointElement(stressComputer);
                return;
            }

            CreateFatigueCheckPointElement(stressComputer, checkPointSpecification.ElementCheck, checkPointSpecification.CheckPointSide);
        }

        /// <summary>
        /// The defaults mean a call with only a stress computer checks the default element type on
        /// both sides.
        /// </summary>
        private void CreateFatigueCheckPointElement(
            ISesamCoreElementStressComputer stressComputer,
            SesamFatigueElementCheck elementCheckType = SesamFatigueElementCheck.FATIGUE_ELEMENT_CHECK_DEFAULT,
            SesamFatigueCheckPointSide checkPointSide = SesamFatigueCheckPointSide.BOTH)
        {
            // Precondition: ElementProperties must be set by the caller first, or this line fails
            // with a null reference.
            int elementIdInternal = ElementProperties!.InternalElementId;

            // Only the check type and side vary per call. The element line and the 90.0 value are
            // fixed for every build.
            var checkPointElementSpecification = new FatigueCheckPointElementAnalysisSpecification(
                elementCheckType,
                checkPointSide,
                ElementLine.ELEMENT_TOP_SURFACE,
                90.0);

            // With a weld normal line the factory overload that takes it is used; without one, the
            // overload that has no line parameter is used.
            IFatigueCheckPointElement checkPointElement =
                weldNormalLine != null
                ? FatigueCheckPointFactory.CreateCheckPointElement(
                    elementIdInternal,
                    weldNormalLine,
                    checkPointElementSpecification,
                    snCurveLibrary,
                    unitAdapter,
                    sesamCoreContext,
                    elementScreeningMethod)
                : FatigueCheckPointFactory.CreateCheckPointElement(
                    elementIdInternal,
                    checkPointElementSpecification,
                    snCurveLibrary,
                    unitAdapter,
                    sesamCoreContext,
                    elementScreeningMethod);

            (List<IResultPointLayer>, List<IResultPointLayer>) checkPoints =
                FatigueCheckPointElementCheckPoints.GetCheckPoints(stressComputer.ElementType, elementCheckType);

            // The result point layers depend on both the stress computer's element type and the
            // check type, so changing either changes which points are evaluated.
            checkPointElement.SetResultAdapter(stressComputer, checkPoints);

            if (stressTypeKFactorsAssignments != null)
            {
                // K factors are looked up by the internal element ID, not the external ElementId.
                ElementFatigueCheckNode.SetStressTypeKFactor(elementIdInternal, stressTypeKFactorsAssignments, checkPointElement);
            }

            // Published only after full configuration. If any earlier step throws,
            // FatigueCheckPoint stays null.
            FatigueCheckPoint = checkPointElement;
            // Copied only on a successful build; before that the property reads 0.
            InternalElementId = ElementProperties.InternalElementId;
        }
    }
}
