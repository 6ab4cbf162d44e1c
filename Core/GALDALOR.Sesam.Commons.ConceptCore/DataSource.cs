/*
 * Holds a list of items together with optional total rows, sub-sources, field descriptions, a name
 * and a title. CanPlot starts false. ItemTypeName reports the element type of the Items list, and
 * AllItems chains TotalItems after Items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class DataSource
    {
        public DataSource()
        {
            CanPlot = false;
        }

        public virtual IList Items { get; set; }
        public IList TotalItems { get; set; }
        public IList<DataSource> GroupItems { get; set; }
        public IList<DataField> DataFields { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool CanPlot { get; set; }

        public string ItemTypeName
        {
            get
            {
                var itemsType = Items?.GetType();
                return itemsType?.GetListElementType().FullName;
            }
        }

        public IEnumerable AllItems
        {
            get
            {
                // With no TotalItems, Items itself is returned, even when it is null. Otherwise
                // Items is enumerated first and the total rows follow it.
                IEnumerable allItems = TotalItems == null ? Items : Items.Cast<object>().Concat(TotalItems.Cast<object>());
                return allItems;
            }
        }

        public override string ToString() => Title;
    }
}
