/*
 * Wraps a native Section object reached through a 64-bit handle. The static constructor looks up
 * the native type once in the shared type library and caches one invokable per native method
 * overload. Each property and method then forwards to those invokables, passing handleSection as
 * the first argument. Derived section classes share handleSection and call this Dispose to free
 * the base part.
 */
using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections {
public class Section : IDisposable {
	/// <summary>
	/// Native handle of the Section part. Zero means there is no native object; this is the value
	/// derived classes start from and the value Dispose leaves behind.
	/// </summary>
	protected long handleSection = 0;

	private static CppInvokableMethod _destructorSection;
	private static CppInvokableMethod _ShearFactorY0;
	private static CppInvokableMethod _ShearFactorY1;
	private static CppInvokableMethod _ShearFactorZ0;
	private static CppInvokableMethod _ShearFactorZ1;
	private static CppInvokableMethod _FabricationMethod0;
	private static CppInvokableMethod _FabricationMethod1;
	private static CppInvokableMethod _GeneralSection0;
	private static CppInvokableMethod _GeneralSection1;
	private static CppInvokableMethod _Taper0;

	internal static void EnsureRegistered() {}

	/// <summary>
	/// Reading ModuleInitializer.typeLibrary runs that class's static constructor first if it has
	/// not run, so the plugin is loaded before "Section" is looked up. The registered factory and
	/// handle getter let CppClassHandler turn raw handles into Section objects and back.
	/// </summary>
	static Section() {
		CppClassHandler<Section>.RegisterConstructorFromHandle( (long handle) => new Section(new CppHandle(handle)) );
		CppClassHandler<Section>.SetHandleGetter( (Section value) => value.handleSection );

		CppType cppTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

		_destructorSection = cppTypeSection.CreateDestructor();
		_Taper0 = cppTypeSection.GetNamedMethod( "Taper", 0 ).CreateInvokableMethod();
		_ShearFactorY0 = cppTypeSection.GetNamedMethod( "ShearFactorY", 0 ).CreateInvokableMethod();
		_ShearFactorY1 = cppTypeSection.GetNamedMethod( "ShearFactorY", 1 ).CreateInvokableMethod();
		_ShearFactorZ0 = cppTypeSection.GetNamedMethod( "ShearFactorZ", 0 ).CreateInvokableMethod();
		_ShearFactorZ1 = cppTypeSection.GetNamedMethod( "ShearFactorZ", 1 ).CreateInvokableMethod();
		_FabricationMethod0 = cppTypeSection.GetNamedMethod( "FabricationMethod", 0 ).CreateInvokableMethod();
		_FabricationMethod1 = cppTypeSection.GetNamedMethod( "FabricationMethod", 1 ).CreateInvokableMethod();
		_GeneralSection0 = cppTypeSection.GetNamedMethod( "GeneralSection", 0 ).CreateInvokableMethod();
		_GeneralSection1 = cppTypeSection.GetNamedMethod( "GeneralSection", 1 ).CreateInvokableMethod();
	}

	protected Section(CppHandle handle) {
		handleSection = handle.handle;
	}

	public double GetShearFactorY() { return ShearFactorY; }
	public void SetShearFactorY(double value) { ShearFactorY = value; }
	public double ShearFactorY {
		// Values cross to native code as 64-bit integers. A double is sent as its IEEE 754 bit
		// pattern, so 1.0 travels as 4607182418800017408 and is turned back the same way. Overload
		// 1 reads and overload 0 writes.
		get { return BitConverter.Int64BitsToDouble(_ShearFactorY1.Invoke(handleSection)); }
		set { _ShearFactorY0.Invoke(handleSection, BitConverter.DoubleToInt64Bits(value)); }
	}
	public double GetShearFactorZ() { return ShearFactorZ; }
	public void SetShearFactorZ(double value) { ShearFactorZ = value; }
	public double ShearFactorZ {
		get { return BitConverter.Int64BitsToDouble(_ShearFactorZ1.Invoke(handleSection)); }
		set { _ShearFactorZ0.Invoke(handleSection, BitConverter.DoubleToInt64Bits(value)); }
	}
    public FabricationMethod GetFabricationMethod() { return FabricationMethod; }
    public void SetFabricationMethod(FabricationMethod value) { FabricationMethod = value; }
	public FabricationMethod FabricationMethod {
		// The enum travels as an int widened to long, and only the low 32 bits of the native
		// result are kept.
		get { return (FabricationMethod) (int) _FabricationMethod1.Invoke(handleSection); }
		set { _FabricationMethod0.Invoke(handleSection, (long) (int) value); }
	}
	public SectionGeneral GetGeneralSection() { return GeneralSection; }
	public void SetGeneralSection(SectionGeneral value) { GeneralSection = value; }
	public SectionGeneral GeneralSection {
		// The returned handle is given to CppClassHandler to build a SectionGeneral object, and
		// the setter passes that object's handle back.
		get { return CppClassHandler<SectionGeneral>.CreateFromHandle(_GeneralSection1.Invoke(handleSection)); }
		set { _GeneralSection0.Invoke(handleSection, CppClassHandler<SectionGeneral>.GetHandle(value)); }
	}
	public Section Taper(Section other, double param) {
		return CppClassHandler<Section>.CreateFromHandle(_Taper0.Invoke(handleSection, CppClassHandler<Section>.GetHandle(other), BitConverter.DoubleToInt64Bits(param)));
	}

	/// <summary>
	/// The native destructor runs once for the handle; the handle is cleared afterwards, so later
	/// calls do nothing.
	/// </summary>
	public virtual void Dispose() {
		if (handleSection == 0) return;
		_destructorSection.Invoke(handleSection);
		handleSection = 0;
	}
}

}
