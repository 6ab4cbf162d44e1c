/*
 * Holds two session flags fixed at construction: whether the session runs in scripted mode and
 * whether the workspace is saved on exit.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class SessionInfo : ISessionInfo
    {
        public SessionInfo(bool scriptedMode = false, bool saveWorkspace = false)
        {
            ScriptedMode = scriptedMode;
            SaveWorkspaceOnExit = saveWorkspace;
        }

        public bool ScriptedMode { get; }
        public bool SaveWorkspaceOnExit { get; }
    }
}
