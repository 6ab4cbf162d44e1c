/*
 * Reserved script variable names for the quantity provider and the current workspace.
 */
namespace OBBEBEX.Sigma.ApplicationCore {
    public static class KnownVariableNames {
        public const string QuantityProvider = "__quantity_provider__";

        public const string CurrentWorkspace = "__workspace__";
    }
}
