using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Trace = System.Diagnostics.Trace;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Represents one item in the Recent Workspaces list.
    /// </summary>
    ///  <remarks>
    /// Only implements FullPath as equality identifier, but all for serialization.
    /// </remarks>
    [Serializable]
    public class RecentWorkspaceItem : Observable, IEquatable<RecentWorkspaceItem>
    {
        /// <summary>
        /// Gets or sets the fullpath for the workspace.
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pinned.
        /// </summary>
        public bool IsPinned { get; set; }

        /// <summary>
        /// Gets or sets the last time opened.
        /// </summary>
        public DateTime LastOpenedTime { get; set; }

        /// <summary>
        /// Checks if two items are equal.
        /// </summary>
        public override bool Equals(object? other)
        {
            if (other is null)
                return false;

            // Exact type match, so a derived item never equals a base item even with the same
            // path.
            if (GetType() != other.GetType())
                return false;

            return Equals((RecentWorkspaceItem)other);
        }

        /// <summary>
        /// Checks if two items are equal.
        /// </summary>
        public bool Equals(RecentWorkspaceItem? other)
        {
            if (other is null)
                return false;

            // Equality uses only FullPath, ignoring case, so an item with a new pin state or
            // opened time replaces an old one in the set. A null FullPath on this instance throws
            // here.
            return FullPath.Equals(other.FullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the hashcode for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Upper-casing keeps the hash consistent with the case-insensitive Equals, so paths
            // differing only in case land in the same bucket.
            return FullPath.ToUpper().GetHashCode(true).Int;
        }
    }

    /// <summary>
    /// Extensions to RecentWorkspaceItem
    /// </summary>
    public static class RecentWorkspaceItemExtensions
    {
        /// <summary>
        /// Find the name (just the filename) in the fullpath
        /// </summary>
        /// <returns>Filename without exstension</returns>
        public static string GetName(this RecentWorkspaceItem source)
        {
            if (source is null)
                throw new ArgumentNullException("source");

            // Empty or null paths give an empty name instead of throwing.
            if (!string.IsNullOrEmpty(source.FullPath))
            {
                return Path.GetFileNameWithoutExtension(source.FullPath);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the folder of the file.
        /// </summary>
        /// <returns>Part of its fullpath, just without the file name</returns>
        public static string GetFolder(this RecentWorkspaceItem source)
        {
            if (source is null)
                throw new ArgumentNullException("source");

            if (!string.IsNullOrEmpty(source.FullPath))
            {
                // Can return null for a root path, even though empty input gives an empty string.
                return Path.GetDirectoryName(source.FullPath);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Notification that the list of recent workspaces has changed.
    /// Intention is to update a UI component.
    /// </summary>
    public class RecentWorkspacesChangedMessage
    {
    }

    /// <inheritdoc/>
    public class RecentWorkspacesService : IRecentWorkspacesService
    {
        /// <summary>
        /// After this many items is reached, will be cleaned up. Limit the size of the recent workspace cash in the registry.
        /// </summary>
        private const int MaxSavedRecentWorkspacesNumber = 30;

        /// <summary>
        /// Maximum number of items shown.
        /// </summary>
        private int maxShownRecentWorkspacesNumber = 10;

        /// <summary>
        /// Ley used for lookup in preferences.
        /// </summary>
        private const string PreferenceKey = "RecentWorkspaces";

        /// <summary>
        /// EventAggregator used for notification.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Preferences service. Long term storage of the items.
        /// </summary>
        private readonly IPreferencesService preferencesService;

        /// <summary>
        /// Internal cashe of the items (could be up to MaxSavedRecentWorkspacesNumber)
        /// </summary>
        private readonly HashSet<RecentWorkspaceItem> recentWorkspaceItems = new HashSet<RecentWorkspaceItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RecentWorkspacesService"/> class. Loads the current state.
        /// </summary>
        public RecentWorkspacesService(IEventAggregator eventAggregator, IPreferencesService preferencesService)
        {
            this.eventAggregator = eventAggregator;
            this.preferencesService = preferencesService;

            this.Load();
        }

        /// <inheritdoc/>
        public void AddOrUpdateRecentWorkspaceItem(RecentWorkspaceItem item)
        {
            // HashSet.Add keeps the existing element when an equal one is present, so the old item
            // must be removed first for the new pin state and time to be stored.
            if (this.recentWorkspaceItems.Contains(item))
            {
                // The Remove and Add will update the haveing - and remove the old if incomeing item is not pinned
                this.recentWorkspaceItems.Remove(item);
                this.recentWorkspaceItems.Add(item);
            }
            else
            {
                this.recentWorkspaceItems.Add(item);
            }

            // Every change is persisted immediately before subscribers are notified, so a reload
            // in a handler sees the new state.
            this.Save();

            eventAggregator.Publish<RecentWorkspacesChangedMessage>(new RecentWorkspacesChangedMessage());
        }

        /// <inheritdoc/>
        public IEnumerable<RecentWorkspaceItem> GetRecentWorkspaceItems(bool reload = false)
        {
            if (reload)
                Load();

            // Note that Last() - Latest (not "first" but in time) is the last accessed time
            // SortedSet was tried instead of the sorting, but missed equal item tests
            return this.recentWorkspaceItems.OrderByDescending(x => x.IsPinned).ThenByDescending(x => x.LastOpenedTime).Take(this.maxShownRecentWorkspacesNumber);
        }

        /// <inheritdoc/>
        public void RemoveRecentWorkspaceItem(RecentWorkspaceItem item)
        {
            this.recentWorkspaceItems.Remove(item);

            this.Save();

            eventAggregator.Publish<RecentWorkspacesChangedMessage>(new RecentWorkspacesChangedMessage());
        }

        /// <summary>
        /// Loads the items from the serialized store in the registry.
        /// </summary>
        private void Load()
        {
            // Clearing first means a failed or empty load leaves an empty list rather than stale
            // items.
            this.recentWorkspaceItems.Clear();

            string serializedRecentWorkpsaces = this.preferencesService.Get<string>(PreferenceKey, null);
            // A missing or blank preference is treated as no recent workspaces.
            if (string.IsNullOrWhiteSpace(serializedRecentWorkpsaces))
                return;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<RecentWorkspaceItem>));
                using (StringReader reader = new StringReader(serializedRecentWorkpsaces))
                {
                    List<RecentWorkspaceItem> recentWorkspaces = (List<RecentWorkspaceItem>)serializer.Deserialize(reader);
                    foreach (var recentWorkspace in recentWorkspaces)
                    {
                        // Duplicate paths in the stored list collapse to the first one read,
                        // because the set keeps existing equal items.
                        this.recentWorkspaceItems.Add(recentWorkspace);
                    }
                }
            }
            catch (Exception exc)
            {
                // A corrupt stored value is only traced; items added before the failure stay
                // loaded.
                Trace.WriteLine("Failed to load recent workspace items: " + exc.Message);
            }
        }

        /// <summary>
        /// Saves the items to the serialized store in the registry.
        /// </summary>
        private void Save()
        {
            string serialized;
            using (StringWriter writer = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<RecentWorkspaceItem>));

                // Limits how many items to keep, but not how many are being shown. Keep the items with most recently opened times
                List<RecentWorkspaceItem> allSortedByDateOpened = this.recentWorkspaceItems.OrderByDescending(x => x.IsPinned).ThenByDescending(x => x.LastOpenedTime).Take(MaxSavedRecentWorkspacesNumber).ToList();

                serializer.Serialize(writer, allSortedByDateOpened);
                serialized = writer.ToString();
            }

            this.preferencesService.Set(PreferenceKey, serialized);
            this.preferencesService.Save();
        }
    }
}
