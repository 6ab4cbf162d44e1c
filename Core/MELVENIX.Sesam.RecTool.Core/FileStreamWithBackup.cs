using System.IO;

namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Provides utility methods for managing file streams with automatic backup before deletion.
    /// </summary>
    /// <remarks>The FileStreamWithBackup class offers methods to safely replace files by creating a backup
    /// before deletion, ensuring that existing files are preserved before being overwritten. This is useful in scenarios
    /// where data loss must be minimized during file operations.</remarks>
    public static class FileStreamWithBackup
    {
        /// <summary>
        /// Any existing file is copied to path + ".bak", overwriting an older backup, before it is
        /// deleted. CreateNew then throws if the file reappears in the meantime.
        /// </summary>
        public static FileStream BackupDeleteAndGetNewFileStream(string path)
        {
            if (File.Exists(path))
            {
                File.Copy(path, path + ".bak", overwrite: true);
                File.Delete(path);
            }
            return new FileStream(path, FileMode.CreateNew);
        }
    }
}
