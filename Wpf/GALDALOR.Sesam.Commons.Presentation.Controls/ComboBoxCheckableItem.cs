/*
 * Wraps one source item for a checkable drop-down entry, holding the item, its display text and a
 * check flag. Each setter goes through SetValue with the property name, so bound views are
 * notified of changes.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class ComboBoxCheckableItem : ObservableObject
    {
        /// <summary>
        /// The item is written straight to the field, so no change notification is raised while the
        /// object is being built.
        /// </summary>
        public ComboBoxCheckableItem(object item, string content)
        {
            this.item = item;
            Content = content;
        }

        private object item;

        public object Item
        {
            get { return item; }
            set { SetValue(ref item, value, nameof(Item)); }
        }

        private string content;

        public string Content
        {
            get { return content;}
            set {SetValue(ref content, value, nameof(Content));}
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetValue(ref isSelected, value, nameof(IsSelected)); }
        }
    }
}
