/*
 * Loads the ribbon's Quick Access Toolbar from a serialized string, or fills it with copies of the
 * common items when the string is empty, and saves it back to a string.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.UI;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro;
#pragma warning disable CS0618 // Type or member is obsolete
public static class RibbonExtensions
    {
        public static void LoadQuickAccessToolBarFromString(this ActiproSoftware.Windows.Controls.Ribbon.Ribbon ribbon, string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                // For a null, empty or whitespace string, each common item is cloned and added to
                // the items already present. Cloning is needed because a WPF element can have only
                // one logical parent.
                foreach (UIElement element in ribbon.QuickAccessToolBarCommonItems)
                {
                    var clonedElement = CloneService.CreateClone(element);
                    ribbon.QuickAccessToolBarItems.Add((UIElement)clonedElement);
                }

                return;
            }
            ribbon.DeserializeQuickAccessToolBarItems(s);
        }

        public static string SaveQuickAccessBarToString(this ActiproSoftware.Windows.Controls.Ribbon.Ribbon ribbon)
        {
            return ribbon.SerializeQuickAccessToolBarItems();
        }
    }
