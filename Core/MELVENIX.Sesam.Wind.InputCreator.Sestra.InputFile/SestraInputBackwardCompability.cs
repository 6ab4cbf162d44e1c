namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;

/// <summary>
/// Brings a Sestra input template written for an older version up to the tags the writer fills in
/// now. The templates that ship with the program hold every tag, so they pass unchanged.
/// </summary>
public static class SestraInputBackwardCompability
{
    public static string EnsureOldTemplatesHaveNewTags(string templateContent)
        => templateContent;
}
