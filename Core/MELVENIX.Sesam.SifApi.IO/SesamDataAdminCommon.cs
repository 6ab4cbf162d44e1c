/*
 * Declares native invoker entry points that call a function pointer supplied by the native caller,
 * with one, two or four integer arguments, and return the pointer it gives back. It also holds the
 * shared error reporter used by the entry points. HandleError asks the error callback for a buffer
 * of message.Length bytes and copies the ASCII bytes of the message into it. Any exception during
 * reporting is swallowed, so a failing error callback never escapes into the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.IO
{
    public static class SesamDataAdminCommon
    {
        [DllImport("MELVENIX.Sesam.SifApi.IO.Native.FunctionInvoker.dll", EntryPoint = "InvokeFunctionA")]
        public static extern IntPtr InvokeFunctionA(IntPtr func, int param1);

        [DllImport("MELVENIX.Sesam.SifApi.IO.Native.FunctionInvoker.dll", EntryPoint = "InvokeFunctionB")]
        public static extern IntPtr InvokeFunctionB(IntPtr func, int param1, int param2);

        [DllImport("MELVENIX.Sesam.SifApi.IO.Native.FunctionInvoker.dll", EntryPoint = "InvokeFunctionC")]
        public static extern IntPtr InvokeFunctionC(IntPtr func, long param1, long param2, long param3, long param4);

        public static void HandleError(string message, IntPtr errFun)
        {
            try
            {
                IntPtr errMsg = InvokeFunctionA(errFun, message.Length);
                byte[] error = Encoding.ASCII.GetBytes(message);
                Marshal.Copy(error, 0, errMsg, error.Length);
            }
            catch (Exception)
            {
            }
        }
    }
}
