/*
 * Session flags: whether running scripted and whether to save the workspace on exit.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface ISessionInfo {
        bool ScriptedMode { get; }

        bool SaveWorkspaceOnExit { get; }
    }
}
