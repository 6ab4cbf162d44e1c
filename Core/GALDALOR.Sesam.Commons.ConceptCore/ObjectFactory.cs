/*
 * Keeps a registry of concrete public concept types collected from assemblies, each with an
 * optional extension container, and creates instances of them by reflection. Creation is gated by
 * named features: a type marked with FeatureAttribute can be created only while one of its feature
 * names is active. New objects get their container's properties injected and are validated before
 * being returned when they are validatable.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using ApplicationCore;

using OBBEBEX.Sigma.ConceptCore.ConceptModel;

using GALDALOR.Commons.ModelCore;

public class ObjectFactory : IObjectFactory, IExtensionContainerProvider
{
    private readonly List<Type> knownTypes = new();
    private readonly Dictionary<Type, IExtensionContainer> containersByType = new();
    private readonly HashSet<string> activeFeatures = new();

    /// <summary>
    /// Only attributes declared on the type itself count. Example: a type marked with a feature "X"
    /// can be created only after ActivateFeature("X"), while an unmarked type can always be
    /// created.
    /// </summary>
    public bool CanCreate(Type type)
    {
        var attributes = type.GetCustomAttributes(typeof(FeatureAttribute), false);

        return attributes.Length == 0 || attributes
            .Cast<FeatureAttribute>()
            .Any(f => activeFeatures.Contains(f.Name));
    }

    public T CreateObject<T>(IConcept parent, string name) where T : IConcept => (T)CreateObject(typeof(T), parent, name);

    /// <summary>
    /// This method gets an instance of the requested type.
    /// </summary>
    /// <param name="type">Type of object to create.</param>
    /// <returns>New instance of the object.</returns>
    public virtual IConcept CreateObject(Type type, IConcept parent, string name)
    {
        if (CanCreate(type) == false)
        {
            throw new NotSupportedException("Type " + type.Name + " can not be created.");
        }

        IConcept result;

        try
        {
            // Needs a public constructor taking (parent, name); exceptions thrown inside it arrive
            // wrapped in TargetInvocationException and are rethrown unwrapped below.
            result = (IConcept)Activator.CreateInstance(type, parent, name);
            if (containersByType.TryGetValue(type, out var container) && container != null)
            {
                container.InjectProperties(result);
            }
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }

        // Validation runs after property injection, so the injected values are part of what is
        // checked.
        if (result is ValidatableObject validatable)
        {
            validatable.Validate ( );
        }

        return result;
    }

    /// <summary>
    /// Filtered lazily, so the result reflects the features that are active when it is enumerated.
    /// </summary>
    public IEnumerable<Type> GetObjectTypes() => knownTypes.Where(CanCreate);

    public void RegisterAssembly(Assembly assembly, IExtension extension = null, Type[] excludedTypes = null)
    {
        var typesInAssembly = assembly.GetTypes().Where(
            type => typeof(IConcept).IsAssignableFrom(type) &&
                    type.GetCustomAttribute<DisableConceptAttribute>() == null &&
                    (excludedTypes == null || !excludedTypes.Contains(type)));

        foreach (var type in typesInAssembly)
        {
            // Interfaces and abstract types pass the IConcept test but are skipped here; the
            // knownTypes check keeps a type's first registration and prevents a duplicate
            // dictionary key.
            if (!type.IsAbstract && type.IsPublic && !knownTypes.Contains(type))
            {
                containersByType.Add(type, extension?.GetExtensionContainer());
                knownTypes.Add(type);
            }
        }
    }

    public void ActivateFeature(string featureName) => activeFeatures.Add(featureName);

    public void DeactivateFeature(string featureName)
    {
        if (activeFeatures.Contains(featureName))
        {
            activeFeatures.Remove(featureName);
        }
    }

    public IEnumerable<string> GetActiveFeatures() => activeFeatures;

    /// <summary>
    /// Returns null for a null type, for an unregistered type, or for a type registered without an
    /// extension.
    /// </summary>
    public IExtensionContainer GetExtensionContainer(Type conceptType)
    {
        if (conceptType == null)
        {
            return null;
        }

        containersByType.TryGetValue(conceptType, out var container);
        return container;
    }
}
