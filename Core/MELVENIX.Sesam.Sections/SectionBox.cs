/*
 * Wraps a native box section with height, width, web thickness and separate top and bottom flange
 * thicknesses. Its static constructor follows the other section kinds: it registers a handle
 * factory and getter, adds a downcast from Section handles and an upcast to them, and caches one
 * invokable per overload. Each object keeps handleSectionBox for box members and handleSection for
 * inherited ones, and Dispose needs both to free both native parts.
 */
using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections {
public class SectionBox : Section {
	/// <summary>
	/// Handle of the native box object. A constructor sets it, and every box property and Dispose
	/// use it.
	/// </summary>
	protected long handleSectionBox = 0;

	private static CppInvokableMethod _destructorSectionBox;
	private static CppInvokableMethod _SectionBox0;
	private static CppInvokableMethod _SectionBox1;
	private static CppInvokableMethod _Width0;
	private static CppInvokableMethod _Width1;
	private static CppInvokableMethod _Height0;
	private static CppInvokableMethod _Height1;
	private static CppInvokableMethod _WebThickness0;
	private static CppInvokableMethod _WebThickness1;
	private static CppInvokableMethod _FlangeThicknessTop0;
	private static CppInvokableMethod _FlangeThicknessTop1;
	private static CppInvokableMethod _FlangeThicknessBottom0;
	private static CppInvokableMethod _FlangeThicknessBottom1;

	internal static void EnsureRegistered() {}

	/// <summary>
	/// Reading ModuleInitializer.typeLibrary runs that class's static constructor first if needed.
	/// Resolving "Section" here gives the pair of types the two conversions are built between.
	/// </summary>
	static SectionBox() {
		CppClassHandler<SectionBox>.RegisterConstructorFromHandle( (long handle) => new SectionBox(new CppHandle(handle)) );
		CppClassHandler<SectionBox>.SetHandleGetter( (SectionBox value) => value.handleSectionBox );

        CppType cppTypeSectionBox = ModuleInitializer.typeLibrary.GetTypeFromName("SectionBox");
		CppType cppTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

		CppInvokableMethod converterFromSectionToSectionBox = cppTypeSection.CreateDownCastConversion(cppTypeSectionBox);
		CppInvokableMethod converterFromSectionBoxToSection = cppTypeSectionBox.CreateUpCastConversion(cppTypeSection);

		// This is added to the Section handler, so a Section handle can come back as a SectionBox.
		// A zero from the converter means the object is not a box, and null is returned.
		CppClassHandler<Section>.AddDowncasting( (long handle, bool performUpcast) => {
			long converted = converterFromSectionToSectionBox.Invoke(handle);
			if (converted != 0)
			{
				SectionBox typed = CppClassHandler<SectionBox>.TryDowncast(converted, false);
				// Built from the converted pointer, so handleSectionBox holds the derived pointer
				// while handleSection keeps the base handle it was given.
				if (typed == null) typed = new SectionBox( new CppHandle(converted) );
				typed.handleSection = handle;
				return typed;
			}
			return null;
		} );
		// Derives handleSection from the box handle. Without it, inherited members such as Taper
		// and ShearFactorZ would be called with a zero handle.
		CppClassHandler<SectionBox>.SetUpcasting( (SectionBox value, long handle) => {
			value.handleSection = converterFromSectionBoxToSection.Invoke(handle);
			CppClassHandler<Section>.TryUpcast( value, value.handleSection );
			return true;
		} );

		_destructorSectionBox = cppTypeSectionBox.CreateDestructor();
		// Overload 0 takes five doubles with separate flange thicknesses, and overload 1 takes
		// four with one flange thickness. The public constructors call them in that order.
		_SectionBox0 = cppTypeSectionBox.GetNamedMethod( "SectionBox", 0 ).CreateInvokableMethod();
		_SectionBox1 = cppTypeSectionBox.GetNamedMethod( "SectionBox", 1 ).CreateInvokableMethod();
		_Width0 = cppTypeSectionBox.GetNamedMethod( "Width", 0 ).CreateInvokableMethod();
		_Width1 = cppTypeSectionBox.GetNamedMethod( "Width", 1 ).CreateInvokableMethod();
		_Height0 = cppTypeSectionBox.GetNamedMethod( "Height", 0 ).CreateInvokableMethod();
		_Height1 = cppTypeSectionBox.GetNamedMethod( "Height", 1 ).CreateInvokableMethod();
		_WebThickness0 = cppTypeSectionBox.GetNamedMethod( "WebThickness", 0 ).CreateInvokableMethod();
		_WebThickness1 = cppTypeSectionBox.GetNamedMethod( "WebThickness", 1 ).CreateInvokableMethod();
		_FlangeThicknessTop0 = cppTypeSectionBox.GetNamedMethod( "FlangeThicknessTop", 0 ).CreateInvokableMethod();
		_FlangeThicknessTop1 = cppTypeSectionBox.GetNamedMethod( "FlangeThicknessTop", 1 ).CreateInvokableMethod();
		_FlangeThicknessBottom0 = cppTypeSectionBox.GetNamedMethod( "FlangeThicknessBottom", 0 ).CreateInvokableMethod();
		_FlangeThicknessBottom1 = cppTypeSectionBox.GetNamedMethod( "FlangeThicknessBottom", 1 ).CreateInvokableMethod();
	}

	/// <summary>
	/// Used by the registered factory and by the downcast. It stores the given handle as the box
	/// handle and leaves handleSection at zero for the caller to set.
	/// </summary>
	protected SectionBox(CppHandle handle) : base(new CppHandle(0)) {
		handleSectionBox = handle.handle;
	}

	public SectionBox(double height, double width, double webThickness, double flangeThicknessTop, double flangeThicknessBottom) : base(new CppHandle(0)) {
		handleSectionBox = _SectionBox0.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(width), BitConverter.DoubleToInt64Bits(webThickness), BitConverter.DoubleToInt64Bits(flangeThicknessTop), BitConverter.DoubleToInt64Bits(flangeThicknessBottom));
		CppClassHandler<SectionBox>.TryUpcast(this, handleSectionBox);
	}

	/// <summary>
	/// Works like the five-argument form, but a single flangeThickness is passed to native overload
	/// 1 instead of separate top and bottom values.
	/// </summary>
	public SectionBox(double height, double width, double webThickness, double flangeThickness) : base(new CppHandle(0)) {
		handleSectionBox = _SectionBox1.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(width), BitConverter.DoubleToInt64Bits(webThickness), BitConverter.DoubleToInt64Bits(flangeThickness));
		CppClassHandler<SectionBox>.TryUpcast(this, handleSectionBox);
	}

	public double Width {
		// Getters call overload 1 and setters call overload 0, each carrying the value as a 64-bit
		// IEEE 754 bit pattern; for example, 0.5 travels as 4602678819172646912.
		get { return BitConverter.Int64BitsToDouble(_Width1.Invoke(handleSectionBox)); }
		set { _Width0.Invoke(handleSectionBox, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double Height {
		get { return BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionBox)); }
		set { _Height0.Invoke(handleSectionBox, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double WebThickness {
		get { return BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionBox)); }
		set { _WebThickness0.Invoke(handleSectionBox, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double FlangeThicknessTop {
		get { return BitConverter.Int64BitsToDouble(_FlangeThicknessTop1.Invoke(handleSectionBox)); }
		set { _FlangeThicknessTop0.Invoke(handleSectionBox, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double FlangeThicknessBottom {
		get { return BitConverter.Int64BitsToDouble(_FlangeThicknessBottom1.Invoke(handleSectionBox)); }
		set { _FlangeThicknessBottom0.Invoke(handleSectionBox, BitConverter.DoubleToInt64Bits(value)); }
	}

	/// <summary>
	/// Both destructors run in derived-then-base order; a second Dispose does nothing, as the base
	/// clears handleSection.
	/// </summary>
	public override void Dispose() {
		if (handleSection == 0) return;
		_destructorSectionBox.Invoke(handleSectionBox);
        base.Dispose();
	}
}

}
