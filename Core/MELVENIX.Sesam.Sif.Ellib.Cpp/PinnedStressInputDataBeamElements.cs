using System;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
  /// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
  /// You can use this class as an aid in calling C++ via P/Invoke from .NET.
  /// This class wraps xLib structs that contain pointer members, which are converted to .NET type.
  /// This class needs to be able to properly call the Dispose method when being used in a (foreach) using statement.
	public class PinnedStressInputDataBeamElements : PinnedData
	{
	    /// <summary>
	    /// The struct holds addresses of the pinned input arrays and stays valid only until
	    /// Dispose.
	    /// </summary>
	    private StressInputDataBeamElements data;
	    public PinnedStressInputDataBeamElements
	    (
	      int id, Material material,
	      Double[] x, Double[] y, Double[] z,
	      Double[] eccx, Double[] eccy, Double[] eccz,
	      Double[] gunivecx, Double[] gunivecy, Double[] gunivecz,
	      Double[] sp, // V2.5 type
	      Section section,
	      Double[] displacements
	    ) : base()
        {
	        IntPtr x_tmp = PinAndGetAddress(x);
	        IntPtr y_tmp = PinAndGetAddress(y);
	        IntPtr z_tmp = PinAndGetAddress(z);
	        IntPtr eccx_tmp = PinAndGetAddress(eccx);
	        IntPtr eccy_tmp = PinAndGetAddress(eccy);
	        IntPtr eccz_tmp = PinAndGetAddress(eccz);
	        IntPtr gunivecx_tmp = PinAndGetAddress(gunivecx);
	        IntPtr gunivecy_tmp = PinAndGetAddress(gunivecy);
	        IntPtr gunivecz_tmp = PinAndGetAddress(gunivecz);
	        IntPtr sp_tmp = PinAndGetAddress(sp);
	        IntPtr displacements_tmp = PinAndGetAddress(displacements);
          // The size passed on is the length of sp, not of displacements; a null or empty sp gives
          // -1. For example, sp of length 6 gives 6.
          int displacementsize = (sp != null)  && (sp.Length > 0) ? sp.Length : -1;
	        data = new StressInputDataBeamElements(id, material,
	            x_tmp, y_tmp, z_tmp,
	            eccx_tmp, eccy_tmp, eccz_tmp,
	            gunivecx_tmp, gunivecy_tmp, gunivecz_tmp,
	            sp_tmp, // V2.5 type
	            displacementsize, section,
	            displacements_tmp
	            );
	    }
	    /// Returns the struct.
	    public StressInputDataBeamElements GetData()
	    {
	        return data;
	    }
	    public override void Dispose()
		{
            // The struct is disposed first, then the pins, so no struct points at freed pins.
            data.Dispose();
            base.Dispose();
        }
    }
}
