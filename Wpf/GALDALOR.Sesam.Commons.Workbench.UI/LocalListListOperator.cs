/*
 * Inserts into a grid whose items source is a list of lists. With items in rows, it inserts a new
 * inner list holding one fresh element per column; otherwise, it puts one fresh element at the
 * index in every inner list. A negative index appends, and a non-list source or any exception
 * yields -1.
 */
using GALDALOR.Commons.ModelCore;
using PropertyTools.Wpf;
using System;
using System.Collections;
using System.Linq;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LocalListListOperator : ListListOperator
    {
        public LocalListListOperator(DataGrid owner) : base(owner)
        {
        }

        public override int InsertItem(int index)
        {
            if (Owner.ItemsSource is not IList list) return -1;

            var itemType = GetItemType(list);
            try
            {
                // If the created item is not a list, the given index is returned and nothing is
                // inserted.
                if (CreateItem(itemType) is not IList newItem) return index;
                var type = newItem.GetType().GetGenericCollectionType();
                if (type == null) return -1;
                if (Owner.ItemsInRows)
                {
                    for (var i = 0; i < Owner.Columns; i++)
                    {
                        newItem.Add(CreateItem(type));
                    }

                    if (index < 0)
                    {
                        index = list.Add(newItem);
                    }
                    else
                    {
                        list.Insert(index, newItem);
                    }
                }
                else
                {
                    foreach (var sublist in list.OfType<IList>())
                    {
                        var i = CreateItem(type);
                        if (index < 0)
                        {
                            // After the first append, index holds its position, so later inner
                            // lists insert there; for example, with inner lists of length 3, Add
                            // returns 3, and Insert(3) then appends to the rest.
                            index = sublist.Add(i);
                        }
                        else
                        {
                            sublist.Insert(index, i);
                        }
                    }
                }

                return index;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
