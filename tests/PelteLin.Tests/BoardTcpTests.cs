using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    /// <summary>
    /// BoardSDK over TCP, with the board played by a listener on 127.0.0.1.
    /// </summary>
    public class BoardTcpTests : IDisposable
    {
        private readonly TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
        private readonly BoardSDK board = new BoardSDK();
        /// <summary>
        /// Each event is stored as "ip True" or "ip False" so a test can compare it with a single
        /// string.
        /// </summary>
        private readonly BlockingCollection<string> states = new BlockingCollection<string>();
        /// <summary>
        /// Set by Accept and replaced after a reconnect, so it always holds the latest accepted
        /// socket.
        /// </summary>
        private TcpClient link;

        public BoardTcpTests()
        {
            peer.Start();
            board.DeviceStateChangedEvent += (sender, e) => states.Add(e.ip + " " + e.state);
            // The listener was created on port 0, and the port the OS chose is read back here from
            // LocalEndpoint.
            board.Initialize("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port, "board", "");
        }

        public void Dispose()
        {
            board.UnInitialize("127.0.0.1");
            if (link != null)
                link.Close();
            peer.Stop();
        }

        private NetworkStream Connect()
        {
            Assert.True(board.Connect("127.0.0.1"));
            // A TCP connect can succeed before the listener has accepted, so the accept is awaited
            // separately with a 2 s limit.
            Accept(2);
            return link.GetStream();
        }

        private void Accept(int seconds)
        {
            var accept = peer.AcceptTcpClientAsync();
            Assert.True(accept.Wait(seconds * 1000), "the board was not connected to");
            link = accept.Result;
        }

        private string NextState(int seconds)
        {
            string state;
            // A timeout yields "none", which lets a test assert that no event arrived at all.
            return states.TryTake(out state, seconds * 1000) ? state : "none";
        }

        [Fact]
        public void LinkReconnectsAfterADropAndStaysClosedAfterDisConnect()
        {
            Connect();
            Assert.Equal("127.0.0.1 True", NextState(2));
            Assert.True(board.GetConnectStatus());

            // Closing the socket from the board side simulates a drop. The library must report
            // False within 3 s and then reconnect on its own, which Accept allows 12 s for.
            link.Close();
            Assert.Equal("127.0.0.1 False", NextState(3));
            Assert.False(board.GetConnectStatus());
            Accept(12);
            Assert.Equal("127.0.0.1 True", NextState(12));
            Assert.True(board.GetConnectStatus());

            Assert.True(board.DisConnect("127.0.0.1"));
            Assert.Equal("127.0.0.1 False", NextState(2));
            Assert.False(board.GetConnectStatus());
            // For 6.5 s neither a new pending connection nor any state event may appear, showing
            // that DisConnect stopped the reconnect attempts.
            Thread.Sleep(6500);
            Assert.False(peer.Pending(), "the library connected again after DisConnect");
            Assert.Equal("none", NextState(0));
        }

        [Fact]
        public void ConnectWhereNothingListensFails()
        {
            // With the listener stopped the port refuses connections, yet Connect must still raise
            // a False event.
            peer.Stop();
            Assert.False(board.Connect("127.0.0.1"));
            Assert.Equal("127.0.0.1 False", NextState(2));
            Assert.False(board.GetConnectStatus());
        }

        [Fact]
        public void BoardFramesSplitOverTwoWritesReachDelBoardDataRecv()
        {
            var got = new BlockingCollection<string>();
            board.delBoardDataRecv = (ip, msg) =>
                got.Add(ip + " " + msg.type.ToString("X2") + ": " + Common.ByteToHex(msg.data.Take(msg.len).ToArray()));
            NetworkStream stream = Connect();
            // The frame is 9 bytes: A5 A5, type 01, length 03, payload 11 22 33, then BE EF. The
            // first write stops after the length byte, so the receive side must hold the partial
            // frame until the write 200 ms later completes it.
            byte[] frame = Common.HextoByte("A5 A5 01 03 11 22 33 BE EF");
            stream.Write(frame, 0, 5);
            Thread.Sleep(200);
            stream.Write(frame, 5, 4);
            string message;
            Assert.True(got.TryTake(out message, 3000));
            Assert.Equal("127.0.0.1 01: 11 22 33", message);
        }

        [Fact]
        public void TextAndBarCodeAreSentAsGb2312()
        {
            NetworkStream stream = Connect();
            // Empty text produces no frame, since the first frame read back is the one for "中A1".
            board.DisplayLineX(eLineCmd.Line1, "");
            board.DisplayLineX(eLineCmd.Line1, "中A1");
            board.OpenBarCode("AB");
            // The payload is D6 D0 41 31. The checksum is the complement of 05+04+D6+D0+41+31 =
            // 0x221, whose low byte 21 gives DE. Length 07 counts command, data length, four data
            // bytes and checksum.
            Assert.Equal("A5 A5 01 07 05 04 D6 D0 41 31 DE BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 05 52 02 41 42 28 BE EF", Frames.Read(stream));
        }

        [Fact]
        public void VoiceCommandsAndVolume()
        {
            NetworkStream stream = Connect();
            board.VoiceTTS("中");
            board.VoiceFee(12.5M);
            board.VoicePlate("A1");
            board.VoiceValid(2017, 3, 13);
            board.VoiceRemain(7);
            board.VoicePark(5, 7);
            board.VoiceNote(eVoiceCmd.VC_FEE);
            board.VoiceNote(eVoiceCmd.VC_FORBID);
            board.VoiceNote(eVoiceCmd.VC_ALLOW);
            board.SetVolume(7);
            // Over TCP, voice frames carry type 02, while display, barrier and setting frames
            // carry type 01.
            Assert.Equal("A5 A5 02 05 02 02 D6 D0 55 BE EF", Frames.Read(stream));
            // 12.5 goes out as "  1250": the amount in hundredths, as ASCII right-aligned in six
            // characters.
            Assert.Equal("A5 A5 02 09 03 06 20 20 31 32 35 30 EE BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 02 05 04 02 41 31 87 BE EF", Frames.Read(stream));
            // Year 2017, month 3 and day 13 become the six ASCII digits "170313".
            Assert.Equal("A5 A5 02 09 0A 06 31 37 30 33 31 33 C0 BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 02 06 0E 03 20 20 37 77 BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 02 09 15 06 20 20 20 35 20 37 F8 BE EF", Frames.Read(stream));
            // VC_FEE needs data and is ignored by VoiceNote; VC_FORBID goes out as VC_NOAUTH.
            Assert.Equal("A5 A5 02 04 0B 01 00 F3 BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 02 04 22 01 01 DB BE EF", Frames.Read(stream));
            // SetVolume uses type 01, not the voice type 02, with data 01 07.
            Assert.Equal("A5 A5 01 05 55 02 01 07 A0 BE EF", Frames.Read(stream));
        }

        [Fact]
        public void BarrierAndLamps()
        {
            NetworkStream stream = Connect();
            board.OpenBarrier();
            board.CloseBarrier();
            board.OpenCarQ();
            board.CloseCarQ();
            board.LightOnRedLamb();
            board.LightOnGreenLamb();
            // OpenBarrier sends data 00 and CloseBarrier sends 01. For the car queue and the lamps
            // it is the other way round, so exact bytes are compared, because a swapped byte still
            // carries a valid checksum.
            Assert.Equal("A5 A5 01 04 01 01 00 FD BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 04 01 01 01 FC BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 04 12 01 01 EB BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 04 12 01 00 EC BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 04 54 01 01 A9 BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 04 54 01 00 AA BE EF", Frames.Read(stream));
        }

        [Fact]
        public async Task CommandsSentFromTwoThreadsWhileTheSendTimerDrainsAreQueuedSafely()
        {
            // Each round has a board of its own, so that a queue left broken by one round does not
            // hide a fault in the next; the send timer dequeues all along.
            var start = new Barrier(2);
            // The Barrier makes both tasks begin their 20000 OpenBarrier calls at the same moment,
            // so they overlap on the send queue as much as possible.
            for (int round = 0; round < 10; round++)
            {
                var sdk = new BoardSDK();
                // Only Initialize is called, with no listener behind port 1. A round passes when
                // neither thread's calls throw.
                sdk.Initialize("127.0.0.1", 1, "board", "");
                Action send = () => { start.SignalAndWait(); for (int i = 0; i < 20000; i++) sdk.OpenBarrier(); };
                try
                {
                    await Task.WhenAll(Task.Run(send), Task.Run(send));
                }
                finally
                {
                    // Running UnInitialize in finally stops this board even when a round fails,
                    // before the next round starts.
                    sdk.UnInitialize("127.0.0.1");
                }
            }
        }

        [Fact]
        public void BoardSettings()
        {
            NetworkStream stream = Connect();
            board.SetLedIp("127.0.0.9", "", "127.0.0.1");
            board.SetLedIp("127.0.0.9", "255.0.0.0", "127.0.0.1");
            board.UpdateDateTime();
            board.SetLedColor(2, "绿");
            board.SetInOut("出口");
            board.SetCardInterval(9);
            board.SetAmplier("万能");
            Assert.Equal("A5 A5 01 20 33 1D 31 32 37 2E 30 2E 30 2E 39 20 32 35 35 2E 30 2E 30 2E 30 20 31 32 37 2E 30 2E 30 2E 31 47 BE EF",
                Frames.Read(stream));
            // The time frame depends on the clock. Only its header is compared exactly, and its 14
            // ASCII digits are parsed as yyyyMMddHHmmss and must lie within a minute of now.
            byte[] time = Common.HextoByte(Frames.Read(stream));
            Assert.Equal("A5 A5 01 11 53 0E", Common.ByteToHex(time.Take(6).ToArray()));
            DateTime sent = DateTime.ParseExact(System.Text.Encoding.ASCII.GetString(time, 6, 14), "yyyyMMddHHmmss", null);
            Assert.InRange((DateTime.Now - sent).TotalSeconds, -1, 60);
            Assert.Equal("A5 A5 01 05 34 02 02 01 C6 BE EF", Frames.Read(stream));
            // SetInOut, SetCardInterval and SetAmplier all use command 35 with two data bytes, and
            // the first byte tells them apart: 00, 04 and 08.
            Assert.Equal("A5 A5 01 05 35 02 00 01 C7 BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 05 35 02 04 09 BB BE EF", Frames.Read(stream));
            Assert.Equal("A5 A5 01 05 35 02 08 01 BF BE EF", Frames.Read(stream));
        }
    }
}
