using System;
using System.Linq;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Resolves the type names that task XML carries back to types of the loaded assemblies.
    /// </summary>
    public static class CommonTypes
    {
        public static Type TryResolve(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
                return null;

            return Type.GetType(typeName, false)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(typeName.Split(',')[0].Trim(), false))
                    .FirstOrDefault(t => t != null);
        }
    }
}
