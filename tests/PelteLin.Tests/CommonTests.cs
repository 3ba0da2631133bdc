/*
 * Checks the static helpers in Common against fixed inputs: frame building, the three checksum
 * variants, hex and text conversions, and the rejection of malformed hex.
 */
using System;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    public class CommonTests
    {
        [Fact]
        public void GetProtocolFramesCommandPayloadAndChecksum()
        {
            byte[] frame = Common.GetProtocol(1, 5, new byte[] { 0x01, 0x02 });
            // F5 is the complement of 05+02+01+02 = 0A. Length 05 counts command, data length, the
            // two data bytes and the checksum.
            Assert.Equal("A5 A5 01 05 05 02 01 02 F5 BE EF", Common.ByteToHex(frame));
        }

        [Fact]
        public void ChecksumsAreTheComplementOfTheByteSum()
        {
            // 01+02 = 03, whose complement is FC. An empty array sums to 0, which gives FF.
            Assert.Equal("FC", Common.CheckSum("01 02"));
            Assert.Equal(0xFC, Common.Checksum(new byte[] { 0x01, 0x02 }));
            Assert.Equal(0xFF, Common.Checksum(new byte[0]));
            // Only the first B_Size bytes count.
            Assert.Equal(0xFC, Common.CalculateChecksum(new byte[] { 0x01, 0x02, 0x09 }, 2));
            // 80+7F = FF, whose complement is 00.
            Assert.Equal(0x00, Common.CalculateChecksum(new byte[] { 0x80, 0x7F }, 2));
        }

        [Fact]
        public void HexConversionsRoundTrip()
        {
            Assert.Equal(new byte[] { 0xA5, 0x0B }, Common.strToToHexByte("A5 0B"));
            // Leading and trailing spaces are ignored.
            Assert.Equal(new byte[] { 0xAA, 0x0B }, Common.HextoByte(" AA 0B "));
            Assert.Equal("AA 0B", Common.ByteToHex(new byte[] { 0xAA, 0x0B }));
            Assert.Equal("AA0B", Common.byteToHexStr(new byte[] { 0xAA, 0x0B }));
            Assert.Equal("", Common.ByteToHex(null));
            // ToHex with these arguments separates bytes with commas and adds a space byte 20
            // after the text.
            Assert.Equal("41,42,43,20", Common.ToHex("ABC", "ASCII", true));
            Assert.Equal("D6 D0", Common.HanToHex("中"));
            // UnHex treats commas and spaces alike as byte separators.
            Assert.Equal("中A", Common.UnHex("D6,D0 41", "GB2312"));
            // A lone last digit is a byte of its own.
            Assert.Equal("AB\u0003", Common.UnHex("41423", "ASCII"));
            // The 0x prefix is skipped. Unlike UnHex, HexStringToBytes rejects an odd digit count.
            Assert.Equal(new byte[] { 0x0A, 0x0B }, Common.HexStringToBytes("0x0A0B"));
            Assert.Empty(Common.HexStringToBytes(""));

            byte[] dst = new byte[4];
            // Two bytes are copied from source index 1 to destination index 1, and the other
            // destination bytes stay zero.
            Common.mem_copy(dst, 1, new byte[] { 7, 8, 9 }, 1, 2);
            Assert.Equal(new byte[] { 0, 8, 9, 0 }, dst);
        }

        [Fact]
        public void MalformedHexIsRefused()
        {
            ArgumentException e = Assert.Throws<ArgumentException>(() => Common.UnHex("4G", "ASCII"));
            Assert.Equal("hex", e.ParamName);
            Assert.Throws<ArgumentNullException>(() => Common.UnHex(null, "ASCII"));
            Assert.Throws<ArgumentException>(() => Common.HexStringToBytes("ABC"));
        }
    }
}
