using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GenericHid
{
    public class Common
    {
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        private const int WH_KEYBOARD_LL = 13;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        private const int HTCAPTION = 0x0002;

        //表头:每个传感器列一个
        public static string[] KeyName = new string[FrmMain.KeysNum];

        private static HookProc hookProc;
        private static IntPtr hHook = IntPtr.Zero;

        [DllImport("user32")]
        private static extern bool ReleaseCapture();

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hHook);

        /// <summary>
        /// XlsDocument.Save writes here: the working directory.
        /// </summary>
        public static string SourceOutPutFile
        {
            get { return Environment.CurrentDirectory + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The recordings' folder, beside the program.
        /// </summary>
        public string OutPutFile
        {
            get
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutPut");
                Directory.CreateDirectory(dir);
                return dir + Path.DirectorySeparatorChar;
            }
        }

        public string UserOutPutFile
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar; }
        }

        public string BootTrigerini
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        //Vista及以上
        public bool IsHighSystemVersion()
        {
            return Environment.OSVersion.Version.Major >= 6;
        }

        public static void InitXlsKeyname()
        {
            for (int i = 0; i < KeyName.Length; i++)
            {
                KeyName[i] = "Key" + i;
            }
        }

        //拖动无边框窗体
        public void MoveForm(IntPtr handle)
        {
            ReleaseCapture();
            SendMessage(handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }

        public void InsertHook(HookProc proc)
        {
            if (hHook == IntPtr.Zero)
            {
                hookProc = proc;
                hHook = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, Marshal.GetHINSTANCE(typeof(Common).Module), 0);
            }
        }

        public void UnInsertHook()
        {
            if (hHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hHook);
                hHook = IntPtr.Zero;
                hookProc = null;
            }
        }
    }
}
