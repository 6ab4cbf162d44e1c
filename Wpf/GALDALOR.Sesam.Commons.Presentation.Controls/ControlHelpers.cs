using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>Boxed booleans shared by the controls' dependency property defaults and coercions.</summary>
internal static class BooleanBoxes
{
    internal static readonly object TrueBox = true;
    internal static readonly object FalseBox = false;

    internal static object Box(bool value) => value ? TrueBox : FalseBox;
}

/// <summary>Walks the visual and logical trees for the controls.</summary>
public static class TreeExtensions
{
    /// <summary>True when <paramref name="descendant"/> sits in the visual or logical tree below <paramref name="ancestor"/> (or is it).</summary>
    public static bool IsDescendantFrom(this DependencyObject ancestor, DependencyObject descendant)
    {
        for (var current = descendant; current != null;
             current = current is Visual or System.Windows.Media.Media3D.Visual3D
                 ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current)
                 : LogicalTreeHelper.GetParent(current))
        {
            if (ReferenceEquals(current, ancestor))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The first visual descendant of type T, breadth first.</summary>
    public static T GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject
    {
        var queue = new Queue<DependencyObject>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
            {
                var child = VisualTreeHelper.GetChild(current, i);
                if (child is T found)
                {
                    return found;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }
}

/// <summary>Moves keyboard focus once the element can take it.</summary>
public static class FocusHelper
{
    public static void Focus(UIElement element)
    {
        if (!element.Focus())
        {
            element.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => Keyboard.Focus(element)));
        }
    }
}

internal static class NativeMethods
{
    internal enum GWL { GWL_STYLE = -16, GWL_EXSTYLE = -20 }

    internal enum ws { WS_SYSMENU = 0x80000 }

    [DllImport("user32.dll")]
    internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    internal static extern int GetDoubleClickTime();
}

internal static class UnsafeNativeMethods
{
    [DllImport("user32.dll")]
    internal static extern IntPtr GetCapture();
}
