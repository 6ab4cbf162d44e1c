/*
 * Loads the native plugin into a shared type library, then forces the static setup of the callback
 * and vector wrapper types.
 */
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  internal class ModuleInitializer
  {
    public static CppTypeLibrary typeLibrary = new CppTypeLibrary();

    static ModuleInitializer()
    {
      // Must run before the calls below, because each wrapper's static constructor looks up its
      // native types in typeLibrary.
      typeLibrary.InitializePlugin("MELVENIX.Sesam.SifApi.IO.Native.Plugin.dll");
      SifDataCallback.EnsureRegistered();
      SifDataReaderCallback.EnsureRegistered();
      SifDataWriterCallback.EnsureRegistered();
      TableOfContentsCallback.EnsureRegistered();

      CppVectordouble.EnsureRegistered();
      CppVectorfloat.EnsureRegistered();
      CppVectorstring.EnsureRegistered();
      CppVectorlong.EnsureRegistered();
      CppVectorISifData.EnsureRegistered();
      CppMapstring_ITableOfContentsint.EnsureRegistered();
      CppVectorIEnumerabledouble.EnsureRegistered();
      CppVectorint.EnsureRegistered();
    }
    /// <summary>
    /// Has no body; calling it ensures this static constructor has run.
    /// </summary>
    internal static void EnsureRegistered() { }
  }
}
