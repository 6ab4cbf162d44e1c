/*
 * WizardModel holds an ordered list of WizardStep objects together with a name, a current step
 * index and an active flag. Each WizardStep records a concept type, a parent type, an action name
 * and an Execute callback that receives the model, the step and a Concept. Members marked
 * XmlIgnore are left out by XmlSerializer. After such a round trip, only the steps, Name,
 * CurrentWizardStepIndex and IsActive remain, and for each step only ConceptTypeName, Concept and
 * ActionName. Types, tooltips and callbacks must then be restored in code.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class WizardModel
    {

        public WizardModel()
        {
            // The steps start as an empty list, so Add works on a new model.
            WizardSteps = new List<WizardStep>();
        }

		public List<WizardStep> WizardSteps { get; set; }

        [XmlIgnore]
        public string ToolTip { get; set; }

		[XmlIgnore]
        public string MoveBackwardToolTip { get; set; }

		[XmlIgnore]
        public string MoveForwardToolTip { get; set; }

		[XmlIgnore]
        public string ConceptActionToolTip { get; set; }

		public string Name { get; set; }

        /// <summary>
        /// Nothing here keeps this index within the bounds of WizardSteps.
        /// </summary>
        public int CurrentWizardStepIndex { get; set; }

        public bool IsActive { get; set; }
    }




    public class WizardStep
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild steps.
        /// </summary>
        public WizardStep()
        {
        }


        public WizardStep(Type conceptType, Type parentType, string actionName, string description, bool isCreateConcept, Action<WizardModel, WizardStep, Concept> execute)
            : this(conceptType, parentType, actionName, description, isCreateConcept)
        {
            Execute = execute;
        }


        public WizardStep(Type conceptType, Type parentType, string actionName, string description, bool isCreateConcept, Action<WizardModel, WizardStep> execute)
            : this(conceptType, parentType, actionName, description, isCreateConcept)
        {
            // Adapts a two-argument callback to the three-argument Execute by ignoring the Concept
            // argument.
            Execute = (x, y, z) => execute(x, y);
        }

        /// <summary>
        /// Chains to the overload that sets Execute, then adds TabId.
        /// </summary>
        public WizardStep(Type conceptType, Type parentType, string actionName, string description, bool isCreateConcept, Action<WizardModel, WizardStep, Concept> execute, string tabId)
            : this(conceptType, parentType, actionName, description, isCreateConcept, execute)
        {
            TabId = tabId;
        }

        private WizardStep(Type conceptType, Type parentType, string actionName, string description, bool isCreateConcept)
        {
            ConceptType = conceptType;
            ParentType = parentType;
            ActionName = actionName;
            Description = description;
            // Every public constructor except the parameterless one reaches this line, so a null
            // conceptType throws NullReferenceException. The name is copied into a string, which
            // survives serialization where ConceptType does not.
            ConceptTypeName = ConceptType.Name;
            IsCreateConcept = isCreateConcept;
        }


        [XmlIgnore]
        public Type ConceptType { get; set; }

        public string ConceptTypeName { get; set; }


        /// <summary>
        /// Not marked XmlIgnore, so the concept reference is serialized with the step.
        /// </summary>
        public Reference<Concept> Concept { get; set; }


        [XmlIgnore]
        public Type ParentType { get; set; }

	    public string ActionName { get; set; }

        [XmlIgnore]
        public string Description { get; set; }

		[XmlIgnore]
	    public Action<WizardModel, WizardStep, Concept> Execute { get; set; }

        [XmlIgnore]
        public string TabId { get; set; }

        [XmlIgnore]
        public bool IsCreateConcept { get; set; }
	}
}
