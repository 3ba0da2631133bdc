using System;
using System.Runtime.InteropServices;


namespace Camera
{
    /// <summary>
    /// P/Invoke wrapper for the ZS cameras' SDK; the order is VzLPRClient_Setup, VzLPRClient_Open,
    /// then VzLPRClient_SerialStart for the RS485 channel, and VzLPRClient_Cleanup last.
    /// </summary>
    internal class VzClientSDK
    {
        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_Setup();

        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void VzLPRClient_Cleanup();

        /// <summary>
        /// Returns the camera's handle, or 0 when it cannot be opened.
        /// </summary>
        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_Open(string ip, int port, string user, string password);

        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_Close(int handle);

        /// <summary>
        /// Sets onLine to 1 while the camera is connected, else 0.
        /// </summary>
        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_IsConnected(int handle, ref byte onLine);

        /// <summary>
        /// Opens serial channel serialIndex of the camera. Returns the serial handle, or a negative
        /// error such as -1013 when the channel cannot be opened. recvCallback may be null.
        /// </summary>
        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_SerialStart(int handle, int serialIndex, SerialRecvCallback recvCallback, IntPtr userData);

        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_SerialSend(int serialHandle, IntPtr data, int size);

        [DllImport("VzLPRSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int VzLPRClient_SerialStop(int serialHandle);

        /// <summary>
        /// Bytes the camera received on its serial channel.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void SerialRecvCallback(int serialHandle, IntPtr data, int size, IntPtr userData);
    }
}
