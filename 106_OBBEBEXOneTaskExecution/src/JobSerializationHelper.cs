using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace OBBEBEX.One.TaskExecution
{
  /// <summary>
  /// Helper class for exchange of TaskExecutionJob
  /// </summary>
  public class JobSerializationHelper
  {

    /// <summary>
    /// Static, so each constructor call replaces the known-type list that every instance's
    /// Deserialize uses.
    /// </summary>
    private static IEnumerable<Type> _knownTypes = null;

    /// <summary>
    /// 
    /// Constructor
    /// </summary>
    /// <param name="contextBaseType"></param>
    public JobSerializationHelper(Type contextBaseType)
    {
      // Keeps only the known types assignable to contextBaseType.
      _knownTypes = GetKnownSerializableTypes(contextBaseType);
    }

    /// <summary>
    /// 
    /// Constructor
    /// </summary>
    public JobSerializationHelper()
    {
      _knownTypes = GetKnownSerializableTypes();
    }

    /// <summary>
    /// 
    /// Serializes a TaskExecutionJob
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="o"></param>
    /// <param name="serializationStream"></param>
    public void Serialize<T>(T o, Stream serializationStream)
    {
      var formatter = new BinaryFormatter();
      formatter.Context = new StreamingContext(StreamingContextStates.Persistence);

      var surrogateSelector = new SurrogateSelector();


      // Deserialize registers the same surrogate under the same Persistence context. Both sides
      // must match, because the surrogate decides how a TaskExecutionJob is written and read.
      surrogateSelector.AddSurrogate(typeof(TaskExecutionJob), formatter.Context, new JobInfoSurrogate());

      formatter.SurrogateSelector = surrogateSelector;

      formatter.Serialize(serializationStream, o);
    }

    /// <summary>
    /// 
    /// Deserialize a TaskExecutionJob
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="serializationStream"></param>
    /// <returns></returns>
    public T Deserialize<T>(Stream serializationStream)
    {
      var formatter = new BinaryFormatter();
      formatter.Context = new StreamingContext(StreamingContextStates.Persistence);

      // The binder gets the known-type list captured at construction. Serialize sets no binder.
      formatter.Binder = new KnownSerializableTypesSerializationBinder(_knownTypes);

      var surrogateSelector = new SurrogateSelector();

      surrogateSelector.AddSurrogate(typeof(TaskExecutionJob), formatter.Context, new JobInfoSurrogate());

      formatter.SurrogateSelector = surrogateSelector;

      return (T)formatter.Deserialize(serializationStream);
    }


    /// <summary>
    /// get knonw type derived from a specific type. i.e the known type can be 
    /// cast to this type.
    /// </summary>
    /// <param name="contextBaseType"></param>
    /// <returns></returns>
    private static IEnumerable<Type> GetKnownSerializableTypes(Type contextBaseType)
    {
      // Where is deferred, so contextBaseType is only checked when the result is enumerated.
      var knownSerializableTypes =
        GetKnownSerializableTypes().Where(t => contextBaseType.IsAssignableFrom(t));

      return knownSerializableTypes;
    }
    /// <summary>
    /// get all known types. iterate all loaded assemblies, skipping dynamic ones, and
    /// select the types marked with KnownSerializationAttribute.
    /// </summary>
    /// <returns></returns>
    private static IEnumerable<Type> GetKnownSerializableTypes()
    {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

      var knownSerializableTypes = new List<Type>();
      
      foreach (Assembly assembly in assemblies)
      {
        if (_IsDynamicAssembly(assembly))
          continue;

        // Assembly.GetTypes throws if any type in the assembly fails to load, and that exception
        // leaves this method.
        knownSerializableTypes.AddRange(assembly.GetTypes());
      }

      // The attribute filter is deferred and re-runs on each enumeration. The assembly scan has
      // already happened by this point.
      return knownSerializableTypes.Where(t => t.GetCustomAttributes(typeof(KnownSerializationAttribute), true).Length > 0);
    }

    private static bool _IsDynamicAssembly(Assembly assembly)
    {
      try
      {
        // An empty Location or a NotSupportedException both count as dynamic. This also skips
        // assemblies loaded from memory.
        if (string.IsNullOrEmpty(assembly.Location))
          return true;
      }
      catch (System.NotSupportedException)
      {
        return true;
      }

      return false;
    }
  }
}
