/*
 * Sends through UdpBroadCast on loopback and checks that its own receive loop gets each datagram.
 * A List<byte> is wrapped in a small frame, a byte array goes out as it is, an empty list is
 * refused, and sending after UnInit fails.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    public class UdpBroadCastTests
    {
        [Fact]
        public void FramesAndRawBytesReachTheReceiveLoop()
        {
            int port;
            // Binding port 0 and then closing the socket yields a port that was free a moment
            // earlier, for both sender and receiver.
            using (var free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
            var udp = new UdpBroadCast { SendAddress = IPAddress.Loopback };
            var received = new BlockingCollection<string>();
            // The callback passed to InitRecv is the receive loop itself, and it runs until
            // Recieve throws after UnInit.
            udp.InitRecv(port, () =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        received.Add(Common.ByteToHex(udp.Recieve(ref from)));
                    }
                }
                catch (System.Exception)
                {
                    // UnInit closed the receiver: the loop ends.
                }
            });
            udp.InitSend(port);

            var list = new List<byte> { 0x01, 0x02 };
            // Send wraps the list in place: AA, the count 02, the bytes, checksum FC (the
            // complement of 01+02), then BB.
            Assert.True(udp.Send(list));
            Assert.Equal("AA 02 01 02 FC BB", Common.ByteToHex(list.ToArray()));
            // An empty list sends nothing, since the next datagram received is the raw array.
            Assert.False(udp.Send(new List<byte>()));
            Assert.True(udp.Send(new byte[] { 0x09, 0x08 }));
            string got;
            Assert.True(received.TryTake(out got, 3000));
            Assert.Equal("AA 02 01 02 FC BB", got);
            Assert.True(received.TryTake(out got, 3000));
            Assert.Equal("09 08", got);

            udp.UnInit();
            Assert.False(udp.Send(new byte[] { 0x01 }));
        }
    }
}
