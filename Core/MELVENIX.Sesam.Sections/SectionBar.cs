/*
 * Extends Section for a bar given by height and width. The static constructor registers how a
 * native Section handle is converted down to a SectionBar and how a SectionBar handle is converted
 * up, then caches the constructor, width, height and destructor invokables. Each object holds two
 * handles: handleSectionBar for its own calls and handleSection for the inherited ones.
 */
using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections {
public class SectionBar : Section {
	protected long handleSectionBar = 0;

	private static CppInvokableMethod _destructorSectionBar;
	private static CppInvokableMethod _SectionBar0;
	private static CppInvokableMethod _Width0;
	private static CppInvokableMethod _Width1;
	private static CppInvokableMethod _Height0;
	private static CppInvokableMethod _Height1;

	internal static void EnsureRegistered() {}

	static SectionBar() {
		CppClassHandler<SectionBar>.RegisterConstructorFromHandle( (long handle) => new SectionBar(new CppHandle(handle)) );
		CppClassHandler<SectionBar>.SetHandleGetter( (SectionBar value) => value.handleSectionBar );

        CppType cppTypeSectionBar = ModuleInitializer.typeLibrary.GetTypeFromName("SectionBar");
		CppType cppTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

		CppInvokableMethod converterFromSectionToSectionBar = cppTypeSection.CreateDownCastConversion(cppTypeSectionBar);
		CppInvokableMethod converterFromSectionBarToSection = cppTypeSectionBar.CreateUpCastConversion(cppTypeSection);

		// Receives a base Section handle. A zero conversion result means no match and yields null;
		// otherwise the object from TryDowncast, or a new one, gets the base handle as
		// handleSection.
		CppClassHandler<Section>.AddDowncasting( (long handle, bool performUpcast) => {
			long converted = converterFromSectionToSectionBar.Invoke(handle);
			if (converted != 0)
			{
				SectionBar typed = CppClassHandler<SectionBar>.TryDowncast(converted, false);
				if (typed == null) typed = new SectionBar( new CppHandle(converted) );
				typed.handleSection = handle;
				return typed;
			}
			return null;
		} );
		// Fills handleSection with the upcast pointer, so inherited members such as ShearFactorY
		// reach the Section part.
		CppClassHandler<SectionBar>.SetUpcasting( (SectionBar value, long handle) => {
			value.handleSection = converterFromSectionBarToSection.Invoke(handle);
			CppClassHandler<Section>.TryUpcast( value, value.handleSection );
			return true;
		} );

		_destructorSectionBar = cppTypeSectionBar.CreateDestructor();
		_SectionBar0 = cppTypeSectionBar.GetNamedMethod( "SectionBar", 0 ).CreateInvokableMethod();
		_Width0 = cppTypeSectionBar.GetNamedMethod( "Width", 0 ).CreateInvokableMethod();
		_Width1 = cppTypeSectionBar.GetNamedMethod( "Width", 1 ).CreateInvokableMethod();
		_Height0 = cppTypeSectionBar.GetNamedMethod( "Height", 0 ).CreateInvokableMethod();
		_Height1 = cppTypeSectionBar.GetNamedMethod( "Height", 1 ).CreateInvokableMethod();
	}

	/// <summary>
	/// Passes zero to the base, so handleSection stays zero until a cast callback sets it.
	/// </summary>
	protected SectionBar(CppHandle handle) : base(new CppHandle(0)) {
		handleSectionBar = handle.handle;
	}

	/// <summary>
	/// The native constructor takes height before width. TryUpcast is then handed this object and
	/// its new handle, and the upcasting callback above is the code here that sets handleSection.
	/// </summary>
	public SectionBar(double height, double width) : base(new CppHandle(0)) {
		handleSectionBar = _SectionBar0.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(width));
		CppClassHandler<SectionBar>.TryUpcast(this, handleSectionBar);
	}

	public double Width {
		get { return BitConverter.Int64BitsToDouble(_Width1.Invoke(handleSectionBar)); }
		set { _Width0.Invoke(handleSectionBar, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double Height {
		get { return BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionBar)); }
		set { _Height0.Invoke(handleSectionBar, BitConverter.DoubleToInt64Bits(value)); }
	}

	/// <summary>
	/// Returns early when handleSection is zero, so an object whose base handle was never set frees
	/// nothing. Otherwise the bar destructor runs before the base one, and the base one clears
	/// handleSection.
	/// </summary>
	public override void Dispose() {
		if (handleSection == 0) return;
		_destructorSectionBar.Invoke(handleSectionBar);
        base.Dispose();
	}
}

}
