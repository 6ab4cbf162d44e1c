using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Contains the recipients of a mail message.
    /// </summary>
    public class RecipientCollection : List<Recipient>
    {
        /// <summary>
        ///     Adds a recipient with the specified email address.
        /// </summary>
        /// <param name="address">The email address of the recipient.</param>
        public void Add(string address)
        {
            Add(new Recipient(address));
        }

        /// <summary>
        ///     Adds a recipient with the specified email address and displayed name.
        /// </summary>
        /// <param name="address">The email address of the recipient.</param>
        /// <param name="displayName">The name of this recipient which is displayed on the recipient list.</param>
        public void Add(string address, string displayName)
        {
            Add(new Recipient(address, displayName));
        }

        /// <summary>
        ///     Adds a recipient with the specified email address and recipient type.
        /// </summary>
        /// <param name="address">The email address of the recipient.</param>
        /// <param name="recipientType">The recipient type.</param>
        public void Add(string address, MapiMailMessage.RecipientType recipientType)
        {
            Add(new Recipient(address, recipientType));
        }

        /// <summary>
        ///     Adds a recipient with the specified email address, displayed name and recipient type.
        /// </summary>
        /// <param name="address">The email address of the recipient.</param>
        /// <param name="displayName">The name of this recipient which is displayed on the recipient list.</param>
        /// <param name="recipientType">The recipient type.</param>
        public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Add(new Recipient(address, displayName, recipientType));
        }

        /// <summary>
        /// The caller owns the result and must dispose it once the native call that reads Handle
        /// has returned.
        /// </summary>
        internal InteropRecipientCollection GetInteropRepresentation()
        {
            return new InteropRecipientCollection(this);
        }

        /// <summary>
        ///     Represents a collection of <see cref="Recipient" />s in its native style, suitable for
        ///     marshaling.
        /// </summary>
        internal struct InteropRecipientCollection : IDisposable
        {
            /// <summary>
            /// Captured at construction, so Dispose destroys exactly the descriptors that were
            /// written, even if the list changes afterwards.
            /// </summary>
            private int count;

            public InteropRecipientCollection(RecipientCollection outer)
            {
                count = outer.Count;

                // An empty list allocates nothing. Handle stays zero and Dispose does nothing.
                if (count == 0)
                {
                    Handle = IntPtr.Zero;
                    return;
                }

                var nativeSize =
                    Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
                // One contiguous array of native descriptors. For example, 3 recipients in a
                // 64-bit process take 3 * 40 = 120 bytes.
                Handle = Marshal.AllocHGlobal(count * nativeSize);

                var ptrDest = Handle;
                foreach (var r in outer)
                {
                    // The strings inside each descriptor are allocated here and freed by
                    // DestroyStructure in Dispose.
                    Marshal.StructureToPtr(r.GetInteropRepresentation(), ptrDest, false);
                    ptrDest += nativeSize;
                }
            }

            public IntPtr Handle { get; private set; }

            /// <summary>
            /// Because this is a struct, copies share the same Handle. Dispose only one of them,
            /// once; clearing Handle affects only that copy.
            /// </summary>
            public void Dispose()
            {
                if (Handle != IntPtr.Zero)
                {
                    var recipientDescType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
                    var recipientDescSize = Marshal.SizeOf(recipientDescType);
                    var ptrRecipDesc = Handle;

                    // Destroy each of the data structures we created.
                    for (var i = 0; i < count; i++)
                    {
                        // Frees each descriptor's strings before the array itself is released.
                        Marshal.DestroyStructure(ptrRecipDesc, recipientDescType);
                        ptrRecipDesc += recipientDescSize;
                    }

                    // Finally release the memory we used to actually store the array.
                    Marshal.FreeHGlobal(Handle);
                    // Clearing Handle and count makes a second Dispose on this same copy do
                    // nothing.
                    Handle = IntPtr.Zero;
                    count = 0;
                }
            }
        }
    }
}
