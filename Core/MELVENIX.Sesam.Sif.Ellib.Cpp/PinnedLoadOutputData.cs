using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
	/// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
	/// You can use this class as an aid in calling C++ via P/Invoke from .NET.
	/// This class wraps xLib structs that contain pointer members, which are converted to .NET type.
	/// This class needs to be able to properly call the Dispose method when being used in a (foreach) using statement.
	public class PinnedLoadOutputData : PinnedData
	{
	    private LoadOutputData data;
	    private Double[] loadVector;
	    public PinnedLoadOutputData
	    (
	      int lengthOfLoadVector
	    ) : base()
        {
	        // The array is allocated on the pinned object heap and stays at a fixed address for
	        // its whole lifetime, so it needs no GCHandle and is not registered with the base
	        // class.
	        loadVector = GC.AllocateArray<double>(lengthOfLoadVector, true);
	        // Native code writes the load vector into this buffer, and GetLoadVectorArray reads
	        // the same memory after the call.
	        IntPtr loadVector_tmp = Marshal.UnsafeAddrOfPinnedArrayElement(loadVector, 0);
	        data = new LoadOutputData(loadVector_tmp, lengthOfLoadVector);
	    }
	    /// Returns the struct.
	    public LoadOutputData GetData()
	    {
	        return data;
	    }
	
	    /// <summary>
	    /// The results can be read after the native call, but only while this object has not been
	    /// disposed.
	    /// </summary>
	    public Double[] GetLoadVectorArray()
	    {
	        return this.loadVector;
	    }

    
    /// Read the warning state first. 
    /// NOT_AVAILABLE = -1; BEAMTHEORY_VALID = 0; BEAMTHEORY_NOT_RELIABLE = 1
    public int GetWarningState()
    {
      // Read this before the load vector; any value other than 0 means the results may not be
      // reliable.
      return data.GetWarningState();
    }
    /// Read the warning string from the function call, if the warning state is not BEAMTHEORY_VALID.
    public string GetWarningString()
    {
      return data.GetWarningString();
    }

    public override void Dispose()
		{
            data.Dispose();
            base.Dispose();
        }
    }
}
