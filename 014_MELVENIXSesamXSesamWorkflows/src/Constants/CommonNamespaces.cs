namespace MELVENIX.SesamX.SesamWorkflows.Constants;

/// <summary>
/// Provides a collection of common namespaces used in the MELVENIX.SesamX.SesamWorkflows module.
/// </summary>
public class CommonNamespaces
{
    /// <summary>
    /// Common namespaces
    /// </summary>
    public static string[] Namespaces = new string[]
            {
                "MELVENIX.SesamX.SesamWorkflows.Concepts",
                "MELVENIX.SesamX.SesamWorkflows.Enums"
            };
}
