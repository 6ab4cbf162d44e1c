/*
 * Bridges a managed ISifDataWriter and a native ISifDataWriter type that is looked up by name in
 * ModuleInitializer.typeLibrary. Managed calls on a wrapper go through CppInvokableMethod invokers
 * against handleISifDataWriter. Native calls on a callback object go the other way: they enter
 * through delegates registered in a static function table, and each delegate finds the managed
 * implementation through a GCHandle pointer. The static constructor must run before any wrapper is
 * used, because it builds every invoker, delegate and conversion and registers the hooks the
 * marshalling layer uses to wrap, unwrap, upcast and downcast. Each callback catches every
 * exception and reports it to native code as error text plus a return value of -1.
 */
using System.Runtime.InteropServices;
using System;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
	/// <summary>
	/// One wrapper object holds two native handles to the same native object: one typed as the
	/// callback class and one typed as the ISifDataWriter interface.
	/// </summary>
	public class SifDataWriterCallback : IDisposable, ISifDataWriter
	{
		/// <summary>
		/// Handle of the native callback object, set by both constructors. It is used for
		/// GetCallbackInstance, for upcast conversion and for the callback destructor.
		/// </summary>
		protected long handleSifDataWriterCallback;
		
		/// <summary>
		/// Interface-typed handle that every public ISifDataWriter method passes to native code. It
		/// is filled either by the upcasting hook or by the object initializer in the downcasting
		/// hook. The protected constructor leaves it at 0.
		/// </summary>
		protected long handleISifDataWriter;
		
		private static CppInvokableMethod _destructorSifDataWriterCallback;
		
		private static CppInvokableMethod _destructorISifDataWriter;
		
		/// <summary>
		/// Invokers for the native interface methods, built in the static constructor. The trailing
		/// digit is the overload index given to GetNamedMethod, so _Write0 and _Write1 are
		/// overloads 0 and 1 of Write.
		/// </summary>
		private static CppInvokableMethod _GetTabDimensions0;
		
		private static CppInvokableMethod _CreateTab0;
		
		private static CppInvokableMethod _Write0;
		
		private static CppInvokableMethod _Write1;
		
		private static CppInvokableMethod _WriteData0;
		
		private static CppInvokableMethod _WriteText0;
		
		private static CppInvokableMethod _WriteDate0;
		
		private static CppInvokableMethod _WriteSifFile0;
		
		private static CppInvokableMethod _WriteSifFile1;
		
		private static CppInvokableMethod _Close0;
		
		/// <summary>
		/// Invoker from the callback type, not the interface. It yields the GCHandle of the managed
		/// implementation behind a native callback object.
		/// </summary>
		private static CppInvokableMethod _GetCallbackInstance0;
		
		/// <summary>
		/// Created from the callback type. It holds the callback delegates in slots 0 to 9 and
		/// constructs native callback objects around a GCHandle pointer.
		/// </summary>
		private static CppFunctionTable _functionTable;

		/// <summary>
		/// Holding this delegate in a static field keeps it reachable for as long as the type is
		/// loaded, because native objects receive it when they are constructed.
		/// </summary>
		private static CppFunctionTable.Deleter Deleter;
		
		/// <summary>
		/// Each delegate is held in a static field so it stays reachable while native code may call
		/// it. The DelegateN type matches the callback's parameter count, for example Delegate4 for
		/// the four longs of _callbackCreateTab0.
		/// </summary>
		private static CppFunctionTable.Delegate2 _delegateGetTabDimensions0;

		private static CppFunctionTable.Delegate4 _delegateCreateTab0;

		private static CppFunctionTable.Delegate4 _delegateWrite0;

		private static CppFunctionTable.Delegate3 _delegateWrite1;

		private static CppFunctionTable.Delegate3 _delegateWriteData0;

		private static CppFunctionTable.Delegate4 _delegateWriteText0;

		private static CppFunctionTable.Delegate4 _delegateWriteDate0;

		private static CppFunctionTable.Delegate2 _delegateWriteSifFile0;

		private static CppFunctionTable.Delegate4 _delegateWriteSifFile1;

		private static CppFunctionTable.Delegate1 _delegateClose0;

		/// <summary>
		/// The body is empty; any call to this static method runs the static constructor first if
		/// it has not run yet.
		/// </summary>
		internal static void EnsureRegistered()
		{
		}

		/// <summary>
		/// Frees the GCHandle that a callback object was built with, which lets the managed
		/// implementation be collected.
		/// </summary>
		private static void DeleteHandle(long handle)
		{
			GCHandle.FromIntPtr((System.IntPtr)handle).Free();
		}
		
		/// <summary>
		/// The parameter self is the GCHandle pointer handed to ConstructCallbackObject. The result
		/// is a new native vector handle made from the managed long[].
		/// </summary>
		private static long _callbackGetTabDimensions0(long self, long name)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				// A Target that is not an ISifDataWriter throws InvalidCastException here, and the
				// catch block reports it. A null Target passes the cast and is caught by the check
				// below.
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				return CppVectorlong.CreateHandle(value.GetTabDimensions(CppString.StringFromHandle(name, false)));
			}
			catch (System.Exception ex)
			{
				// The exception is turned into native error text so that no managed exception
				// propagates into the native caller.
				CppException.SetCppError("In method GetTabDimensions: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackCreateTab0(long self, long name, long maxIds, long maxNumberOfArrays)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// The bool result becomes 1 or 0 through Convert.ToInt64, so the native caller
				// sees 1, 0, or -1 on error.
				return System.Convert.ToInt64(value.CreateTab(CppString.StringFromHandle(name, false), (long[])new CppVectorlong(maxIds, false), maxNumberOfArrays));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method CreateTab: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWrite0(long self, long name, long data, long appendDataLength)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// The flag arrives as a long, and Convert.ToBoolean treats any nonzero value as
				// true: 0 becomes false, and 1 or 2 becomes true.
				return System.Convert.ToInt64(value.Write(CppString.StringFromHandle(name, false), (double[])new CppVectordouble(data, false), System.Convert.ToBoolean(appendDataLength)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method Write: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWrite1(long self, long name, long data)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// Two-argument overload, registered in slot 3, separate from the three-argument
				// Write in slot 2.
				return System.Convert.ToInt64(value.Write(CppString.StringFromHandle(name, false), (double[])new CppVectordouble(data, false)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method Write: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWriteData0(long self, long name, long listOfData)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// The native vector of ISifData is converted to a List before the managed
				// WriteData runs.
				return System.Convert.ToInt64(value.WriteData(CppString.StringFromHandle(name, false), (List<MELVENIX.Sesam.SifApi.Core.ISifData>)new CppVectorISifData(listOfData, false)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method WriteData: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWriteText0(long self, long name, long id, long sifText)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// The id is passed through unchanged as a long; only the name and the text vector
				// need conversion.
				return System.Convert.ToInt64(value.WriteText(CppString.StringFromHandle(name, false), id, (List<string>)new CppVectorstring(sifText, false)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method WriteText: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWriteDate0(long self, long programName, long programVersion, long programReleaseDate)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// All three arguments are native string handles, and each is converted on its own.
				return System.Convert.ToInt64(value.WriteDate(CppString.StringFromHandle(programName, false), CppString.StringFromHandle(programVersion, false), CppString.StringFromHandle(programReleaseDate, false)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method WriteDate: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWriteSifFile0(long self, long filename)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				return System.Convert.ToInt64(value.WriteSifFile(CppString.StringFromHandle(filename, false)));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method WriteSifFile: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackWriteSifFile1(long self, long sifDataReader, long filename, long blockSize)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				// The native reader handle is wrapped as a managed ISifDataReader. The (Int32)
				// cast keeps the low 32 bits in an unchecked context, so 4294967297 becomes 1.
				return System.Convert.ToInt64(value.WriteSifFile(CppClassHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.CreateFromHandle(sifDataReader), CppString.StringFromHandle(filename, false), (System.Int32)blockSize));
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method WriteSifFile: " + ex.Message);
				return -1;
			}
		}
		
		private static long _callbackClose0(long self)
		{
			try
			{
				GCHandle handle = GCHandle.FromIntPtr((System.IntPtr)self);
				MELVENIX.Sesam.SifApi.Core.ISifDataWriter value = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
				
				if (value == null)
					throw new System.Exception("Unable to cast input handle to ISifDataWriter");
				value.Close();
				// Close returns void, so success is reported as 0.
				return 0;
			}
			catch (System.Exception ex)
			{
				CppException.SetCppError("In method Close: " + ex.Message);
				return -1;
			}
		}
		
		/// <summary>
		/// Asks the native callback object for the GCHandle of the managed writer it wraps. If that
		/// handle's Target is null, this wrapper itself is returned, so calls go to native code.
		/// Otherwise the managed implementation is returned instead of a second wrapper.
		/// </summary>
		private MELVENIX.Sesam.SifApi.Core.ISifDataWriter GetISifDataWriterImpl()
		{
			GCHandle handle = CppFunctionTable.GetGCHandle(_GetCallbackInstance0.Invoke(handleSifDataWriterCallback));
			MELVENIX.Sesam.SifApi.Core.ISifDataWriter instance = (MELVENIX.Sesam.SifApi.Core.ISifDataWriter)handle.Target;
			if (instance == (object)null)
				return this;
			return instance;
		}

		/// <summary>
		/// Wraps a managed implementation. GCHandle.Alloc keeps other alive until Deleter frees the
		/// handle. The native callback object is built around the handle pointer, and TryUpcast
		/// gives the wrapper its interface handle.
		/// </summary>
		private SifDataWriterCallback(MELVENIX.Sesam.SifApi.Core.ISifDataWriter other)
		{
			GCHandle handlePtr = GCHandle.Alloc(other);
			handleSifDataWriterCallback = _functionTable.ConstructCallbackObject((long)GCHandle.ToIntPtr(handlePtr), Deleter);
			CppClassHandler<SifDataWriterCallback>.TryUpcast(this, handleSifDataWriterCallback);
		}

		/// <summary>
		/// Order matters here. Deleter is assigned before any callback object can be constructed,
		/// the converters are created before the lambdas that capture them can run, and
		/// _functionTable exists before RegisterCallbackMethod is called.
		/// </summary>
		static SifDataWriterCallback()
		{
			Deleter = DeleteHandle;
			CppClassHandler<SifDataWriterCallback>.RegisterConstructorFromHandle((handle) => new SifDataWriterCallback(new CppHandle(handle)));
			CppClassHandler<SifDataWriterCallback>.SetHandleGetter((value) => value.handleSifDataWriterCallback);
			
			CppType typeSifDataWriterCallback = ModuleInitializer.typeLibrary.GetTypeFromName("SifDataWriterCallback");
			
			CppType typeISifDataWriter = ModuleInitializer.typeLibrary.GetTypeFromName("ISifDataWriter");
			
			// For wrappers of this class the interface handle is returned directly; any other
			// object yields 0.
			CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.AddHandleGetter((instance) => 
			{
				if (instance is SifDataWriterCallback)
					return ((SifDataWriterCallback)instance).handleISifDataWriter;
				return 0;
			});
			
			// A managed ISifDataWriter that no other handler covers is wrapped in a new callback
			// object through the private constructor.
			CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.SetFallbackInterfaceWrapper((value) => new SifDataWriterCallback(value));
			
			// The downcast checks whether a native ISifDataWriter is really a callback object. The
			// upcast turns a callback handle into its interface handle.
			CppInvokableMethod converterFromISifDataWriterToSifDataWriterCallback = typeISifDataWriter.CreateDownCastConversion(typeSifDataWriterCallback);
			
			CppInvokableMethod converterFromSifDataWriterCallbackToISifDataWriter = typeSifDataWriterCallback.CreateUpCastConversion(typeISifDataWriter);
			
			// Only wrappers of this class are handled here, by upcasting their callback handle;
			// any other object yields 0.
			CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.AddHandleTransferToCpp((instance) => 
			{
				if (!(instance is SifDataWriterCallback)) return 0;
				var theInstance = (SifDataWriterCallback)instance;
				return converterFromSifDataWriterCallbackToISifDataWriter.Invoke(theInstance.handleSifDataWriterCallback);
			});
			
			// A nonzero result means the native interface object is a callback object. The new
			// wrapper keeps the original interface handle and is then unwrapped to its managed
			// implementation if it has one. A result of 0 yields null.
			CppClassHandler<MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.AddDowncasting((handle, performUpcast) => 
			{
				long callbackHandle = converterFromISifDataWriterToSifDataWriterCallback.Invoke(handle);
				if (callbackHandle != 0)
					return new SifDataWriterCallback(new CppHandle(callbackHandle)){ handleISifDataWriter = handle }.GetISifDataWriterImpl();
				return null;
			});
			
			// Stores the interface handle that matches a callback handle and always reports
			// success.
			CppClassHandler<SifDataWriterCallback>.SetUpcasting((value, handle) => { value.handleISifDataWriter = converterFromSifDataWriterCallbackToISifDataWriter.Invoke(handle); return true;});

			_destructorSifDataWriterCallback = typeSifDataWriterCallback.CreateDestructor();
			_destructorISifDataWriter = typeISifDataWriter.CreateDestructor();
			_GetTabDimensions0 = typeISifDataWriter.GetNamedMethod("GetTabDimensions", 0).CreateInvokableMethod();
			_CreateTab0 = typeISifDataWriter.GetNamedMethod("CreateTab", 0).CreateInvokableMethod();
			_Write0 = typeISifDataWriter.GetNamedMethod("Write", 0).CreateInvokableMethod();
			_Write1 = typeISifDataWriter.GetNamedMethod("Write", 1).CreateInvokableMethod();
			_WriteData0 = typeISifDataWriter.GetNamedMethod("WriteData", 0).CreateInvokableMethod();
			_WriteText0 = typeISifDataWriter.GetNamedMethod("WriteText", 0).CreateInvokableMethod();
			_WriteDate0 = typeISifDataWriter.GetNamedMethod("WriteDate", 0).CreateInvokableMethod();
			_WriteSifFile0 = typeISifDataWriter.GetNamedMethod("WriteSifFile", 0).CreateInvokableMethod();
			_WriteSifFile1 = typeISifDataWriter.GetNamedMethod("WriteSifFile", 1).CreateInvokableMethod();
			_Close0 = typeISifDataWriter.GetNamedMethod("Close", 0).CreateInvokableMethod();
			_GetCallbackInstance0 = typeSifDataWriterCallback.GetNamedMethod("GetCallbackInstance", 0).CreateInvokableMethod();
			// Must exist before the RegisterCallbackMethod calls below.
			_functionTable = new CppFunctionTable(typeSifDataWriterCallback);
			
			_delegateGetTabDimensions0 = _callbackGetTabDimensions0;
			// Slots 0 to 9 pair each delegate with one callback method of the native type.
			// Changing a number would route native calls to a delegate with the wrong meaning or
			// parameter count.
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 0, _delegateGetTabDimensions0);
			
			_delegateCreateTab0 = _callbackCreateTab0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 1, _delegateCreateTab0);
			
			_delegateWrite0 = _callbackWrite0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 2, _delegateWrite0);
			
			_delegateWrite1 = _callbackWrite1;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 3, _delegateWrite1);
			
			_delegateWriteData0 = _callbackWriteData0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 4, _delegateWriteData0);
			
			_delegateWriteText0 = _callbackWriteText0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 5, _delegateWriteText0);
			
			_delegateWriteDate0 = _callbackWriteDate0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 6, _delegateWriteDate0);
			
			_delegateWriteSifFile0 = _callbackWriteSifFile0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 7, _delegateWriteSifFile0);
			
			_delegateWriteSifFile1 = _callbackWriteSifFile1;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 8, _delegateWriteSifFile1);
			
			_delegateClose0 = _callbackClose0;
			_functionTable.RegisterCallbackMethod(typeSifDataWriterCallback, 9, _delegateClose0);

			// Builds a fresh callback object for a managed writer that has no wrapper, upcasts it
			// and keeps only the interface handle. The callback-typed handle is destroyed at once,
			// and release of the GCHandle is left to Deleter, which the native object was given.
			CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataWriter>.SetFallbackHandleTransferToCpp((instance) => 
			{
				GCHandle handlePtr = GCHandle.Alloc(instance);
				var value = _functionTable.ConstructCallbackObject((long)GCHandle.ToIntPtr(handlePtr), Deleter);
				var handle = converterFromSifDataWriterCallbackToISifDataWriter.Invoke(value);
				_destructorSifDataWriterCallback.Invoke(value);
				return handle;
			});
		}

		/// <summary>
		/// Sets only the callback handle; callers that need interface calls must also set
		/// handleISifDataWriter, as the downcasting hook does.
		/// </summary>
		protected SifDataWriterCallback(CppHandle handle)
		{
			handleSifDataWriterCallback = handle.handle;
		}
		
		public long[] GetTabDimensions(string name)
		{
			// The native result is a vector handle, which is converted into a managed long[].
			return (long[])new CppVectorlong(_GetTabDimensions0.Invoke(handleISifDataWriter, CppString.HandleFromString(name)), true);
		}
		
		public bool CreateTab(string name, long[] maxIds, long maxNumberOfArrays)
		{
			// maxIds is copied into a native vector object, and its handle is passed in. The
			// native long result becomes a bool, with any nonzero value read as true.
			CppVectorlong maxIdsH = new CppVectorlong(maxIds, true);
			try
			{
				return System.Convert.ToBoolean(_CreateTab0.Invoke(handleISifDataWriter, CppString.HandleFromString(name), CppVectorlong.GetHandle(maxIdsH), maxNumberOfArrays));
			}
			finally {
			}

		}
		
		public bool Write(string name, double[] data, bool appendDataLength)
		{
			CppVectordouble dataH = new CppVectordouble(data, true);
			try
			{
				// The bool flag is sent as 1 or 0.
				return System.Convert.ToBoolean(_Write0.Invoke(handleISifDataWriter, CppString.HandleFromString(name), CppVectordouble.GetHandle(dataH), System.Convert.ToInt64(appendDataLength)));
			}
			finally {
			}

		}
		
		public bool Write(string name, double[] data)
		{
			CppVectordouble dataH = new CppVectordouble(data, true);
			try
			{
				// Uses overload 1 of the native Write, which takes no length flag.
				return System.Convert.ToBoolean(_Write1.Invoke(handleISifDataWriter, CppString.HandleFromString(name), CppVectordouble.GetHandle(dataH)));
			}
			finally {
			}

		}
		
		public bool WriteData(string name, List<MELVENIX.Sesam.SifApi.Core.ISifData> listOfData)
		{
			// The managed list is converted to a native ISifData vector before the call.
			CppVectorISifData listOfDataH = new CppVectorISifData(listOfData, true);
			try
			{
				return System.Convert.ToBoolean(_WriteData0.Invoke(handleISifDataWriter, CppString.HandleFromString(name), CppVectorISifData.GetHandle(listOfDataH)));
			}
			finally {
			}

		}
		
		public bool WriteText(string name, long id, List<string> sifText)
		{
			// The strings are copied into a native string vector, and id is passed unchanged.
			CppVectorstring sifTextH = new CppVectorstring(sifText, true);
			try
			{
				return System.Convert.ToBoolean(_WriteText0.Invoke(handleISifDataWriter, CppString.HandleFromString(name), id, CppVectorstring.GetHandle(sifTextH)));
			}
			finally {
			}

		}
		
		public bool WriteDate(string programName, string programVersion, string programReleaseDate)
		{
			// Each of the three strings is converted to its own native string handle.
			return System.Convert.ToBoolean(_WriteDate0.Invoke(handleISifDataWriter, CppString.HandleFromString(programName), CppString.HandleFromString(programVersion), CppString.HandleFromString(programReleaseDate)));
		}
		
		public bool WriteSifFile(string filename)
		{
			return System.Convert.ToBoolean(_WriteSifFile0.Invoke(handleISifDataWriter, CppString.HandleFromString(filename)));
		}
		
		public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize)
		{
			// WrapInterface gives the managed reader a form that has a native handle. blockSize is
			// widened to long for the call.
			MELVENIX.Sesam.SifApi.Core.ISifDataReader sifDataReaderH = CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.WrapInterface(sifDataReader);
			try
			{
				return System.Convert.ToBoolean(_WriteSifFile1.Invoke(handleISifDataWriter, CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.GetHandle(sifDataReaderH), CppString.HandleFromString(filename), (long)blockSize));
			}
			finally {
			}

		}
		
		public void Close()
		{
			// Calls the native Close and ignores its return value.
			_Close0.Invoke(handleISifDataWriter);
		}

		/// <summary>
		/// Destroys the callback handle and then the interface handle. Both fields keep their
		/// values afterwards.
		/// </summary>
		public void Dispose()
		{
			_destructorSifDataWriterCallback.Invoke(handleSifDataWriterCallback);
			_destructorISifDataWriter.Invoke(handleISifDataWriter);
		}
	}
}
