/*
 * Converts between bytes and hex text or encoded strings, computes one-byte checksums, and builds
 * framed packets. GetProtocol uses mem_copy and CalculateChecksum to lay out A5 A5, type, length,
 * command, payload length, payload, checksum and BE EF, which is the head/type/length/body/end
 * shape that UnPack parses back. The hex helpers differ in separators and case. ByteToHex writes
 * spaced uppercase pairs, byteToHexStr writes unspaced uppercase pairs, and ToHex writes lowercase
 * pairs with optional commas. The parsers accept the matching forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelteLin
{
    public class Common
    {
        /// <summary>
        /// Frame markers and sizes, with the same values UnPack uses, so both must change together.
        /// DATA_FORMAT_SIZE covers the command, payload length and checksum bytes.
        /// SOCKET_MSG_FORMAT_SIZE covers the two head bytes, type, length and the two end bytes.
        /// </summary>
        private const byte SOCKET_MSG_HEAD_0 = 0xA5;
        private const byte SOCKET_MSG_HEAD_1 = 0xA5;
        private const byte SOCKET_MSG_END_0 = 0xBE;
        private const byte SOCKET_MSG_END_1 = 0xEF;    
        private const byte DATA_FORMAT_SIZE = 3;
        private const byte SOCKET_MSG_FORMAT_SIZE = 6;
        /// <summary>
        /// 将hex格式字符串转为byte数组
        /// </summary>
        /// <param name="hexString">hex格式字符串</param>
        /// <returns>byte数组</returns>
        public static byte[] strToToHexByte(string hexString)
        {
            // Spaces anywhere are removed first, so "AB CD" and "ABCD" give the same bytes, while
            // any other non-hex character makes Convert.ToByte throw. Example: "ABC" becomes
            // "AB0C" and yields 0xAB, 0x0C.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
            {
                // Odd-length input gets a 0 before its last digit, so the loop reads whole
                // two-character pairs and that digit becomes a byte of its own.
                hexString = hexString.Insert(hexString.Length - 1, "0");
            }
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return returnBytes;
        }


        /// <summary>
        /// 字符串转16进制字节数组
        /// </summary>
        /// <param name="Hex">带格式字符串 "AA BB CC "最后个字符串要+“ ”：举例“34 MF ”</param>
        /// <returns></returns>
        public static byte[] HextoByte(string Hex)
        {
            // Only leading and trailing whitespace is trimmed. The rest is split on single spaces
            // and every token must convert as base 16, so "34 0F" gives 0x34, 0x0F.
            string hex = Hex.Trim();
            string[] HexList = hex.Split(' ');
            byte[] ReturnBytes = new byte[HexList.Count()];
            for (int i = 0; i < ReturnBytes.Length; i++)
            {
                ReturnBytes[i] = Convert.ToByte(HexList[i], 16);
            }
            return ReturnBytes;
        }

        /// <summary>
        /// 字节数组转换成字符串
        /// </summary>
        /// <param name="bytes">需要转换的字节数组</param>
        public static string ByteToHex(byte[] bytes)
        {
            // A null array yields an empty string. Each byte becomes two uppercase digits plus a
            // space, and the final space is trimmed, so 0x0A, 0xFF gives "0A FF".
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2") + " ";
                }

                returnStr = returnStr.TrimEnd();
            }
            return returnStr;
        }

        /// <summary>
        /// 将字节数组转换成字符串
        /// </summary>
        /// <param name="bytes">需要转换的字节数组</param>
        public static string byteToHexStr(byte[] bytes)
        {
            // Uses the same digits as ByteToHex but with no separator, so 0x0A, 0xFF gives "0AFF".
            // Null yields an empty string.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// 字符串转16进制
        /// </summary>
        /// <param name="s"></param>
        /// <param name="charset"></param>
        /// <param name="fenge"></param>
        /// <returns></returns>
        public static string ToHex(string s, string charset, bool fenge)
        {
            // The odd-length check counts characters, not encoded bytes. With ASCII and fenge set,
            // "a" becomes "a " and gives "61,20". Commas go between bytes but not after the last
            // one.
            if ((s.Length % 2) != 0)
            {
                s += " ";//空格
            }
            System.Text.Encoding chs = System.Text.Encoding.GetEncoding(charset);
            byte[] bytes = chs.GetBytes(s);
            string str = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                // Two digits a byte, so byte 0x0A is written as "0a" once lowercased.
                str += string.Format("{0:X2}", bytes[i]);
                if (fenge && (i != bytes.Length - 1))
                {
                    str += string.Format("{0}", ",");
                }
            }
            return str.ToLower();
        }

        /// <summary>
        /// 汉字转16进制
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string HanToHex(string s)
        {
            // Encodes as GB2312 and reuses ByteToHex, so the result is spaced uppercase pairs.
            byte[] bytes = System.Text.Encoding.GetEncoding("GB2312").GetBytes(s);
            return ByteToHex(bytes);
        }

        /// <summary>
        /// 16进制转字符串
        /// </summary>
        /// <param name="hex"></param>
        /// <param name="charset"></param>
        /// <returns></returns>
        public static string UnHex(string hex, string charset)
        {
            if (hex == null)
                throw new ArgumentNullException("hex");
            // Commas, newlines, backslashes and spaces are stripped, so ToHex output such as
            // "61,20" parses back. Any other stray character makes its pair fail to parse.
            hex = hex.Replace(",", "");
            hex = hex.Replace("\n", "");
            hex = hex.Replace("\\", "");
            hex = hex.Replace(" ", "");
            // Odd-length input gets a 0 before its last digit, which then becomes a byte of its
            // own.
            if (hex.Length % 2 != 0)
            {
                hex = hex.Insert(hex.Length - 1, "0");
            }
            // 需要将 hex 转换成 byte 数组。 
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                try
                {
                    // 每两个字符是一个 byte。 
                    bytes[i] = byte.Parse(hex.Substring(i * 2, 2),
                    System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    // Rethrow an exception with custom message. 
                    throw new ArgumentException("hex is not a valid hex number!", "hex");
                }
            }
            System.Text.Encoding chs = System.Text.Encoding.GetEncoding(charset);
            return chs.GetString(bytes);
        }

        /// <summary>
        /// 和校验（CheckSum）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string CheckSum(string data)
        {
            // Parses the text with HextoByte, so it needs space-separated hex bytes. The bytes are
            // summed modulo 256 and the sum is inverted: "01 02" sums to 0x03 and returns "FC".
            byte[] b = HextoByte(data);
            byte ch = 0;
            foreach (byte by in b)
            {
                ch = (byte)(ch + by);
            }
            ch = (byte)(~ch);
            return ch.ToString("X2");
        }

        /// <summary>
        /// 和校验
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte Checksum(byte[] data)
        {
            // Same sum-and-invert as CheckSum, applied to raw bytes. An empty array returns 0xFF.
            byte ch = 0;
            foreach (byte by in data)
            {
                ch = (byte)(ch + by);
            }
            ch = (byte)(~ch);
            return ch;
        }
        /// <summary>
        /// 内存拷贝
        /// </summary>
        /// <param name="dst">目标内存</param>
        /// <param name="dst_offst">目标内存偏移</param>
        /// <param name="src">源内存</param>
        /// <param name="src_offst">源内存偏移</param>
        /// <param name="len">拷贝数</param>
        public static void mem_copy(byte[] dst, int dst_offst, byte[] src, int src_offst, int len)
        {
            // Copies forward one byte at a time with no bounds check of its own. A range past
            // either array throws IndexOutOfRangeException after the earlier bytes are already
            // copied.
            for (int i = 0; i < len; i++)
            {
                dst[dst_offst++] = src[src_offst++];
            }
        }
        /// <summary>
        /// 计算校验码
        /// </summary>
        /// <param name="Bp_Buffer">源数据</param>
        /// <param name="B_Size">数据长度（不包含校验码）</param>
        /// <returns></returns>
        public static byte CalculateChecksum(byte[] Bp_Buffer, byte B_Size)
        {
            // Sums the first B_Size bytes from the last back to index 0, wrapping modulo 256, then
            // XORs with 0xFF, which for a byte equals inverting it. Example: 0x02, 0x01, 0x10 sum
            // to 0x13 and give 0xEC. Because B_Size is a byte, at most 255 bytes are covered.
            byte B_Checksum = 0;
            while (B_Size-- > 0)
            {
                B_Checksum += Bp_Buffer[B_Size];
            }
            B_Checksum ^= 0xff;
            return B_Checksum;
        }
        /// <summary>
        /// 字符型转字节型
        /// </summary>
        /// <param name="hexStr">字符型的数据</param>
        /// <returns></returns>
        public static byte[] HexStringToBytes(string hexStr)
        {
            // Null or empty input returns an empty array, and only a lowercase "0x" prefix is
            // removed. Unlike strToToHexByte, an odd digit count throws instead of being padded,
            // and spaces are not stripped.
            if (string.IsNullOrEmpty(hexStr)) return new byte[0];
            if (hexStr.StartsWith("0x")) hexStr = hexStr.Remove(0, 2);
            int strLen = hexStr.Length;
            if (strLen % 2 == 1)
            {
                throw new ArgumentException("Invalid length of bytes:" + strLen);
            }
            int byteLen = strLen / 2;
            byte[] bytes = new byte[byteLen];
            for (int i = 0; i < byteLen; i++)
            {
                byte b = byte.Parse(hexStr.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                bytes[i] = b;
            }
            return bytes;
        }
        /// <summary>
        /// Builds a frame of Buf.Length + 9 bytes. Example: Type 0x01, Command 0x02 and Buf {0x10}
        /// give TempData 02 01 10 EC and the frame A5 A5 01 04 02 01 10 EC BE EF. The length byte
        /// counts all of TempData, and the checksum covers every TempData byte before it. Both
        /// length bytes are cast to byte, so larger sizes keep only their low 8 bits.
        /// </summary>
        public static byte[] GetProtocol(byte Type, byte Command, byte[] Buf)
        {
            byte[] TempData = new byte[Buf.Length + DATA_FORMAT_SIZE];
            byte[] Package = new byte[Buf.Length + DATA_FORMAT_SIZE + SOCKET_MSG_FORMAT_SIZE];
            Package[0] = SOCKET_MSG_HEAD_0;
            Package[1] = SOCKET_MSG_HEAD_1;
            Package[2] = Type;
            Package[3] = (byte)TempData.Length;
            TempData[0] = Command;
            TempData[1] = (byte)Buf.Length;
            mem_copy(TempData, 2, Buf, 0, Buf.Length);
            byte CheckSum = CalculateChecksum(TempData, (byte)(Buf.Length + 2));
            TempData[Buf.Length + 2] = CheckSum;
            mem_copy(Package, 4, TempData, 0, TempData.Length);
            Package[TempData.Length + 4] = SOCKET_MSG_END_0;
            Package[TempData.Length + 5] = SOCKET_MSG_END_1;
            return Package;
        }
    }
}
