using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    /// <summary>
    /// Shares the cast scheme of the other section wrappers; only the native type name and the list
    /// of dimension methods differ.
    /// </summary>
    public class SectionUnsymmetricalIorH: MELVENIX.Sesam.Sections.Section
	{
		/// <summary>
		/// Native handle of the SectionUnsymmetricalIorH part. It is kept apart from the inherited
		/// handleSection because the two may differ and are set at different times.
		/// </summary>
		protected System.Int64 handleSectionUnsymmetricalIorH;
        /// <summary>
        /// Set once in the static constructor and used only by Dispose.
        /// </summary>
        private static CppInvokableMethod _destructorSectionUnsymmetricalIorH;
        private static CppInvokableMethod _SectionUnsymmetricalIorH0;
        /// <summary>
        /// Each dimension has two bound overloads: the index 0 overload takes a value and writes
        /// it, and the index 1 overload returns the value; the setters and getters below use them
        /// in that pairing.
        /// </summary>
        private static CppInvokableMethod _Height0;
        private static CppInvokableMethod _Height1;
        private static CppInvokableMethod _WebThickness0;
        private static CppInvokableMethod _WebThickness1;
        private static CppInvokableMethod _FlangeWidthTop0;
        private static CppInvokableMethod _FlangeWidthTop1;
        private static CppInvokableMethod _FlangeWidthTopOffset0;
        private static CppInvokableMethod _FlangeWidthTopOffset1;
        private static CppInvokableMethod _FlangeThicknessTop0;
        private static CppInvokableMethod _FlangeThicknessTop1;
        private static CppInvokableMethod _FlangeWidthBottom0;
        private static CppInvokableMethod _FlangeWidthBottom1;
        private static CppInvokableMethod _FlangeWidthBottomOffset0;
        private static CppInvokableMethod _FlangeWidthBottomOffset1;
        private static CppInvokableMethod _FlangeThicknessBottom0;
        private static CppInvokableMethod _FlangeThicknessBottom1;
        

		/// <summary>
		/// Needs ModuleInitializer.typeLibrary to be loaded already, since each lookup here
		/// resolves a native name, and every static field is null until this has run.
		/// </summary>
		static SectionUnsymmetricalIorH()
		{
			// Lets the marshalling layer wrap a raw handle it receives from native code, passing
			// it through the protected constructor.
			CppClassHandler<SectionUnsymmetricalIorH>.RegisterConstructorFromHandle((handle) => new SectionUnsymmetricalIorH(new CppHandle(handle)));
			// The getter returns this type's own handle, not handleSection, so marshalling a
			// SectionUnsymmetricalIorH argument passes the derived pointer.
			CppClassHandler<SectionUnsymmetricalIorH>.SetHandleGetter((value) => value.handleSectionUnsymmetricalIorH);
			var typeSectionUnsymmetricalIorH = ModuleInitializer.typeLibrary.GetTypeFromName("SectionUnsymmetricalIorH");
			var typeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

            // The two converters are captured by the lambdas below, so they exist for the life of
            // the process rather than per instance.
            var converterFromSectionToSectionUnsymmetricalIorH = typeSection.CreateDownCastConversion(typeSectionUnsymmetricalIorH);
            var converterFromSectionUnsymmetricalIorHToSection = typeSectionUnsymmetricalIorH.CreateUpCastConversion(typeSection);

            // The native downcast yields zero for any other section type, and the handler then
            // returns null so other registered types can match.
            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                var convertedHandle = converterFromSectionToSectionUnsymmetricalIorH.Invoke(handle);
                // Zero is the only value treated as a failed match; any other result is taken as a
                // valid derived handle.
                if (convertedHandle != 0)
                {
                    // The lookup is keyed by the converted handle, so reuse depends on it matching
                    // the handle an earlier wrapper stored in handleSectionUnsymmetricalIorH.
                    var value = CppClassHandler<SectionUnsymmetricalIorH>.TryDowncast(convertedHandle, false);
                    if (value == null)
                    {
						// A new wrapper is created only when no existing one is found for the
						// converted handle.
						value = new SectionUnsymmetricalIorH(new CppHandle(convertedHandle));
                    }
                    // The base handle is the handle passed in, not the converted one, so Section
                    // members address the base part of the native object.
                    value.handleSection = handle;
                    return value;
                }
                // For this reference type, default is null.
                return default;
            });

            CppClassHandler<SectionUnsymmetricalIorH>.SetUpcasting((value, handle) =>
            {
                // Derives the Section handle from this type's handle; it is needed because the
                // base was built with a zero handle.
                value.handleSection = converterFromSectionUnsymmetricalIorHToSection.Invoke(handle);
                // Passes the new base handle on to any upcast registered for Section, so a longer
                // base chain would be filled in the same way.
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                // Reports success unconditionally; a zero result from the converter is not checked
                // here.
                return true;
            });

            // Lookups by name plus overload index: a renamed native method or a shifted index
            // would only show up here, when the type is first used.
            _destructorSectionUnsymmetricalIorH = typeSectionUnsymmetricalIorH.CreateDestructor();
            _SectionUnsymmetricalIorH0 = typeSectionUnsymmetricalIorH.GetNamedMethod("SectionUnsymmetricalIorH", 0).CreateInvokableMethod();
            _Height0 = typeSectionUnsymmetricalIorH.GetNamedMethod("Height", 0).CreateInvokableMethod();
            _Height1 = typeSectionUnsymmetricalIorH.GetNamedMethod("Height", 1).CreateInvokableMethod();
            _WebThickness0 = typeSectionUnsymmetricalIorH.GetNamedMethod("WebThickness", 0).CreateInvokableMethod();
            _WebThickness1 = typeSectionUnsymmetricalIorH.GetNamedMethod("WebThickness", 1).CreateInvokableMethod();
            _FlangeWidthTop0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthTop", 0).CreateInvokableMethod();
            _FlangeWidthTop1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthTop", 1).CreateInvokableMethod();
            _FlangeWidthTopOffset0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthTopOffset", 0).CreateInvokableMethod();
            _FlangeWidthTopOffset1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthTopOffset", 1).CreateInvokableMethod();
            _FlangeThicknessTop0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeThicknessTop", 0).CreateInvokableMethod();
            _FlangeThicknessTop1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeThicknessTop", 1).CreateInvokableMethod();
            _FlangeWidthBottom0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthBottom", 0).CreateInvokableMethod();
            _FlangeWidthBottom1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthBottom", 1).CreateInvokableMethod();
            _FlangeWidthBottomOffset0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthBottomOffset", 0).CreateInvokableMethod();
            _FlangeWidthBottomOffset1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeWidthBottomOffset", 1).CreateInvokableMethod();
            _FlangeThicknessBottom0 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeThicknessBottom", 0).CreateInvokableMethod();
            _FlangeThicknessBottom1 = typeSectionUnsymmetricalIorH.GetNamedMethod("FlangeThicknessBottom", 1).CreateInvokableMethod();
		}

        /// <summary>
        /// Empty on purpose; calling it triggers the static registration.
        /// </summary>
        internal static void EnsureRegistered() { }

        /// <summary>
        /// The base gets a zero handle, so handleSection stays zero until a cast handler sets it;
        /// only this type's handle is stored here.
        /// </summary>
        protected SectionUnsymmetricalIorH(CppHandle handle) : base(new CppHandle(0)){ handleSectionUnsymmetricalIorH = handle.handle; }

        /// <summary>
        /// The eight arguments are passed to native code in exactly this order, so reordering the
        /// parameters would swap dimensions without any compile error.
        /// </summary>
        public SectionUnsymmetricalIorH(System.Double height, System.Double webThickness, System.Double flangeWidthTop, System.Double flangeWidthTopOffset, System.Double flangeThicknessTop, System.Double flangeWidthBottom, System.Double flangeWidthBottomOffset, System.Double flangeThicknessBottom) : base(new CppHandle(0))
        {
            // Each double is reinterpreted, not converted; for example 1.0 is sent as the integer
            // 0x3FF0000000000000, and the native side must read it back as a double.
            handleSectionUnsymmetricalIorH = _SectionUnsymmetricalIorH0.Invoke(System.BitConverter.DoubleToInt64Bits( height), System.BitConverter.DoubleToInt64Bits( webThickness), System.BitConverter.DoubleToInt64Bits( flangeWidthTop), System.BitConverter.DoubleToInt64Bits( flangeWidthTopOffset), System.BitConverter.DoubleToInt64Bits( flangeThicknessTop), System.BitConverter.DoubleToInt64Bits( flangeWidthBottom), System.BitConverter.DoubleToInt64Bits( flangeWidthBottomOffset), System.BitConverter.DoubleToInt64Bits( flangeThicknessBottom));
            // Sets the base Section handle; without it base members would act on handle zero.
            CppClassHandler<SectionUnsymmetricalIorH>.TryUpcast(this, handleSectionUnsymmetricalIorH);
        }
        public System.Double Height
        {
			get 
			{
                // Int64BitsToDouble reverses the bit reinterpretation used by the setter, so a
                // stored value reads back exactly, NaN payloads and negative zero included.
                return System.BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_Height0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double WebThickness
        {
			get 
			{
                // Like every getter here, the value is read from native code on each access;
                // nothing is cached on the managed side.
                return System.BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_WebThickness0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeWidthTop
        {
			get 
			{
                // The top flange width is a separate native value from the bottom one; setting one
                // does not touch the other in this code.
                return System.BitConverter.Int64BitsToDouble(_FlangeWidthTop1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_FlangeWidthTop0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        /// <summary>
        /// The offset is passed as raw double bits like every other dimension, and no range check
        /// is made on the managed side.
        /// </summary>
        public System.Double FlangeWidthTopOffset
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeWidthTopOffset1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_FlangeWidthTopOffset0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeThicknessTop
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeThicknessTop1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_FlangeThicknessTop0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeWidthBottom
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeWidthBottom1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_FlangeWidthBottom0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeWidthBottomOffset
        {
			get 
			{
                // Reads the bottom offset independently of the top offset, through its own index 1
                // overload.
                return System.BitConverter.Int64BitsToDouble(_FlangeWidthBottomOffset1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				_FlangeWidthBottomOffset0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }
        public System.Double FlangeThicknessBottom
        {
			get 
			{
                return System.BitConverter.Int64BitsToDouble(_FlangeThicknessBottom1.Invoke(handleSectionUnsymmetricalIorH));
			}
            set 
			{
				// No check is made that the object has not been disposed; the call uses whatever
				// handle is stored.
				_FlangeThicknessBottom0.Invoke(handleSectionUnsymmetricalIorH, System.BitConverter.DoubleToInt64Bits( value));
			}
        }

        /// <summary>
        /// Native object first, then the base; the handle stays set afterwards.
        /// </summary>
        public override void Dispose()
        {
            // A wrapper whose base handle was never set, because neither the upcast nor the
            // downcast ran, returns here without calling either destructor.
            if (handleSection == 0) return;
            // The derived native part is destroyed before base.Dispose, which releases through
            // handleSection.
            _destructorSectionUnsymmetricalIorH.Invoke(handleSectionUnsymmetricalIorH);
            base.Dispose();
        }
	}
}
