using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace GenericHid
{
    /// <summary>
    /// hid.dll calls and structures for reading a device's attributes and report sizes.
    /// </summary>
    internal sealed class Hid
    {
        internal const int WAIT_OBJECT_0 = 0;
        internal const int WAIT_TIMEOUT = 0x102;
        internal const int WM_DEVICECHANGE = 0x219;
        private const int HIDP_STATUS_SUCCESS = 0x110000;

        internal HIDP_CAPS Capabilities;

        [StructLayout(LayoutKind.Sequential)]
        internal struct OVERLAPPED
        {
            internal IntPtr Internal;
            internal IntPtr InternalHigh;
            internal int Offset;
            internal int OffsetHigh;
            internal IntPtr hEvent;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct HIDD_ATTRIBUTES
        {
            internal int Size;
            internal ushort VendorID;
            internal ushort ProductID;
            internal ushort VersionNumber;
        }

        // The usage and report lengths lead the structure; the rest of its 64 bytes is not read.
        [StructLayout(LayoutKind.Sequential, Size = 64)]
        internal struct HIDP_CAPS
        {
            internal short Usage;
            internal short UsagePage;
            internal short InputReportByteLength;
            internal short OutputReportByteLength;
        }

        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateEvent(IntPtr SecurityAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);

        [DllImport("hid")]
        internal static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("hid", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);

        [DllImport("hid", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, ref IntPtr PreparsedData);

        [DllImport("hid", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        [DllImport("hid", SetLastError = true)]
        private static extern int HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);

        [DllImport("hid", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool HidD_GetNumInputBuffers(SafeFileHandle HidDeviceObject, ref int NumberBuffers);

        /// <summary>
        /// Fills Capabilities from the device's preparsed data.
        /// </summary>
        internal bool GetDeviceCapabilities(SafeFileHandle hidHandle)
        {
            IntPtr preparsedData = IntPtr.Zero;
            bool success = HidD_GetPreparsedData(hidHandle, ref preparsedData)
                && HidP_GetCaps(preparsedData, ref Capabilities) == HIDP_STATUS_SUCCESS;
            if (preparsedData != IntPtr.Zero)
            {
                HidD_FreePreparsedData(preparsedData);
            }
            return success;
        }

        internal bool GetNumberOfInputBuffers(SafeFileHandle hidDeviceObject, ref int numberOfInputBuffers)
        {
            return HidD_GetNumInputBuffers(hidDeviceObject, ref numberOfInputBuffers);
        }
    }
}
