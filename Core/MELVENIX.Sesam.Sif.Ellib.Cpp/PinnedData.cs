using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
	/// <summary>
	/// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
	/// You can use this class as an aid in calling C++ via P/Invoke from .NET.
	/// Instead of pinning down .NET managed arrays that are passed to unmanaged functions,
	/// the trick is to create a pinned array for each struct pointer member.
	/// See code generated from our SWIG extensions for how this is done.
	/// </summary>
	/// <see href="https://stackoverflow.com/questions/7228556/marshal-as-array-field-in-structure/7229148#7229148">Marshal as array field in structure.</see>
	public abstract class PinnedData : IDisposable
	{
	    /// <summary>
	    /// A list of GCHandles that have been allocated,
	    /// i.e. array buffers that is pinned by this pinned struct type.
	    /// </summary>
	    private List<GCHandle> GCHandles;
	    /// <summary>
	    /// Has Dispose been called?
	    /// </summary>
	    private bool disposed = false;
	    /// <summary>
	    /// Creates the list of GC handles.
	    /// </summary>
	    protected PinnedData() : base()
        {
	        // Every handle pinned through PinAndGetAddress is recorded here so that Dispose can
	        // free it, and the list is never cleared.
	        GCHandles = new List<GCHandle>();
	    }
	
	    /// <summary>
	    /// Frees the GC handles in GCHandles.
	    /// </summary>
	    public virtual void Dispose()
        {
            // The flag makes a second Dispose call a no-op, so no handle is freed twice.
            if (! disposed)
            {
                foreach (GCHandle h in GCHandles)
                {
                    // IsAllocated is checked per handle so that only live handles are released.
                    if (h.IsAllocated)
                    {
                        h.Free();
                    }
                }
	            disposed = true;
	        }
	    }
	    /// <summary>
	    /// Pins an object with GCHandleType.Pinned, registers the GCHandle for clean-up and returns the address, ready to be passed by P/Invoke.
	    /// </summary>
	    /// <param name="obj">The object to be pinned</param>
	    /// <returns>the address to the object</returns>
	    protected IntPtr PinAndGetAddress(Object obj)
        {
            // A null array becomes a null native pointer; it is neither pinned nor recorded, so
            // Dispose has nothing to free for it.
            if (obj == null)
            {
	            return IntPtr.Zero;
	        }
	        // The pinned handle keeps the GC from moving the array while native code holds its
	        // address, until Dispose frees it.
	        GCHandle gch = GCHandle.Alloc(obj, GCHandleType.Pinned);
	        GCHandles.Add(gch);
	        IntPtr myHandle = gch.AddrOfPinnedObject();
	        return myHandle;
	    }
	}
}
