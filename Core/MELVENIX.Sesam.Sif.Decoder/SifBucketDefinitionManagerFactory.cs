using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Takes the global configuration into account
/// </summary>
public static class SifBucketDefinitionManagerFactory
{
    /// <summary>
    /// The instance either has chronological order of sort or not
    /// </summary>
    /// <param name="tmpFolder"></param>
    public static ISifBucketDefinitionManager CreateFromGlobalConfiguration(string tmpFolder)
    {
        // Gives a manager that keeps buckets by chronological access or one that keeps them in a
        // sorted dictionary in memory.
        return GlobalConfiguration.OptimizeForChronologicalAccess 
            ? new SifBucketDefinitionManager(tmpFolder)
            : new SifBucketDefinitionDictionary();
    }
}
