/*
 * Wraps a FileSystemWatcher on one directory, without subdirectories, and re-raises its creation
 * and last-write change notifications for files matching the filter as a single OnFileUpdated
 * event whose arguments are the original FileSystemEventArgs.
 */
using System;
using System.IO;

namespace  MELVENIX.Sesam.Wind.Helpers.File
{
    public class FileMonitor
    {
        public FileMonitor(string directoryPath, string fileFilter)
        {
            var watcher = new FileSystemWatcher(directoryPath);

            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;

            watcher.Changed += OnChanged;
            watcher.Created += OnCreated;
            watcher.Filter = fileFilter;
            watcher.IncludeSubdirectories = false;
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Handlers can cast the EventArgs to FileSystemEventArgs to get the affected path and
        /// change type.
        /// </summary>
        public event EventHandler OnFileUpdated;

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType != WatcherChangeTypes.Changed)
            {
                return;
            }

            OnFileUpdated?.Invoke(this, e);
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            OnFileUpdated?.Invoke(this, e);
        }
    }
}
