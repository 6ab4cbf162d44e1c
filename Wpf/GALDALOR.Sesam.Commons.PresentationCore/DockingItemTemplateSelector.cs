/*
 * Builds a data template for a docked item at run time by naming convention rather than from
 * declared templates. The item, or the Content of a ContentControl item, supplies the view model
 * type. "ViewModel" is replaced by "View" in its full name, and that type is looked up in the same
 * assembly. A small XAML snippet pairing the two types is then parsed into a DataTemplate. Each
 * call parses a new template, and nothing is cached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class DockingItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate? SelectTemplate(object? item, DependencyObject? container)
        {
            if (item is null)
            {
                return null;
            }

            var content = item is ContentControl ? ((ContentControl)item).Content : item;
            var viewModelType = content.GetType();
            var viewModelTypeName = viewModelType.FullName;
            // Replace changes every occurrence: "App.ViewModels.FooViewModel" becomes
            // "App.Views.FooView", so namespaces must follow the same convention as class names.
            var viewTypeName = viewModelTypeName!.Replace("ViewModel", "View");

            // Assembly.GetType searches only the view model's assembly and returns null when the
            // type is absent, which leads to the exception below.
            var viewType = viewModelType.Assembly.GetType(viewTypeName);
            if (viewType == null)
            {
               throw new PresentationCoreException(string.Format("Could not find view type.\nAssembly: {0}\nViewModel type: {1}\nView type:{2}", viewModelType.Assembly, viewModelTypeName, viewTypeName));
            }

            return CreateDataTemplateFromView(viewModelType, viewType);
        }

        private static DataTemplate CreateDataTemplateFromView(Type viewModelType, Type viewType)
        {
            var definition = string.Format(@"<DataTemplate DataType=""{{x:Type vm:{0}}}""><v:{1} /></DataTemplate>", viewModelType.Name, viewType.Name);

            var pc = new ParserContext
            {
                XamlTypeMapper = new XamlTypeMapper(Array.Empty<string>())
            };

            // The processing instructions map the vm and v prefixes to each type's CLR namespace
            // and assembly. The dictionary entries below bind those prefixes so the parser
            // resolves both names in the snippet.
            pc.XamlTypeMapper.AddMappingProcessingInstruction("vm", viewModelType.Namespace, viewModelType.Assembly.FullName);
            pc.XamlTypeMapper.AddMappingProcessingInstruction("v", viewType.Namespace, viewType.Assembly.FullName);
            pc.XmlnsDictionary.Add(String.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            pc.XmlnsDictionary.Add("vm", "vm");
            pc.XmlnsDictionary.Add("v", "v");
            return (DataTemplate)XamlReader.Parse(definition, pc);
        }
    }
}
