/*
 * Wraps two native cross-section types for .NET. Each instance holds a 64-bit native handle and
 * passes every property read or write to a native method, found by name and overload index in the
 * class's static constructor. Each static constructor also registers with CppClassHandler four
 * things: how to build a wrapper from a raw handle, how to read the handle back, how to downcast a
 * Section handle to this type, and how to upcast this type's handle to fill the inherited
 * handleSection. Doubles cross the boundary as raw 64-bit patterns and enums as longs.
 * Constructors call a native constructor and then upcast, and Dispose runs the native destructor
 * before the base disposal.
 */
using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections;


/// <summary>
/// Exposes sixteen double-valued properties and one enum property of a native object. Each one is
/// available both as a property and as a Get/Set method pair that forwards to that property.
/// </summary>
public class SectionGeneral : Section
{
    /// <summary>
    /// Native handle of the SectionGeneral part, passed to every accessor and to the destructor. It
    /// is kept apart from the inherited handleSection, which points at the Section part of the same
    /// native object.
    /// </summary>
    protected long handleSectionGeneral;
    /// <summary>
    /// Native invokers. For accessors, suffix 0 takes the handle plus a value and is used as the
    /// setter, and suffix 1 takes only the handle and is used as the getter. For constructors, 0 is
    /// the parameterless overload and 1 takes all values.
    /// </summary>
    static CppInvokableMethod _destructorSectionGeneral, _SectionGeneral0, _SectionGeneral1, _Area0, _Area1, _Ix0, _Ix1, _Iy0, _Iy1, _Iz0, _Iz1, _Iyz0, _Iyz1, _Wxmin0, _Wxmin1, _Wymin0, _Wymin1, _Wzmin0, _Wzmin1, _Shary0, _Shary1, _Sharz0, _Sharz1, _Shceny0, _Shceny1, _Shcenz0, _Shcenz1, _Sy0, _Sy1, _Sz0, _Sz1, _Wpy0, _Wpy1, _Wpz0, _Wpz1, _GeneralPropertiesAlgorithm0, _GeneralPropertiesAlgorithm1;

    /// <summary>
    /// The body is empty on purpose. Calling any static member runs the static constructor first if
    /// it has not run yet, so calling this is enough to get the downcasting and upcasting
    /// registered.
    /// </summary>
    internal static void EnsureRegistered()
    {
    }

    /// <summary>
    /// Runs once per type, before first use. The invokers below are assigned only here, so any
    /// accessor call before this completes would find them null.
    /// </summary>
    static SectionGeneral()
    {
        // Lets the handler wrap a raw native handle in this class through the protected handle
        // constructor, which bypasses the native constructor.
        CppClassHandler<SectionGeneral>.RegisterConstructorFromHandle(handle => new SectionGeneral(new CppHandle(handle)));
        CppClassHandler<SectionGeneral>.SetHandleGetter(value => value.handleSectionGeneral);
        CppType typeSectionGeneral = ModuleInitializer.typeLibrary.GetTypeFromName("SectionGeneral");
        CppType typeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

        // Two native casts between Section and SectionGeneral. The downcast converter is used
        // inside the downcasting lambda, and the upcast converter inside the upcasting lambda.
        var converterFromSectionToSectionGeneral = typeSection.CreateDownCastConversion(typeSectionGeneral);
        var converterFromSectionGeneralToSection = typeSectionGeneral.CreateUpCastConversion(typeSection);

        // Adds a candidate to Section's downcasts. Given a Section handle, it returns a
        // SectionGeneral wrapper if the native object is one, and otherwise null.
        CppClassHandler<Section>.AddDowncasting((long handle, bool performUpcast) =>
        {
            long handleDowncast = converterFromSectionToSectionGeneral.Invoke(handle);
            // A zero from the downcast converter is taken to mean the object is not a
            // SectionGeneral, so this lambda yields null and claims nothing.
            if (handleDowncast != 0)
            {
                var instancePointer = CppClassHandler<SectionGeneral>.TryDowncast(handleDowncast, performUpcast: false);
                // Reuses an existing wrapper for this native object if one is registered, and
                // creates one only if none is. The new wrapper is built from the downcast handle,
                // and the base handle field is then set from the base handle.
                instancePointer ??= new SectionGeneral(new CppHandle(handleDowncast));
                instancePointer.handleSection = handle;
                return instancePointer;
            }
            else
                return null;
        });

        // Called through TryUpcast after construction. It derives the Section handle from the
        // SectionGeneral handle and stores it in handleSection, which Dispose later tests.
        CppClassHandler<SectionGeneral>.SetUpcasting((value, handle) =>
        {
            value.handleSection = converterFromSectionGeneralToSection.Invoke(handle);
            // Passes the new base handle on to Section's own upcasting, so any further base levels
            // get their handles too.
            CppClassHandler<Section>.TryUpcast(value, value.handleSection);
            return true;
        });

        // The destructor is found separately from the named methods and is invoked only from
        // Dispose, with the SectionGeneral handle.
        _destructorSectionGeneral = typeSectionGeneral.CreateDestructor();
        // The overload index must match the native overload order. Here index 0 is the
        // parameterless constructor and index 1 is the eighteen-argument one, and swapping them
        // would pass the wrong arguments.
        _SectionGeneral0 = typeSectionGeneral.GetNamedMethod("SectionGeneral", 0).CreateInvokableMethod();
        _SectionGeneral1 = typeSectionGeneral.GetNamedMethod("SectionGeneral", 1).CreateInvokableMethod();
        _Area0 = typeSectionGeneral.GetNamedMethod("Area", 0).CreateInvokableMethod();
        _Area1 = typeSectionGeneral.GetNamedMethod("Area", 1).CreateInvokableMethod();
        _Ix0 = typeSectionGeneral.GetNamedMethod("Ix", 0).CreateInvokableMethod();
        _Ix1 = typeSectionGeneral.GetNamedMethod("Ix", 1).CreateInvokableMethod();
        _Iy0 = typeSectionGeneral.GetNamedMethod("Iy", 0).CreateInvokableMethod();
        _Iy1 = typeSectionGeneral.GetNamedMethod("Iy", 1).CreateInvokableMethod();
        _Iz0 = typeSectionGeneral.GetNamedMethod("Iz", 0).CreateInvokableMethod();
        _Iz1 = typeSectionGeneral.GetNamedMethod("Iz", 1).CreateInvokableMethod();
        _Iyz0 = typeSectionGeneral.GetNamedMethod("Iyz", 0).CreateInvokableMethod();
        _Iyz1 = typeSectionGeneral.GetNamedMethod("Iyz", 1).CreateInvokableMethod();
        _Wxmin0 = typeSectionGeneral.GetNamedMethod("Wxmin", 0).CreateInvokableMethod();
        _Wxmin1 = typeSectionGeneral.GetNamedMethod("Wxmin", 1).CreateInvokableMethod();
        _Wymin0 = typeSectionGeneral.GetNamedMethod("Wymin", 0).CreateInvokableMethod();
        _Wymin1 = typeSectionGeneral.GetNamedMethod("Wymin", 1).CreateInvokableMethod();
        _Wzmin0 = typeSectionGeneral.GetNamedMethod("Wzmin", 0).CreateInvokableMethod();
        _Wzmin1 = typeSectionGeneral.GetNamedMethod("Wzmin", 1).CreateInvokableMethod();
        _Shary0 = typeSectionGeneral.GetNamedMethod("Shary", 0).CreateInvokableMethod();
        _Shary1 = typeSectionGeneral.GetNamedMethod("Shary", 1).CreateInvokableMethod();
        _Sharz0 = typeSectionGeneral.GetNamedMethod("Sharz", 0).CreateInvokableMethod();
        _Sharz1 = typeSectionGeneral.GetNamedMethod("Sharz", 1).CreateInvokableMethod();
        _Shceny0 = typeSectionGeneral.GetNamedMethod("Shceny", 0).CreateInvokableMethod();
        _Shceny1 = typeSectionGeneral.GetNamedMethod("Shceny", 1).CreateInvokableMethod();
        _Shcenz0 = typeSectionGeneral.GetNamedMethod("Shcenz", 0).CreateInvokableMethod();
        _Shcenz1 = typeSectionGeneral.GetNamedMethod("Shcenz", 1).CreateInvokableMethod();
        _Sy0 = typeSectionGeneral.GetNamedMethod("Sy", 0).CreateInvokableMethod();
        _Sy1 = typeSectionGeneral.GetNamedMethod("Sy", 1).CreateInvokableMethod();
        _Sz0 = typeSectionGeneral.GetNamedMethod("Sz", 0).CreateInvokableMethod();
        _Sz1 = typeSectionGeneral.GetNamedMethod("Sz", 1).CreateInvokableMethod();
        _Wpy0 = typeSectionGeneral.GetNamedMethod("Wpy", 0).CreateInvokableMethod();
        _Wpy1 = typeSectionGeneral.GetNamedMethod("Wpy", 1).CreateInvokableMethod();
        _Wpz0 = typeSectionGeneral.GetNamedMethod("Wpz", 0).CreateInvokableMethod();
        _Wpz1 = typeSectionGeneral.GetNamedMethod("Wpz", 1).CreateInvokableMethod();
        _GeneralPropertiesAlgorithm0 = typeSectionGeneral.GetNamedMethod("GeneralPropertiesAlgorithm", 0).CreateInvokableMethod();
        _GeneralPropertiesAlgorithm1 = typeSectionGeneral.GetNamedMethod("GeneralPropertiesAlgorithm", 1).CreateInvokableMethod();
    }

    /// <summary>
    /// Wraps an existing native object without creating one. The base starts with a zero handle,
    /// and handleSection is filled later by whoever downcasts or upcasts.
    /// </summary>
    protected SectionGeneral(MELVENIX.Sesam.Marshalling.CppHandle handle) : base(new CppHandle(0)) => handleSectionGeneral = handle.handle;


    /// <summary>
    /// Creates a native SectionGeneral with no arguments. The base is built with a zero handle
    /// because the real Section handle exists only after the native object does.
    /// </summary>
    public SectionGeneral() : base(new CppHandle(0))
    {
        handleSectionGeneral = _SectionGeneral0.Invoke();
        // This is the step that sets handleSection, through the upcasting lambda registered above.
        // Without it, handleSection stays 0 and Dispose returns without destroying anything.
        CppClassHandler<SectionGeneral>.TryUpcast(this, handleSectionGeneral);
    }

    /// <summary>
    /// All values go to the native constructor in this order, followed by the two enums. When the
    /// optional arguments are left out, the defaults Unknown and Computed are passed as their long
    /// values.
    /// </summary>
    public SectionGeneral(Double area, Double ix, Double iy, Double iz, Double iyz, Double wxmin, Double wymin, Double wzmin, Double shary, Double sharz, Double shceny, Double shcenz, Double sy, Double sz, Double wpy, Double wpz, FabricationMethod fabricationMethod = FabricationMethod.Unknown, GeneralPropertiesAlgorithm generalPropertiesAlgorithm = GeneralPropertiesAlgorithm.Computed) : base(new CppHandle(0))
    {
        // DoubleToInt64Bits copies the IEEE bit pattern and does no numeric conversion. For
        // example, 1.0 is sent as 4607182418800017408, and the native side must read it back as a
        // double.
        handleSectionGeneral = _SectionGeneral1.Invoke(BitConverter.DoubleToInt64Bits(area), BitConverter.DoubleToInt64Bits(ix), BitConverter.DoubleToInt64Bits(iy), BitConverter.DoubleToInt64Bits(iz), BitConverter.DoubleToInt64Bits(iyz), BitConverter.DoubleToInt64Bits(wxmin), BitConverter.DoubleToInt64Bits(wymin), BitConverter.DoubleToInt64Bits(wzmin), BitConverter.DoubleToInt64Bits(shary), BitConverter.DoubleToInt64Bits(sharz), BitConverter.DoubleToInt64Bits(shceny), BitConverter.DoubleToInt64Bits(shcenz), BitConverter.DoubleToInt64Bits(sy), BitConverter.DoubleToInt64Bits(sz), BitConverter.DoubleToInt64Bits(wpy), BitConverter.DoubleToInt64Bits(wpz), (long)fabricationMethod, (long)generalPropertiesAlgorithm);
        CppClassHandler<SectionGeneral>.TryUpcast(this, handleSectionGeneral);
    }

    /// <summary>
    /// Get and Set forward to the property, so both routes call the same native invokers.
    /// </summary>
    public Double GetArea() => this.Area;
    public void SetArea(Double value) => this.Area = value;
    public Double Area
    {
        // The getter reverses the bit copy. If the native side returns 4607182418800017408, Area
        // reads 1.0, and each read is a fresh native call with no cached value.
        get => BitConverter.Int64BitsToDouble(_Area1.Invoke(handleSectionGeneral));
        set => _Area0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetIx() => this.Ix;
    public void SetIx(Double value) => this.Ix = value;
    public Double Ix
    {
        get => BitConverter.Int64BitsToDouble(_Ix1.Invoke(handleSectionGeneral));
        set => _Ix0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetIy() => this.Iy;
    public void SetIy(Double value) => this.Iy = value;
    public Double Iy
    {
        get => BitConverter.Int64BitsToDouble(_Iy1.Invoke(handleSectionGeneral));
        set => _Iy0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetIz() => this.Iz;
    public void SetIz(Double value) => this.Iz = value;
    public Double Iz
    {
        get => BitConverter.Int64BitsToDouble(_Iz1.Invoke(handleSectionGeneral));
        set => _Iz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetIyz() => this.Iyz;
    public void SetIyz(Double value) => this.Iyz = value;
    public Double Iyz
    {
        get => BitConverter.Int64BitsToDouble(_Iyz1.Invoke(handleSectionGeneral));
        set => _Iyz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetWxmin() => this.Wxmin;
    public void SetWxmin(Double value) => this.Wxmin = value;
    public Double Wxmin
    {
        get => BitConverter.Int64BitsToDouble(_Wxmin1.Invoke(handleSectionGeneral));
        set => _Wxmin0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetWymin() => this.Wymin;
    public void SetWymin(Double value) => this.Wymin = value;
    public Double Wymin
    {
        get => BitConverter.Int64BitsToDouble(_Wymin1.Invoke(handleSectionGeneral));
        set => _Wymin0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetWzmin() => this.Wzmin;
    public void SetWzmin(Double value) => this.Wzmin = value;
    public Double Wzmin
    {
        get => BitConverter.Int64BitsToDouble(_Wzmin1.Invoke(handleSectionGeneral));
        set => _Wzmin0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetShary() => this.Shary;
    public void SetShary(Double value) => this.Shary = value;
    public Double Shary
    {
        get => BitConverter.Int64BitsToDouble(_Shary1.Invoke(handleSectionGeneral));
        set => _Shary0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetSharz() => this.Sharz;
    public void SetSharz(Double value) => this.Sharz = value;
    public Double Sharz
    {
        get => BitConverter.Int64BitsToDouble(_Sharz1.Invoke(handleSectionGeneral));
        set => _Sharz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetShceny() => this.Shceny;
    public void SetShceny(Double value) => this.Shceny = value;
    public Double Shceny
    {
        get => BitConverter.Int64BitsToDouble(_Shceny1.Invoke(handleSectionGeneral));
        set => _Shceny0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetShcenz() => this.Shcenz;
    public void SetShcenz(Double value) => this.Shcenz = value;
    public Double Shcenz
    {
        get => BitConverter.Int64BitsToDouble(_Shcenz1.Invoke(handleSectionGeneral));
        set => _Shcenz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetSy() => this.Sy;
    public void SetSy(Double value) => this.Sy = value;
    public Double Sy
    {
        get => BitConverter.Int64BitsToDouble(_Sy1.Invoke(handleSectionGeneral));
        set => _Sy0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetSz() => this.Sz;
    public void SetSz(Double value) => this.Sz = value;
    public Double Sz
    {
        get => BitConverter.Int64BitsToDouble(_Sz1.Invoke(handleSectionGeneral));
        set => _Sz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetWpy() => this.Wpy;
    public void SetWpy(Double value) => this.Wpy = value;
    public Double Wpy
    {
        get => BitConverter.Int64BitsToDouble(_Wpy1.Invoke(handleSectionGeneral));
        set => _Wpy0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public Double GetWpz() => this.Wpz;
    public void SetWpz(Double value) => this.Wpz = value;
    public Double Wpz
    {
        get => BitConverter.Int64BitsToDouble(_Wpz1.Invoke(handleSectionGeneral));
        set => _Wpz0.Invoke(handleSectionGeneral, BitConverter.DoubleToInt64Bits(value));
    }

    public GeneralPropertiesAlgorithm GetGeneralPropertiesAlgorithm() => this.GeneralPropertiesAlgorithm;
    public void SetGeneralPropertiesAlgorithm(GeneralPropertiesAlgorithm value) => this.GeneralPropertiesAlgorithm = value;
    public GeneralPropertiesAlgorithm GeneralPropertiesAlgorithm
    {
        // The native result is cast straight to the enum, so a value with no named member still
        // comes through as a plain number.
        get => (GeneralPropertiesAlgorithm)_GeneralPropertiesAlgorithm1.Invoke(handleSectionGeneral);
        set => _GeneralPropertiesAlgorithm0.Invoke(handleSectionGeneral, (long)value);
    }

    /// <summary>
    /// Disposal order is the derived destructor first, then the base disposal.
    /// </summary>
    public override void Dispose()
    {
        // A zero base handle stands for a wrapper that never got a Section handle, or one already
        // treated as disposed. Either way, nothing native is touched.
        if (handleSection == 0) return;
        // The destructor receives the SectionGeneral handle, not the Section handle, because it
        // was created from typeSectionGeneral.
        _destructorSectionGeneral.Invoke(handleSectionGeneral);
        base.Dispose();
    }

}
/// <summary>
/// Exposes seven double-valued dimensions of a native object as properties only, with no Get/Set
/// method pairs.
/// </summary>
public class SectionIorH : Section
{
    /// <summary>
    /// Native handle of the SectionIorH part, used by every accessor and by the destructor. It is
    /// separate from the inherited handleSection.
    /// </summary>
    protected long handleSectionIorH;
    /// <summary>
    /// Same suffix scheme as the other class: accessor 0 sets and accessor 1 gets. Both constructor
    /// overloads take values, with index 0 taking seven and index 1 taking five.
    /// </summary>
    static CppInvokableMethod _destructorSectionIorH, _SectionIorH0, _SectionIorH1, _Height0, _Height1, _WebThickness0, _WebThickness1, _FlangeThicknessTop0, _FlangeThicknessTop1, _FlangeThicknessBottom0, _FlangeThicknessBottom1, _FlangeWidthTop0, _FlangeWidthTop1, _FlangeWidthBottom0, _FlangeWidthBottom1, _FilletRadius0, _FilletRadius1;

    /// <summary>
    /// Empty body; calling it runs the static constructor, which performs the registrations below.
    /// </summary>
    internal static void EnsureRegistered()
    {
    }

    static SectionIorH()
    {
        // Builds a wrapper around an existing native handle through the protected constructor,
        // without creating a native object.
        CppClassHandler<SectionIorH>.RegisterConstructorFromHandle(handle => new SectionIorH(new CppHandle(handle)));
        CppClassHandler<SectionIorH>.SetHandleGetter(value => value.handleSectionIorH);
        CppType typeSectionIorH = ModuleInitializer.typeLibrary.GetTypeFromName("SectionIorH");
        CppType typeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");

        var converterFromSectionToSectionIorH = typeSection.CreateDownCastConversion(typeSectionIorH);
        var converterFromSectionIorHToSection = typeSectionIorH.CreateUpCastConversion(typeSection);

        // Registered alongside the other class's downcast on Section. A handle that converts to
        // zero here returns null.
        CppClassHandler<Section>.AddDowncasting((long handle, bool performUpcast) =>
        {
            long handleDowncast = converterFromSectionToSectionIorH.Invoke(handle);
            if (handleDowncast != 0)
            {
                // An existing wrapper for the downcast handle is reused when TryDowncast finds
                // one.
                var instancePointer = CppClassHandler<SectionIorH>.TryDowncast(handleDowncast, performUpcast: false);
                // When no wrapper exists yet, one is created from the downcast handle, and the
                // base handle field is then set from the base handle.
                instancePointer ??= new SectionIorH(new CppHandle(handleDowncast));
                instancePointer.handleSection = handle;
                return instancePointer;
            }
            else
                return null;
        });

        CppClassHandler<SectionIorH>.SetUpcasting((value, handle) =>
        {
            // Sets the base handle from the derived handle through the native up-cast, then lets
            // Section continue upcasting.
            value.handleSection = converterFromSectionIorHToSection.Invoke(handle);
            CppClassHandler<Section>.TryUpcast(value, value.handleSection);
            return true;
        });

        // Destroys the SectionIorH part; called only from Dispose.
        _destructorSectionIorH = typeSectionIorH.CreateDestructor();
        _SectionIorH0 = typeSectionIorH.GetNamedMethod("SectionIorH", 0).CreateInvokableMethod();
        _SectionIorH1 = typeSectionIorH.GetNamedMethod("SectionIorH", 1).CreateInvokableMethod();
        _Height0 = typeSectionIorH.GetNamedMethod("Height", 0).CreateInvokableMethod();
        _Height1 = typeSectionIorH.GetNamedMethod("Height", 1).CreateInvokableMethod();
        _WebThickness0 = typeSectionIorH.GetNamedMethod("WebThickness", 0).CreateInvokableMethod();
        _WebThickness1 = typeSectionIorH.GetNamedMethod("WebThickness", 1).CreateInvokableMethod();
        _FlangeThicknessTop0 = typeSectionIorH.GetNamedMethod("FlangeThicknessTop", 0).CreateInvokableMethod();
        _FlangeThicknessTop1 = typeSectionIorH.GetNamedMethod("FlangeThicknessTop", 1).CreateInvokableMethod();
        _FlangeThicknessBottom0 = typeSectionIorH.GetNamedMethod("FlangeThicknessBottom", 0).CreateInvokableMethod();
        _FlangeThicknessBottom1 = typeSectionIorH.GetNamedMethod("FlangeThicknessBottom", 1).CreateInvokableMethod();
        _FlangeWidthTop0 = typeSectionIorH.GetNamedMethod("FlangeWidthTop", 0).CreateInvokableMethod();
        _FlangeWidthTop1 = typeSectionIorH.GetNamedMethod("FlangeWidthTop", 1).CreateInvokableMethod();
        _FlangeWidthBottom0 = typeSectionIorH.GetNamedMethod("FlangeWidthBottom", 0).CreateInvokableMethod();
        _FlangeWidthBottom1 = typeSectionIorH.GetNamedMethod("FlangeWidthBottom", 1).CreateInvokableMethod();
        _FilletRadius0 = typeSectionIorH.GetNamedMethod("FilletRadius", 0).CreateInvokableMethod();
        _FilletRadius1 = typeSectionIorH.GetNamedMethod("FilletRadius", 1).CreateInvokableMethod();
    }

    /// <summary>
    /// Wraps a handle that already exists. handleSection stays zero until a downcast or upcast sets
    /// it.
    /// </summary>
    protected SectionIorH(MELVENIX.Sesam.Marshalling.CppHandle handle) : base(new CppHandle(0)) => handleSectionIorH = handle.handle;


    /// <summary>
    /// The seven values go to native overload 0 positionally, with each flange width before its
    /// thickness and top before bottom. Reordering the arguments would silently swap dimensions.
    /// </summary>
    public SectionIorH(Double height, Double webThickness, Double flangeWidthTop, Double flangeThicknessTop, Double flangeWidthBottom, Double flangeThicknessBottom, Double filletRadius) : base(new CppHandle(0))
    {
        handleSectionIorH = _SectionIorH0.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(webThickness), BitConverter.DoubleToInt64Bits(flangeWidthTop), BitConverter.DoubleToInt64Bits(flangeThicknessTop), BitConverter.DoubleToInt64Bits(flangeWidthBottom), BitConverter.DoubleToInt64Bits(flangeThicknessBottom), BitConverter.DoubleToInt64Bits(filletRadius));
        // Fills handleSection through the upcasting lambda. Without this call, Dispose would see
        // zero and skip the destructor.
        CppClassHandler<SectionIorH>.TryUpcast(this, handleSectionIorH);
    }

    /// <summary>
    /// Five-value form sent to native overload 1, with one width and one flange thickness. How
    /// these map onto the top and bottom properties is decided natively.
    /// </summary>
    public SectionIorH(Double height, Double width, Double webThickness, Double flangeThickness, Double filletRadius) : base(new CppHandle(0))
    {
        handleSectionIorH = _SectionIorH1.Invoke(BitConverter.DoubleToInt64Bits(height), BitConverter.DoubleToInt64Bits(width), BitConverter.DoubleToInt64Bits(webThickness), BitConverter.DoubleToInt64Bits(flangeThickness), BitConverter.DoubleToInt64Bits(filletRadius));
        CppClassHandler<SectionIorH>.TryUpcast(this, handleSectionIorH);
    }

    /// <summary>
    /// Every property here reads and writes the native object directly, so a value set through the
    /// seven-value constructor can be read back or changed afterward.
    /// </summary>
    public Double Height
    {
        get => BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionIorH));
        set => _Height0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double WebThickness
    {
        get => BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionIorH));
        set => _WebThickness0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double FlangeThicknessTop
    {
        get => BitConverter.Int64BitsToDouble(_FlangeThicknessTop1.Invoke(handleSectionIorH));
        set => _FlangeThicknessTop0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double FlangeThicknessBottom
    {
        get => BitConverter.Int64BitsToDouble(_FlangeThicknessBottom1.Invoke(handleSectionIorH));
        set => _FlangeThicknessBottom0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double FlangeWidthTop
    {
        get => BitConverter.Int64BitsToDouble(_FlangeWidthTop1.Invoke(handleSectionIorH));
        set => _FlangeWidthTop0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double FlangeWidthBottom
    {
        get => BitConverter.Int64BitsToDouble(_FlangeWidthBottom1.Invoke(handleSectionIorH));
        set => _FlangeWidthBottom0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    public Double FilletRadius
    {
        get => BitConverter.Int64BitsToDouble(_FilletRadius1.Invoke(handleSectionIorH));
        set => _FilletRadius0.Invoke(handleSectionIorH, BitConverter.DoubleToInt64Bits(value));
    }

    /// <summary>
    /// Same guard and order as the other class: skip when handleSection is zero, otherwise destroy
    /// the SectionIorH part and then the base.
    /// </summary>
    public override void Dispose()
    {
        if (handleSection == 0) return;
        _destructorSectionIorH.Invoke(handleSectionIorH);
        base.Dispose();
    }

}
