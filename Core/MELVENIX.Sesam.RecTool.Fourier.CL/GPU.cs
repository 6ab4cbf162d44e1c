/*
 * Static helpers shared by the OpenCL classes: a check that a device exists, a loader for kernel
 * source embedded in this assembly, and the name of the first device.
 */
using Cloo;
using System;
using System.Linq;





namespace MELVENIX.Sesam.RecTool.Fourier.CL
{
    public class GPU
    {
        public static bool HasGPU()
        {
            try
            {
                // True only when the first platform lists at least one device, of any type. Any
                // exception during platform discovery yields false.
                return ComputePlatform.Platforms?.FirstOrDefault()?.Devices?.Any() == true;
            }
            catch
            {
                return false;
            }
        }
        

        public static string GetOclCode(string filename)
        {
            // The name must be the full manifest resource name. A missing resource throws
            // ApplicationException rather than returning empty text.
            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            {
                if (stream == null)
                    throw new ApplicationException("Could not find the embedded resource '" + filename + "'");
                using (var reader = new System.IO.StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        public static object GetDeviceName()
        {
            return ComputePlatform.Platforms?.FirstOrDefault()?.Devices?.FirstOrDefault()?.Name ?? "No GPU found";

        }
    }
}
