/*
 * Feeds hex bytes into UnPack.socket_msg_pre_parse with its own sock_cache and records each
 * DataRecv as "type:payload". Incoming frames are A5 A5, type, payload length, payload, BE EF,
 * with no checksum. The tests cover frames split across calls, junk before a head, an over-long
 * length, a bad end marker and input larger than the cache.
 */
using System.Collections.Generic;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    public class UnPackTests
    {
        private readonly UnPack unPack = new UnPack();
        private readonly List<string> frames = new List<string>();

        public UnPackTests()
        {
            // recv_msg is reused for every frame, so each one is copied out as text.
            unPack.DataRecv += msg =>
            {
                byte[] payload = new byte[msg.len];
                System.Array.Copy(msg.data, payload, msg.len);
                frames.Add(msg.type.ToString("X2") + ":" + Common.ByteToHex(payload));
            };
        }

        private void Feed(string hex)
        {
            byte[] data = Common.HextoByte(hex);
            // Passing unPack.sock_cache keeps partial bytes between calls, which is what lets a
            // frame fed one byte at a time be joined.
            unPack.socket_msg_pre_parse(unPack.sock_cache, data, data.Length);
        }

        [Fact]
        public void FrameSplitAnyhowIsJoined()
        {
            foreach (string b in "A5 A5 01 03 11 22 33 BE EF".Split(' '))
                Feed(b);
            Assert.Equal(new[] { "01:11 22 33" }, frames);
        }

        [Fact]
        public void BytesBeforeTheHeadAreDroppedAndFramesInOneReadAreSplit()
        {
            Feed("00 A5 11 A5 A5 02 01 44 BE EF A5 A5 03 00 BE EF");
            // 00, the lone A5 and 11 are dropped. A frame with length 00 still raises DataRecv,
            // with an empty payload.
            Assert.Equal(new[] { "02:44", "03:" }, frames);
        }

        [Fact]
        public void OverlongLengthIsRefusedAndParsingResynchronises()
        {
            // Length 81 (129) is refused, and parsing resumes at the next A5 A5 in the same input.
            Feed("A5 A5 01 81 A5 A5 02 01 44 BE EF");
            Assert.Equal(new[] { "02:44" }, frames);
        }

        [Fact]
        public void WrongEndMarkerIsSkipped()
        {
            // BE 00 is not the end marker, so this frame is dropped and the frame in the next call
            // is still parsed.
            Feed("A5 A5 01 01 33 BE 00");
            Feed("A5 A5 02 01 44 BE EF");
            Assert.Equal(new[] { "02:44" }, frames);
        }

        [Fact]
        public void StreamLongerThanTheRingIsParsedInChunks()
        {
            var stream = new List<byte>();
            // 250 frames of 10 bytes make 2500 bytes, all passed in one call.
            for (int i = 0; i < 250; i++)
                stream.AddRange(Common.HextoByte("A5 A5 01 04 0A 0B 0C 0D BE EF"));
            unPack.socket_msg_pre_parse(unPack.sock_cache, stream.ToArray(), stream.Count);
            Assert.Equal(250, frames.Count);
            Assert.All(frames, f => Assert.Equal("01:0A 0B 0C 0D", f));
        }
    }
}
