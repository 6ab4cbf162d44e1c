// Stand-in for PropertyTools' data annotations and drag/drop contracts (see PropertyTools.csproj), written from their callers.
using System;

namespace PropertyTools.DataAnnotations
{
    /// <summary>Says whether a property shows in the property grid.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class BrowsableAttribute(bool browsable) : Attribute
    {
        public bool Browsable { get; } = browsable;
    }

    public enum SelectorStyle { Auto, None, ComboBox, ContextMenu, VisualSelector, RadioButtons, ListBox }

    public enum HeaderPlacement { Left, Above, Top = Above, Collapsed, Hidden }

    public enum InputDirection { None, Horizontal, Vertical, Other }
}

namespace PropertyTools
{
    public enum DropPosition { Add, DropBefore, DropAfter, DropAsChild }

    [Flags]
    public enum DragDropEffect { None = 0, Copy = 1, Move = 2, Link = 4, All = Copy | Move | Link }

    public interface IDragSource
    {
        bool IsDraggable { get; }
        void Detach();
    }

    public interface IDropTarget
    {
        bool CanDrop(IDragSource node, DropPosition mode, DragDropEffect effect);
        void Drop(System.Collections.Generic.IEnumerable<IDragSource> items, DropPosition mode, DragDropEffect effect, System.Windows.DragDropKeyStates initialKeyStates);
    }
}
