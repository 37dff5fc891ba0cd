// Stand-in for Windows' device arrival messages, compiled into the tool only when not building on Windows: a card
// image X.img appearing in or leaving the card folder (SDSCAN_CARD_DIR, served by stubs/kernel32.c) is sent to the
// hidden form's window procedure, on the form's thread, as WM_DEVICECHANGE with a DEV_BROADCAST_VOLUME for drive X.
namespace Sony.SDScanUtility
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class HideForm
    {
        private FileSystemWatcher CardFolderWatcher;

        partial void StartDeviceNotification()
        {
            string folder = Environment.GetEnvironmentVariable("SDSCAN_CARD_DIR");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }

            CardFolderWatcher = new FileSystemWatcher(folder, "?.img");
            CardFolderWatcher.Created += (sender, e) => SendDeviceChange(e.Name, true);
            CardFolderWatcher.Deleted += (sender, e) => SendDeviceChange(e.Name, false);
            CardFolderWatcher.Renamed += (sender, e) =>
            {
                SendDeviceChange(e.OldName, false);
                SendDeviceChange(e.Name, true);
            };
            CardFolderWatcher.EnableRaisingEvents = true;
        }

        private void SendDeviceChange(string fileName, bool arrival)
        {
            char letter = char.ToUpperInvariant(fileName[0]);
            if (letter < 'A' || letter > 'Z' || !fileName.EndsWith(".img", StringComparison.OrdinalIgnoreCase) || fileName.Length != 5)
            {
                return;
            }

            BeginInvoke(new Action(() =>
            {
                DEV_BROADCAST_VOLUME volume = new DEV_BROADCAST_VOLUME();
                volume.dbcv_size = Marshal.SizeOf(typeof(DEV_BROADCAST_VOLUME));
                volume.dbcv_devicetype = DBT_DEVTYP_VOLUME;
                volume.dbcv_unitmask = 1u << (letter - 'A');

                IntPtr lParam = Marshal.AllocHGlobal(volume.dbcv_size);
                try
                {
                    Marshal.StructureToPtr(volume, lParam, false);
                    Message m = Message.Create(Handle, WM_DEVICECHANGE, (IntPtr)(arrival ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE), lParam);
                    WndProc(ref m);
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                }
            }));
        }
    }
}
