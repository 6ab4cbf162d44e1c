/*
 * Builds ConceptViewModel objects for concepts and attaches extender view models chosen from a
 * registry keyed by concept type. RegisterConceptViewModelExtender has to run before
 * CreateConceptViewModel for an extender to be attached. Each registration stores the extender
 * type together with a DataTemplate, parsed from XAML, that pairs the extender with its view.
 * CreateConceptViewModel picks the most specific registered concept types and builds their
 * extenders through BuildInstance, which fills constructor parameters from the container.
 * GetExtenderTemplate later hands back the stored template for an extender type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class BrowserViewFactory : IBrowserViewFactory
    {
        private readonly IEventAggregator eventAggregator;

        private readonly IContainerFacade containerFacade;

        private readonly IChangeNotificationService changeNotificationService;

        /// <summary>
        /// Maps a registered concept type to its extender view model type and the template for that
        /// extender's view; registration rejects duplicate keys, so each concept type has one
        /// entry.
        /// </summary>
        private readonly Dictionary<Type, Tuple<Type, DataTemplate>> extenderDictionary = new Dictionary<Type, Tuple<Type, DataTemplate>>();

        public BrowserViewFactory(IEventAggregator eventAggregator, IContainerFacade containerFacade,
            IChangeNotificationService changeNotificationService)
        {
            this.eventAggregator = eventAggregator;
            this.containerFacade = containerFacade;
            this.changeNotificationService = changeNotificationService;
        }

        public void RegisterConceptViewModelExtender(Type conceptType, Type viewModelExtenderType, Type extenderViewType)
        {
            if (conceptType == null)
            {
                throw new ArgumentNullException("conceptType");
            }

            if (viewModelExtenderType == null)
            {
                throw new ArgumentNullException("viewModelExtenderType");
            }

            // The duplicate check runs before the template is parsed, so a repeated registration
            // fails without parsing any XAML.
            if (extenderDictionary.ContainsKey(conceptType))
            {
                throw new InvalidOperationException("The key already exists.");
            }

            if (!typeof(ConceptViewModelExtender).IsAssignableFrom(viewModelExtenderType))
            {
                throw new InvalidOperationException("The extender should derive from ConceptViewModelExtender.");
            }

            // The template is parsed at registration time, so XAML parse errors for the view or
            // extender type surface here rather than when the template is looked up.
            var dataTemplate = CreateDataTemplateFromView(viewModelExtenderType, extenderViewType);

            extenderDictionary.Add(conceptType, new Tuple<Type, DataTemplate>(viewModelExtenderType, dataTemplate));
        }

        /// <summary>
        /// Creates a ConceptViewModel based on the provided concept. Similar to factory pattern.
        /// </summary>
        public ConceptViewModel CreateConceptViewModel(ConceptViewModel parent, Concept concept)
        {
            var viewModel = parent == null ?
                new ConceptViewModel(concept, eventAggregator) :
                new ConceptViewModel(parent, concept, eventAggregator);

            viewModel.IsUpdateRequested = changeNotificationService.IsUpdateRequested(viewModel.Concept);

            var conceptType = concept.GetType();

            var orderedExtenderTypes = new List<Type>();
            foreach (var key in extenderDictionary.Keys)
            {
                // A key is kept only if no more derived registered type is already kept, and any
                // kept base types of the key are then dropped. With registrations for A and B : A
                // and a concept of type C : B, either iteration order ends with just [B].
                // Unrelated matches, such as two interfaces, are both kept.
                if (key.IsAssignableFrom(conceptType) && !orderedExtenderTypes.Any(x => key.IsAssignableFrom(x)))
                {
                    orderedExtenderTypes.RemoveAll(x => x.IsAssignableFrom(key));
                    orderedExtenderTypes.Add(key);
                }
            }

            var extenders = new List<ConceptViewModelExtender>();

            foreach (var conceptExtenderType in orderedExtenderTypes)
            {
                var extenderType = extenderDictionary[conceptExtenderType].Item1;
                // Passing the view model's runtime type makes every constructor parameter that
                // accepts it receive this view model; the other parameters come from the
                // container.
                var extender = (ConceptViewModelExtender) BuildInstance(extenderType, viewModel.GetType(), viewModel);

                // Two concept types registered with the same extender type would otherwise give
                // two extenders of one type; only the first one built is kept.
                if (extenders.All(x => x.GetType() != extenderType))
                {
                    extenders.Add(extender);
                }
            }

            viewModel.SetExtenders(extenders);

            return viewModel;
        }

        public DataTemplate GetExtenderTemplate(Type extenderType)
        {
            // Searches by value rather than key. If several concept types share an extender type,
            // the first template found is returned; null means the extender type was never
            // registered.
            var tuple = extenderDictionary.Values.FirstOrDefault(v => v.Item1 == extenderType);

            if (tuple == null)
            {
                return null;
            }

            return tuple.Item2;
        }

        /// <summary>
        /// Creates a DataTemplate that shows the view type for the view model type.
        /// </summary>
        private static DataTemplate CreateDataTemplateFromView(Type viewModelType, Type viewType)
        {
            // Produces a template whose DataType is the extender view model type and whose content
            // is a single instance of the view, both referenced by their simple names.
            string template =
                $"<DataTemplate DataType=\"{{x:Type vm:{viewModelType.Name}}}\"><v:{viewType.Name} /></DataTemplate>";
            ParserContext context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XamlTypeMapper.AddMappingProcessingInstruction("vm", viewModelType.Namespace, viewModelType.Assembly.FullName);
            context.XamlTypeMapper.AddMappingProcessingInstruction("v", viewType.Namespace, viewType.Assembly.FullName);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            // Declaring the prefixes to the same names used in the mapping processing instructions
            // lets the parser resolve vm and v to the CLR namespaces and assemblies added above.
            context.XmlnsDictionary.Add("vm", "vm");
            context.XmlnsDictionary.Add("v", "v");
            return (DataTemplate) XamlReader.Parse(template, context);
        }

        /// <summary>
        /// Creates an instance of the type viewModelType by injecting the constructor with components from the
        /// container, or the argument parameter, if no element is found in the container.
        /// </summary>
        public object BuildInstance(Type viewModelType, Type inputParameterType, object argument)
        {
            // GetConstructors returns only public instance constructors, so exactly one public
            // constructor is required and any non-public ones are ignored.
            var constructorInfos = viewModelType.GetConstructors();
            if (constructorInfos.Length > 1)
            {
                throw new InvalidOperationException(string.Format("{0} should define only one constructor.", viewModelType.Name));
            }

            if (constructorInfos.Length == 0)
            {
                throw new InvalidOperationException(string.Format("{0} have to define a public constructor.", viewModelType.Name));
            }

            var constructorInfo = constructorInfos[0];
            var parameters = constructorInfo.GetParameters();
            var arguments = new List<object>(parameters.Length + 1);

            foreach (var parameterInfo in parameters)
            {
                // Every parameter whose type accepts inputParameterType gets the same argument, so
                // two such parameters both receive it; with a null inputParameterType, all
                // parameters come from the container.
                if (inputParameterType != null && parameterInfo.ParameterType.IsAssignableFrom(inputParameterType))
                {
                    arguments.Add(argument);
                }
                else
                {
                    // Attempt to resolve to find an instance of the concreteType
                    arguments.Add(
                        containerFacade.TryResolve(parameterInfo.ParameterType));
                }
            }

            return Activator.CreateInstance(viewModelType, arguments.ToArray());
        }
    }
}
