/*
 * Reads one whole frame from a stream and returns it as space-separated hex, so that tests can
 * compare exact bytes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PelteLin;

namespace PelteLin.Tests
{
    /// <summary>
    /// Reads what a board would receive: one frame A5 A5 type len ... BE EF at a time.
    /// </summary>
    internal static class Frames
    {
        public static string Read(Stream board)
        {
            Task<string> read = Task.Run(() =>
            {
                byte[] head = ReadExact(board, 4);
                // head[3] is the length byte. That many bytes follow it, plus the two-byte end
                // marker BE EF.
                byte[] rest = ReadExact(board, head[3] + 2);
                return Common.ByteToHex(head) + " " + Common.ByteToHex(rest);
            });
            // The read runs on a task so that a frame that never arrives fails after 5 s instead
            // of blocking the test.
            if (!read.Wait(5000))
                throw new TimeoutException("no frame reached the board");
            return read.Result;
        }

        private static byte[] ReadExact(Stream board, int count)
        {
            byte[] data = new byte[count];
            // Stream.Read may return fewer bytes than asked for, so this loops until count bytes
            // have arrived. A return of 0 means the stream has closed.
            for (int got = 0; got < count; )
            {
                int n = board.Read(data, got, count - got);
                if (n <= 0)
                    throw new EndOfStreamException();
                got += n;
            }
            return data;
        }
    }
}
