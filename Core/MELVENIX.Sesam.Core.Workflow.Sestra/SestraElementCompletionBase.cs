/*
 * Receives element model data from Sestra and turns each element into an SI-unit core element and
 * material, then pushes their properties to the post-processing pipeline. Derived classes add
 * behaviour through the OnElementInitialized hook and by overriding the Complete and CompleteModel
 * methods. After CompleteModel has run, any further element initialization throws. A single
 * optional callback can be registered to run when the model is complete.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Action = System.Action;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    /// <summary>
    /// Base class for element completion when running Sestra
    /// </summary>
    public abstract class SestraElementCompletionBase : ISestraElementCompletion
    {
        private readonly IPostProcessingPipeline postProcessingPipeline;
        private bool modelComplete;
        private Action onModelComplete;

        protected SestraElementCompletionBase(IPostProcessingPipeline postProcessingPipeline)
        {
            this.postProcessingPipeline = postProcessingPipeline;
        }

        /// <summary>
        /// Sets a callback action to be invoked when the model is complete.
        /// </summary>
        public void SetModelCompleteCallback(Action callback)
        {
            // Each call replaces the previous callback, because only one is held.
            this.onModelComplete = callback;
        }

        /// <summary>
        /// By default, completion with a result source ignores the source and calls the
        /// parameterless Complete, which does nothing unless a derived class overrides it.
        /// </summary>
        public virtual void Complete(IDisplacementResultSource resultSource) => Complete();
        public virtual void Complete() { }

        protected IPostProcessingPipeline Pipeline
        {
            get { return postProcessingPipeline; }
        }

        protected bool ModelComplete
        {
            get { return modelComplete; }
        }

        void ISestraElementCompletion.Initialize(int internalElementId, int elementType, double[] gelth, double[] misosel, List<double[]> gcoords, 
            double[] gelmnt1, IFiniteElementBeamProperties beamProperties, double conversionFactorLength, double conversionFactorForce)
        {
            // Elements must all arrive before CompleteModel; once the model is complete, a late
            // element is an error.
            if (modelComplete)
            {
                throw new Exception("An element was initialized after completion of transfer of model data.");
            }

            SesamFiniteElementType sesamElementType = (SesamFiniteElementType)elementType;

            //Convert to SI
            double[] misoselSI = (double[])misosel.Clone();
            // Cloning leaves the caller's array unchanged. Only entry 2 is scaled, by force over
            // length squared; for example, factors of 1000 and 0.001 give 1000 / 0.000001 = 1e9.
            misoselSI[2] *= (conversionFactorForce / (conversionFactorLength * conversionFactorLength));

            ISesamCoreMaterial material = SesamCoreMaterialFactory<IIsotropicMaterial>.Create(sesamElementType, misoselSI, false);

            List<Point> nodes = new List<Point>();

            List<double> elementThicknesses = new List<double>();

            foreach (double[] gcoord in gcoords)
            {
                Gcoord concreteGcoord = new Gcoord(gcoord, false);

                nodes.Add(new Point(concreteGcoord.Nodeno, conversionFactorLength * concreteGcoord.Xcoord, conversionFactorLength * concreteGcoord.Ycoord,
                    conversionFactorLength * concreteGcoord.Zcoord));

                // For 2D elements the same thickness, entry 2 of gelth scaled by the length
                // factor, is added once per node, so a 4-node shell gets four equal values; other
                // element types get an empty list.
                if (Gelmnt1.Is2DElement(sesamElementType))
                {
                    elementThicknesses.Add(conversionFactorLength * gelth.ElementAt(2));
                }
            }
            
            ISesamCoreElement element = SesamCoreElementFactory.CreateSpecific(sesamElementType, nodes, elementThicknesses, beamProperties, SesamCoreContext.Sestra);

            
            var elementProperties = new SestraElementProperties
            {
                Element = element,
                Material = material,
                Gelmnt1 = gelmnt1
            };

            // The hook runs before the properties are pushed, so a derived class sees each element
            // before the pipeline receives it.
            OnElementInitialized(internalElementId, sesamElementType, elementProperties, element, material);

            postProcessingPipeline.Push(elementProperties);
        }

        //Called after all elements are initialized.
        public virtual void CompleteModel()
        {
            // The callback runs before the flag is set, so during the callback ModelComplete is
            // still false.
            onModelComplete?.Invoke();
            modelComplete = true;
        }

        protected virtual void OnElementInitialized(int internalElementId, SesamFiniteElementType elementType, SestraElementProperties elementProperties,
            ISesamCoreElement element, ISesamCoreMaterial material)
        {
        }
    }
}
