/*
 * Shared key names for properties stored on jobs, such as the timestamped workspace name,
 * workspace identifier and job description.
 */
namespace MELVENIX.Sesam.Wind.Cloud.Shared
{
    public static class Constants
    {
        public const string JobPropertyTimeStampedWorkspaceName = "TimeStampedWorkspaceName";
        public const string JobPropertyWorkspaceId = "WorkspaceId";
        public const string JobPropertyJobDescription = "JobDescription";
        /// <summary>
        /// Any use of this key raises a compile-time obsolete warning, not an error, because the
        /// attribute sets no error flag.
        /// </summary>
        [System.Obsolete("Used only to provide possibility to run postprocessing in pre-6.2 SWiM, that were created in post 6.1.1.1 SWiM versions.")]
        public const string JobPropertyUseResultLake = "UseResultLake";
    }
}
