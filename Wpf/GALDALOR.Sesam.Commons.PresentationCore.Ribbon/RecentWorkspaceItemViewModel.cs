/*
 * Display model for one recent-workspace entry. Every value is copied from the given item once, in
 * the constructor; only IsPinned can change afterwards, and it notifies through SetValue.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class RecentWorkspaceItemViewModel : ObservableObject
{
    private bool isPinned;

    public RecentWorkspaceItemViewModel(RecentWorkspaceItem item)
    {
        // A null item throws NullReferenceException here, on first access.
        FullPath = item.FullPath;

        Folder = item.GetFolder();
        Name = item.GetName();

        // Writes the field directly, so construction does not go through SetValue.
        isPinned = item.IsPinned;
        LastOpenedTime = item.LastOpenedTime;
    }

    public string Folder { get; private set; }
    public string FullPath { get; private set; }
   
    public bool IsPinned
    {
        get { return isPinned; }
        set { SetValue(ref isPinned, value, nameof(IsPinned)); }
    }

    public DateTime LastOpenedTime { get; private set; }
    public string Name { get; private set; }
}
