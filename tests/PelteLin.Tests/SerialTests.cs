/*
 * Needs socat on the path. The constructor starts it to create two linked pseudo-terminals, A and
 * B, in a fresh temp folder. The board opens A and the test reads what arrives on B. Dispose kills
 * socat, waits for it to exit and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    /// <summary>
    /// BoardSDK over a serial port: a socat pty pair plays the line, the board reads the other end.
    /// </summary>
    public class SerialTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "peltelin-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public SerialTests()
        {
            Directory.CreateDirectory(dir);
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + dir + "/A pty,raw,echo=0,link=" + dir + "/B") { UseShellExecute = false });
            // socat creates the links after it starts, so this waits up to 50 × 100 ms = 5 s for
            // both before a test uses them.
            for (int i = 0; i < 50 && !(File.Exists(dir + "/A") && File.Exists(dir + "/B")); i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CommandsAreWrittenToTheSerialPortAtOnce()
        {
            var board = new BoardSDK();
            Assert.True(board.OpenSerialPort(dir + "/A"));
            using (FileStream line = new FileStream(dir + "/B", FileMode.Open, FileAccess.Read))
            {
                board.DisplayLineX(eLineCmd.Line2, "AB");
                board.SetVolume(7);
                // Over the serial port the display frame and the volume frame both carry type 03.
                Assert.Equal("A5 A5 03 05 06 02 41 42 74 BE EF", Frames.Read(line));
                Assert.Equal("A5 A5 03 05 55 02 01 07 A0 BE EF", Frames.Read(line));
            }
            Assert.True(board.CloseSerialPort(dir + "/A"));
        }

        [Fact]
        public void OpeningAMissingPortFails()
        {
            // A path with nothing behind it makes OpenSerialPort return false rather than throw.
            Assert.False(new BoardSDK().OpenSerialPort(dir + "/none"));
        }
    }
}
