/*
 * Lets native code call SesamDataFactory. Each static method turns incoming native handles into
 * .NET strings or lists, calls the factory, and hands the resulting reader or writer to the native
 * side as a handle. Exceptions do not propagate: the message goes to the supplied callback and 0
 * is returned instead of a handle.
 */
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  /// <summary>
  /// Generated delegate wrapper for <see cref="SesamDataFactory"/> class
  /// </summary>
  public static class SesamDataFactoryWrapper
  {
    #nullable enable

    /// <summary>
    /// Receives the message of any exception caught in the methods below. After it returns, the
    /// method returns 0.
    /// </summary>
    public delegate void ErrorMessageHandler(string errorMessage);

    /// <summary>
    /// Each delegate type has the same signature as the static method of the matching name.
    /// </summary>
    public delegate long CreateReader1Delegate(long argument0, ErrorMessageHandler errorHandler);
    public delegate long CreateReader2Delegate(long argument0, long argument1, ErrorMessageHandler errorHandler);
    public delegate long CreateSubModelWriterFromElementSetsDelegate(long argument0, long argument1, long argument2, ErrorMessageHandler errorHandler);
    public delegate long CreateSubModelWriterFromListOfElementsDelegate(long argument0, long argument1, long argument2, ErrorMessageHandler errorHandler);
    public delegate long CreateWriterDelegate(long argument0, ErrorMessageHandler errorHandler);

    static SesamDataFactoryWrapper()
    {
      // Ensures the native plugin and all wrapper types are set up before any method here runs.
      ModuleInitializer.EnsureRegistered();
    }

    public static long CreateReader1(long argument0, ErrorMessageHandler errorHandler)
    {
      try {
        // argument0 is a native string handle converted to a .NET string. The reader the factory
        // returns is transferred to the native side, and its handle is the result.
        return CppInterfaceHandler<global::MELVENIX.Sesam.SifApi.Core.ISifDataReader>.TransferHandleToCpp(global::MELVENIX.Sesam.SifApi.IO.SesamDataFactory.CreateReader(CppString.StringFromHandle(argument0, false)));
      } catch (System.Exception exception) {
        errorHandler(exception.Message);
        return 0;
      }
    }
    public static long CreateReader2(long argument0, long argument1, ErrorMessageHandler errorHandler)
    {
      try {
        // Same conversion as CreateReader1, applied to two native string handles.
        return CppInterfaceHandler<global::MELVENIX.Sesam.SifApi.Core.ISifDataReader>.TransferHandleToCpp(global::MELVENIX.Sesam.SifApi.IO.SesamDataFactory.CreateReader(CppString.StringFromHandle(argument0, false), CppString.StringFromHandle(argument1, false)));
      } catch (System.Exception exception) {
        errorHandler(exception.Message);
        return 0;
      }
    }
    public static long CreateSubModelWriterFromElementSets(long argument0, long argument1, long argument2, ErrorMessageHandler errorHandler)
    {
      try {
        // argument2 is wrapped as a non-owning native string vector and copied into a
        // List<string>, so the factory never sees the native vector, and the vector is not
        // destroyed here.
        return CppInterfaceHandler<global::MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.TransferHandleToCpp(global::MELVENIX.Sesam.SifApi.IO.SesamDataFactory.CreateSubModelWriterFromElementSets(CppString.StringFromHandle(argument0, false), CppString.StringFromHandle(argument1, false), (System.Collections.Generic.List<string>)new CppVectorstring(argument2, false)));
      } catch (System.Exception exception) {
        errorHandler(exception.Message);
        return 0;
      }
    }
    public static long CreateSubModelWriterFromListOfElements(long argument0, long argument1, long argument2, ErrorMessageHandler errorHandler)
    {
      try {
        // argument2 is a non-owning native int vector, read into a List<int> before the factory
        // call.
        return CppInterfaceHandler<global::MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.TransferHandleToCpp(global::MELVENIX.Sesam.SifApi.IO.SesamDataFactory.CreateSubModelWriterFromListOfElements(CppString.StringFromHandle(argument0, false), CppString.StringFromHandle(argument1, false), (System.Collections.Generic.List<int>)new CppVectorint(argument2, false)));
      } catch (System.Exception exception) {
        errorHandler(exception.Message);
        return 0;
      }
    }
    public static long CreateWriter(long argument0, ErrorMessageHandler errorHandler)
    {
      try {
        // The writer is transferred to the native side. On failure the callback gets the message
        // and 0 is returned.
        return CppInterfaceHandler<global::MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.TransferHandleToCpp(global::MELVENIX.Sesam.SifApi.IO.SesamDataFactory.CreateWriter(CppString.StringFromHandle(argument0, false)));
      } catch (System.Exception exception) {
        errorHandler(exception.Message);
        return 0;
      }
    }
  }
}
