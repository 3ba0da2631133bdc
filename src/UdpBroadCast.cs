/*
 * Wraps two UdpClients: one sends to a fixed endpoint, by default broadcast, and one is bound to a
 * port for receiving on a caller-supplied background thread. InitSend must precede either Send,
 * and InitRecv must precede Recieve. UnInit closes both clients and aborts the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PelteLin
{
    public class UdpBroadCast
    {
        IPEndPoint udp_remote_ep_send;
        UdpClient udp_client_send;
        UdpClient udp_client_recv;
        Thread udp_thread_recv;
        /// <summary>
        /// The address that InitSend sends to: the broadcast address unless the caller sets another.
        /// </summary>
        public IPAddress SendAddress = IPAddress.Broadcast;
        public void InitSend(int port)
        {
            // Binds to any local address on a system-chosen port. The target endpoint is fixed
            // here, so SendAddress must be set before this call.
            udp_client_send = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            udp_remote_ep_send = new IPEndPoint(SendAddress, port);
        }

        public delegate void ThreadDelegate();
        public void InitRecv(int port, ThreadDelegate del)
        {
            udp_client_recv = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            // The thread is a background thread, so it doesn't keep the process alive on exit.
            udp_thread_recv = new Thread(del.Invoke);
            udp_thread_recv.IsBackground = true;
            udp_thread_recv.Start();
        }

        public void UnInit()
        {
            // Each step is wrapped separately so one failure, such as a client never created,
            // doesn't stop the rest.
            try { udp_client_send.Close(); }
            catch { }

            try { udp_client_recv.Close(); }
            catch { }

            try { udp_thread_recv.Abort(); }
            catch { }
        }

        public bool Send(List<byte> listData)
        {
            if (listData.Count == 0)
            {
                return false;


            }


            // Checksum and length cover only the payload, taken before the frame bytes are added,
            // so payload 01 02 is sent as AA 02 01 02 FC BB. The caller's list is changed in
            // place.
            byte checkSum = Common.CalculateChecksum(listData.ToArray(), (byte)listData.Count); //计算校验和
            byte len = (byte)listData.Count;

            listData.Insert(0, 0xAA); //插入帧头
            listData.Insert(1, len);  //插入长度

            listData.Add(checkSum);  //添加校验和
            listData.Add(0xBB);      //添加结束符

            try
            {
                udp_client_send.Send(listData.ToArray(), listData.Count, udp_remote_ep_send);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool Send(byte[] Data)
        {
            try
            {
                udp_client_send.Send(Data, Data.Count<byte>(), udp_remote_ep_send);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public byte[] Recieve(ref IPEndPoint remoteEP)
        {

            return udp_client_recv.Receive(ref remoteEP);

        }
    }
}
