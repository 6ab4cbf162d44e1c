/*
 * Static helpers for the extended grid: escaping a field for semicolon-separated CSV, and walking
 * the WPF visual tree up or down to find an element of a given type. The tree walks return null
 * when nothing matches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  internal static class ExtendedDataGridHelpers
  {
    public static string CsvEncodeString(string input)
    {
      if (input == null) return null;
      // Example: a"b becomes a""b here and then "a""b" once it is quoted below.
      input = input.Replace("\"", "\"\"");      // Escape double quotes
      // The check runs after escaping, so any quote in the input forces quoting; a;b becomes
      // "a;b".
      if (input.Contains(';') || input.Contains('"'))   // If this field contains a ';' or '"', we enclose the whole thing in double quotes
        input = "\"" + input + "\"";
      return input;
    }

    public static T FindVisualParent<T>(this DependencyObject child)
      where T : DependencyObject
    {
      // The start element itself is never tested; only its ancestors are.
      DependencyObject parent = child;
      while (parent != null)
      {
        parent = VisualTreeHelper.GetParent(parent);

        if (parent == null)
        {
          return null;
        }

        if (parent is T tChild)
        {
          return tChild;
        }
      }

      return null;
    }

    public static T FindVisualChild<T>(this DependencyObject parent)
                    where T : DependencyObject
    {
      if (parent == null) return null;
      // The search is breadth-first, so the match nearest in depth wins, and the start element
      // itself is not tested.
      var queue = new System.Collections.Generic.Queue<DependencyObject>();
      queue.Enqueue(parent);
      while (queue.Count > 0)
      {
        var current = queue.Dequeue();
        int count = VisualTreeHelper.GetChildrenCount(current);
        for (int i = 0; i < count; i++)
        {
          var child = VisualTreeHelper.GetChild(current, i);
          if (child is T casted)
            return casted;
          queue.Enqueue(child);
        }
      }
      return null;
    }

    /// <summary>
    /// Retrieves the header of the DataGrid.
    /// </summary>
    public static DependencyObject GetHeader<T>(System.Windows.Input.MouseButtonEventArgs e)
    {
      // Walks up from the clicked element and stops at the first DataGridCell or T, or returns
      // null if there is neither, so callers must check the result's type.
      DependencyObject dep = (DependencyObject)e.OriginalSource;
      while (dep != null && (dep is not DataGridCell) && (dep is not T))
      {
        dep = VisualTreeHelper.GetParent(dep);
      }
      return dep;
    }
  }
}
