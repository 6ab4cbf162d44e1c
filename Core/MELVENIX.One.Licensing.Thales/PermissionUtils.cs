using System.Security.AccessControl;
using System.Security.Principal;

namespace MELVENIX.One.Licensing.Thales;

public static class PermissionUtils
{
    /// <summary>
    /// Lets every user read and write the files of a folder (the shared licence configuration
    /// folder), so a product run by another user can update them. A missing folder is left alone,
    /// and a file whose rights the current user may not change is logged and skipped.
    /// </summary>
    public static void SetAccessToAllFileInFolderForAllUsers(string folder)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        {
            return;
        }

        foreach (var file in Directory.GetFiles(folder))
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    var fileInfo = new FileInfo(file);
                    var security = fileInfo.GetAccessControl();
                    security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.Modify, AccessControlType.Allow));
                    fileInfo.SetAccessControl(security);
                }
                else
                {
                    File.SetUnixFileMode(file, File.GetUnixFileMode(file) | UnixFileMode.UserRead | UnixFileMode.UserWrite |
                                               UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.OtherRead | UnixFileMode.OtherWrite);
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or IOException)
            {
                LicenseLogger.Log.Warning("Could not share licence file {file} with all users: {message}", file, ex.Message);
            }
        }
    }
}
