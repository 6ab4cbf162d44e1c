/*
 * Wraps a native boxed plate girder section defined by height, width, web thickness, outer web
 * thickness, flange thickness and fillet radius. The static constructor registers a factory and
 * handle getter, then adds a Section-to-girder downcast and a girder-to-Section upcast, so
 * CppClassHandler can move between the two views of one native object. Constructors create the
 * native object and hand it to TryUpcast. Properties forward to cached invokables on
 * handleSectionBoxedPlateGirder, while inherited members use handleSection.
 */
using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections {
public class SectionBoxedPlateGirder : Section {
	/// <summary>
	/// Handle of the girder part. It stays zero until a constructor sets it, and it is the first
	/// argument of every girder invokable.
	/// </summary>
	protected long handleSectionBoxedPlateGirder = 0;

	/// <summary>
	/// Cached in the static constructor and shared by every instance. Each pair ending in 0 and 1
	/// is the write and read overload of one native member.
	/// </summary>
	private static CppInvokableMethod _destructorSectionBoxedPlateGirder;
	private static CppInvokableMethod _SectionBoxedPlateGirder0;
	private static CppInvokableMethod _Height0;
	private static CppInvokableMethod _Height1;
	private static CppInvokableMethod _Width0;
	private static CppInvokableMethod _Width1;
	private static CppInvokableMethod _WebThickness0;
	private static CppInvokableMethod _WebThickness1;
	private static CppInvokableMethod _OuterWebThickness0;
	private static CppInvokableMethod _OuterWebThickness1;
	private static CppInvokableMethod _FlangeThickness0;
	private static CppInvokableMethod _FlangeThickness1;
	private static CppInvokableMethod _FilletRadius0;
	private static CppInvokableMethod _FilletRadius1;

	internal static void EnsureRegistered() {}

	static SectionBoxedPlateGirder() {
		// The factory builds objects from bare girder handles. When CppClassHandler asks for this
		// type's handle, the getter reads handleSectionBoxedPlateGirder, not handleSection.
		CppClassHandler<SectionBoxedPlateGirder>.RegisterConstructorFromHandle( (long handle) => new SectionBoxedPlateGirder(new CppHandle(handle)) );
		CppClassHandler<SectionBoxedPlateGirder>.SetHandleGetter( (SectionBoxedPlateGirder value) => value.handleSectionBoxedPlateGirder );

        CppType cppTypeSectionBoxedPlateGirder = ModuleInitializer.typeLibrary.GetTypeFromName("SectionBoxedPlateGirder");
		CppType cppTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

		CppInvokableMethod converterFromSectionToSectionBoxedPlateGirder = cppTypeSection.CreateDownCastConversion(cppTypeSectionBoxedPlateGirder);
		CppInvokableMethod converterFromSectionBoxedPlateGirderToSection = cppTypeSectionBoxedPlateGirder.CreateUpCastConversion(cppTypeSection);

		// Runs on a base Section handle. A nonzero converter result is the girder pointer; a zero
		// result means no match, and null is returned.
		CppClassHandler<Section>.AddDowncasting( (long handle, bool performUpcast) => {
			long converted = converterFromSectionToSectionBoxedPlateGirder.Invoke(handle);
			if (converted != 0)
			{
				SectionBoxedPlateGirder typed = CppClassHandler<SectionBoxedPlateGirder>.TryDowncast(converted, false);
				// A fresh wrapper gets the converted handle as its derived handle here, same pattern as
				// the other section kinds.
				if (typed == null) typed = new SectionBoxedPlateGirder( new CppHandle(converted) );
				// Stores the base handle it was asked about, so inherited members use the same
				// Section pointer the caller had.
				typed.handleSection = handle;
				return typed;
			}
			return null;
		} );
		// Converts the girder handle to its Section pointer and passes it to the Section handler's
		// TryUpcast. The callback returns true in every case.
		CppClassHandler<SectionBoxedPlateGirder>.SetUpcasting( (SectionBoxedPlateGirder value, long handle) => {
			value.handleSection = converterFromSectionBoxedPlateGirderToSection.Invoke(handle);
			CppClassHandler<Section>.TryUpcast( value, value.handleSection );
			return true;
		} );

		_destructorSectionBoxedPlateGirder = cppTypeSectionBoxedPlateGirder.CreateDestructor();
		_SectionBoxedPlateGirder0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "SectionBoxedPlateGirder", 0 ).CreateInvokableMethod();
		_Height0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "Height", 0 ).CreateInvokableMethod();
		_Height1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "Height", 1 ).CreateInvokableMethod();
		_Width0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "Width", 0 ).CreateInvokableMethod();
		_Width1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "Width", 1 ).CreateInvokableMethod();
		_WebThickness0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "WebThickness", 0 ).CreateInvokableMethod();
		_WebThickness1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "WebThickness", 1 ).CreateInvokableMethod();
		_OuterWebThickness0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "OuterWebThickness", 0 ).CreateInvokableMethod();
		_OuterWebThickness1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "OuterWebThickness", 1 ).CreateInvokableMethod();
		_FlangeThickness0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "FlangeThickness", 0 ).CreateInvokableMethod();
		_FlangeThickness1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "FlangeThickness", 1 ).CreateInvokableMethod();
		_FilletRadius0 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "FilletRadius", 0 ).CreateInvokableMethod();
		_FilletRadius1 = cppTypeSectionBoxedPlateGirder.GetNamedMethod( "FilletRadius", 1 ).CreateInvokableMethod();
	}

	/// <summary>
	/// Leaves handleSection at zero; the downcast callback fills it in after building the object.
	/// </summary>
	protected SectionBoxedPlateGirder(CppHandle handle) : base(new CppHandle(0)) {
		handleSectionBoxedPlateGirder = handle.handle;
	}

	/// <summary>
	/// Six doubles go to the native constructor as 64-bit bit patterns, in the order height, width,
	/// web thickness, outer web thickness, flange thickness, fillet radius. TryUpcast then runs
	/// with this object and the new handle, so the upcasting callback can set handleSection.
	/// </summary>
	public SectionBoxedPlateGirder(double height, double width, double webThickness, double outerWebThickness, double flangeThickness, double filletRadius) : base(new CppHandle(0)) {
		handleSectionBoxedPlateGirder = _SectionBoxedPlateGirder0.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(width), BitConverter.DoubleToInt64Bits(webThickness), BitConverter.DoubleToInt64Bits(outerWebThickness), BitConverter.DoubleToInt64Bits(flangeThickness), BitConverter.DoubleToInt64Bits(filletRadius));
		CppClassHandler<SectionBoxedPlateGirder>.TryUpcast(this, handleSectionBoxedPlateGirder);
	}

	public double Height {
		// Reads come from overload 1 and writes go to overload 0. For example, a height of 2.0 is
		// sent as 4611686018427387904, and the returned bits are turned back into a double.
		get { return BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _Height0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double Width {
		get { return BitConverter.Int64BitsToDouble(_Width1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _Width0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double WebThickness {
		get { return BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _WebThickness0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double OuterWebThickness {
		get { return BitConverter.Int64BitsToDouble(_OuterWebThickness1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _OuterWebThickness0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double FlangeThickness {
		get { return BitConverter.Int64BitsToDouble(_FlangeThickness1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _FlangeThickness0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double FilletRadius {
		// The fillet radius crosses to native code like the other lengths, as raw double bits,
		// with no range check on this side.
		get { return BitConverter.Int64BitsToDouble(_FilletRadius1.Invoke(handleSectionBoxedPlateGirder)); }
		set { _FilletRadius0.Invoke(handleSectionBoxedPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
	}

	/// <summary>
	/// The derived destructor runs before the base one; the base clears handleSection, so a second
	/// Dispose does nothing.
	/// </summary>
	public override void Dispose() {
		if (handleSection == 0) return;
		_destructorSectionBoxedPlateGirder.Invoke(handleSectionBoxedPlateGirder);
        base.Dispose();
	}
}

}
