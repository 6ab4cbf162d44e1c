/*
 * Holds two static resource keys, created once in the static constructor: one for the menu item
 * container style selector and one for the main menu style.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore;

public class MenuResourceKeys
{
    public static ResourceKey ItemContainerStyleSelectorKey { get; private set; }
    public static ResourceKey MainMenuStyleKey { get; private set; }

    static MenuResourceKeys()
    {
        ItemContainerStyleSelectorKey = new PresentationCoreResourceKey(typeof(MenuStyleSelector));
        MainMenuStyleKey = new PresentationCoreResourceKey("MainMenuStyle");
    }
}
