/*
 * Wraps a native SectionPipe object, a subtype of the native Section, exposing outer diameter and
 * thickness as double properties that read and write the native object on each access. Setup
 * follows the same pattern as the other Section subtypes: the static constructor registers a
 * handle factory, the handle getter, and the Section-to-SectionPipe downcast and upcast
 * conversions, then binds the destructor and each native method. The wrapper keeps
 * handleSectionPipe for its own calls and the inherited handleSection for the base view.
 */
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    public class SectionPipe: MELVENIX.Sesam.Sections.Section
	{
		/// <summary>
		/// Handle used for every SectionPipe call; the base view lives separately in handleSection.
		/// </summary>
		protected System.Int64 handleSectionPipe;
        private static CppInvokableMethod _destructorSectionPipe;
        private static CppInvokableMethod _SectionPipe0;
        /// <summary>
        /// Overload 0 serves as the setter and overload 1 as the getter for each property.
        /// </summary>
        private static CppInvokableMethod _OuterDiameter0;
        private static CppInvokableMethod _OuterDiameter1;
        private static CppInvokableMethod _Thickness0;
        private static CppInvokableMethod _Thickness1;
        

		static SectionPipe()
		{
			CppClassHandler<SectionPipe>.RegisterConstructorFromHandle((handle) => new SectionPipe(new CppHandle(handle)));
			CppClassHandler<SectionPipe>.SetHandleGetter((value) => value.handleSectionPipe);
			var typeSectionPipe = ModuleInitializer.typeLibrary.GetTypeFromName("SectionPipe");
			var typeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

            var converterFromSectionToSectionPipe = typeSection.CreateDownCastConversion(typeSectionPipe);
            var converterFromSectionPipeToSection = typeSectionPipe.CreateUpCastConversion(typeSection);

            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                // A zero converted handle means the object is not a SectionPipe, and the lambda
                // returns null.
                var convertedHandle = converterFromSectionToSectionPipe.Invoke(handle);
                if (convertedHandle != 0)
                {
                    // Reuses an existing wrapper for this handle before building a new one, then
                    // attaches the base handle.
                    var value = CppClassHandler<SectionPipe>.TryDowncast(convertedHandle, false);
                    if (value == null)
                    {
						value = new SectionPipe(new CppHandle(convertedHandle));
                    }
                    value.handleSection = handle;
                    return value;
                }
                return default;
            });

            CppClassHandler<SectionPipe>.SetUpcasting((value, handle) =>
            {
                // Computes the Section handle from the SectionPipe handle and passes it up to the
                // Section handler.
                value.handleSection = converterFromSectionPipeToSection.Invoke(handle);
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                return true;
            });

            _destructorSectionPipe = typeSectionPipe.CreateDestructor();
            _SectionPipe0 = typeSectionPipe.GetNamedMethod("SectionPipe", 0).CreateInvokableMethod();
            _OuterDiameter0 = typeSectionPipe.GetNamedMethod("OuterDiameter", 0).CreateInvokableMethod();
            _OuterDiameter1 = typeSectionPipe.GetNamedMethod("OuterDiameter", 1).CreateInvokableMethod();
            _Thickness0 = typeSectionPipe.GetNamedMethod("Thickness", 0).CreateInvokableMethod();
            _Thickness1 = typeSectionPipe.GetNamedMethod("Thickness", 1).CreateInvokableMethod();
		}

        /// <summary>
        /// Calling this forces the static constructor to run, which performs the registration.
        /// </summary>
        internal static void EnsureRegistered() { }

        /// <summary>
        /// Base starts with handle 0; the downcast or upcast path sets handleSection later.
        /// </summary>
        protected SectionPipe(CppHandle handle) : base(new CppHandle(0)){ handleSectionPipe = handle.handle; }

        public SectionPipe(System.Double outerDiameter, System.Double thickness) : base(new CppHandle(0))
        {
            // Both doubles are sent as raw 64-bit patterns, e.g. 0.5 becomes 0x3FE0000000000000.
            handleSectionPipe = _SectionPipe0.Invoke(System.BitConverter.DoubleToInt64Bits( outerDiameter), System.BitConverter.DoubleToInt64Bits( thickness));
            // Sets handleSection via the registered upcast so base members see the new native
            // object.
            CppClassHandler<SectionPipe>.TryUpcast(this, handleSectionPipe);
        }
        public System.Double OuterDiameter
        {
			get 
			{
                // Reinterprets the returned bits as a double rather than converting the integer
                // value.
                return System.BitConverter.Int64BitsToDouble(_OuterDiameter1.Invoke(handleSectionPipe));
			}
            set 
			{
				_OuterDiameter0.Invoke(handleSectionPipe, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double Thickness
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_Thickness1.Invoke(handleSectionPipe));
			}
            set 
			{
				_Thickness0.Invoke(handleSectionPipe, System.BitConverter.DoubleToInt64Bits( value));
			}
        }

        public override void Dispose()
        {
            // Skips native destruction when the base handle was never set.
            if (handleSection == 0) return;
            // Runs the SectionPipe destructor before the base class disposal.
            _destructorSectionPipe.Invoke(handleSectionPipe);
            base.Dispose();
        }
	}
}
