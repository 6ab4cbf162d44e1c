using System;
using System.Windows.Markup;

namespace GALDALOR.Sesam.Commons.PresentationCore;

/// <summary>
/// Provides icons from resources. 
/// </summary>
public class IconProviderExtension : MarkupExtension
{
    /// <summary>
    /// Constructs a new extension for an icon from the normal icons directory.
    /// </summary>
    /// <param name="iconName">Name of the icon as present in the resources</param>
    public IconProviderExtension(string iconName, Type type)
    {
        IconName = iconName;
        Type = type;
    }

    public IconProviderExtension(string iconName)
    {
        IconName = iconName;
    }

    public string IconName { get; set; }
    public Type Type { get; set; }

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    /// value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services
    /// for the markup extension.</param>
    /// <returns>The icon stream.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // Without a Type the icon is looked up in this assembly or loaded as a file path; with
        // one, that type's assembly is searched.
        return Type == null
                   ? IconProvider.GetIcon(IconName)
                   : IconProvider.GetIcon(Type.Assembly, IconName);
    }
}
