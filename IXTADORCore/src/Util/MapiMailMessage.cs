using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// A mail message handed to the default mail program through Simple MAPI (mapi32.dll), which
    /// shows it to the user to edit and send. Windows only.
    /// </summary>
    public class MapiMailMessage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The values are Simple MAPI's recipient classes.
        /// </summary>
        public enum RecipientType
        {
            To = 1,
            CC = 2,
            BCC = 3
        }

        private readonly string subject;
        private readonly string body;

        public MapiMailMessage(string subject) : this(subject, string.Empty)
        {
        }

        public MapiMailMessage(string subject, string body)
        {
            this.subject = subject;
            this.body = body;
        }

        public RecipientCollection Recipients { get; } = new RecipientCollection();

        /// <summary>
        /// Paths of the files to attach.
        /// </summary>
        public List<string> Files { get; } = new List<string>();

        /// <summary>
        /// Shows the message in the mail program without waiting for the user.
        /// </summary>
        public void ShowDialog()
        {
            StartMailThread(null);
        }

        /// <summary>
        /// Shows the message in the mail program; completes when the user has sent or dropped it.
        /// </summary>
        public Task ShowDialogAsync()
        {
            var completion = new TaskCompletionSource<bool>();
            StartMailThread(completion);
            return completion.Task;
        }

        private void StartMailThread(TaskCompletionSource<bool> completion)
        {
            // Simple MAPI needs a single-threaded apartment.
            var thread = new Thread(() =>
            {
                try
                {
                    var error = Send();
                    if (error > 1)
                    {
                        Logger.Warn("MAPISendMail failed with error " + error + ".");
                    }
                    completion?.SetResult(error <= 1);
                }
                catch (Exception exception)
                {
                    Logger.Warn("MAPISendMail failed: " + exception.Message);
                    completion?.SetException(exception);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns MAPI's result: 0 sent, 1 dropped by the user, anything else an error.
        /// </summary>
        private int Send()
        {
            var message = new MapiHelperInterop.MapiMessage { Subject = subject, NoteText = body };
            var files = AllocFiles(out var fileCount);
            var recipients = Recipients.GetInteropRepresentation();
            try
            {
                message.Files = files;
                message.FileCount = fileCount;
                message.Recipients = recipients.Handle;
                message.RecipientCount = Recipients.Count;
                return MapiHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiHelperInterop.MapiLogonUI | MapiHelperInterop.MapiDialog, 0);
            }
            finally
            {
                recipients.Dispose();
                FreeFiles(files, fileCount);
            }
        }

        private IntPtr AllocFiles(out int fileCount)
        {
            fileCount = Files.Count;
            if (fileCount == 0)
            {
                return IntPtr.Zero;
            }

            var size = Marshal.SizeOf(typeof(MapiHelperInterop.MapiFileDesc));
            var handle = Marshal.AllocHGlobal(fileCount * size);
            var pointer = (long)handle;
            foreach (var file in Files)
            {
                var fileDesc = new MapiHelperInterop.MapiFileDesc { Position = -1, Path = file, Name = Path.GetFileName(file) };
                Marshal.StructureToPtr(fileDesc, (IntPtr)pointer, false);
                pointer += size;
            }
            return handle;
        }

        private static void FreeFiles(IntPtr handle, int fileCount)
        {
            if (handle == IntPtr.Zero)
            {
                return;
            }

            var type = typeof(MapiHelperInterop.MapiFileDesc);
            var size = Marshal.SizeOf(type);
            var pointer = (long)handle;
            for (var i = 0; i < fileCount; i++)
            {
                Marshal.DestroyStructure((IntPtr)pointer, type);
                pointer += size;
            }
            Marshal.FreeHGlobal(handle);
        }

        internal static class MapiHelperInterop
        {
            public const int MapiLogonUI = 0x1;
            public const int MapiDialog = 0x8;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiMessage
            {
                public int Reserved;
                public string Subject;
                public string NoteText;
                public string MessageType;
                public string DateReceived;
                public string ConversationID;
                public int Flags;
                public IntPtr Originator;
                public int RecipientCount;
                public IntPtr Recipients;
                public int FileCount;
                public IntPtr Files;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiRecipDesc
            {
                public int Reserved;
                public int RecipientClass;
                public string Name;
                public string Address;
                public int eIDSize;
                public IntPtr EntryID;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiFileDesc
            {
                public int Reserved;
                public int Flags;
                public int Position;
                public string Path;
                public string Name;
                public IntPtr Type;
            }

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            public static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);
        }
    }
}
