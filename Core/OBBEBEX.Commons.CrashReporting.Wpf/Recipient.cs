using MAPIHelperInterop = OBBEBEX.Commons.CrashReporting.Wpf.MapiMailMessage.MAPIHelperInterop;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Represents a mail message recipient.
    /// </summary>
    public class Recipient
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Recipient" /> class with the specified email address.
        /// </summary>
        /// <param name="address">The email address of this recipient.</param>
        public Recipient(string address)
        {
            // DisplayName stays null, so the address is later sent as the name.
            Address = address;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Recipient" /> class with the specified email address and displayed
        ///     name.
        /// </summary>
        /// <param name="address">The email address of this recipient.</param>
        /// <param name="displayName">The name of this recipient which is displayed on the recipient list.</param>
        public Recipient(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Recipient" /> class with the specified email address and recipient
        ///     type.
        /// </summary>
        /// <param name="address">The email address of this recipient.</param>
        /// <param name="recipientType">The recipient type.</param>
        public Recipient(string address, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            RecipientType = recipientType;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Recipient" /> class with the specified email address, displayed name,
        ///     and recipient type.
        /// </summary>
        /// <param name="address">The email address of this recipient.</param>
        /// <param name="displayName">The name of this recipient which is displayed on the recipient list.</param>
        /// <param name="recipientType">The recipient type.</param>
        public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            DisplayName = displayName;
            RecipientType = recipientType;
        }

        /// <summary>
        ///     Gets or sets the email address of this recipient.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///     Gets or sets the name of this recipient which is displayed on the recipient list.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///     Gets or sets the recipient type.
        /// </summary>
        public MapiMailMessage.RecipientType RecipientType { get; set; } = MapiMailMessage.RecipientType.To;

        /// <summary>
        /// Builds a fresh native descriptor on each call. RecipientCollection copies it into
        /// unmanaged memory, so the returned object is not kept.
        /// </summary>
        internal MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation()
        {
            var interop = new MAPIHelperInterop.MapiRecipDesc();
            // Without a display name, the address goes into Name and Address stays null. The
            // native side then gets only a name to resolve.
            if (DisplayName == null)
            {
                interop.Name = Address;
            }
            else
            {
                // With a display name, both the name and the address are passed.
                interop.Name = DisplayName;
                interop.Address = Address;
            }

            // Relies on RecipientType values matching the native recipient class. The property
            // defaults to To.
            interop.RecipientClass = (int)RecipientType;
            return interop;
        }
    }
}
