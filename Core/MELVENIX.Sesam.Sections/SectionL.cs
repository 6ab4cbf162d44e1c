/*
 * Wraps a native SectionL object, a subtype of the native Section, and exposes four double
 * dimensions and a WebOrientation as properties that read and write the native object on every
 * access, holding no managed copy. The static constructor binds everything once: a factory from
 * raw handles, up- and downcast conversions between SectionL and Section handles, the destructor,
 * and one invokable per native method. Each wrapper carries two handles: handleSectionL for its
 * own calls and the inherited handleSection for the base view. A constructor sets the first, and
 * the upcast or downcast path fills the second.
 */
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    public class SectionL: MELVENIX.Sesam.Sections.Section
	{
		/// <summary>
		/// Native handle of this object viewed as a SectionL; every property call passes it, while
		/// the base class works through handleSection.
		/// </summary>
		protected System.Int64 handleSectionL;
        private static CppInvokableMethod _destructorSectionL;
        private static CppInvokableMethod _SectionL0;
        /// <summary>
        /// In each pair the 0 overload is used as the setter (handle plus value) and the 1 overload
        /// as the getter (handle only).
        /// </summary>
        private static CppInvokableMethod _Height0;
        private static CppInvokableMethod _Height1;
        private static CppInvokableMethod _FlangeWidth0;
        private static CppInvokableMethod _FlangeWidth1;
        private static CppInvokableMethod _WebThickness0;
        private static CppInvokableMethod _WebThickness1;
        private static CppInvokableMethod _FlangeThickness0;
        private static CppInvokableMethod _FlangeThickness1;
        private static CppInvokableMethod _WebOrientation0;
        private static CppInvokableMethod _WebOrientation1;
        

		/// <summary>
		/// Runs once, before the first use of the type, so all invokables below are bound before
		/// any constructor or property can call them.
		/// </summary>
		static SectionL()
		{
			// Lets the handler build a wrapper around a handle that arrives from native code,
			// using the protected constructor that does not create a new native object.
			CppClassHandler<SectionL>.RegisterConstructorFromHandle((handle) => new SectionL(new CppHandle(handle)));
			CppClassHandler<SectionL>.SetHandleGetter((value) => value.handleSectionL);
			var typeSectionL = ModuleInitializer.typeLibrary.GetTypeFromName("SectionL");
			var typeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

            // Two-way handle conversions, because a SectionL handle and its Section handle are
            // stored separately and may differ.
            var converterFromSectionToSectionL = typeSection.CreateDownCastConversion(typeSectionL);
            var converterFromSectionLToSection = typeSectionL.CreateUpCastConversion(typeSection);

            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                // A zero result is treated as "not a SectionL", and the lambda then yields null.
                var convertedHandle = converterFromSectionToSectionL.Invoke(handle);
                if (convertedHandle != 0)
                {
                    // Reuses a wrapper already known for this converted handle, so the same native
                    // object is not given a second managed wrapper; only if none is found is a new
                    // one made.
                    var value = CppClassHandler<SectionL>.TryDowncast(convertedHandle, false);
                    if (value == null)
                    {
						value = new SectionL(new CppHandle(convertedHandle));
                    }
                    // Records the original Section handle on the wrapper, since the protected
                    // constructor left the base handle at 0.
                    value.handleSection = handle;
                    return value;
                }
                return default;
            });

            CppClassHandler<SectionL>.SetUpcasting((value, handle) =>
            {
                // Derives the Section handle from the SectionL handle, then lets the Section
                // handler continue the upcast chain with it.
                value.handleSection = converterFromSectionLToSection.Invoke(handle);
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                return true;
            });

            _destructorSectionL = typeSectionL.CreateDestructor();
            _SectionL0 = typeSectionL.GetNamedMethod("SectionL", 0).CreateInvokableMethod();
            _Height0 = typeSectionL.GetNamedMethod("Height", 0).CreateInvokableMethod();
            _Height1 = typeSectionL.GetNamedMethod("Height", 1).CreateInvokableMethod();
            _FlangeWidth0 = typeSectionL.GetNamedMethod("FlangeWidth", 0).CreateInvokableMethod();
            _FlangeWidth1 = typeSectionL.GetNamedMethod("FlangeWidth", 1).CreateInvokableMethod();
            _WebThickness0 = typeSectionL.GetNamedMethod("WebThickness", 0).CreateInvokableMethod();
            _WebThickness1 = typeSectionL.GetNamedMethod("WebThickness", 1).CreateInvokableMethod();
            _FlangeThickness0 = typeSectionL.GetNamedMethod("FlangeThickness", 0).CreateInvokableMethod();
            _FlangeThickness1 = typeSectionL.GetNamedMethod("FlangeThickness", 1).CreateInvokableMethod();
            _WebOrientation0 = typeSectionL.GetNamedMethod("WebOrientation", 0).CreateInvokableMethod();
            _WebOrientation1 = typeSectionL.GetNamedMethod("WebOrientation", 1).CreateInvokableMethod();
		}

        /// <summary>
        /// Its only effect is that calling it forces the static constructor, and so all
        /// registration, to run.
        /// </summary>
        internal static void EnsureRegistered() { }

        /// <summary>
        /// Passes a zero handle to the base; handleSection is filled in afterwards by the downcast
        /// or upcast path.
        /// </summary>
        protected SectionL(CppHandle handle) : base(new CppHandle(0)){ handleSectionL = handle.handle; }

        public SectionL(System.Double height, System.Double flangeWidth, System.Double webThickness, System.Double flangeThickness, WebOrientation webOrientation) : base(new CppHandle(0))
        {
            // Creates the native object: each double travels as its raw 64-bit pattern (1.0
            // becomes 0x3FF0000000000000) and the enum as its integer value (Negative becomes 1).
            handleSectionL = _SectionL0.Invoke(System.BitConverter.DoubleToInt64Bits( height), System.BitConverter.DoubleToInt64Bits( flangeWidth), System.BitConverter.DoubleToInt64Bits( webThickness), System.BitConverter.DoubleToInt64Bits( flangeThickness), (System.Int64)webOrientation);
            // Fills handleSection through the upcasting lambda registered above, so base members
            // work on a freshly built object.
            CppClassHandler<SectionL>.TryUpcast(this, handleSectionL);
        }
        public System.Double Height
        {
			get 
			{
                // Reverses the bit-pattern packing: the 64-bit result is reinterpreted as a
                // double, not converted numerically.
                return System.BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionL));
			}
            set 
			{
				_Height0.Invoke(handleSectionL, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeWidth
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeWidth1.Invoke(handleSectionL));
			}
            set 
			{
				_FlangeWidth0.Invoke(handleSectionL, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double WebThickness
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionL));
			}
            set 
			{
				_WebThickness0.Invoke(handleSectionL, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeThickness
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeThickness1.Invoke(handleSectionL));
			}
            set 
			{
				_FlangeThickness0.Invoke(handleSectionL, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public WebOrientation WebOrientation
        {
			get 
			{
                // The returned integer is cast straight to the enum with no range check, so a
                // value outside 0 and 1 would pass through unchanged.
                return (WebOrientation)_WebOrientation1.Invoke(handleSectionL);
			}
            set 
			{
				_WebOrientation0.Invoke(handleSectionL, (System.Int64)value);
			}
        }

        public override void Dispose()
        {
            // A wrapper whose base handle is still 0 skips native destruction entirely.
            if (handleSection == 0) return;
            // Destroys the native object through its SectionL handle first, then hands over to the
            // base class disposal.
            _destructorSectionL.Invoke(handleSectionL);
            base.Dispose();
        }
	}
}
