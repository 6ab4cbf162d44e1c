/*
 * Contract that exposes workspace operations to scripts: the current and selected concepts,
 * opening, creating, saving and closing workspaces, copying, pasting, deleting, renaming and
 * executing concepts, templates, and lookups by path or Guid.
 */
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// The unified scripting environment - the main entry point for scripting commands.
    /// </summary>
    public interface IScriptingEnvironment
    {
        IConcept CurrentConcept { get; set; }
        IEnumerable<IConcept> SelectedConcepts { get; }
        IWorkspace Workspace { get; }
        void CloseWorkspace();
        void Copy(IConcept concept);
        void Copy(IConcept concept, ICompositeConcept target, int index);
        void CreateWorkspace(string location, string name, string templateFile);
        void Delete(IConcept concept);
        void Execute(IExecutable concept);
        /// <summary>
        /// exitCode defaults to 0 when a script exits without giving one.
        /// </summary>
        void Exit(int exitCode = 0);
        void OpenWorkspace(string path);
        void Paste(ICompositeConcept target);
        /// <summary>
        /// Reference has two overloads: this one looks up a concept by a path string, and the other
        /// looks it up by Guid.
        /// </summary>
        IConcept Reference(string path);
        void ExportAsTemplate(IConcept concept, string filePath);
        IConcept ImportTemplate(ICompositeConcept parentConcept, string filePath);
        StringWrapper DeferredReference(string path);
        IConcept Reference(System.Guid id);
        IConcept Rename(IConcept concept, string value);
        void SaveWorkspace();
    }
}
