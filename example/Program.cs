/*
 * Runs one demo session against a board. The first argument picks TCP, a serial port or a plate
 * camera's link, and the matching setup runs. Three commands then go out, and the teardown for
 * that same transport runs in reverse order. Link state changes and frames from the board are
 * printed as they arrive. Exit code 0 means the link came up, 1 that it did not, and 2 that the
 * arguments matched no form.
 */
using System;
using System.Linq;
using System.Threading;
using PelteLin;

namespace PelteLin.Example
{
    /// <summary>
    /// Drives a board over the link named on the command line: shows a line of text, speaks a fee
    /// and opens the barrier, then disconnects and releases what it set up.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var board = new BoardSDK();
            board.DeviceStateChangedEvent += (sender, e) =>
                Console.WriteLine("link state: " + e.ip + (e.state ? " connected" : " disconnected"));
            // Only the first msg.len bytes of msg.data are the payload, so the rest of the buffer
            // is cut off before printing.
            board.delBoardDataRecv = (ip, msg) =>
                Console.WriteLine("board " + ip + " says: type " + msg.type.ToString("X2") + ", "
                    + Common.ByteToHex(msg.data.Take(msg.len).ToArray()));

            // QY is only a starting value: TryParse overwrites it in the cam branch, and teardown
            // reads it only on that path.
            eCamType camType = eCamType.QY;
            bool up;
            if (args.Length == 3 && args[0] == "tcp")
            {
                board.Initialize(args[1], int.Parse(args[2]), "board", "");
                up = board.Connect(args[1]);
            }
            else if (args.Length == 2 && args[0] == "com")
            {
                up = board.OpenSerialPort(args[1]);
            }
            else if (args.Length == 3 && args[0] == "cam" && Enum.TryParse(args[1], out camType)
                && Enum.IsDefined(typeof(eCamType), camType))
            {
                // Enum.IsDefined above is needed because TryParse also accepts numeric text that
                // names no member. The static SDK setup comes before the instance's InitializeCam
                // and ConnectCam, and teardown undoes them in the opposite order.
                BoardSDK.InitCamSDK();
                board.InitializeCam();
                up = board.ConnectCam(camType, args[2]);
            }
            else
            {
                Console.WriteLine("usage: PelteLin.Example.exe tcp <ip> <port> | com <port name> | cam <QY|ZS|HX> <ip>");
                return 2;
            }
            Console.WriteLine(up ? "link up" : "link down");

            board.DisplayLineX(eLineCmd.Line1, "欢迎光临");
            board.VoiceFee(12.5M);
            board.OpenBarrier();
            // The pause gives the queued commands time to go out before the link is torn down.
            Thread.Sleep(1000);

            if (args[0] == "tcp")
            {
                board.DisConnect(args[1]);
                board.UnInitialize(args[1]);
            }
            else if (args[0] == "com")
            {
                board.CloseSerialPort(args[1]);
            }
            else
            {
                board.DisconnCam(camType, args[2]);
                board.UnInitializeCam();
                BoardSDK.UnInitCamSDK();
            }
            return up ? 0 : 1;
        }
    }
}
