using System;
using System.IO;
using System.Threading;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    /// <summary>
    /// BoardSDK through a plate camera's RS485 link; the stand-in for the camera SDKs writes what
    /// the camera would put on its RS485 line to the file that CAMERA_STUB_OUT names.
    /// </summary>
    public class CamTests : IDisposable
    {
        private const string Line1AB = "A5 A5 03 05 05 02 41 42 75 BE EF";
        private readonly string rs485 = Path.GetTempFileName();
        private readonly BoardSDK board = new BoardSDK();

        public CamTests()
        {
            Environment.SetEnvironmentVariable("CAMERA_STUB_OUT", rs485);
            BoardSDK.InitCamSDK();
            board.InitializeCam();
        }

        public void Dispose()
        {
            board.UnInitializeCam();
            BoardSDK.UnInitCamSDK();
            File.Delete(rs485);
        }

        /// <summary>
        /// What reached the camera's RS485 line once the send timer has had time to drain.
        /// </summary>
        private string[] Sent()
        {
            Thread.Sleep(500);
            return File.ReadAllLines(rs485);
        }

        [Theory]
        [InlineData(eCamType.QY)]
        [InlineData(eCamType.ZS)]
        [InlineData(eCamType.HX)]
        public void CommandsGoOutOnTheCamerasRs485LineWhileItIsConnected(eCamType type)
        {
            Assert.False(board.ConnectCam(type, ""));
            Assert.True(board.ConnectCam(type, "127.0.0.1"));
            board.DisplayLineX(eLineCmd.Line1, "AB");
            Assert.Equal(new[] { type + " " + Line1AB }, Sent());

            Assert.True(board.DisconnCam(type, "127.0.0.1"));
            board.DisplayLineX(eLineCmd.Line1, "AB");
            Assert.Single(Sent());
        }

        [Theory]
        [InlineData(eCamType.QY)]
        [InlineData(eCamType.ZS)]
        [InlineData(eCamType.HX)]
        public void ACameraClearedUpOrDisconnectedTakesNoMoreData(eCamType type)
        {
            var cam = new Cam(type, "127.0.0.1", "gate");
            Assert.True(board.AddCam_OffLine(cam));
            byte[] frame = Common.HextoByte(Line1AB);
            cam.Send485Data(frame);
            cam.ClearUp();
            cam.Send485Data(frame);

            Assert.True(board.AddCam_OffLine(cam));
            cam.Send485Data(frame);
            Assert.True(board.DisConnCamera_OffLine(cam));
            cam.Send485Data(frame);
            Assert.Equal(new[] { type + " " + Line1AB, type + " " + Line1AB }, File.ReadAllLines(rs485));
        }
    }
}
