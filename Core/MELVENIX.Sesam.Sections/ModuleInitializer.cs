using System.Runtime.CompilerServices;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections {
///
/// <summary>
/// Entry point for the assembly code.
///
/// Do not remove!
/// </summary>
///
    internal class ModuleInitializer {

///
/// <summary>
/// Specification used by the backend for type lookups.
/// </summary>
///
        public static CppTypeLibrary typeLibrary;

///
/// <summary>
/// Do nothing, but secure that the static initializer has run before this is called.
/// </summary>
///
        internal static void EnsureRegistered() {}

///
/// <summary>
/// The static initializer to run before anything else can happen.
/// </summary>
///
        static ModuleInitializer() {
            // The type library must exist and the plugin be loaded before any wrapper's static
            // constructor runs, since each one looks up its native type by name here.
            typeLibrary = new CppTypeLibrary();
            typeLibrary.InitializePlugin("Sections.Plugin.dll");
            // Each call forces that class's static constructor, registering its handle factory and
            // cast converters. Section goes first so the derived classes find its handler ready
            // when they add downcasts to it.
            Section.EnsureRegistered();
            SectionBar.EnsureRegistered();
            SectionBox.EnsureRegistered();
            SectionBoxedPlateGirder.EnsureRegistered();
            SectionChannel.EnsureRegistered();
            SectionCone.EnsureRegistered();
            SectionDoubleWebPlateGirder.EnsureRegistered();
            SectionGeneral.EnsureRegistered();
            SectionIorH.EnsureRegistered();
            SectionL.EnsureRegistered();
            SectionPipe.EnsureRegistered();
            SectionUnsymmetricalIorH.EnsureRegistered();
        }
    }
}
