namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MELVENIX.Sesam.Marshalling;

    /// <summary>
    /// Callback object for SifDataReader.
    /// </summary>
    public class SifDataReaderCallback : System.IDisposable, MELVENIX.Sesam.SifApi.Core.ISifDataReader
    {
        /// <summary>
        /// Handle of proxy object in C++.
        /// </summary>
        protected long handleSifDataReaderCallback;
        /// <summary>
        /// Handle to C++ interface ISifDataReader.
        /// </summary>
        protected long handleISifDataReader;

        /// <summary>
        /// Intermediate function to invoke destructor for SifDataReaderCallback in C++.
        /// </summary>
        private static CppInvokableMethod _destructorSifDataReaderCallback;

        /// <summary>
        /// Intermediate function to invoke destructor for ISifDataReader in C++.
        /// </summary>
        private static CppInvokableMethod _destructorISifDataReader;

        /// <summary>
        /// Intermediate function to invoke CreateModel in C++.
        /// </summary>
        private static CppInvokableMethod _CreateModel0 = null;

        /// <summary>
        /// Intermediate function to invoke GetCount in C++.
        /// </summary>
        private static CppInvokableMethod _GetCount0 = null;

        /// <summary>
        /// Intermediate function to invoke GetTabDimensions in C++.
        /// </summary>
        private static CppInvokableMethod _GetTabDimensions0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadText in C++.
        /// </summary>
        private static CppInvokableMethod _ReadText0 = null;

        /// <summary>
        /// Intermediate function to invoke SetFirstTimeReadAll in C++.
        /// </summary>
        private static CppInvokableMethod _SetFirstTimeReadAll0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadAll in C++.
        /// </summary>
        private static CppInvokableMethod _ReadAll0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadAllBlock in C++.
        /// </summary>
        private static CppInvokableMethod _ReadAllBlock0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadData in C++.
        /// </summary>
        private static CppInvokableMethod _ReadData0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadExt in C++.
        /// </summary>
        private static CppInvokableMethod _ReadExt0 = null;

        /// <summary>
        /// Intermediate function to invoke GetToc in C++.
        /// </summary>
        private static CppInvokableMethod _GetToc0 = null;

        /// <summary>
        /// Intermediate function to invoke Close in C++.
        /// </summary>
        private static CppInvokableMethod _Close0 = null;

        /// <summary>
        /// Intermediate function to invoke ReadAllAsDoubleArrayBlock in C++.
        /// </summary>
        private static CppInvokableMethod _ReadAllAsDoubleArrayBlock0 = null;

        /// <summary>
        /// Intermediate function to get downcast of SifDataReaderCallback object to ISifDataReader in C++.
        /// </summary>
        private static CppInvokableMethod _GetCallbackInstance0 = null;

        /// <summary>
        /// Function table for callback functions in C#.
        /// </summary>
        private static CppFunctionTable _functionTable;

        /// <summary>
        /// Function table deleter.
        /// </summary>
        private static CppFunctionTable.Deleter Deleter;

        /// <summary>
        /// Callback delegate for CreateModel.
        /// </summary>
        private static CppFunctionTable.Delegate1 _delegateCreateModel0;

        /// <summary>
        /// Callback delegate for GetCount.
        /// </summary>
        private static CppFunctionTable.Delegate2 _delegateGetCount0;

        /// <summary>
        /// Callback delegate for GetTabDimensions.
        /// </summary>
        private static CppFunctionTable.Delegate2 _delegateGetTabDimensions0;

        /// <summary>
        /// Callback delegate for ReadText.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadText0;

        /// <summary>
        /// Callback delegate for SetFirstTimeReadAll.
        /// </summary>
        private static CppFunctionTable.Delegate2 _delegateSetFirstTimeReadAll0;

        /// <summary>
        /// Callback delegate for ReadAll.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadAll0;

        /// <summary>
        /// Callback delegate for ReadAllBlock.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadAllBlock0;

        /// <summary>
        /// Callback delegate for ReadData.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadData0;

        /// <summary>
        /// Callback delegate for ReadExt.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadExt0;

        /// <summary>
        /// Callback delegate for GetToc.
        /// </summary>
        private static CppFunctionTable.Delegate1 _delegateGetToc0;

        /// <summary>
        /// Callback delegate for Close.
        /// </summary>
        private static CppFunctionTable.Delegate1 _delegateClose0;

        /// <summary>
        /// Callback delegate for ReadAllAsDoubleArrayBlock.
        /// </summary>
        private static CppFunctionTable.Delegate3 _delegateReadAllAsDoubleArrayBlock0;
        /// <summary>
        /// Internal function for managing module pre-initialization in dependent assemblies.
        /// </summary>
        internal static void EnsureRegistered() { }

        /// <summary>
        /// Delete handle allocated in C#.
        /// </summary>
        /// <param name="handle">Handle to delete.</param>
        private static void DeleteHandle(long handle)
        {
            // Frees the GCHandle allocated when the callback object was constructed; after this
            // the managed reader is no longer kept alive by native code, and a second call with
            // the same handle is invalid.
            System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)handle).Free();
        }

        /// <summary>
        /// Callback function for CreateModel.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        private static long _callbackCreateModel0(long self)
        {
            // Every callback catches all exceptions, because an exception must not unwind into
            // native frames; the message is recorded for native code and -1 is returned instead.
            try
            {
                // self is the GCHandle pointer passed at construction; its Target is the managed
                // reader that implements the calls.
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                int returnValue = instance.CreateModel();
                long returnValue_handle = returnValue;
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method CreateModel: " + ex.Message);
                // -1 is the error signal paired with SetCppError; a valid count or handle returned
                // through this channel is expected never to equal -1.
                return -1;
            }
        }

        /// <summary>
        /// Callback function for GetCount.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        private static long _callbackGetCount0(long self, long name)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                // The false flag means the managed side does not take ownership of the native
                // string handle, which stays with the native caller.
                long returnValue = instance.GetCount(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false));
                long returnValue_handle = returnValue;
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method GetCount: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for GetTabDimensions.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        private static long _callbackGetTabDimensions0(long self, long name)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                long[] returnValue = instance.GetTabDimensions(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false));
                // The returned vector handle is created here and passed to native code, which then
                // owns it.
                long returnValue_handle = CppVectorlong.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method GetTabDimensions: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadText.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="id">Input argument.</param>
        private static long _callbackReadText0(long self, long name, long id)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                // The id vector is wrapped without ownership, so the native caller keeps the id
                // buffer it passed in.
                System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> returnValue = instance.ReadText(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), (long[])new CppVectorlong(id, false));
                long returnValue_handle = CppVectorISifData.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadText: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for SetFirstTimeReadAll.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        private static long _callbackSetFirstTimeReadAll0(long self, long name)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                instance.SetFirstTimeReadAll(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false));
                
                // 0 signals success for methods with no return value; -1 is kept for failure.
                return 0;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method SetFirstTimeReadAll: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadAll.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="blocksize">Input argument.</param>
        private static long _callbackReadAll0(long self, long name, long blocksize)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> returnValue = instance.ReadAll(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), blocksize);
                long returnValue_handle = CppVectorISifData.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadAll: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadAllBlock.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="blocksize">Input argument.</param>
        private static long _callbackReadAllBlock0(long self, long name, long blocksize)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> returnValue = instance.ReadAllBlock(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), blocksize);
                long returnValue_handle = CppVectorISifData.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadAllBlock: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadData.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="id">Input argument.</param>
        private static long _callbackReadData0(long self, long name, long id)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> returnValue = instance.ReadData(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), (long[])new CppVectorlong(id, false));
                long returnValue_handle = CppVectorISifData.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadData: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadExt.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="id">Input argument.</param>
        private static long _callbackReadExt0(long self, long name, long id)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                double[] returnValue = instance.ReadExt(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), (long[])new CppVectorlong(id, false));
                long returnValue_handle = CppVectordouble.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadExt: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for GetToc.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        private static long _callbackGetToc0(long self)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                System.Collections.Generic.SortedDictionary<string, MELVENIX.Sesam.SifApi.Core.ITableOfContents<int>> returnValue = instance.GetToc();
                long returnValue_handle = CppMapstring_ITableOfContentsint.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method GetToc: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for Close.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        private static long _callbackClose0(long self)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                instance.Close();
                
                return 0;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method Close: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Callback function for ReadAllAsDoubleArrayBlock.
        /// </summary>
        /// <param name="self">Handle receiving call.</param>
        /// <param name="name">Input argument.</param>
        /// <param name="blocksize">Input argument.</param>
        private static long _callbackReadAllAsDoubleArrayBlock0(long self, long name, long blocksize)
        {
            try
            {
                MELVENIX.Sesam.SifApi.Core.ISifDataReader instance = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)self).Target;
                if (instance == null)
                {
                    throw new System.Exception("Unable to cast input handle to ISifDataReader");
                }
                
                System.Collections.Generic.List<double[]> returnValue = instance.ReadAllAsDoubleArrayBlock(MELVENIX.Sesam.Marshalling.CppString.StringFromHandle(name, false), blocksize);
                long returnValue_handle = CppVectorIEnumerabledouble.CreateHandle(returnValue);
                return returnValue_handle;
            }
            catch (System.Exception ex)
            {
                CppException.SetCppError("In method ReadAllAsDoubleArrayBlock: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Get reference to {@code ISifDataReader} interface.
        /// </summary>
        private MELVENIX.Sesam.SifApi.Core.ISifDataReader GetISifDataReaderImpl()
        {
            // Asks native code for the GCHandle stored in the callback object; when it has a live
            // target, the original managed reader is returned so round trips preserve object
            // identity.
            System.Runtime.InteropServices.GCHandle handleOriginal = CppFunctionTable.GetGCHandle(_GetCallbackInstance0.Invoke(this.handleSifDataReaderCallback));
            MELVENIX.Sesam.SifApi.Core.ISifDataReader originalObject = (MELVENIX.Sesam.SifApi.Core.ISifDataReader)handleOriginal.Target;
            if (originalObject != null)
            {
                return originalObject;
            }
            // Falls back to this wrapper, which forwards every call to native code through
            // handleISifDataReader.
            return this;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="other">Object that needs to be wrapped.</param>
        private SifDataReaderCallback(MELVENIX.Sesam.SifApi.Core.ISifDataReader other)
        {
            // The GCHandle keeps the wrapped reader alive while native code holds the callback
            // object; it is released only through DeleteHandle via the registered deleter.
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(other);
            this.handleSifDataReaderCallback = _functionTable.ConstructCallbackObject((long)System.Runtime.InteropServices.GCHandle.ToIntPtr(handle), Deleter);
            // Fills handleISifDataReader through the upcasting hook registered in the static
            // constructor, so the interface methods work on this instance.
            CppClassHandler<global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback>.TryUpcast(this, this.handleSifDataReaderCallback);
        }

        /// <summary>
        /// Static initializer for SifDataReaderCallback.
        /// </summary>
        static SifDataReaderCallback()
        {
            // Held in a static field so the delegate handed to native code as the deleter stays
            // reachable for the process lifetime; a collected delegate would leave native code
            // calling freed memory when a callback object is destroyed.
            Deleter = new CppFunctionTable.Deleter(SifApi.IO.Wrapper.SifDataReaderCallback.DeleteHandle);
            CppClassHandler<global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback>.RegisterConstructorFromHandle((long handle) =>
            {
                return new global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback(new MELVENIX.Sesam.Marshalling.CppHandle(handle));
            });
            CppClassHandler<SifDataReaderCallback>.SetHandleGetter((SifApi.IO.Wrapper.SifDataReaderCallback value) =>
            {
                    return value.handleSifDataReaderCallback;
            });
            
            MELVENIX.Sesam.Marshalling.CppType cppTypeCallback = ModuleInitializer.typeLibrary.GetTypeFromName("SifDataReaderCallback");
            MELVENIX.Sesam.Marshalling.CppType cppTypeInterface = ModuleInitializer.typeLibrary.GetTypeFromName("ISifDataReader");
            
            // Interface handler support
            CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.AddHandleGetter((MELVENIX.Sesam.SifApi.Core.ISifDataReader instance) =>
            {
                // Only instances of this wrapper carry a native interface handle; any other
                // implementation yields 0, which the handler treats as having none.
                var obj = instance as global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback;
                if (obj != null)
		        {
			        return obj.handleISifDataReader;
		        }
		        return 0;
            });
            CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.SetFallbackInterfaceWrapper((MELVENIX.Sesam.SifApi.Core.ISifDataReader value) =>
            {
                    return new global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback(value);
            });
            CppInvokableMethod converterFromISifDataReaderToSifDataReaderCallback = cppTypeInterface.CreateDownCastConversion(cppTypeCallback);
            CppInvokableMethod converterFromSifDataReaderCallbackToISifDataReader = cppTypeCallback.CreateUpCastConversion(cppTypeInterface);
            CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.AddHandleTransferToCpp((MELVENIX.Sesam.SifApi.Core.ISifDataReader instance) =>
            {
                // Returning 0 signals that this handler cannot transfer the instance, leaving the
                // fallback transfer registered later to handle it.
                var wrapper = instance as global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback;
                if (wrapper == null)
                {
                    // non-managed implementation
                    return 0;
                }
                return converterFromSifDataReaderCallbackToISifDataReader.Invoke(wrapper.handleSifDataReaderCallback);
            });
            // Registered downcast for native ISifDataReader handles: a nonzero conversion result
            // means the handle is really a callback object, so the managed implementation behind
            // it is recovered instead of wrapping it again.
            CppClassHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.AddDowncasting((long handle, bool performUpcast) =>
            {
                long callbackHandle = converterFromISifDataReaderToSifDataReaderCallback.Invoke(handle);
                if (callbackHandle != 0)
                {
                    var managed = new global::MELVENIX.Sesam.SifApi.IO.Wrapper.SifDataReaderCallback(new MELVENIX.Sesam.Marshalling.CppHandle(callbackHandle));
                    // Set before GetISifDataReaderImpl so that, if no managed target is found, the
                    // returned wrapper can still forward calls through the interface handle.
                    managed.handleISifDataReader = handle;
                    return managed.GetISifDataReaderImpl();
                }
                return null;
            });
            CppClassHandler<SifDataReaderCallback>.SetUpcasting((SifApi.IO.Wrapper.SifDataReaderCallback value, long handle) =>
            {
                // Computes the interface-view handle from the callback handle; always reports
                // success.
                value.handleISifDataReader = converterFromSifDataReaderCallbackToISifDataReader.Invoke(handle);
                return true;
            });

            // Important: Always read bottommost destructor pointers, as this is the one that must be called due to potential multiple inheritance.
            _destructorSifDataReaderCallback = cppTypeCallback.CreateDestructor();
            _destructorISifDataReader = cppTypeInterface.CreateDestructor();
            _CreateModel0 = cppTypeInterface.GetNamedMethod("CreateModel", 0).CreateInvokableMethod();
            _GetCount0 = cppTypeInterface.GetNamedMethod("GetCount", 0).CreateInvokableMethod();
            _GetTabDimensions0 = cppTypeInterface.GetNamedMethod("GetTabDimensions", 0).CreateInvokableMethod();
            _ReadText0 = cppTypeInterface.GetNamedMethod("ReadText", 0).CreateInvokableMethod();
            _SetFirstTimeReadAll0 = cppTypeInterface.GetNamedMethod("SetFirstTimeReadAll", 0).CreateInvokableMethod();
            _ReadAll0 = cppTypeInterface.GetNamedMethod("ReadAll", 0).CreateInvokableMethod();
            _ReadAllBlock0 = cppTypeInterface.GetNamedMethod("ReadAllBlock", 0).CreateInvokableMethod();
            _ReadData0 = cppTypeInterface.GetNamedMethod("ReadData", 0).CreateInvokableMethod();
            _ReadExt0 = cppTypeInterface.GetNamedMethod("ReadExt", 0).CreateInvokableMethod();
            _GetToc0 = cppTypeInterface.GetNamedMethod("GetToc", 0).CreateInvokableMethod();
            _Close0 = cppTypeInterface.GetNamedMethod("Close", 0).CreateInvokableMethod();
            _ReadAllAsDoubleArrayBlock0 = cppTypeInterface.GetNamedMethod("ReadAllAsDoubleArrayBlock", 0).CreateInvokableMethod();
            _GetCallbackInstance0 = cppTypeCallback.GetNamedMethod("GetCallbackInstance", 0).CreateInvokableMethod();
            _functionTable = new CppFunctionTable(cppTypeCallback);
            // Each callback delegate is stored in a static field before registration so the
            // garbage collector never reclaims a delegate native code still calls through the
            // function table.
            _delegateCreateModel0 = _callbackCreateModel0;
            // The slot index must match the order of virtual methods the native callback type
            // expects; renumbering or reordering these registrations routes native calls to the
            // wrong managed method.
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 0, SifApi.IO.Wrapper.SifDataReaderCallback._delegateCreateModel0);
            _delegateGetCount0 = _callbackGetCount0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 1, SifApi.IO.Wrapper.SifDataReaderCallback._delegateGetCount0);
            _delegateGetTabDimensions0 = _callbackGetTabDimensions0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 2, SifApi.IO.Wrapper.SifDataReaderCallback._delegateGetTabDimensions0);
            _delegateReadText0 = _callbackReadText0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 3, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadText0);
            _delegateSetFirstTimeReadAll0 = _callbackSetFirstTimeReadAll0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 4, SifApi.IO.Wrapper.SifDataReaderCallback._delegateSetFirstTimeReadAll0);
            _delegateReadAll0 = _callbackReadAll0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 5, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadAll0);
            _delegateReadAllBlock0 = _callbackReadAllBlock0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 6, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadAllBlock0);
            _delegateReadData0 = _callbackReadData0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 7, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadData0);
            _delegateReadExt0 = _callbackReadExt0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 8, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadExt0);
            _delegateGetToc0 = _callbackGetToc0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 9, SifApi.IO.Wrapper.SifDataReaderCallback._delegateGetToc0);
            _delegateClose0 = _callbackClose0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 10, SifApi.IO.Wrapper.SifDataReaderCallback._delegateClose0);
            _delegateReadAllAsDoubleArrayBlock0 = _callbackReadAllAsDoubleArrayBlock0;
            _functionTable.RegisterCallbackMethod(cppTypeCallback, 11, SifApi.IO.Wrapper.SifDataReaderCallback._delegateReadAllAsDoubleArrayBlock0);
            
            
            // Used when a managed ISifDataReader that is not a SifDataReaderCallback must be
            // passed to native code: it is pinned with a new GCHandle and wrapped in a temporary
            // native callback object.
            CppInterfaceHandler<MELVENIX.Sesam.SifApi.Core.ISifDataReader>.SetFallbackHandleTransferToCpp((MELVENIX.Sesam.SifApi.Core.ISifDataReader instance) =>
            {
	            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(instance);
                
	            long intermediateHandle = _functionTable.ConstructCallbackObject((long)System.Runtime.InteropServices.GCHandle.ToIntPtr(handle), Deleter);
	
	            // Perform upcast since ISifDataReader does not have a C++ constructor.
	            long handleValue = converterFromSifDataReaderCallbackToISifDataReader.Invoke(intermediateHandle);
	
	            // No C++ constructor to release ownership, so we must destroy the callback object ourselves.
                _destructorSifDataReaderCallback.Invoke(intermediateHandle);
	
	            return handleValue;
            });
        }

        /// <summary>
        /// Constructor for SifDataReaderCallback.
        /// </summary>
        /// <param name="handle">Handle referencing a C++ {@code SifDataReaderCallback} object.</param>
        protected SifDataReaderCallback(MELVENIX.Sesam.Marshalling.CppHandle handle)
	    {
            this.handleSifDataReaderCallback = handle.handle;
	    }

        /// <summary>
        /// Reads the first matching text record as a string.
        /// </summary>
        /// <param name="name">Input argument.</param>
        /// <param name="id">Input argument.</param>
        /// <param name="text">Output argument.</param>
        public bool ReadText(System.String name, long[] id, out System.String text)
        {
            // text is always assigned, even when nothing is found, as an out parameter requires.
            text = string.Empty;
            System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> list = this.ReadText(name, id);
            if (list != null && list.Count > 0)
            {
                // Only the first matching record is used; any further matches are ignored.
                text = list[0].ToString();
            }
            // Returns true only when at least one record was read.
            return list.Count > 0;
        }

        /// <summary>
        /// Not supported by this wrapper.
        /// </summary>
        /// <param name="streamwriter">Input argument.</param>
        public void WriteToc(System.IO.StreamWriter streamwriter)
        {
            throw new System.Exception("Not implemented");
        }

        /// <summary>
        /// Not supported by this wrapper.
        /// </summary>
        /// <param name="name">Input argument.</param>
        /// <param name="blocksize">Input argument.</param>
        /// <param name="noMoreData">Output argument.</param>
        public System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> ReadAll(System.String name, long blocksize, out bool noMoreData)
        {
            throw new System.Exception("Not implemented");
        }

        /// <summary>
        /// Invokes CreateModel on the C++ reader.
        /// </summary>
        public System.Int32 CreateModel()
        {
            return (System.Int32)_CreateModel0.Invoke(this.handleISifDataReader);
        }

        /// <summary>
        /// Invokes GetCount on the C++ reader.
        /// </summary>
        public System.Int64 GetCount(System.String name)
        {
            // The result is the native count passed back unchanged.
            return _GetCount0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name));
        }

        /// <summary>
        /// Invokes GetTabDimensions on the C++ reader.
        /// </summary>
        public System.Int64[] GetTabDimensions(System.String name)
        {
            // true makes the managed wrapper own the returned native vector, so native memory is
            // freed on the managed side.
            return (long[])new CppVectorlong(_GetTabDimensions0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name)), true);
        }

        /// <summary>
        /// Invokes ReadText on the C++ reader.
        /// </summary>
        public System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> ReadText(System.String name, System.Int64[] id)
        {
            // The wrapper owns the copied id vector; only its handle is passed, and native code
            // does not keep it.
            var id_wrapper = new CppVectorlong(id, true);
            return (System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData>)new CppVectorISifData(_ReadText0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), CppVectorlong.GetHandle(id_wrapper)), true);
        }

        /// <summary>
        /// Invokes SetFirstTimeReadAll on the C++ reader.
        /// </summary>
        public void SetFirstTimeReadAll(System.String name)
        {
            _SetFirstTimeReadAll0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name));
        }

        /// <summary>
        /// Invokes ReadAll on the C++ reader.
        /// </summary>
        public System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> ReadAll(System.String name, System.Int64 blocksize)
        {
            // The returned vector is taken with ownership, so each call returns a fresh managed
            // list the caller may keep.
            return (System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData>)new CppVectorISifData(_ReadAll0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), blocksize), true);
        }

        /// <summary>
        /// Invokes ReadAllBlock on the C++ reader.
        /// </summary>
        public System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> ReadAllBlock(System.String name, System.Int64 blocksize)
        {
            return (System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData>)new CppVectorISifData(_ReadAllBlock0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), blocksize), true);
        }

        /// <summary>
        /// Invokes ReadData on the C++ reader.
        /// </summary>
        public System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData> ReadData(System.String name, System.Int64[] id)
        {
            var id_wrapper = new CppVectorlong(id, true);
            return (System.Collections.Generic.List<MELVENIX.Sesam.SifApi.Core.ISifData>)new CppVectorISifData(_ReadData0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), CppVectorlong.GetHandle(id_wrapper)), true);
        }

        /// <summary>
        /// Invokes ReadExt on the C++ reader.
        /// </summary>
        public System.Double[] ReadExt(System.String name, System.Int64[] id)
        {
            var id_wrapper = new CppVectorlong(id, true);
            return (double[])new CppVectordouble(_ReadExt0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), CppVectorlong.GetHandle(id_wrapper)), true);
        }

        /// <summary>
        /// Invokes GetToc on the C++ reader.
        /// </summary>
        public System.Collections.Generic.SortedDictionary<System.String, MELVENIX.Sesam.SifApi.Core.ITableOfContents<System.Int32>> GetToc()
        {
            return (System.Collections.Generic.SortedDictionary<System.String, MELVENIX.Sesam.SifApi.Core.ITableOfContents<System.Int32>>)new CppMapstring_ITableOfContentsint(_GetToc0.Invoke(this.handleISifDataReader), true);
        }

        /// <summary>
        /// Invokes Close on the C++ reader.
        /// </summary>
        public void Close()
        {
            _Close0.Invoke(this.handleISifDataReader);
        }

        /// <summary>
        /// Invokes ReadAllAsDoubleArrayBlock on the C++ reader.
        /// </summary>
        public System.Collections.Generic.List<System.Double[]> ReadAllAsDoubleArrayBlock(System.String name, System.Int64 blocksize)
        {
            return (System.Collections.Generic.List<System.Double[]>)new CppVectorIEnumerabledouble(_ReadAllAsDoubleArrayBlock0.Invoke(this.handleISifDataReader, MELVENIX.Sesam.Marshalling.CppString.HandleFromString(name), blocksize), true);
        }

        /// <summary>
        /// Releases the C++ objects.
        /// </summary>
        public void Dispose()
        {
            // Destroys both native objects; after Dispose the handles are stale and any further
            // call through this instance is invalid.
            _destructorSifDataReaderCallback.Invoke(this.handleSifDataReaderCallback);
            _destructorISifDataReader.Invoke(this.handleISifDataReader);
        }
    }
}
