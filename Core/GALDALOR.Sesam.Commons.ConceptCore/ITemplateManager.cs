using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface for managing template model 
/// </summary>
public interface ITemplateManager 
{
    /// <summary>
    /// Gets the default template name.
    /// </summary>
    /// <returns>System.String.</returns>
    string GetDefaultTemplate();
    /// <summary>
    /// Gets the empty template name.
    /// </summary>
    /// <returns>System.String.</returns>
    string GetEmptyTemplate();
    /// <summary>
    /// Gets the full file path for the give template
    /// </summary>
    /// <param name="templateName">Name of the template.</param>
    /// <returns>System.String.</returns>
    string GetTemplateFilePath(string templateName);
    /// <summary>
    /// Gets all templates.
    /// </summary>
    /// <returns>IEnumerable&lt;System.String&gt;.</returns>
    IEnumerable<string> GetAllTemplates();
}
