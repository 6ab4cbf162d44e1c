using System;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
	/// This class has been added in the CXSwig HUB to be able to resolve pointer members of structs.
	/// You can use this class as an aid in calling C++ via P/Invoke from .NET.
	/// This class wraps xLib structs that contain pointer members, which are converted to .NET type.
	/// This class needs to be able to properly call the Dispose method when being used in a (foreach) using statement.
	public class PinnedLoadInputDataBeamElements : PinnedData
    {
        /// <summary>
        /// The struct only holds raw addresses of the arrays pinned below, so it is valid only
        /// until this object is disposed.
        /// </summary>
        private LoadInputDataBeamElements data;
        /// <summary>
        /// Each array is pinned and its address handed to the struct; a null array is passed on as
        /// a null pointer.
        /// </summary>
        public PinnedLoadInputDataBeamElements(int id, Material material,
            double[] x, double[] y, double[] z,
            double[] eccx, double[] eccy, double[] eccz,
            double[] gunivecx, double[] gunivecy, double[] gunivecz,
            double[] p, // p is in SeaFE the rotation of xz-plane around beam axis in degrees
            Section section, double[] distances, int lineLoadSwitch)
            : base()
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
            IntPtr p_tmp = PinAndGetAddress(p);
            IntPtr distances_tmp = PinAndGetAddress(distances);
            data = new LoadInputDataBeamElements(id, material, x_tmp, y_tmp, z_tmp,
                eccx_tmp, eccy_tmp, eccz_tmp, gunivecx_tmp, gunivecy_tmp, gunivecz_tmp, p_tmp, section,
                distances_tmp, lineLoadSwitch);
        }

        /// This constructor treats LoadInputDataBeamElements.applied_line_load parameter same as SeaFE,
        /// which is a single-layer-array (they say SAP, SeaFE and Nauticus scantling do not support multiple applied line loads at same time)
        public PinnedLoadInputDataBeamElements(int id, double[] x, double[] y, double[] z,
            double[] eccx, double[] eccy, double[] eccz,
            double[] gunivecx, double[] gunivecy, double[] gunivecz,
            double[] p, // p is in SeaFE the rotation of xz-plane around beam axis in degrees
            Section section,
            int lineLoadSwitch)
            : base()
        {
            // This overload takes no material and no distances array, so only the ten arrays below
            // are pinned.
            IntPtr x_tmp = PinAndGetAddress(x);
            IntPtr y_tmp = PinAndGetAddress(y);
            IntPtr z_tmp = PinAndGetAddress(z);
            IntPtr eccx_tmp = PinAndGetAddress(eccx);
            IntPtr eccy_tmp = PinAndGetAddress(eccy);
            IntPtr eccz_tmp = PinAndGetAddress(eccz);
            IntPtr gunivecx_tmp = PinAndGetAddress(gunivecx);
            IntPtr gunivecy_tmp = PinAndGetAddress(gunivecy);
            IntPtr gunivecz_tmp = PinAndGetAddress(gunivecz);
            IntPtr p_tmp = PinAndGetAddress(p);
            data = new LoadInputDataBeamElements(id, x_tmp, y_tmp, z_tmp,
                eccx_tmp, eccy_tmp, eccz_tmp, gunivecx_tmp, gunivecy_tmp, gunivecz_tmp, p_tmp, section,
                lineLoadSwitch);
        }

        /// Returns the struct.
        public LoadInputDataBeamElements GetData()
        {
            return data;
        }

        public override void Dispose()
		{
            // The struct is disposed before the pins are released, so it never outlives the memory
            // it points at.
            data.Dispose();
            base.Dispose();
        }
    }
}
