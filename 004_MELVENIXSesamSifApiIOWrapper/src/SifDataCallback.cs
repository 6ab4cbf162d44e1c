/*
 * Lets an ISifData object be used across a native C++ boundary in both directions. Public members
 * forward through invokable methods on the native ISifData handle. The static callbacks let native
 * code call back into a managed ISifData that is reached through a GCHandle. The static
 * constructor wires both paths once, before any instance or callback is used: it registers the
 * casts, converters, handle getters and fallbacks, binds the native methods and fills the callback
 * function table. Each instance holds two native handles for the same object, one typed as the
 * callback class and one typed as ISifData.
 */
namespace MELVENIX.Sesam.SifApi.IO.Wrapper;
public class SifDataCallback : System.IDisposable, MELVENIX.Sesam.SifApi.Core.ISifData, MELVENIX.Sesam.SifApi.Core.ISifDataBase
{
    /// <summary>
    /// Native handle typed as the callback class; it is used for GetCallbackInstance and for
    /// destruction.
    /// </summary>
    protected long handleSifDataCallback;
    /// <summary>
    /// Native handle typed as ISifData, which every public member calls through. It is filled by
    /// the upcasting registration or the downcast lambda, not by the protected constructor.
    /// </summary>
    protected long handleISifData;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _destructorSifDataCallback;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _destructorISifData;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _Ident0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _Data0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _TextList0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _TextList1;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _SetDataAtIndex0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _GetDataAtIndex0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _SetData0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _SetData1;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _ToString0;

    private static MELVENIX.Sesam.Marshalling.CppInvokableMethod _GetCallbackInstance0;

    /// <summary>
    /// Function table of the native callback type. Each slot holds one of the static callback
    /// delegates below, and it builds the native callback objects that carry a GCHandle.
    /// </summary>
    private static MELVENIX.Sesam.Marshalling.CppFunctionTable _functionTable;

    /// <summary>
    /// The empty body is enough: the class has an explicit static constructor, so calling any
    /// static member forces that constructor to run first.
    /// </summary>
    internal static void EnsureRegistered()
    {
    }

    /// <summary>
    /// Passed with every GCHandle given to ConstructCallbackObject so the handle can later be
    /// released through DeleteHandle. As a static field initializer it is assigned before the
    /// static constructor body runs, so the lambdas there always see it set.
    /// </summary>
    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Deleter Deleter = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Deleter(DeleteHandle);

    /// <summary>
    /// Frees the GCHandle allocated when a managed object was wrapped, after which that object can
    /// be collected if nothing else references it.
    /// </summary>
    private static void DeleteHandle(long handle)
    {
        System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(handle)).Free();
    }

    /// <summary>
    /// Each delegate is kept in a static field so it stays reachable while native code may still
    /// call through it.
    /// </summary>
    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2 _delegateSetData0;

    /// <summary>
    /// Native callback: self is the GCHandle IntPtr of the managed ISifData and data is a native
    /// vector of doubles. It returns 0 on success and -1 after recording the error with
    /// SetCppError.
    /// </summary>
    private static long _callbackSetData0(long self, long data)
    {
        try
        {
            // A null target fails the check below; a target of another type throws
            // InvalidCastException from the cast, which lands in the same catch.
            MELVENIX.Sesam.SifApi.Core.ISifData value = (MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target;
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            // The cast selects the double overload of SetData; the float callback below does the
            // same with IEnumerable<float>.
            value.SetData((System.Collections.Generic.IEnumerable<double>)new CppVectordouble(data, false));
            return 0;
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method SetData: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2 _delegateSetData1;

    private static long _callbackSetData1(long self, long data)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifData value = (MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target;
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            value.SetData((System.Collections.Generic.IEnumerable<float>)new CppVectorfloat(data, false));
            return 0;
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method SetData: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1 _delegateToString0;

    /// <summary>
    /// Returns a native string handle built from the managed ToString result, or -1 on failure.
    /// </summary>
    private static long _callbackToString0(long self)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifData value = (MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target;
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            return MELVENIX.Sesam.Marshalling.CppString.HandleFromString(value.ToString());
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method ToString: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1 _delegateIdent0;

    private static long _callbackIdent0(long self)
    {
        try
        {
            // The target is viewed as ISifDataBase, the interface that Ident, Data and TextList
            // are read from in these callbacks.
            MELVENIX.Sesam.SifApi.Core.ISifDataBase value = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            return MELVENIX.Sesam.Marshalling.CppString.HandleFromString(value.Ident);
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method Ident: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1 _delegateData0;

    private static long _callbackData0(long self)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifDataBase value = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            // Copies the managed double array into a new native vector and hands its handle back
            // to the caller.
            return CppVectordouble.CreateHandle(value.Data);
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method Data: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2 _delegateTextList0;

    private static long _callbackTextList0(long self, long value)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifDataBase value_ = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value_ == null) throw new System.Exception("Unable to cast input handle to ISifData");

            // Setter callback: wraps the incoming native string vector and assigns it to the
            // managed property as a List<string>.
            value_.TextList = (System.Collections.Generic.List<string>)new CppVectorstring(value, false);
            return 0;
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method TextList: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1 _delegateTextList1;

    private static long _callbackTextList1(long self)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifDataBase value = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            return CppVectorstring.CreateHandle(value.TextList);
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method TextList: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate3 _delegateSetDataAtIndex0;

    /// <summary>
    /// The double arrives bit-reinterpreted in a long, so it is decoded with Int64BitsToDouble
    /// rather than converted numerically.
    /// </summary>
    private static long _callbackSetDataAtIndex0(long self, long index, long value)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifData value_ = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value_ == null) throw new System.Exception("Unable to cast input handle to ISifData");

            // The index is narrowed to int; in an unchecked context 4294967297 truncates to 1.
            value_[(int)index] = System.BitConverter.Int64BitsToDouble(value);
            return 0;
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method SetDataAtIndex: " + ex.Message);
            return -1;
        }
    }

    private static MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2 _delegateGetDataAtIndex0;

    private static long _callbackGetDataAtIndex0(long self, long index)
    {
        try
        {
            MELVENIX.Sesam.SifApi.Core.ISifData value = ((MELVENIX.Sesam.SifApi.Core.ISifData)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(self)).Target);
            if (value == null) throw new System.Exception("Unable to cast input handle to ISifData");

            // The result travels back as raw bits; 1.0 returns as 0x3FF0000000000000.
            return System.BitConverter.DoubleToInt64Bits(value[(int)index]);
        }
        catch (System.Exception ex)
        {
            MELVENIX.Sesam.Marshalling.CppException.SetCppError("In method GetDataAtIndex: " + ex.Message);
            return -1;
        }
    }

    /// <summary>
    /// Asks the native callback object for the GCHandle it carries. If that handle's target is a
    /// managed ISifData, that object is returned, so a managed object that went to native code
    /// comes back as itself. Otherwise this wrapper is returned.
    /// </summary>
    private MELVENIX.Sesam.SifApi.Core.ISifData GetISifDataImpl()
    {
        System.Runtime.InteropServices.GCHandle native = MELVENIX.Sesam.Marshalling.CppFunctionTable.GetGCHandle(_GetCallbackInstance0.Invoke(this.handleSifDataCallback));
        MELVENIX.Sesam.SifApi.Core.ISifData impl = (MELVENIX.Sesam.SifApi.Core.ISifData)native.Target;
        if (impl != null) return impl;
        return this;
    }

    /// <summary>
    /// Wraps a managed ISifData that has no native counterpart. A GCHandle keeps other reachable
    /// from native code, a native callback object is built around it, and TryUpcast fills
    /// handleISifData through the upcasting registered below.
    /// </summary>
    private SifDataCallback(MELVENIX.Sesam.SifApi.Core.ISifData other)
    {
        System.Runtime.InteropServices.GCHandle gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(other);

        this.handleSifDataCallback = _functionTable.ConstructCallbackObject(System.Runtime.InteropServices.GCHandle.ToIntPtr(gcHandle).ToInt64(), Deleter);
        MELVENIX.Sesam.Marshalling.CppClassHandler<SifDataCallback>.TryUpcast(this, this.handleSifDataCallback);
    }

    static SifDataCallback()
    {
        // Lets the marshalling layer build a wrapper from a bare native callback handle.
        MELVENIX.Sesam.Marshalling.CppClassHandler<SifDataCallback>.RegisterConstructorFromHandle(
            (handle) => new SifDataCallback(new MELVENIX.Sesam.Marshalling.CppHandle(handle))
        );
        MELVENIX.Sesam.Marshalling.CppClassHandler<SifDataCallback>.SetHandleGetter(
            value => value.handleSifDataCallback
        );
        MELVENIX.Sesam.Marshalling.CppType typeSifDataCallback =
            MELVENIX.Sesam.SifApi.IO.Wrapper.ModuleInitializer.typeLibrary .GetTypeFromName("SifDataCallback");
        MELVENIX.Sesam.Marshalling.CppType typeISifData =
            MELVENIX.Sesam.SifApi.IO.Wrapper.ModuleInitializer.typeLibrary .GetTypeFromName("ISifData");
        // Only callback wrappers report a native ISifData handle here; any other implementation
        // yields 0.
        MELVENIX.Sesam.Marshalling.CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifData>.AddHandleGetter(instance =>
        {
            SifDataCallback callback = instance as SifDataCallback;
            if (callback == null) return 0;
            return callback.handleISifData;
        }
        );
        // An ISifData with no native handle of its own is wrapped in a new callback object.
        MELVENIX.Sesam.Marshalling.CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifData>.SetFallbackInterfaceWrapper((value) => new SifDataCallback(value)
    );

        MELVENIX.Sesam.Marshalling.CppInvokableMethod converterFromISifDataToSifDataCallback = typeISifData.CreateDownCastConversion(typeSifDataCallback);
        MELVENIX.Sesam.Marshalling.CppInvokableMethod converterFromSifDataCallbackToISifData = typeSifDataCallback.CreateUpCastConversion(typeISifData);

        // A callback wrapper is passed to C++ by upcasting its callback-typed handle to a new
        // ISifData handle.
        MELVENIX.Sesam.Marshalling.CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifData>.AddHandleTransferToCpp((instance) =>
        {
            SifDataCallback callback = instance as SifDataCallback;
            if (callback == null) return 0;
            return converterFromSifDataCallbackToISifData.Invoke(callback.handleSifDataCallback);
        });
        // Given a native ISifData handle, tries to view it as a callback object. A result of 0
        // means it is not one, and null is returned. Otherwise a wrapper keeps the original handle
        // as handleISifData and is unwrapped to the managed implementation if one exists.
        MELVENIX.Sesam.Marshalling.CppClassHandler<MELVENIX.Sesam.SifApi.Core.ISifData>.AddDowncasting((handle, performUpcast) =>
        {
            long callbackHandle = converterFromISifDataToSifDataCallback.Invoke(handle);
            if (callbackHandle == 0)
            {
                return null;
            }
            SifDataCallback callback = new SifDataCallback(new MELVENIX.Sesam.Marshalling.CppHandle(callbackHandle)) { handleISifData = handle };
            return callback.GetISifDataImpl();;
        });
        // Run by TryUpcast after construction. It derives the ISifData-typed handle from the
        // callback handle and always reports success.
        MELVENIX.Sesam.Marshalling.CppClassHandler<SifDataCallback>.SetUpcasting((value, handle) =>
        {
            value.handleISifData = converterFromSifDataCallbackToISifData.Invoke(handle);
            return true;
        }
    );

        _destructorSifDataCallback = typeSifDataCallback.CreateDestructor();
        _destructorISifData = typeISifData.CreateDestructor();


        // Overloads are chosen by their index within each name: SetData 0 takes doubles and
        // SetData 1 takes floats, and for TextList 0 is the setter and 1 the getter.
        _SetData0 = typeISifData.GetNamedMethod("SetData", 0).CreateInvokableMethod();

        _SetData1 = typeISifData.GetNamedMethod("SetData", 1).CreateInvokableMethod();

        _ToString0 = typeISifData.GetNamedMethod("ToString", 0).CreateInvokableMethod();

        _Ident0 = typeISifData.GetNamedMethod("Ident", 0).CreateInvokableMethod();

        _Data0 = typeISifData.GetNamedMethod("Data", 0).CreateInvokableMethod();

        _TextList0 = typeISifData.GetNamedMethod("TextList", 0).CreateInvokableMethod();

        _TextList1 = typeISifData.GetNamedMethod("TextList", 1).CreateInvokableMethod();

        _SetDataAtIndex0 = typeISifData.GetNamedMethod("SetDataAtIndex", 0).CreateInvokableMethod();

        _GetDataAtIndex0 = typeISifData.GetNamedMethod("GetDataAtIndex", 0).CreateInvokableMethod();


        _GetCallbackInstance0 = typeSifDataCallback.GetNamedMethod("GetCallbackInstance", 0).CreateInvokableMethod();

        // Created here, before any callback is registered and before a constructor or the fallback
        // lambda can build callback objects with it.
        _functionTable = new MELVENIX.Sesam.Marshalling.CppFunctionTable(typeSifDataCallback);

        _delegateSetData0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2(
            _callbackSetData0);
        // Slot numbers run from 0 to 8 and differ from registration order; SetDataAtIndex and
        // GetDataAtIndex take slots 3 and 4 though they are registered last.
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 0, _delegateSetData0);

        _delegateSetData1 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2(
            _callbackSetData1);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 1, _delegateSetData1);

        _delegateToString0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1(
            _callbackToString0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 2, _delegateToString0);

        _delegateIdent0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1(
            _callbackIdent0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 5, _delegateIdent0);

        _delegateData0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1(
            _callbackData0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 6, _delegateData0);

        _delegateTextList0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2(
            _callbackTextList0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 7, _delegateTextList0);

        _delegateTextList1 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate1(
            _callbackTextList1);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 8, _delegateTextList1);

        _delegateSetDataAtIndex0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate3(
            _callbackSetDataAtIndex0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 3, _delegateSetDataAtIndex0);

        _delegateGetDataAtIndex0 = new MELVENIX.Sesam.Marshalling.CppFunctionTable.Delegate2(
            _callbackGetDataAtIndex0);
        _functionTable.RegisterCallbackMethod(typeSifDataCallback, 4, _delegateGetDataAtIndex0);

        // Wraps any ISifData other than a callback wrapper for transfer to C++. A temporary
        // callback object is built around a new GCHandle and upcast to a separate ISifData handle.
        // The callback-typed handle is then destroyed right away, and only the ISifData handle is
        // returned to the caller.
        MELVENIX.Sesam.Marshalling.CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifData>.SetFallbackHandleTransferToCpp((instance) =>
        {
            System.Runtime.InteropServices.GCHandle gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(instance);
            long otherHandle = _functionTable.ConstructCallbackObject(System.Runtime.InteropServices.GCHandle.ToIntPtr(gcHandle).ToInt64(), Deleter);
            long handle = converterFromSifDataCallbackToISifData.Invoke(otherHandle);
            _destructorSifDataCallback.Invoke(otherHandle);
            return handle;
        }
    );
    }

    /// <summary>
    /// Adopts an existing native callback handle without allocating a GCHandle; handleISifData
    /// stays unset here.
    /// </summary>
    protected SifDataCallback(MELVENIX.Sesam.Marshalling.CppHandle handle)
    {
        this.handleSifDataCallback = handle.handle;
    }

    public string Ident
    {
        get
        {
            // Decodes the returned native string handle into a managed string.
            return MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(_Ident0.Invoke(this.handleISifData), true);
        }
    }

    public double[] Data
    {
        get
        {
            // Converts the returned native vector into a managed double array.
            return (double[])new CppVectordouble(_Data0.Invoke(this.handleISifData), true);
        }
    }

    public System.Collections.Generic.List<string> TextList
    {
        get
        {
            return (System.Collections.Generic.List<string>)new CppVectorstring(_TextList1.Invoke(this.handleISifData), true);
        }
        set
        {
            // Copies the list into a native-backed string vector so it can be passed to C++ by
            // handle.
            value = (System.Collections.Generic.List<string>)new CppVectorstring((System.Collections.Generic.IEnumerable<string>)value, true);
            _TextList0.Invoke(this.handleISifData, CppVectorstring.GetHandle(value));
        }
    }

    public double this[int index]
    {
        get
        {
            // Values cross as raw 64-bit patterns in both directions, so NaN payloads and negative
            // zero survive unchanged.
            return System.BitConverter.Int64BitsToDouble(_GetDataAtIndex0.Invoke(this.handleISifData, (long)index));
        }
        set
        {
            _SetDataAtIndex0.Invoke(this.handleISifData, (long)index, System.BitConverter.DoubleToInt64Bits(value));
        }
    }

    public void SetData(System.Collections.Generic.IEnumerable<double> data)
    {
        // Copies the sequence into a native double vector; the call passes only that vector's
        // handle.
        CppVectordouble vector = new CppVectordouble(data, true);
        _SetData0.Invoke(this.handleISifData, CppVectordouble.GetHandle(vector));
    }

    public void SetData(System.Collections.Generic.IEnumerable<float> data)
    {
        // Same as the double overload, but the data goes to the float overload of the native
        // SetData.
        CppVectorfloat vector = new CppVectorfloat(data, true);
        _SetData1.Invoke(this.handleISifData, CppVectorfloat.GetHandle(vector));
    }

    public override string ToString()
    {
        return MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(_ToString0.Invoke(this.handleISifData), true);
    }

    /// <summary>
    /// Destroys both native handles of this instance, the callback-typed one first and then the
    /// ISifData-typed one.
    /// </summary>
    public void Dispose()
    {
        _destructorSifDataCallback.Invoke(this.handleSifDataCallback); 
        _destructorISifData.Invoke(this.handleISifData);
    }
}
