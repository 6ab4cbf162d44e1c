using System;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using GALDALOR.Sesam.Commons.ApplicationCore;
using System.Collections.Generic;
using System.Reflection;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Factory for creating concepts.
///     
/// To support different type of functionalities this factory create method will be called 
/// with the concrete type of the functionality
/// </summary>
public interface IObjectFactory : IExtensionContainerProvider
{
    /// <summary>
    /// Call this before CreateObject to find out whether the factory can build the given type.
    /// </summary>
    bool CanCreate(Type type);
    /// <summary>
    /// Generic form of CreateObject. T must be an IConcept.
    /// </summary>
    T CreateObject<T>(IConcept parent, string name) where T : IConcept;
    IConcept CreateObject(Type type, IConcept parent, string name);
    IEnumerable<Type> GetObjectTypes();
    /// <summary>
    /// Registers the assembly's types. The extension and the excluded types are optional and
    /// default to null.
    /// </summary>
    void RegisterAssembly(Assembly assembly, IExtension extension = null, Type[] excludedTypes = null);

    /// <summary>
    /// Activate feature from currently registered extensions.
    /// </summary>
    void ActivateFeature(string featureName);

    /// <summary>
    /// Deactivate feature from currently registered extensions
    /// </summary>
    void DeactivateFeature(string featureName);

    /// <summary>
    /// Get all active features.
    /// </summary>
    IEnumerable<string> GetActiveFeatures();
}
