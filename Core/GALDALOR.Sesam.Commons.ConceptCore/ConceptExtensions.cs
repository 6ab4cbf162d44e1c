using System.IO;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Additional methods for <see cref="IConcept"/>.
/// </summary>
public static partial class ConceptExtensions
{
    /// <summary>
    /// Get a reference to a resource (external file).
    /// </summary>
    /// <param name="concept">Parent concept object.</param>
    /// <param name="fileName">Path of external file.</param>
    /// <remarks>
    /// This implementation of <see cref="IConcept.GetResourceReference"/> provides compatibility for resources with projects.
    /// <br/><br/>
    /// The returned string is a WRI referring to the external file.
    /// <br/><br/>
    /// The external file could be resolved from this reference with IBlobRefResolverService.ResolveReference.
    /// </remarks>
    public static string GetResourceReference(this IConcept concept, string fileName)
    {
        var workspace = concept.GetWorkspace();

        // The host is the designated bucket created for the project independent from the project name.
        // Use GetRepositoryName() to obtain a host name.
        return $"wri://{concept.GetRepositoryName()}/{workspace.Id}/{concept.Id}/{Path.GetFileName(fileName)}";
    }

    /// <summary>
    /// Get external file repository name for the workspace of the concept.
    /// </summary>
    private static string GetRepositoryName(this IConcept concept)
    {
        // The repository name is derived from the workspace id alone, so it does not change when
        // the project is renamed.
        var workspace = concept.GetWorkspace();
        // "p" plus the lower-cased id, e.g. an id printing as "AB12" gives "pab12".
        return "p" + workspace.Id.ToString().ToLower();
    }
}
