/*
 * Gives scripts a single object for workspace and application operations, forwarding nearly every
 * call to the injected workspace service or, for exit, the application service. Workspace and
 * SelectedConcepts are read from the workspace service on each access rather than stored, so
 * Reference lookups and the null checks before script export and command files see whichever
 * workspace is current at that moment.
 */
using System;
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class ScriptingEnvironment : IScriptingEnvironment, ILocalizable
    {
        private readonly IApplicationService applicationService;

        public ScriptingEnvironment(ILocalizationService localizationService, IWorkspaceService workspaceService, IApplicationService applicationService, IApplicationConstants applicationConstants)
        {
            LocalizationService = localizationService;
            this.applicationService = applicationService;
            this.applicationConstants = applicationConstants;
            this.workspaceService = workspaceService;
        }

        private readonly IWorkspaceService workspaceService;

        public IConcept CurrentConcept
        {
            get { return null; }
            set { }
        }

        public ILocalizationService LocalizationService
        {
            get;
        }

        public IEnumerable<IConcept> SelectedConcepts => workspaceService.GetSelectedConcepts();

        public IWorkspace Workspace => workspaceService.GetCurrentWorkspace();

        private readonly IApplicationConstants applicationConstants;

        public void CloseWorkspace()
        {
            workspaceService.Close();
        }

        /// <summary>Runs the executable concept (its own checks, the licence included, apply).</summary>
        public void Execute(IExecutable concept)
        {
            concept.Execute();
        }

        public void Copy(IConcept concept)
        {
            // Wraps the single concept in a new list for the clipboard call.
            workspaceService.CopyToClipboard(new List<IConcept> { concept });
        }

        public void CreateWorkspace(string location, string name, string templateFile)
        {
            // The name is given for both name arguments of Create, and the workspace type comes
            // from the application constants.
            workspaceService.Create(applicationConstants.WorkspaceType, location, name, name, templateFile);
        }

        public void Copy(IConcept source, ICompositeConcept target, int index)
        {
            workspaceService.Copy(source, target, index);
        }

        public void Copy(IConcept source, ICompositeConcept target)
        {
            // Same as the indexed overload with -1 passed as the index.
            workspaceService.Copy(source, target, -1);
        }

        public void Delete(IConcept concept)
        {
            workspaceService.DeleteConcept(concept);
        }

        public void Exit(int exitCode = 0)
        {
            applicationService.Exit(exitCode);
        }

        public void OpenWorkspace(string path)
        {
            workspaceService.Open(path);
        }

        public void Paste(ICompositeConcept target)
        {
            workspaceService.Paste(target);
        }

        public IConcept Reference(string path)
        {
            // Returns null when no workspace is open or when the found item isn't an IConcept.
            return Workspace?.Find(path) as IConcept;
        }

        public void ExportAsTemplate(IConcept concept, string filePath)
        {
            workspaceService.ExportAsTemplate(concept, filePath);
        }

        public IConcept ImportTemplate(ICompositeConcept parentConcept, string filePath)
        {
            return workspaceService.ImportTemplate(parentConcept, filePath);
        }

        public StringWrapper DeferredReference(string path)
        {
            // Only wraps the path; no lookup happens here, so nothing needs to exist at that path
            // yet.
            return new StringWrapper(path);
        }

        public IConcept Reference(Guid id)
        {
            // The cast is unchecked, so every concept the predicate reaches must implement
            // IReferencableConcept; returns null with no workspace open.
            return Workspace?.Find(c => ((IReferencableConcept)c).GetReference() == id);
        }

        public IConcept Rename(IConcept concept, string newName)
        {
            // Renames in place and returns the same instance it was given.
            concept.Name = newName;
            return concept;
        }

        public void SaveWorkspace()
        {
            workspaceService.Save();
        }

        public void SaveAsScript(string filePath)
        {
            // With no workspace open this returns without doing anything.
            if (Workspace == null) return;
            workspaceService.SaveAsScript(filePath);
        }

        public void ExecuteCommandFile(string filePath)
        {
            // Like SaveAsScript, this does nothing when no workspace is open.
            if (Workspace == null) return;
            workspaceService.ExecuteCommandFile(filePath, true);
        }
    }

}
