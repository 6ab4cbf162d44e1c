using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
  /// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
  /// You can use this class as an aid in calling C++ via P/Invoke from .NET.
  /// This class wraps xLib structs that contain pointer members, which are converted to .NET type.
  /// This class needs to be able to properly call the Dispose method when being used in a (foreach) using statement.
	public class PinnedStressInputDataShellElements : PinnedData
	{
	    private StressInputDataShellElements data;
	    /// <summary>
	    /// This field is null for the first constructor, an internally allocated pinned array for
	    /// the second, and the caller's array for the third.
	    /// </summary>
	    private Double[] lc_independent_data;
	    public PinnedStressInputDataShellElements
	    (
	      int id, Material material,
	      Double[] x, Double[] y, Double[] z,
	      Double[] sp,
	      Double[] thickness,
	      Double[] displacements
	    ) : base()
        {
	        IntPtr x_tmp = PinAndGetAddress(x);
	        IntPtr y_tmp = PinAndGetAddress(y);
	        IntPtr z_tmp = PinAndGetAddress(z);
	        IntPtr sp_tmp = PinAndGetAddress(sp);
	        IntPtr th_tmp = PinAndGetAddress(thickness);
	        IntPtr displacements_tmp = PinAndGetAddress(displacements);
	        data = new StressInputDataShellElements(id, material,
	            x_tmp, y_tmp, z_tmp, sp_tmp, th_tmp, displacements_tmp);
	    }
	    /// Create pinned shell data stress input with n loadcase independent data per node.
	    public PinnedStressInputDataShellElements
	    (
	      int id, Material material,
	      Double[] x, Double[] y, Double[] z,
	      Double[] sp,
	      Double[] thickness,
	      Double[] displacements,
	      int lc_independent_data_size
	    ) : base()
        {
	        // The array is allocated on the pinned object heap, so no GCHandle is needed and it
	        // never moves; the size is exactly lc_independent_data_size.
	        lc_independent_data = GC.AllocateArray<double>(lc_independent_data_size, true);
	        IntPtr x_tmp = PinAndGetAddress(x);
	        IntPtr y_tmp = PinAndGetAddress(y);
	        IntPtr z_tmp = PinAndGetAddress(z);
	        IntPtr sp_tmp = PinAndGetAddress(sp);
	        IntPtr th_tmp = PinAndGetAddress(thickness);
	        IntPtr displacements_tmp = PinAndGetAddress(displacements);
	        IntPtr lc_independent_data_tmp = Marshal.UnsafeAddrOfPinnedArrayElement(lc_independent_data, 0);
	        // Passing true here goes with the internally allocated buffer, while the third
	        // constructor passes false for a caller array.
	        data = new StressInputDataShellElements(id, material,
	            x_tmp, y_tmp, z_tmp, sp_tmp, th_tmp, displacements_tmp, lc_independent_data_tmp, true);
	    }
	    /// Create pinned shell data stress input with n loadcase independent data per node.
	    public PinnedStressInputDataShellElements
	    (
	      int id, Material material,
	      Double[] x, Double[] y, Double[] z,
	      Double[] sp,
	      Double[] thickness,
	      Double[] displacements,
	      Double[] lc_independent_data_in
	    ) : base()
        {
	        // The caller's array is kept and pinned through a handle, so later reads through
	        // GetLoadCaseIndependentDataArray see what native code wrote into it.
	        lc_independent_data = lc_independent_data_in;
	        IntPtr x_tmp = PinAndGetAddress(x);
	        IntPtr y_tmp = PinAndGetAddress(y);
	        IntPtr z_tmp = PinAndGetAddress(z);
	        IntPtr sp_tmp = PinAndGetAddress(sp);
	        IntPtr th_tmp = PinAndGetAddress(thickness);
	        IntPtr displacements_tmp = PinAndGetAddress(displacements);
	        // A null array is passed as a null pointer and is not pinned.
	        IntPtr lc_independent_data_tmp = PinAndGetAddress(lc_independent_data);
	        data = new StressInputDataShellElements(id, material,
	            x_tmp, y_tmp, z_tmp, sp_tmp, th_tmp, displacements_tmp, lc_independent_data_tmp, false);
	    }
	    /// Returns the struct.
	    public StressInputDataShellElements GetData()
	    {
	        return data;
	    }
	    /// Returns the array of loadcase independent data
	    public Double[] GetLoadCaseIndependentDataArray()
	    {
	        // May be null when the first constructor was used.
	        return this.lc_independent_data;
	    }
	    public override void Dispose()
		{
            data.Dispose();
            base.Dispose();
        }
    }
}
