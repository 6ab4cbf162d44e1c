using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Represents a mail message that can be shown using a MAPI-compatible application.
    /// </summary>
    public class MapiMailMessage
    {
        private readonly ManualResetEvent manualResetEvent;
        private string body;
        private string subject;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MapiMailMessage" /> class.
        /// </summary>
        public MapiMailMessage()
        {
            Files = new List<string>();
            Recipients = new RecipientCollection();

            // Starts unsignaled. ShowDialog blocks on it until the mail thread has built the
            // native message.
            manualResetEvent = new ManualResetEvent(false);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MapiMailMessage" /> class with the specified subject.
        /// </summary>
        /// <param name="subject">The subject of the message.</param>
        public MapiMailMessage(string subject)
            : this()
        {
            this.subject = subject;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MapiMailMessage" /> class with the specified subject and text body.
        /// </summary>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="body">The text body of the message.</param>
        public MapiMailMessage(string subject, string body)
            : this()
        {
            this.subject = subject;
            this.body = body;
        }

        /// <summary>
        ///     Gets or sets the body of the message.
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        ///     Gets the collection of file attachments.
        /// </summary>
        public List<string> Files { get; }

        /// <summary>
        ///     Gets the collection of recipients.
        /// </summary>
        public RecipientCollection Recipients { get; }

        /// <summary>
        ///     Gets or sets the subject of the message.
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        ///     Shows a window where the user can review and modify the message before sending it.
        /// </summary>
        public void ShowDialog()
        {
            // Create a separate thread for this call because MAPISendMail always tries to show
            // the dialog in modal mode. This will prevent deadlocks because in such a case it
            // would be needed to call DoEvents somehow.
            var thread = new Thread(new ThreadStart(ShowMail)) { IsBackground = true };
            // The mail call runs on its own STA thread. As a background thread, it does not keep
            // the process alive if the application exits while the mail window is open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Returns as soon as ShowMail signals, just before MAPISendMail is called, not when
            // the user closes the mail window.
            manualResetEvent.WaitOne();
            // Rearms the event so a later ShowDialog on the same instance waits again.
            manualResetEvent.Reset();
        }

        /// <summary>
        /// Must get the same FileCount that AllocAttachments produced, so every written descriptor
        /// is destroyed and none past the array is touched.
        /// </summary>
        private static void DeallocFiles(MAPIHelperInterop.MapiMessage message)
        {
            if (message.Files != IntPtr.Zero)
            {
                var fileDescType = typeof(MapiFileDescriptor);
                var fileDescSize = Marshal.SizeOf(fileDescType);
                var ptrFileDesc = message.Files;

                // Destroy each of the data structures we created.
                for (var i = 0; i < message.FileCount; i++)
                {
                    // Frees the strings that StructureToPtr marshaled into this descriptor. This
                    // must run before the array itself is freed.
                    Marshal.DestroyStructure(ptrFileDesc, fileDescType);
                    ptrFileDesc += fileDescSize;
                }

                // Finally release the memory we used to actually store the array.
                Marshal.FreeHGlobal(message.Files);
            }
        }

        private static void LogErrorMapi(int errorCode)
        {
            string message;
            switch (errorCode)
            {
                case 1:
                    message = "User Aborted.";
                    break;
                case 2:
                    message = "MAPI Failure.";
                    break;
                case 3:
                    message = "Login Failure.";
                    break;
                case 4:
                    message = "MAPI Disk full.";
                    break;
                case 5:
                    message = "MAPI Insufficient memory.";
                    break;
                case 6:
                    message = "MAPI Block too small.";
                    break;
                case 8:
                    message = "MAPI Too many sessions.";
                    break;
                case 9:
                    message = "MAPI too many files.";
                    break;
                case 10:
                    message = "MAPI too many recipients.";
                    break;
                case 11:
                    message = "MAPI Attachment not found.";
                    break;
                case 12:
                    message = "MAPI Attachment open failure.";
                    break;
                case 13:
                    message = "MAPI Attachment Write Failure.";
                    break;
                case 14:
                    message = "MAPI Unknown recipient.";
                    break;
                case 15:
                    message = "MAPI Bad recipient type.";
                    break;
                case 16:
                    message = "MAPI No messages.";
                    break;
                case 17:
                    message = "MAPI Invalid message.";
                    break;
                case 18:
                    message = "MAPI Text too large.";
                    break;
                case 19:
                    message = "MAPI Invalid session.";
                    break;
                case 20:
                    message = "MAPI Type not supported.";
                    break;
                case 21:
                    message = "MAPI Ambiguous recipient.";
                    break;
                case 22:
                    message = "MAPI Message in use.";
                    break;
                case 23:
                    message = "MAPI Network failure.";
                    break;
                case 24:
                    message = "MAPI Invalid edit fields.";
                    break;
                case 25:
                    message = "MAPI Invalid Recipients.";
                    break;
                case 26:
                    message = "MAPI Not supported.";
                    break;
                case 999:
                    message = "MAPI No Library.";
                    break;
                case 998:
                    message = "MAPI Invalid parameter.";
                    break;
                default:
                    message = string.Empty;
                    break;
            }
        }

        // This method allocates unmanaged memory that needs to be released later
        // using the DeallocFiles method.
        private IntPtr AllocAttachments(out int fileCount)
        {
            fileCount = 0;

            if (Files == null) return IntPtr.Zero;
            // No files, or more than 100, yields no array and a count of 0, so the message goes
            // without attachments.
            if ((Files.Count <= 0) || (Files.Count > 100))
                return IntPtr.Zero;

            // The array is Files.Count times the descriptor size. For example, 3 files in a 64-bit
            // process take 3 * 40 = 120 bytes.
            var fileDescSize = Marshal.SizeOf(typeof(MapiFileDescriptor));

            // Get a pointer to some unmanaged memory that we can use.
            var fileDescArrayPtr = Marshal.AllocHGlobal(Files.Count * fileDescSize);

            // Create a new structure that we can reuse for each of the files that
            // we need to describe.
            var fileDesc = new MapiFileDescriptor();
            fileDesc.Position = -1;

            // We need to walk the unmanaged and allocate each item.
            var fileDescPtr = fileDescArrayPtr;
            for (var i = 0; i < Files.Count; i++)
            {
                var file = Files[i];
                fileDesc.Name = Path.GetFileName(file);
                // Each descriptor is written with fDeleteOld false because the block is fresh. The
                // strings it allocates are freed by DeallocFiles.
                fileDesc.Path = file;

                // Copy the structure into the unmanaged memory pool.
                Marshal.StructureToPtr(fileDesc, fileDescPtr, false);
                fileDescPtr += fileDescSize;
            }

            // The count is set only after every descriptor is written, so it always matches the
            // allocated array.
            fileCount = Files.Count;
            return fileDescArrayPtr;
        }

        private void ShowMail(object ignore)
        {
            var message = new MAPIHelperInterop.MapiMessage();

            // The native recipient array lives until this block ends, which is after MAPISendMail
            // has returned.
            using (var recipientCollection = Recipients.GetInteropRepresentation())
            {
                message.Subject = subject;
                message.NoteText = body;
                message.Recipients = recipientCollection.Handle;
                message.RecipientCount = Recipients.Count;

                // Even here AllocAttachments can return a null pointer and a count of 0, when
                // there are more than 100 files.
                if (Files.Count > 0) message.Files = AllocAttachments(out message.FileCount);

                // Releases the waiting ShowDialog caller before the blocking mail call. All
                // message fields are already set at this point.
                manualResetEvent.Set();
                var error = MAPIHelperInterop.MAPISendMail(
                    IntPtr.Zero, IntPtr.Zero, message,
                    8, 0);

                // Attachment memory is freed only after MAPISendMail returns, since the native
                // side reads it during the call.
                if (Files.Count > 0) DeallocFiles(message);

                if (error != 0) LogErrorMapi(error);
            }
        }

        private void ShowMail()
        {
            ShowMail(null);
        }

        internal class MAPIHelperInterop
        {
            public const int MAPI_LOGON_UI = 0x00000001;

            private MAPIHelperInterop()
            {
            }

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            public static extern int MAPILogon(IntPtr hwnd, string prf, string pw, int flg, int rsv, ref IntPtr sess);

            [DllImport("MAPI32.DLL")]
            public static extern int MAPISendMail(IntPtr session, IntPtr hwnd,
                MapiMessage message, int flg, int rsv);

            /// <summary>
            /// Field order and types must match the native Simple MAPI message structure.
            /// Reordering or inserting fields breaks marshaling.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class MapiMessage
            {
                public int Reserved;
                public string Subject;
                public string NoteText;
                public string MessageType;
                public string DateReceived;
                public string ConversationID;
                public int Flags;
                public IntPtr Originator = IntPtr.Zero;
                public int RecipientCount;
                public IntPtr Recipients = IntPtr.Zero;
                public int FileCount;
                public IntPtr Files = IntPtr.Zero;
            }

            /// <summary>
            /// The same layout rule applies to the native recipient descriptor. One of these is
            /// marshaled per Recipient.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class MapiRecipDesc
            {
                public int Reserved;
                public int RecipientClass;
                public string Name;
                public string Address;
                public int EIDSize;
                public IntPtr EntryID = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Field order must match the native file descriptor. Its marshaled size sets the pointer
        /// steps in AllocAttachments and DeallocFiles.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class MapiFileDescriptor
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string Path;
            public string Name;
            public IntPtr Type = IntPtr.Zero;
        }

        /// <summary>
        ///     Specifies the type of a <see cref="Recipient" />.
        /// </summary>
        public enum RecipientType
        {
            /// <summary>
            /// These values are cast unchanged into the native recipient class, so they must keep
            /// these numbers.
            /// </summary>
            To = 1,
            Cc = 2,
            Bcc = 3
        }
    }
}
