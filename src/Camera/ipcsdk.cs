using System;
using System.Runtime.InteropServices;


namespace Camera
{
    /// <summary>
    /// P/Invoke wrapper for the HX cameras' SDK; the order is ICE_IPCSDK_Init,
    /// ICE_IPCSDK_OpenDevice, and ICE_IPCSDK_Fini after every device is closed.
    /// </summary>
    internal class ipcsdk
    {
        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ICE_IPCSDK_Init();

        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ICE_IPCSDK_Fini();

        /// <summary>
        /// Returns the device's handle, or IntPtr.Zero when it cannot be opened.
        /// </summary>
        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ICE_IPCSDK_OpenDevice(string ip);

        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ICE_IPCSDK_Close(IntPtr hSDK);

        /// <summary>
        /// 1 while the device is online, 2 when it is offline.
        /// </summary>
        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ICE_IPCSDK_GetStatus(IntPtr hSDK);

        /// <summary>
        /// Writes len bytes of data to the device's serial port.
        /// </summary>
        [DllImport("ipcsdk.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ICE_IPCSDK_TransSerialPort(IntPtr hSDK, byte[] data, uint len);
    }
}
