// Stand-in for the ActiveSync/RAPI library (OpenNETCF.Desktop.Communication) and the Windows CE
// device behind it. The device is the folder named by the environment variable RAPI_DEVICE_DIR:
// device path \Flash Disk\in.txt is $RAPI_DEVICE_DIR/Flash Disk/in.txt, and the device is present
// while that folder exists. Only the members the program calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace OpenNETCF.Desktop.Communication
{
    public delegate void ActiveHandler();
    public delegate void DisconnectHandler();
    public delegate void ListenHandler();
    public delegate void AnswerHandler();

    public class RAPIException : Exception
    {
        public RAPIException(string message) : base(message) { }
    }

    /// <summary>
    /// Raises the ActiveSync events as the device folder appears and disappears. A Windows Forms
    /// timer polls the folder, so the events arrive on the UI thread through the message loop,
    /// as ActiveSync's own callbacks do.
    /// </summary>
    public class ActiveSync
    {
        public event ActiveHandler Active;
        public event DisconnectHandler Disconnect;
        public event ListenHandler Listen;
        public event AnswerHandler Answer;

        private readonly Timer timer = new Timer();
        private bool? present;

        internal ActiveSync()
        {
            timer.Interval = 250;
            timer.Tick += delegate { Poll(); };
            timer.Start();
        }

        private void Poll()
        {
            bool now = RAPI.DeviceFolderExists;
            if (present == now)
            {
                return;
            }
            bool first = present == null;
            present = now;
            if (now)
            {
                if (Answer != null) Answer();
                if (Active != null) Active();
            }
            else if (first)
            {
                if (Listen != null) Listen();
            }
            else if (Disconnect != null)
            {
                Disconnect();
            }
        }
    }

    public class RAPI
    {
        public enum RAPIFileTime
        {
            CreationTime,
            LastAccessTime,
            LastWriteTime
        }

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const int CREATE_NEW = 1;
        private const int CREATE_ALWAYS = 2;

        private static readonly Dictionary<int, FileStream> handles = new Dictionary<int, FileStream>();
        private static int lastHandle;

        private ActiveSync activeSync;
        private bool connected;

        private static string DeviceRoot
        {
            get { return Environment.GetEnvironmentVariable("RAPI_DEVICE_DIR"); }
        }

        internal static bool DeviceFolderExists
        {
            get { return DeviceRoot != null && Directory.Exists(DeviceRoot); }
        }

        /// <summary>
        /// Maps a device path such as \Flash Disk\in.txt into the device folder.
        /// </summary>
        private static string LocalPath(string devicePath)
        {
            string relative = devicePath.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar);
            return Path.Combine(DeviceRoot ?? "", relative);
        }

        public ActiveSync ActiveSync
        {
            get { return activeSync ?? (activeSync = new ActiveSync()); }
        }

        public bool DevicePresent
        {
            get { return DeviceFolderExists; }
        }

        public void Connect()
        {
            if (!DevicePresent)
            {
                throw new RAPIException("No device is connected");
            }
            connected = true;
        }

        public void Disconnect()
        {
            connected = false;
        }

        public void CheckConnection()
        {
            if (!connected)
            {
                throw new RAPIException("Not connected to a device");
            }
        }

        public bool DeviceFileExists(string remoteFileName)
        {
            CheckConnection();
            return File.Exists(LocalPath(remoteFileName));
        }

        public long GetDeviceFileSize(string remoteFileName)
        {
            CheckConnection();
            return new FileInfo(LocalPath(remoteFileName)).Length;
        }

        public void DeleteDeviceFile(string remoteFileName)
        {
            CheckConnection();
            string path = LocalPath(remoteFileName);
            if (!File.Exists(path))
            {
                throw new RAPIException("Could not delete remote file");
            }
            File.Delete(path);
        }

        public void SetDeviceFileTime(string remoteFileName, RAPIFileTime timeType, DateTime time)
        {
            CheckConnection();
            string path = LocalPath(remoteFileName);
            if (timeType == RAPIFileTime.CreationTime)
                File.SetCreationTime(path, time);
            else if (timeType == RAPIFileTime.LastAccessTime)
                File.SetLastAccessTime(path, time);
            else
                File.SetLastWriteTime(path, time);
        }

        public static IntPtr CeCreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, int lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile)
        {
            // OPEN_EXISTING (3), like any other disposition, opens a file that must exist.
            FileMode mode = dwCreationDisposition == CREATE_NEW ? FileMode.CreateNew
                : dwCreationDisposition == CREATE_ALWAYS ? FileMode.Create
                : FileMode.Open;
            // A desired access of zero opens the file for reading here. The Windows CE CreateFile
            // instead grants only query access, without read rights.
            FileAccess access = (dwDesiredAccess & GENERIC_WRITE) == 0 ? FileAccess.Read
                : (dwDesiredAccess & GENERIC_READ) == 0 ? FileAccess.Write
                : FileAccess.ReadWrite;
            try
            {
                // Any nonzero share mode shares both reading and writing in this stub, while
                // CreateFile honours FILE_SHARE_READ and FILE_SHARE_WRITE separately. The
                // flags-and-attributes argument is ignored here.
                FileStream stream = new FileStream(LocalPath(lpFileName), mode, access, dwShareMode == 0 ? FileShare.None : FileShare.ReadWrite);
                lock (handles)
                {
                    handles[++lastHandle] = stream;
                    return new IntPtr(lastHandle);
                }
            }
            catch (Exception)
            {
                // Every failure gives -1, the INVALID_HANDLE_VALUE that CreateFile returns, but no
                // error code is recorded for the caller to query.
                return new IntPtr(-1);
            }
        }

        private static FileStream Stream(IntPtr hFile)
        {
            lock (handles)
            {
                FileStream stream;
                return handles.TryGetValue(hFile.ToInt32(), out stream) ? stream : null;
            }
        }

        public static int CeReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfbytesToRead, ref int lpNumberOfbytesRead, int lpOverlapped)
        {
            FileStream stream = Stream(hFile);
            if (stream == null || !stream.CanRead)
            {
                lpNumberOfbytesRead = 0;
                return 0;
            }
            lpNumberOfbytesRead = stream.Read(lpBuffer, 0, nNumberOfbytesToRead);
            return 1;
        }

        public static int CeWriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfbytesToWrite, ref int lpNumberOfbytesWritten, int lpOverlapped)
        {
            FileStream stream = Stream(hFile);
            if (stream == null || !stream.CanWrite)
            {
                lpNumberOfbytesWritten = 0;
                return 0;
            }
            stream.Write(lpBuffer, 0, nNumberOfbytesToWrite);
            lpNumberOfbytesWritten = nNumberOfbytesToWrite;
            return 1;
        }

        public static int CeCloseHandle(IntPtr hObject)
        {
            FileStream stream;
            lock (handles)
            {
                if (!handles.TryGetValue(hObject.ToInt32(), out stream))
                {
                    return 0;
                }
                handles.Remove(hObject.ToInt32());
            }
            stream.Close();
            return 1;
        }
    }
}
