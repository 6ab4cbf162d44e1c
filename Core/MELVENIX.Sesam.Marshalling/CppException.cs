using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Marshalling
{
    /// <summary>
    /// A failure reported by the native marshalling layer; the message is the layer's last error.
    /// </summary>
    public class CppException : Exception
    {
        [DllImport("Reflection.Marshalling.dll")]        static extern string Marshalling_GetLastError();

        public CppException() : base(LastError())
        {
        }

        public CppException(string message) : base(message)
        {
        }

        private static string LastError()
        {
            try
            {
                return Marshalling_GetLastError() ?? "C++ marshalling failed";
            }
            catch (DllNotFoundException)
            {
                return "C++ marshalling failed";
            }
        }
    }
}
