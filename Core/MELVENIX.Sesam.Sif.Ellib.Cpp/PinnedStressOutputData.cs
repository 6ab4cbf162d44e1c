using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
  /// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
  /// You can use this class as an aid in calling C++ via P/Invoke from .NET.
  /// This class wraps xLib structs that contain pointer members, which are converted to .NET type.
  /// This class needs to be able to properly call the Dispose method when being used in a (foreach) using statement.
	public class PinnedStressOutputData : PinnedData
	{
	    private StressOutputData data;
	    private Double[] sigma;
	    public PinnedStressOutputData
	    (
	      int lengthOfStresses
	    ) : base()
        {
	        // allocate pinned array that the StressOutputData struct points to
	        sigma = GC.AllocateArray<double>(lengthOfStresses, true);
	        // Because the array sits on the pinned object heap, its address stays fixed without a
	        // GCHandle.
	        IntPtr sigma_tmp = Marshal.UnsafeAddrOfPinnedArrayElement(sigma, 0);
	        data = new StressOutputData(sigma_tmp , lengthOfStresses);
	    }
	    /// Returns the struct.
	    public StressOutputData GetData()
	    {
	        return data;
	    }
	    
	    /// <summary>
	    /// This array is the same memory the native routine filled, and it is valid to read after
	    /// the call.
	    /// </summary>
	    public Double[] GetSigmaArray()
	    {
	        return this.sigma;
	    }
	    
    public override void Dispose()
		{
            // The struct goes first, then base pins, though the sigma array itself is not
            // registered with the base class.
            data.Dispose();
            base.Dispose();
        }
    }
}
