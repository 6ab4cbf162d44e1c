/*
 * Adds workspace helpers for choosing a display unit and for binding concepts into the scripting
 * service. BindVariables and UnbindVariables do nothing when the workspace has no scripting
 * service.
 */
using System;
using System.Linq;
using GALDALOR.Commons.ModelCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class WorkspaceExtensions
    {
        /// <summary>
        /// Returns null for a missing type or for one that does not implement IQuantity, so only
        /// quantity types reach the unit provider.
        /// </summary>
        public static string GetDisplayUnit(this WorkspaceBase workspace, Type fieldType)
        {
            if (fieldType == null)
            {
                return null;
            }

            if (!typeof(IQuantity).IsAssignableFrom(fieldType))
            {
                return null;
            }
            return workspace.GetUnitProvider().GetDisplayUnit(fieldType);
        }
        internal static void UnbindVariables(this IWorkspace workspace)
        {
            workspace.GetScriptingService()?.UnbindAllVariables();
        }

        internal static void BindVariables(this IWorkspace workspace)
        {
            var scriptingService = workspace.GetScriptingService();
            if (scriptingService == null)
            {
                return;
            }

            // Declared Variables take precedence. When any exist, only they are bound, each to the
            // concept found at its ConceptPath. Otherwise, every scriptable descendant concept
            // with a non-blank variable name is bound under that name.
            if (workspace.Variables.Any())
            {
                foreach (var variable in workspace.Variables)
                {
                    var concept = workspace.Find(variable.ConceptPath);
                    scriptingService.BindVariable(variable.Name, concept);
                }
            }
            else
            {
                foreach (var iConcept in workspace.GetDescendants<IConcept>())
                {
                    var scriptableObject = iConcept as IScriptableObject;
                    if (scriptableObject != null && !string.IsNullOrWhiteSpace(scriptableObject.GetVariableName()))
                    {
                        scriptingService.BindVariable(scriptableObject.GetVariableName(), iConcept);
                    }
                }
            }
            // Bound last in either case, so scripts can reach the workspace object itself under
            // this fixed name.
            scriptingService.BindVariable("__workspace__", workspace);
        }       
        
    }
}
