/*
 * Wraps one camera connection from one of three SDK families (QY, ZS, HX), picked by Type, and
 * sends teardown, connection checks and RS-485 serial writes to the matching native SDK. ID holds
 * the SDK handle and SerailID the ZS serial handle; nothing in this class assigns either, since
 * the constructors only store type, address and name. Send485Data calls IsConnected, which calls
 * InitSuccess, so a send is silently dropped when the handle looks invalid or the device reports
 * offline. ClearUp releases the handles and swallows any exception the SDK throws.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Camera;
using System.Timers;

namespace PelteLin
{
    public class Cam
    {
        public String Name; //名称
        public eCamType Type;
        public String IP;//摄像头IP地址
        public int ID; //句柄

        public int SerailID = 0;//LPR串口句柄

        public Cam()
        {

        }
        public Cam(eCamType type, String ip, String name) //连接
        {
            Type = type;
            IP = ip;
            Name = name;
        }
        /// <summary>
        /// Releases the native handle for the current Type. For ZS the serial channel is stopped
        /// before the client is closed. For HX the close is skipped unless ID is positive. Every
        /// SDK exception is caught and discarded, so teardown never throws.
        /// </summary>
        public void ClearUp()
        {
            if (Type == eCamType.QY)
            {
                try
                {
                    CameraSDK.Net_DisConnCamera(ID);
                }
                catch (Exception e)
                {
                }
            }
            else if (Type == eCamType.ZS)
            {
                try
                {
                    if (SerailID != 0)
                    {
                        VzClientSDK.VzLPRClient_SerialStop(SerailID);
                    }

                    VzClientSDK.VzLPRClient_Close(ID);
                }
                catch (Exception e)
                {
                }
            }
            else if (Type == eCamType.HX)
            {
                try
                {
                    if (ID > 0)
                    {
                        ipcsdk.ICE_IPCSDK_Close((IntPtr)ID);
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Handle validity differs per SDK: QY and ZS accept zero as a valid handle, while HX needs
        /// a positive one because ID is cast to a pointer there. Any other Type counts as not
        /// initialised.
        /// </summary>
        private bool InitSuccess()//初始化是否成功
        {
            if (Type == eCamType.QY)
            {
                return (ID > -1);
            }
            else if (Type == eCamType.ZS)
            {
                return (ID > -1);
            }
            else if (Type == eCamType.HX)
            {
                return (ID > 0);
            }
            return false;
        }

        private bool IsConnected()//当前相机是否已经连接
        {
            if (!InitSuccess())
            {
                return false;
            }

            if (Type == eCamType.QY)
            {
                // Any connection state other than 3 counts as connected.
                int nRet = CameraSDK.Net_QueryConnState(this.ID);
                if (nRet != 3)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (Type == eCamType.ZS)
            {
                // The SDK writes the status through the ref argument. Because it starts at 0, an
                // unchanged value counts as offline.
                byte pOnLine = 0;
                VzClientSDK.VzLPRClient_IsConnected(ID, ref pOnLine);
                if (pOnLine != 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (Type == eCamType.HX)
            {
                uint nOnLine = ipcsdk.ICE_IPCSDK_GetStatus((IntPtr)ID);
                if (nOnLine != 1)  //1：在线；2：离线
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }


        //发送485数据
        public void Send485Data(byte[] data)
        {
            if (!IsConnected())
            {
                return;
            }

            if (Type == eCamType.QY)
            {
                if (ID < 0)
                {
                    return;
                }

                ushort dataLen = (ushort)data.Length;
                if (dataLen <= 0)
                {
                    return;
                }

                T_RS485Data stRs485Data;
                stRs485Data = new T_RS485Data();
                // The data is copied into a fixed 1024-byte buffer, and dataLen tells the SDK how
                // many of those bytes to send. For example, a 5-byte command fills indices 0 to 4
                // and leaves the rest zero.
                stRs485Data.rs485Id = 0;                    //使用第一个串口
                stRs485Data.dataLen = dataLen;              //发送485数据的长度
                stRs485Data.data = new byte[1024];
                for (int i = 0; i < dataLen; i++)
                {
                    stRs485Data.data[i] = data[i];  //发送485开灯数据指令
                }
                CameraSDK.Net_SendRS485Data(ID, ref stRs485Data);
            }
            else if (Type == eCamType.ZS)
            {
                // ZS writes through the serial handle, not ID. A value of zero or below means no
                // serial channel is open.
                if (SerailID <= 0)
                {//STD_ERR_SERIAL_OPEN_FAIL = -1013 非法返回值
                    return;
                }
                int nLength = data.Length;
                if (nLength <= 0)
                {
                    return;
                }
                byte[] arrSerialData = new byte[nLength];
                // The copy is pinned so the native call gets a fixed address. The pin is released
                // right after the send.
                GCHandle handle = GCHandle.Alloc(arrSerialData, GCHandleType.Pinned);
                IntPtr pData = handle.AddrOfPinnedObject();
                System.Buffer.BlockCopy(data, 0, arrSerialData, 0, nLength);
                VzClientSDK.VzLPRClient_SerialSend(SerailID, pData, nLength);
                if (handle.IsAllocated)
                {
                    handle.Free();
                }
            }
            else if (Type == eCamType.HX)
            {
                // HX takes the managed array and its length directly, with no pinning or copy.
                if (IntPtr.Zero != (IntPtr)ID)
                {
                    //此处直接传入data和data.Length
                    ipcsdk.ICE_IPCSDK_TransSerialPort((IntPtr)ID, data, (uint)data.Length);
                }
            }
        }
    }
}
