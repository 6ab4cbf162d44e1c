/*
 * Wraps a native table-of-contents callback object so it can be used as a managed
 * ITableOfContents<int>, and lets managed implementations of that interface be handed to native
 * code. The static constructor registers handle getters, casts and fallbacks with the class and
 * interface handlers, resolves the native methods, and fills a function table whose slots route
 * native calls to the static _callback methods. Each instance keeps two native handles, one for
 * the callback object and one for its interface view. Property reads and writes go through the
 * interface handle, and Dispose destroys both handles.
 */
using System;
using MELVENIX.Sesam.Marshalling;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.SifApi;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.IO.Wrapper;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
	public class TableOfContentsCallback : IDisposable, ITableOfContents<int>
	{
		/// <summary>
		/// Handle of the native callback object; the downcast, the upcast and _GetCallbackInstance0
		/// work from this handle.
		/// </summary>
		protected Int64 handleTableOfContentsCallback;
		/// <summary>
		/// Handle of the interface view that every property call uses; it is 0 until an upcast or
		/// the downcast path sets it.
		/// </summary>
		protected Int64 handleITableOfContentsint;

		private static CppInvokableMethod _destructorTableOfContentsCallback;
		private static CppInvokableMethod _destructorITableOfContentsint;
		private static CppInvokableMethod _Name0;
		private static CppInvokableMethod _Name1;
		private static CppInvokableMethod _Count0;
		private static CppInvokableMethod _FirstIndex0;
		private static CppInvokableMethod _SecndIndex0;
		private static CppInvokableMethod _ThirdIndex0;
		private static CppInvokableMethod _GetCallbackInstance0;

		/// <summary>
		/// Native function table for the callback type; slots 0 to 5 hold the managed callbacks in
		/// the order registered below.
		/// </summary>
		private static CppFunctionTable _functionTable;
		private static CppFunctionTable.Deleter Deleter;

		/// <summary>
		/// Static fields keep the delegate objects reachable for the life of the process, after
		/// they are registered in the function table.
		/// </summary>
		private static CppFunctionTable.Delegate2 _delegateName0;
		private static CppFunctionTable.Delegate1 _delegateName1;
		private static CppFunctionTable.Delegate1 _delegateCount0;
		private static CppFunctionTable.Delegate1 _delegateFirstIndex0;
		private static CppFunctionTable.Delegate1 _delegateSecndIndex0;
		private static CppFunctionTable.Delegate1 _delegateThirdIndex0;

		/// <summary>
		/// Empty body: calling it forces the static constructor to run first, so all registrations
		/// exist before use.
		/// </summary>
		internal static void EnsureRegistered() { }

		static TableOfContentsCallback()
		{
			Deleter = DeleteHandle;

			CppClassHandler<TableOfContentsCallback>.RegisterConstructorFromHandle((Int64 handle) => new TableOfContentsCallback(new CppHandle(handle)));
			CppClassHandler<TableOfContentsCallback>.SetHandleGetter((TableOfContentsCallback value) => value.handleTableOfContentsCallback);

			var callbackType = ModuleInitializer.typeLibrary.GetTypeFromName("TableOfContentsCallback");
			var interfaceType = ModuleInitializer.typeLibrary.GetTypeFromName("ITableOfContents");
			// Only callback wrappers have an interface handle; any other implementation yields 0
			// here, and the fallbacks below then apply.
			CppInterfaceHandler<ITableOfContents<int>>.AddHandleGetter((ITableOfContents<int> instance) => { var cb = instance as TableOfContentsCallback; return (cb != null) ? cb.handleITableOfContentsint : 0; });
			CppInterfaceHandler<ITableOfContents<int>>.SetFallbackInterfaceWrapper((ITableOfContents<int> value) => new TableOfContentsCallback(value));

			var converterFromITableOfContentsintToTableOfContentsCallback = interfaceType.CreateDownCastConversion(callbackType);
			var converterFromTableOfContentsCallbackToITableOfContentsint = callbackType.CreateUpCastConversion(interfaceType);

			CppInterfaceHandler<ITableOfContents<int>>.AddHandleTransferToCpp((ITableOfContents<int> instance) => { var cb = instance as TableOfContentsCallback; return (cb != null) ? converterFromTableOfContentsCallbackToITableOfContentsint.Invoke(cb.handleTableOfContentsCallback) : 0; });
			// A native interface handle that is not a callback object downcasts to 0 and gives
			// null; otherwise the wrapper returns the managed object behind the callback, if there
			// is one.
			CppClassHandler<ITableOfContents<int>>.AddDowncasting((Int64 handle, bool performUpcast) => { var downcastHandle = converterFromITableOfContentsintToTableOfContentsCallback.Invoke(handle); return downcastHandle != 0 ? new TableOfContentsCallback(new CppHandle(downcastHandle)) { handleITableOfContentsint = handle }.GetITableOfContentsintImpl() : null; });
			// Fills in the interface handle after a wrapper is built from a managed
			// implementation, through TryUpcast in the private constructor.
			CppClassHandler<TableOfContentsCallback>.SetUpcasting((TableOfContentsCallback value, Int64 handle) => { value.handleITableOfContentsint = converterFromTableOfContentsCallbackToITableOfContentsint.Invoke(handle); return true; });


			_destructorTableOfContentsCallback = callbackType.CreateDestructor();
			_destructorITableOfContentsint = interfaceType.CreateDestructor();
			// Overload 0 takes a string handle and backs the Name setter, and overload 1 backs the
			// getter, as used in the Name property.
			_Name0 = interfaceType.GetNamedMethod("Name", 0).CreateInvokableMethod();
			_Name1 = interfaceType.GetNamedMethod("Name", 1).CreateInvokableMethod();
			_Count0 = interfaceType.GetNamedMethod("Count", 0).CreateInvokableMethod();
			_FirstIndex0 = interfaceType.GetNamedMethod("FirstIndex", 0).CreateInvokableMethod();
			_SecndIndex0 = interfaceType.GetNamedMethod("SecndIndex", 0).CreateInvokableMethod();
			_ThirdIndex0 = interfaceType.GetNamedMethod("ThirdIndex", 0).CreateInvokableMethod();
			_GetCallbackInstance0 = callbackType.GetNamedMethod("GetCallbackInstance", 0).CreateInvokableMethod();
			_functionTable = new CppFunctionTable(callbackType);
			// The slot numbers passed here must follow the native method order: Name set 0, Name
			// get 1, Count 2, FirstIndex 3, SecndIndex 4, ThirdIndex 5.
			_delegateName0 = _callbackName0;
			_functionTable.RegisterCallbackMethod(callbackType, 0, _delegateName0);
			_delegateName1 = _callbackName1;
			_functionTable.RegisterCallbackMethod(callbackType, 1, _delegateName1);
			_delegateCount0 = _callbackCount0;
			_functionTable.RegisterCallbackMethod(callbackType, 2, _delegateCount0);
			_delegateFirstIndex0 = _callbackFirstIndex0;
			_functionTable.RegisterCallbackMethod(callbackType, 3, _delegateFirstIndex0);
			_delegateSecndIndex0 = _callbackSecndIndex0;
			_functionTable.RegisterCallbackMethod(callbackType, 4, _delegateSecndIndex0);
			_delegateThirdIndex0 = _callbackThirdIndex0;
			_functionTable.RegisterCallbackMethod(callbackType, 5, _delegateThirdIndex0);
			
			// For a plain managed implementation, it pins the instance in a GCHandle and builds a
			// temporary callback object around it. It then upcasts to get the interface handle and
			// destroys the callback handle, returning only the interface handle. Deleter goes with
			// the object, so the GCHandle can be released through DeleteHandle.
			CppInterfaceHandler<ITableOfContents<int>>.SetFallbackHandleTransferToCpp(instance =>
			{
				var wrapper = GCHandle.Alloc(instance);
				var callbackHandle = _functionTable.ConstructCallbackObject(GCHandle.ToIntPtr(wrapper).ToInt64(), Deleter);

				var returnValue = converterFromTableOfContentsCallbackToITableOfContentsint.Invoke(callbackHandle);
				_destructorTableOfContentsCallback.Invoke(callbackHandle);
				return returnValue;
			});
		}

		/// <summary>
		/// The handle is the GCHandle pointer value that was passed to ConstructCallbackObject;
		/// Free releases the managed instance so it can be collected.
		/// </summary>
		private static void DeleteHandle(Int64 handle)
		{
			GCHandle wrapper = GCHandle.FromIntPtr(new IntPtr(handle));
			wrapper.Free();
		}

		/// <summary>
		/// Native entry for the Name setter. Self is the GCHandle pointer of the managed
		/// implementation. Failures never propagate as exceptions: the message is stored with
		/// SetCppError and -1 is returned, and 0 means success.
		/// </summary>
		private static Int64 _callbackName0(Int64 self, Int64 value)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				// Reads the native string with the flag false, unlike the Name getter on the
				// wrapper, which passes true.
				target.Name = CppString.StringFromHandle(value, false);
				return 0;
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method Name: " + exception.Message);
				return -1;
			}
		}

		private static Int64 _callbackName1(Int64 self)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				// The string is returned to native code as a new string handle.
				return CppString.HandleFromString(target.Name);
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method Name: " + exception.Message);
				return -1;
			}
		}

		private static Int64 _callbackCount0(Int64 self)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				// Count is already Int64; the index callbacks widen their int results to Int64.
				return target.Count;
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method Count: " + exception.Message);
				return -1;
			}
		}

		private static Int64 _callbackFirstIndex0(Int64 self)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				return target.FirstIndex;
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method FirstIndex: " + exception.Message);
				return -1;
			}
		}

		private static Int64 _callbackSecndIndex0(Int64 self)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				return target.SecndIndex;
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method SecndIndex: " + exception.Message);
				return -1;
			}
		}

		private static Int64 _callbackThirdIndex0(Int64 self)
		{
			try
			{
				var target = (ITableOfContents<int>)GCHandle.FromIntPtr(new IntPtr(self)).Target;
				if (target == null) { throw new Exception("Unable to cast input handle to ITableOfContents<int>"); }
				return target.ThirdIndex;
			}
			catch (Exception exception)
			{
				CppException.SetCppError("In method ThirdIndex: " + exception.Message);
				return -1;
			}
		}

		

		/// <summary>
		/// Asks the native callback for the GCHandle it was built with. If that points to a managed
		/// implementation, returning it gives callers back their original object instead of a
		/// second wrapper; otherwise the wrapper itself serves.
		/// </summary>
		private ITableOfContents<int> GetITableOfContentsintImpl()
		{
			var target = (ITableOfContents<int>)CppFunctionTable.GetGCHandle(_GetCallbackInstance0.Invoke(handleTableOfContentsCallback)).Target;
			return (target != null) ?  target : this;
		}

		/// <summary>
		/// Builds a native callback object around a managed implementation that has no handle of
		/// its own, as set by SetFallbackInterfaceWrapper.
		/// </summary>
		private TableOfContentsCallback(ITableOfContents<int> other)
		{
			var wrapper = GCHandle.Alloc(other);
			handleTableOfContentsCallback = _functionTable.ConstructCallbackObject(GCHandle.ToIntPtr(wrapper).ToInt64(), Deleter);
			// Runs the upcast registered above, which sets handleITableOfContentsint.
			CppClassHandler<TableOfContentsCallback>.TryUpcast(this, handleTableOfContentsCallback);
		}
		
		/// <summary>
		/// Sets only the callback handle; the downcast path assigns the interface handle right
		/// after construction.
		/// </summary>
		protected TableOfContentsCallback(CppHandle handle) { this.handleTableOfContentsCallback = handle.handle; }

		public int AssignedCount
		{
			get { throw new System.Exception("Not implemented"); }
		}

		public int[]  AllIndices
		{
			get { throw new System.Exception("Not implemented"); }
		}

		public SifIndexType IndexType
		{
			get { throw new System.Exception("Not implemented"); }
		}

		public SifIndexRepeatCode IndexRepeatCode
		{
			get { throw new System.Exception("Not implemented"); }
		}

		public CoreDefinitions.SinDataIndexType DataTypeDefinitionCode
		{
			get { throw new System.Exception("Not implemented"); }
		}

		public string Name
		{
			// The value goes to native code as a string handle made by HandleFromString.
			set { _Name0.Invoke(handleITableOfContentsint, CppString.HandleFromString(value)); }
			get { return CppString.StringFromHandle(_Name1.Invoke(handleITableOfContentsint), true); }
		}

		public Int64 Count
		{
			get { return _Count0.Invoke(handleITableOfContentsint); }
		}

		public int FirstIndex
		{
			// The native Int64 result is narrowed to int, which keeps only its low 32 bits.
			get { return (int)_FirstIndex0.Invoke(handleITableOfContentsint); }
		}

		public int SecndIndex
		{
			get { return (int)_SecndIndex0.Invoke(handleITableOfContentsint); }
		}

		public int ThirdIndex
		{
			get { return (int)_ThirdIndex0.Invoke(handleITableOfContentsint); }
		}

		
		/// <summary>
		/// Destroys the callback handle first, then the interface handle; both were obtained
		/// separately, so each needs its own destructor.
		/// </summary>
		public void Dispose()
		{
			_destructorTableOfContentsCallback.Invoke(handleTableOfContentsCallback);
			_destructorITableOfContentsint.Invoke(handleITableOfContentsint);
		}
	}
}
