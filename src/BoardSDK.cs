/*
 * Drives one display and voice board by building command packets with Common.GetProtocol and
 * sending them over a TCP socket, through a camera's RS-485 channel, or over a local serial port,
 * depending on CommType. Initialize wires the UnPack parser, the socket delegates and the serial
 * handler, and starts the send timer; Connect then makes a blocking first connection, and a
 * 5-second reconnect timer keeps retrying after failures or drops. Received TCP bytes flow from
 * OnReceiveCallback through socketDataArrivalHandler into UnPack, whose parsed messages reach
 * delBoardDataRecv through FormatDataRecv. The public command methods encode their arguments and
 * pass them to SendLedDisplayX, SendLedVoice or SendLedFunc, which queue packets for Tcp and Rs485
 * and write Com packets at once. SendTimerTick drains that queue one packet per tick, while
 * IsconnectSuccess, closed and theSocket carry the connection state shared by callers, timer
 * threads and socket callbacks.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.IO;
using System.IO.Ports;
using Camera;
using System.Threading;

/*
 * 强制规定，包体字节数必须为偶数，否则，网络消息分拆后，会出现乱码
 */
namespace PelteLin
{
    /// <summary>
    /// Holds the state for one board, so each board needs its own instance. Initialize must run
    /// before Connect, because it creates reconnTimer, which the connect path starts on failure.
    /// </summary>
    public class BoardSDK
    {
        /// <summary>
        /// 显示屏下发消息回调函数声明
        /// </summary>
        /// <param name="ip">主机IP</param>
        /// <param name="msg">消息数据</param>
        public delegate void BoardDataRecv(String ip,socket_msg msg);

        #region 局部变量
        /// <summary>
        /// The first byte passed to Common.GetProtocol selects the target. TCP packets use 1 for
        /// the display and 2 for the speaker, while the RS-485 and serial paths both use 3 and 4.
        /// </summary>
        private const byte CMD_TCP_LED = 1;
        private const byte CMD_TCP_SPK = 2;
        private const byte CMD_485_LED = 3;
        private const byte CMD_485_SPK = 4;

        public string Ip = "192.168.1.100";
        public int Port = 5000;
        public string Name = "显示屏";
        public string Password = "";
		/// <summary>
		/// Reset before each first-connect attempt and set by connectedCallback, so that
		/// socket_create_connect can wait at most 1000 ms for the outcome.
		/// </summary>
		ManualResetEvent TimeoutObject = new ManualResetEvent(false);
        /// <summary>
        /// Shared by connectedCallback and reconnectedCallback, so only one of them at a time
        /// updates IsconnectSuccess and runs the follow-up handlers.
        /// </summary>
        private Object lockerIsConnectSuccess = new Object();
        /// <summary>
        /// Only one receive is outstanding at a time. OnReceiveCallback copies the bytes out before
        /// posting the next receive into this same 2048-byte buffer.
        /// </summary>
        private Byte[] RxBuf = new Byte[2048];
        /// <summary>
        /// True while no connect attempt is pending, and false from the moment socket_reConnect
        /// starts one. ReconnTimer_Elapsed reads it to decide between starting a new attempt and
        /// closing the previous unfinished one.
        /// </summary>
        private Boolean closed = true;
        /// <summary>
        /// Guards theSocket.Send, so a packet from the send timer and one from a direct socket_send
        /// call cannot interleave their bytes on the stream.
        /// </summary>
        Object locker = new Object();

        SerialPort ComDevice = new SerialPort();
        /// <summary>
        /// Producers enqueue finished packets from any thread. SendTimerTick removes them in FIFO
        /// order, one per tick.
        /// </summary>
        Queue CommQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// Set to Tcp by Initialize, Com by OpenSerialPort and Rs485 by ConnectCam. It picks both
        /// the packet prefix and the transport, and the queue reads it again at send time.
        /// </summary>
        public eCommType CommType = eCommType.Tcp;

        UnPack unPack = null;

        
        /// <summary>
        /// When this is null, parsed incoming messages are discarded.
        /// </summary>
        public BoardDataRecv delBoardDataRecv = null;  /*数据接收回调*/

        /*连接控制回调声明*/
        // 定义事件通知的回调函数类型
        public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);
        /// <summary>
        /// 连接状态发生变化时的回调事件
        /// </summary>
        public event StateChangedEventHandler DeviceStateChangedEvent;

        /// <summary>
        /// 触发函数，主调函数：ConnectedHandler()/DisconnectHandler()
        /// 如果当前Socket状态发生变化，会触发此函数通知app层国内连接的状态
        /// 对于SDK无需进行任何处理，由客户可以根据实际情况处理自身和显示屏的关系
        /// </summary>
        /// <param name="e"></param>
        public void OnDeviceStateChangedEvent(StateChangedEventArgs e)
        {
            if (DeviceStateChangedEvent != null)
            {
                // Handlers run on the calling thread: the reconnect timer, a socket connect or
                // receive callback, or the caller of DisConnect or UnInitialize.
                DeviceStateChangedEvent(this, e);
            }
        }
        /// <summary>
        /// Socket事件通知的函数类型，原本函数无此声明，是因为函数回调过程中使用了异步回调通知类型，导致代码难以阅读和跟踪。
        /// 因此强制定义为Socket事件通知的回调函数类型
        /// </summary>
        /// <param name="data"></param>
        private delegate void delSocketDataArrival(byte[] data);
        private delegate void delSocketDisconnected();
        /// <summary>
        /// Both delegates are assigned in Initialize and stay null until then. OnReceiveCallback
        /// checks for null before it invokes them.
        /// </summary>
        private delSocketDataArrival socketDataArrival;
        private delSocketDisconnected socketDisconnected;


        /// <summary>
        /// OGSDK实例化和初始化的函数
        /// </summary>
        /// <param name="ip">显示屏IP</param>
        /// <param name="port">显示屏端口</param>
        /// <param name="name">显示屏名称（没有作用，用户可以在界面上通过设备来进行关系）</param>
        /// <param name="pw">显示屏密码（SDK暂无使用）</param>
        /// <returns>当前初始化的状态</returns>
        public bool Initialize(string ip, int port, string name, string pw)
        {
            // Only stores the endpoint and switches to TCP mode; no socket is opened until
            // Connect.
            CommType = eCommType.Tcp;
            Name = name;
            Password = pw;
            this.Ip = ip;
            this.Port = port;
            // Each parsed message from UnPack is handed to FormatDataRecv, which forwards it with
            // this board's Ip.
            unPack = new UnPack();
            unPack.DataRecv += new UnPack.DelDataRecv(FormatDataRecv);
            socketDataArrival = new delSocketDataArrival(socketDataArrivalHandler);
            socketDisconnected = new delSocketDisconnected(socketDisconnectedHandler);
            ComDevice.DataReceived += new SerialDataReceivedEventHandler(Com_DataReceived);
            // The reconnect timer is created stopped, while InitSendTimer starts the queue loop at
            // once.
            InitReconnTimer();
            InitSendTimer();
            return true;
        }

        public bool OpenSerialPort(string portName)
        {
            // The mode switches to Com before the open is attempted, so it stays Com even when
            // opening fails.
            CommType = eCommType.Com;
            // An already open port is left as it is, with no change of name or settings, and
            // counts as success.
            if (!ComDevice.IsOpen == true)
            {
                ComDevice.PortName = portName;
                // The line settings are fixed at 115200 baud, 8 data bits, no parity and one stop
                // bit.
                ComDevice.BaudRate = 115200;
                ComDevice.Parity = Parity.None;
                ComDevice.DataBits = 8;
                ComDevice.StopBits = StopBits.One;
                try
                {
                    ComDevice.Open();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
        public bool CloseSerialPort(string portName)
        {
            // Closing a port that is not open counts as success. CommType is not changed here.
            if (ComDevice.IsOpen == true)
            {
                try
                {
                    ComDevice.Close();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
                return true;
        }
        private void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] rxBuffer = new byte[ComDevice.BytesToRead];
            ComDevice.Read(rxBuffer, 0, rxBuffer.Length);
            if (rxBuffer.Length > 0)
            {
                byte line = rxBuffer[0];
            }
        }
        /// <summary>
        /// Writes synchronously on the caller's thread. It returns false when the port is closed or
        /// when Write throws.
        /// </summary>
        private bool ComSendData(byte[] data)
        {
            if (ComDevice.IsOpen == true)
            {
                try
                {
                    ComDevice.Write(data, 0, data.Length);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// OGSDK释放函数
        /// </summary>
        /// <param name="ip">悬死屏IP</param>
        /// <returns>释放操作状态</returns>
		public bool UnInitialize(string ip){
            // Both timers are disposed before the socket is closed, so neither queue sends nor
            // reconnects can run during or after the shutdown.
            try
            {
                if (reconnTimer != null)
                    reconnTimer.Dispose();
            }
            catch (Exception)
            { }

            try
            {
                if (sendTimer != null)
                    sendTimer.Dispose();
            }
            catch (Exception)
            { }

            /*关闭Socket连接*/
            try
            {
                if (theSocket != null)
                    SocketClose();
            }
            catch (Exception)
            { }
            // Returns true whatever happened, because every failure is caught and ignored.
            return true;
        }

        /// <summary>
        /// OGSDK连接操作函数
        /// </summary>
        /// <param name="ip">显示屏IP</param>
        /// <returns>当前连接操作状态</returns>
        public bool Connect(string ip)
        {
            Ip = ip;
            // With no socket this performs the blocking first connect. Once a socket exists, even
            // one left over from a failed first attempt, it only reports the current flag while
            // the reconnect timer does the retrying.
            if (theSocket == null)
            {                
                return socket_create_connect();//采取阻塞方式连通
            }
            else
            {
                if (IsconnectSuccess == true)
                    return true;
                else
                    return false;
            }  
        }

        /// <summary>
        /// OGSDK连接断开函数
        /// </summary>
        /// <param name="ip">显示屏IP</param>
        /// <returns>当前连接断开操作状态</returns>
        public bool DisConnect(string ip)
        {
            Ip = ip;
            // Also with no socket, SocketClose still raises a disconnected event and returns true,
            // because the null-socket exceptions are caught inside it.
            return SocketClose();
        }
        /// <summary>
        /// 查询当前连接状态的函数
        /// </summary>
        /// <returns>连接状态</returns>
        public bool GetConnectStatus()
        {
            // Reflects the last connect callback, drop or explicit close. There is no separate
            // check of the socket itself.
            return IsconnectSuccess;
        }

        /// <summary>
        /// 数据接收的回调函数
        /// </summary>
        /// <param name="msg">消息体</param>
		private void FormatDataRecv(socket_msg msg) {
            if (delBoardDataRecv != null)
                delBoardDataRecv(Ip, msg);
        }
        #endregion
        #region Socket通信
        #region Reconnect&KeepAlive
        /// <summary>
        /// 重连定时器
        /// </summary>
        private void InitReconnTimer()
        {
            // The 5000 ms timer is one-shot (AutoReset false). The elapsed handler restarts it
            // only while not connected, so reaching the connected state ends the retry loop.
            reconnTimer = new System.Timers.Timer(5000);
            reconnTimer.AutoReset = false;
            this.reconnTimer.Elapsed += new ElapsedEventHandler(ReconnTimer_Elapsed);
            reconnTimer.Stop();
        }

        /// <summary>
        /// 重连定时器的回调函数
        /// </summary>
        private void ReconnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // reconnectedCallback only sets the flag, so on the first tick after a successful
                // reconnect this finishes the job: keep-alive, the receive loop and the connected
                // event. The timer is then not restarted.
                if (IsconnectSuccess)
                {
                    ConnectedHandler();
                }
                else
                {
                    // The attempts alternate. If an attempt starts at t and is still not connected
                    // at t+5 s, that tick closes it, and the tick at t+10 s starts a fresh one.
                    if (closed)
                        socket_reConnect();
                    else
                        Socket_reClose();
                    reconnTimer.Start();
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Socket创建后的KeepAlive保活函数
        /// </summary>
        private void StartKeepAlive()
        {
            // Applies the keep-alive settings to the current socket. Any exception is ignored, and
            // the connection goes on without keep-alive.
            try
            {
                //初始化KeepAlive保活机制，创建时调用
                Byte[] keepAlive = new Byte[] {
                1, 0, 0, 0,     //0/1值, 是否启用Keep-Alive
                136, 19, 0, 0,  //当经过5000 millisecond时, 则开始侦测网络连接状态
                232, 3, 0, 0   //若没有收到回应, 则每1000 millisecond继续侦测
            };
                theSocket.IOControl(IOControlCode.KeepAliveValues, keepAlive, null);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Socket创建前的KeepAlive保活函数
        /// </summary>
        private void StopKeepAlive()
        {
            // Called from DisconnectHandler. Exceptions, for example on a socket that is already
            // closed or null, are ignored.
            try
            {
                //初始化KeepAlive保活机制，Close前调用
                Byte[] keepAlive = new Byte[] {
                0, 0, 0, 0,     //0/1值, 是否启用Keep-Alive
                136, 19, 0, 0,  //当经过5000 millisecond时, 则开始侦测网络连接状态
                232, 3, 0, 0   //若没有收到回应, 则每1000 millisecond继续侦测
            };
                theSocket.IOControl(IOControlCode.KeepAliveValues, keepAlive, null);
            }
            catch (Exception)
            { }
        }
        #endregion
        #region Reconnect

        /// <summary>
        /// 首次连接函数，阻塞方式
        /// </summary>
        /// <returns>连接状态</returns>
        private bool socket_create_connect()
        {
            // Returns true only if the connect callback signals within 1000 ms and reports
            // success. A completion after the wait still runs connectedCallback, so the board can
            // become connected after this has returned false.
            try
            {
                //正常连接，采取阻塞方调用BeginConnect
                IPAddress ip = IPAddress.Parse(Ip);
                IPEndPoint ipEndPoint = new IPEndPoint(ip, Port);
                //创建Socket
                theSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Number of milliseconds after which the SEND operation has to be terminated
                theSocket.SendTimeout = 1000;
                // Clears a signal left by an earlier attempt, so that this wait cannot be
                // satisfied by an old result.
                TimeoutObject.Reset();
                try
                {
                    // Passing the socket as state makes the callback end the connect on the socket
                    // that began it, even if theSocket has been replaced since.
                    theSocket.BeginConnect(ipEndPoint, new AsyncCallback(connectedCallback), theSocket);
                }
                catch (Exception)
                {
                    // BeginConnect can throw synchronously, for example on an unreachable
                    // endpoint. The timer is then started so that retries continue.
                    reconnTimer.Start();
                    return false;
                }
                if (TimeoutObject.WaitOne(1000, false))
                {
                    if (IsconnectSuccess == true)
                        return true;
                    else
                    {
                        // A failed callback has already started the timer through
                        // DisconnectHandler(true); this Start covers the same retry.
                        reconnTimer.Start();
                        return false;
                    }

                }
                else
                {
                    reconnTimer.Start();
                    return false;
                }
            }
            catch (Exception)
            {
                // When IPAddress.Parse fails on a malformed Ip, or the socket cannot be created,
                // this returns false without starting the reconnect timer.
                return false;
            }
        }


        /// <summary>
        /// 断链重新创建函数
        /// </summary>
        /// <returns>重建创建连接状态</returns>
        private bool socket_reConnect()
        {
            // Marks an attempt as pending before anything can fail. If parsing throws, the next
            // tick takes the Socket_reClose branch and the tick after that tries again.
            closed = false;
            try
            {
                //正常连接，采取阻塞方调用BeginConnect
                IPAddress ip = IPAddress.Parse(Ip);
                IPEndPoint ipEndPoint = new IPEndPoint(ip, Port);
                // The socket of the first connect, or of a link that dropped, is closed here;
                // Socket_reClose has already closed and cleared any other.
                if (theSocket != null)
                    theSocket.Close();
                //创建Socket
                theSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                theSocket.SendTimeout = 1000;
                try
                {
                    // True here only means the attempt was started; ReconnTimer_Elapsed ignores
                    // the result and checks IsconnectSuccess on its next tick.
                    theSocket.BeginConnect(ipEndPoint, new AsyncCallback(reconnectedCallback), theSocket);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Socket通信数据发送函数
        /// </summary>
        /// <param name="sendBuffer">待发送的数据包</param>
        /// <returns>发送的状态</returns>
        public bool socket_send(byte[] sendBuffer)
        {
            // Sends right away on the caller's thread and bypasses the queue. It returns false
            // whenever the flag says not connected.
            if (checkSocketState())
            {
                return SendData(sendBuffer);
            }
            else
                return false;
        }
        #endregion
        #region ConnectRecAsyncBack
        /// <summary>
        /// Socket通信连接成功时的回调函数
        /// </summary>
        private void ConnectedHandler() {
                try
                {
                    // Keep-alive comes first and the first receive is posted before the app is
                    // told about the connection, so data arriving right after the event is not
                    // missed. If BeginReceive throws, the connected event is not raised.
                    StartKeepAlive();
                    //KeepAlive机制保保存连接，仅仅在用户加载和断线后有效，放行前一次成功连接会导致保活不成功
                    StartReceiveCallback();                     //异步接收机制
                    OnDeviceStateChangedEvent(new StateChangedEventArgs(Ip, true));
                }
                catch (Exception)
                {
                }
            }

        /// <summary>
        /// Socket通信断线时的回调函数
        /// </summary>
        /// <param name="restart"></param>
		private void DisconnectHandler(bool restart) {
				// The restart flag is true for failures and drops, which keeps the retry loop
				// going, and false for an explicit close, which stops it.
				try {
                    StopKeepAlive();
					OnDeviceStateChangedEvent(new StateChangedEventArgs(Ip,false));
                    if (restart)
                        reconnTimer.Start();
                    else
                        reconnTimer.Stop();
				}
				catch ( Exception ) 
				{
                }
            }

        /// <summary>
        /// 首次连接成功时的回调函数
        /// </summary>
        /// <param name="iar">异步数据结构</param>
        private void connectedCallback(IAsyncResult iar)
        {
			bool lockWasTaken = false;
			try {
				// The lockWasTaken pattern ensures Exit runs only when Enter actually acquired the
				// lock, even if an exception interrupts acquisition.
				System.Threading.Monitor.Enter(lockerIsConnectSuccess, ref lockWasTaken);
				Socket handler = (Socket)iar.AsyncState;
				try {
					handler.EndConnect(iar);		//阻塞等待连接成功
                    IsconnectSuccess = true;
					ConnectedHandler();			//连接成功，触发业务处理函数
				} catch(Exception e) {
					SockErrorStr = e.ToString();
                    IsconnectSuccess = false;
					DisconnectHandler(true);	//连接失败，触发业务处理函数
				} finally {
					// Set in finally, so the waiting socket_create_connect wakes on both success
					// and failure.
					TimeoutObject.Set();
				}
			} finally {
				if (lockWasTaken) System.Threading.Monitor.Exit(lockerIsConnectSuccess);
			}
            
        }

        /// <summary>
        /// 断线重连的回调函数
        /// </summary>
        /// <param name="iar"></param>
        private void reconnectedCallback(IAsyncResult iar)
        {
			// A failed reconnect only leaves the flag false. The timer, already restarted by
			// ReconnTimer_Elapsed, handles the next step.
			bool lockWasTaken = false;
			try {
				System.Threading.Monitor.Enter(lockerIsConnectSuccess, ref lockWasTaken);
				Socket handler = (Socket)iar.AsyncState;
				try {
					handler.EndConnect(iar);		//阻塞等待连接成功
                    IsconnectSuccess = true;
				} catch {
					IsconnectSuccess = false;
				} 
			} finally {
				if (lockWasTaken) System.Threading.Monitor.Exit(lockerIsConnectSuccess);
			}            
        }
        #endregion
        #region ReceiveSendAsyncBack
        /// <summary>
        /// 异步接收回调，开始接收动作
        /// </summary>
        private void StartReceiveCallback()
        {
            // When theSocket is null or closed this throws, and ConnectedHandler catches it.
            theSocket.BeginReceive(RxBuf, 0, RxBuf.Length, SocketFlags.None, new AsyncCallback(OnReceiveCallback), theSocket);
        }

        /// <summary>
        /// 异步数据接收时的回调函数
        /// </summary>
        /// <param name="ar"></param>
        private void OnReceiveCallback(IAsyncResult ar)
        {
            try
            {
                Socket handle = (Socket)ar.AsyncState;
                // A result of 0 means the peer closed the connection gracefully. For example, 300
                // received bytes are copied into a new 300-byte array before RxBuf is reused.
                int numBytesRec = handle.EndReceive(ar);    //接收到的数据量
                if (numBytesRec > 0)                        //如果接收到数据，则触发数据处理函数
                {
                    byte[] rxBuffer = new byte[numBytesRec];
                    Array.ConstrainedCopy(RxBuf, 0, rxBuffer, 0, numBytesRec);
                    if (socketDataArrival != null)
                        socketDataArrival(rxBuffer);//此处回调会导致函数重入，参考BeginInvoke来对回调进行拆分
                }
                else if (theSocket.Connected && socketDisconnected != null)
                {
                    socketDisconnected();                                           //停止发送业务
                    return;
                }

                // The next receive is posted only after the current bytes have been handed off.
                // That keeps exactly one receive outstanding on RxBuf.
                theSocket.BeginReceive(RxBuf, 0, RxBuf.Length, SocketFlags.None, new AsyncCallback(OnReceiveCallback), theSocket);              //再次调用接收函数
            }
            catch (Exception) {
                // EndReceive or BeginReceive throws once the socket is closed or reset, and that
                // is treated as a drop.
                if (socketDisconnected != null)
                    socketDisconnected();                                           //停止发送业务
            }
        }

        /// <summary>
        /// 收到数据的事件回调函数
        /// </summary>
        /// <param name="data"></param>
        private void socketDataArrivalHandler(byte[] data) {
            // TCP chunks need not line up with messages. UnPack is passed its own sock_cache
            // together with the new bytes and their count.
            unPack.socket_msg_pre_parse(unPack.sock_cache,data,data.Length);
        }

        private void socketDisconnectedHandler() {
            // SocketClose clears the flag before closing, so the late callback of a socket closed
            // on purpose does nothing here and the reconnect timer stays stopped.
            if (!IsconnectSuccess)
                return;
            // The flag is cleared before restarting, so a second drop report for the same socket
            // finds it false and does not trigger another restart.
            IsconnectSuccess = false;
            DisconnectHandler(true);
        }
		#endregion
        #region GuardFunctionSocket
        /// <summary>
        /// Socket状态查询函数
        /// </summary>
        /// <returns>状态，true/false</returns>
        private bool checkSocketState()
        {
            // Checks only the flag, not the socket itself.
            return IsconnectSuccess;
        }

        /// <summary>
        /// 已连通情况下，NET中Socket数据发送函数
        /// </summary>
        /// <param name="data">被发送的数据</param>
        /// <returns>发送是否成功</returns>
        private bool SendData(byte[] data)
        {
            bool res = false;
            // An empty packet is refused and reported as not sent.
            if (data.Length <= 0)
                return res;
            int sendLen;
            try
            {
				bool lockWasTaken = false;
				try {
					System.Threading.Monitor.Enter(locker, ref lockWasTaken);
					// A blocking send bounded by SendTimeout of 1000 ms. A timeout throws and
					// yields false, and a byte count below 1 also counts as failure.
					sendLen = theSocket.Send(data);			//发送控制信息
					res = true;
					if (sendLen < 1)
						res = false;
				} finally {
					if (lockWasTaken) System.Threading.Monitor.Exit(locker);
				}
            }
            catch (Exception e)
            {
                SockErrorStr = e.ToString();
                res = false;
            }
            return res;
        }
        #endregion
        #region SocketClose
        /// <summary>
        /// 主动关闭Socket（暂时连接），相当于用户加载显示屏后使用
        /// </summary>
        /// <returns>true/false</returns>
        private bool SocketClose()
        {
            //调用另外两个方法关闭此Socket   
            try
            {
                // Cleared before Shutdown, which may already complete the pending receive.
                IsconnectSuccess = false;
                try
                {
                    theSocket.Shutdown(SocketShutdown.Both);
                }
                catch
                { }

				// Raises the disconnected event and stops the reconnect timer before the socket is
				// closed, so no retry reopens a link that was closed on purpose.
				DisconnectHandler(false);

                // Clears theSocket, so a later Connect takes the fresh blocking-connect path. Its
                // result is not checked, and this method still returns true.
                Socket_reClose();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
        #region ReconnectTest
        /// <summary>
        /// 关闭Socket操作
        /// </summary>
        /// <returns>成功true其他false</returns>
        private bool Socket_reClose(){
            // Set even when Close throws, so the next reconnect tick starts a new attempt instead
            // of trying to close again.
            closed = true;
            try
            {
                theSocket.Close();
                theSocket.Dispose();
                // Nulling the field is what makes Connect treat the board as never connected.
                theSocket = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region SysTimer
            /// <summary>
            /// 队列处理机制的时钟初始化函数
            /// </summary>
        private void InitSendTimer() {
                // Runs as a one-shot 10 ms timer that is re-armed at the end of each tick. At most
                // one packet goes out per tick, so five queued packets take at least 50 ms plus
                // their send time.
                sendTimer = new System.Timers.Timer();
                sendTimer.Interval = 10;
                sendTimer.Elapsed += new System.Timers.ElapsedEventHandler(SendTimerTick);
                sendTimer.AutoReset = false;
                sendTimer.Enabled = true;
            }

            /// <summary>
            /// 处理数据发送队列的任务函数
            /// </summary>
        private void SendTimerTick(object sender, System.Timers.ElapsedEventArgs e) {
                try {
                    // Ticks never overlap, because the timer stays off while a packet is being
                    // sent.
                    sendTimer.Enabled = false;
                } catch (Exception ) { }

                try {
                    Byte[] data = null;
				    bool lockWasTaken = false;
				    try {
					    // Holding SyncRoot across the Count check and Dequeue makes checking and
					    // removing one atomic step.
					    System.Threading.Monitor.Enter(CommQueue.SyncRoot, ref lockWasTaken);
					    if (CommQueue.Count > 0)
						    data = (Byte[])CommQueue.Dequeue();		//以FIFO的方式顺序读取控制命令
				    } finally {
					    if (lockWasTaken) System.Threading.Monitor.Exit(CommQueue.SyncRoot);
				    }
				    if (data != null && data.Length > 0) {
					    // The transport is chosen when the packet is sent, not when it was queued.
					    // Send results are ignored and a failed packet is not queued again; in
					    // Rs485 mode with no cam the packet is dropped.
					    if (CommType == eCommType.Tcp)
						    socket_send(data);
					    else if (CommType == eCommType.Rs485 && cam != null)
						    cam.Send485Data(data);
                        else if (CommType == eCommType.Com)
                            ComSendData(data);
				    }
                } catch (Exception) { }
				
                try {
                    // Re-arming after the catch keeps the loop alive through send errors. Only
                    // disposing the timer stops it.
                    sendTimer.Enabled = true;
                } catch (Exception) { }
            }
        #endregion
        #region CommandGenerate

        #region Base
        /// <summary>
        /// The line command becomes the second protocol byte. Rs485 and Tcp packets are queued,
        /// while Com packets are written at once on the caller's thread; for any other mode nothing
        /// is sent.
        /// </summary>
        private void SendLedDisplayX(eLineCmd cmd, Byte[] data) {
			if (CommType == eCommType.Rs485) {
				Byte[] tempdata = Common.GetProtocol(CMD_485_LED, (Byte)cmd, data);
				CommQueue.Enqueue(tempdata);
			} else if (CommType == eCommType.Tcp) {
				Byte[] tempdata = Common.GetProtocol(CMD_TCP_LED, (Byte)cmd, data);
				CommQueue.Enqueue(tempdata);
			}
            else if (CommType == eCommType.Com)
            {
                Byte[] tempdata = Common.GetProtocol(CMD_485_LED, (Byte)cmd, data);
                ComSendData(tempdata);
            }
		}

        /// <summary>
        /// Same routing as the display path, but with the speaker prefixes: 2 over TCP, and 4 over
        /// RS-485 and serial.
        /// </summary>
        private void SendLedVoice(eVoiceCmd cmd, Byte[] data) {
			if (CommType == eCommType.Rs485) {
				Byte[] tempdata = Common.GetProtocol(CMD_485_SPK, (Byte)cmd, data);
				CommQueue.Enqueue(tempdata);
			} else if (CommType == eCommType.Tcp) {
				Byte[] tempdata = Common.GetProtocol(CMD_TCP_SPK, (Byte)cmd, data);
				CommQueue.Enqueue(tempdata);
			}
            else if (CommType == eCommType.Com)
            {
                Byte[] tempdata = Common.GetProtocol(CMD_485_SPK, (Byte)cmd, data);
                ComSendData(tempdata);
            }
		}

        /// <summary>
        /// Takes a raw function byte and uses the display prefixes. All eFuncCmd-based commands
        /// below pass through here.
        /// </summary>
        private void SendLedFunc(byte cmd, Byte[] data) {
			if (CommType == eCommType.Rs485) {
				Byte[] tempdata = Common.GetProtocol(CMD_485_LED, cmd, data);
				CommQueue.Enqueue(tempdata);
			} else if (CommType == eCommType.Tcp) {
				Byte[] tempdata = Common.GetProtocol(CMD_TCP_LED, cmd, data);
				CommQueue.Enqueue(tempdata);
			}
            else if (CommType == eCommType.Com)
            {
                Byte[] tempdata = Common.GetProtocol(CMD_485_LED, cmd, data);                
                ComSendData(tempdata);
            }
		}
        #endregion
        #region Advance
        /// <summary>
        /// 抬闸点灯点亮绿灯的函数
        /// </summary>
        public void OpenBarrier() {
            byte cmd = (byte)eFuncCmd.BARRIER;
            // A single zero byte opens the barrier, and CloseBarrier sends 1 with the same
            // command.
            byte[] data = new Byte[1];
            SendLedFunc(cmd, data);
        }
        /// <summary>
        /// 落闸点灯点亮红灯的函数
        /// </summary>
        public void CloseBarrier() {
            byte cmd = (byte)eFuncCmd.BARRIER;
            byte[] data = new Byte[1];
            data[0] = 1;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 预付费有了车场地，让其抬闸（一行点绿的一个变通方法）
        /// </summary>
        public void OpenCarQ() {
            byte cmd = (byte)eFuncCmd.QUEUE;
            // Here 1 opens and 0 closes, the reverse of the barrier command's payload.
            byte[] data = new Byte[1];
            data[0] = 1;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 预付费有了车场地，让其慢抬闸（一行点绿的一个变通方法）
        /// </summary>
        public void CloseCarQ() {
            byte cmd = (byte)eFuncCmd.QUEUE;
            byte[] data = new Byte[1];
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置LED板的IP地址，客户在用户设置的时候，需要对此函数进行封装
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="mask">掩码</param>
        /// <param name="gateway">网关</param>
        public void SetLedIp(string ip, string mask, string gateway) {
            // If any of the three strings is null or empty, nothing is sent.
            if (string.IsNullOrEmpty(ip))
                return;
            if (string.IsNullOrEmpty(mask))
                return;
            if (string.IsNullOrEmpty(gateway))
                return;

            List<Byte> data = new List<Byte>();
            // ASCIIEncoding.Default resolves to Encoding.Default, the system default encoding.
            // Digits and dots come out one byte each either way.
            Byte[] bytes = System.Text.ASCIIEncoding.Default.GetBytes(ip);            
            data.AddRange(bytes);
            // A space byte separates the fields. A 9-character ip, 9-character mask and
            // 8-character gateway give 9+1+9+1+8 = 28 payload bytes.
            data.Add(0x20);
            bytes = System.Text.ASCIIEncoding.Default.GetBytes(mask);
            data.AddRange(bytes);
            data.Add(0x20);
            bytes = System.Text.ASCIIEncoding.Default.GetBytes(gateway);
            data.AddRange(bytes);

            Byte[] sendingData = new Byte[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                sendingData[i] = data[i];
            }
            SendLedFunc((byte)eFuncCmd.SetIp, sendingData);
        }
        /// <summary>
        /// 程序广播了PC的数据，LED板收到之后根据此命令更新时间的函数
        /// </summary>
        public void UpdateDateTime() {
            // Sends the local time as 14 ASCII digits, year first down to seconds.
            string datetime = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            byte[] data = System.Text.ASCIIEncoding.ASCII.GetBytes(datetime);
            SendLedFunc((byte)eFuncCmd.UpdateTime, data);
        }
        /// <summary>
        /// 三色灯，点亮红色
        /// </summary>
        public void LightOnRedLamb()
        {
            byte cmd = (byte)eFuncCmd.RG;
            byte[] data = new Byte[1];
            // Red is selected by 1, and LightOnGreenLamb sends 0 with the same command.
            data[0] = 1;
            SendLedFunc(cmd, data);
        }
        /// <summary>
        /// 三色灯，点亮绿色
        /// </summary>
        public void LightOnGreenLamb()
        {
            byte cmd = (byte)eFuncCmd.RG;
            byte[] data = new Byte[1];
            SendLedFunc(cmd, data);
        }

        #endregion
        #region Setting
        /// <summary>
        /// 设置显示行颜色
        /// </summary>
        /// <param name="line">输入行 </param>
        /// <param name="sColor">行颜色</param>
        public void SetLedColor(byte line, string sColor)
        {
            if (string.IsNullOrEmpty(sColor))
                return;
            // Any color name outside the seven listed keeps 0, the same value as the first one.
            // The payload is the line number followed by the color index.
            byte colour = 0;
            if (sColor == "红")                
                colour = 0;
            else if (sColor == "绿")               
                colour = 1;
            else if (sColor == "黄")               
                colour = 2;
            else if (sColor == "蓝")               
                colour = 3;
            else if (sColor == "青")               
                colour = 4;
            else if (sColor == "紫")                
                colour = 5;
            else if (sColor == "白")                
                colour = 6;

            byte cmd = (byte)eFuncCmd.LedColor;
            byte[] data = new Byte[2];
            data[0] = line;
            data[1] = colour;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置出入口的函数，引导屏专用
        /// </summary>
        /// <param name="sInOut">出入口字符</param>
        public void SetInOut(string sInOut)
        {
            // An unrecognised string falls back to 0, the same as the first option.
            byte inOut = 0;
            if (sInOut == "入口")
                inOut = 0;
            else if (sInOut == "出口")
                inOut = 1;
            else if (sInOut == "自动")
                inOut = 2;
            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            // Every Settings command sends two bytes: an eLedCfg selector followed by its value.
            data[0] = (byte)eLedCfg.LC_INOUT;
            data[1] = inOut;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置显示行数的函数，引导屏专用
        /// </summary>
        /// <param name="sTransparent">行数字符</param>
        public void SetTransparent(string sTransparent)
        {
            // The two recognised strings map to 1 and 2; anything else, including null, maps to 0.
            int transMode = sTransparent == "1行" ? 1 : sTransparent == "2行" ? 2 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_TRANSPARENT;
            data[1] = (byte)transMode;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置正反向显示的函数，注意法国的此功能是丢弃的。法国屏和中国屏逻辑相反，均在服务器解决此问题
        /// 后续不要使用此函数
        /// </summary>
        /// <param name="sReverse"></param>
        public void SetReverse(string sReverse)
        {
            // Only the exact reverse string gives 1; any other input gives 0.
            int nMode = sReverse == "反向" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_REVERSE;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置横竖的函数
        /// </summary>
        /// <param name="sHertical"></param>
        public void SetHertical(string sHertical)
        {
            int nMode = sHertical == "竖显" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_HERTICAL;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// //设置卡显示时长
        /// </summary>
        /// <param name="interval">显示时长，其值的单位为秒</param>
        public void SetCardInterval(byte interval)
        {
            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_ID;
            data[1] = interval;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置串口波特率，之前是波特率丢了，现在恢复了此功能（这个适用满载的波特率配置），安装屏不适合
        /// </summary>
        /// <param name="sBaut">波特率字符串</param>
        public void SetBaut(string sBaut)
        {
            // Only "9600" selects 1. Any other rate string, or null, selects 0.
            int nMode = sBaut == "9600" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_BAUTE;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置车型的函数
        /// </summary>
        /// <param name="sOpen">函数</param>
        public void SetCarTypeEnable(string sOpen)
        {
            // Only the exact open string enables the option; any other input disables it.
            int nMode = sOpen == "打开" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_CARTYPE;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }

        /// <summary>
        /// 设置临时开启短语的函数
        /// </summary>
        /// <param name="sOpen">函数</param>
        public void SetTempOpenEnable(string sOpen)
        {
            int nMode = sOpen == "打开" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_TEMPOPEN;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }
        /// <summary>
        /// 设置出入口的函数
        /// </summary>
        /// <param name="sAmplier">1万能在用</param>
        public void SetAmplier(string sAmplier)
        {
            // Only the exact matching string gives 1; every other value gives 0.
            int nMode = sAmplier == "万能" ? 1 : 0;

            byte cmd = (byte)eFuncCmd.Settings;
            byte[] data = new Byte[2];
            data[0] = (byte)eLedCfg.LC_EXCAM;
            data[1] = (byte)nMode;
            SendLedFunc(cmd, data);
        }
        #endregion
        #region Display
        /// <summary>
        /// 显示通行车次的函数
        /// </summary>
        /// <param name="line"></param>
        /// <param name="strLine"></param>
        public void DisplayLineX(eLineCmd line, string strLine) {
            if (string.IsNullOrEmpty(strLine))
                return;

            // The text is converted to a hex string and then to bytes. Empty text sends nothing.
            string hex = Common.HanToHex(strLine);
            byte[] data = Common.HextoByte(hex);//data转为hex编码

            SendLedDisplayX(line, data);
        }
        /// <summary>
        /// 显示扫描字符
        /// </summary>
        /// <param name="strLine"></param>
        public void OpenBarCode(string strLine)
        {
            if (string.IsNullOrEmpty(strLine))
                return;

            string hex = Common.HanToHex(strLine);
            byte[] data = Common.HextoByte(hex);//data转为hex编码

            // Uses the function path rather than a display line command.
            SendLedFunc((byte)eFuncCmd.BarCode, data);
        }
        #endregion
        #region Voice
        /// <summary>
        /// 语音播报，使用TTS机制，显示字符
        /// </summary>
        /// <param name="strLine">需要播报的字符</param>
        public void VoiceTTS(string strLine) {
            if (string.IsNullOrEmpty(strLine))
                return;

            string hex = Common.HanToHex(strLine);
            byte[] data = Common.HextoByte(hex);//data转为hex编码
            // TTS text is encoded the same way as display text but travels with the speaker
            // prefix.
            SendLedVoice(eVoiceCmd.VC_TTS, data);
        }

        /// <summary>
        /// 设置音量的函数
        /// </summary>
        /// <param name="vol">音量大小</param>
        public void SetVolume(Int32 vol)
        {
            byte[] data = new Byte[2];
            data[0] = 1;
            // The cast keeps only the low 8 bits, so a volume of 300 is sent as 44.
            data[1] = (byte)vol;
            SendLedFunc((byte)eFuncCmd.SetVol, data);
        }

        /// <summary>
        /// 费用合成，根据费用合成默认语音
        /// </summary>
        /// <param name="money">费用</param>
        public void VoiceFee(decimal money) {
            try {            
                // Converts to cents and truncates: 12.34 becomes "1234" and then "  1234", while
                // 12.345 also gives 1234. Zero becomes "0  ", padded to "   0  ".
                string strMoney = money == 0.0M ? "0  " : ((int)(money * 100)).ToString();//费用转化为分为度量              
                // PadLeft never truncates, so amounts of 10000.00 and above give more than six
                // bytes. A decimal too large for int makes the cast throw, and nothing is sent.
                byte[] data = System.Text.ASCIIEncoding.ASCII.GetBytes(strMoney.PadLeft(6, ' '));
                SendLedVoice(eVoiceCmd.VC_FEE, data);
            } catch (Exception) {}
        }

        /// <summary>
        /// 车牌合成
        /// </summary>
        /// <param name="Plate">输入车牌字符</param>
        public void VoicePlate(string Plate) {
            if (string.IsNullOrEmpty(Plate))
                return;

            string hex = Common.HanToHex(Plate);
            byte[] data = Common.HextoByte(hex);//data转为hex编码
            SendLedVoice(eVoiceCmd.VC_PLATE, data);
        }

        /// <summary>
        /// /播报有效期
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="day">日</param>
        public void VoiceValid(int year, int month, int day) {
            // Builds year, two-digit month and two-digit day. A four-digit year gives eight
            // characters, of which only the last six are kept.
            string strtext = year.ToString() + month.ToString().PadLeft(2, '0') + day.ToString().PadLeft(2, '0');//转化为20170313
            // Guarantees at least six characters before the Substring, so a one-digit year is
            // left-filled with a zero.
            strtext = strtext.PadLeft(6, '0');

            string hex = Common.HanToHex(strtext.Substring(strtext.Length - 6, 6)); //取strtext的最后六位
            byte[] data = Common.HextoByte(hex);//data转为hex编码
            SendLedVoice(eVoiceCmd.VC_VALID, data);
        }

        /// <summary>
        /// 车位满时提醒剩余天数
        /// </summary>
        /// <param name="days"></param>
        public void VoiceRemain(int days) {
            //播报剩余天数
            List<Byte> data = new List<Byte>();

            // Right-aligned in three characters: 7 becomes "  7". Values of four or more digits
            // are not truncated.
            Byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(days.ToString().PadLeft(3, ' '));            
            data.AddRange(bytes);

            SendLedVoice(eVoiceCmd.VC_REMAIN, data.ToArray());
        }

        /// <summary>
        /// 播报停车时长
        /// </summary>
        /// <param name="hours"></param>
        /// <param name="mins"></param>
        public void VoicePark(int hours, int mins) {
            //播报停车时长
            List<Byte> data = new List<Byte>();

            // Hours are right-aligned in four space-filled bytes and minutes in two. For 12 hours
            // and 5 minutes the payload is "  12" followed by " 5".
            Byte[] hCmd = new Byte[] { 32, 32, 32, 32 };                        //99小时99分钟，最长100天，
            // Zero or negative values leave the field as spaces. Five or more hour digits, or
            // three or more minute digits, push dest below 0 and throw IndexOutOfRangeException to
            // the caller.
            if (hours > 0) {
                Byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(hours.ToString());
                int count = bytes.Count() - 1;
                int dest = 3;
                for (int i = count; i >= 0; i--) {
                    hCmd[dest] = bytes[i];
                    dest--;
                }
            }
            data.AddRange(hCmd);

            Byte[] mCmd = new Byte[] { 32, 32 };
            if (mins > 0) {
                Byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(mins.ToString());
                int count = bytes.Count() - 1;
                int dest = 1;
                for (int i = count; i >= 0; i--) {
                    mCmd[dest] = bytes[i];
                    dest--;
                }
            }
            data.AddRange(mCmd);

            SendLedVoice(eVoiceCmd.VC_PARK, data.ToArray());
        }

        /// <summary>
        /// 语音命令字符串函数
        /// </summary>
        /// <param name="cmd">命令</param>
        public void VoiceNote(eVoiceCmd cmd) {
            switch (cmd) {
                case eVoiceCmd.VC_ALLOW:
                    // Allow sends a payload of 1.
                    SendLedVoice(cmd, new Byte[]{0x01});
                    break;
                case eVoiceCmd.VC_FORBID:
                    // Forbid goes out as the no-auth voice with a zero byte.
                    SendLedVoice(eVoiceCmd.VC_NOAUTH, new Byte[1]);
                    break;
                case eVoiceCmd.VC_WELCOME:
                case eVoiceCmd.VC_BYE:
                case eVoiceCmd.VC_NOAUTH:
                case eVoiceCmd.VC_WAIT:
                case eVoiceCmd.VC_OUTDATE:
                case eVoiceCmd.VC_MONTH:
                case eVoiceCmd.VC_TEMP:
                case eVoiceCmd.VC_VIP:
                case eVoiceCmd.VC_GOHOME:
                case eVoiceCmd.VC_FEEZONE:
                case eVoiceCmd.VC_SLOWGO:
                case eVoiceCmd.VC_SALF:
                case eVoiceCmd.VC_LOTFULL:
                    // The listed prompts all send a single byte of 1.
                    SendLedVoice(cmd, new Byte[] { 1 });
                    break;
                default:
                    // Commands that need a payload, such as VC_TTS, VC_FEE or VC_PARK, send
                    // nothing here.
                    break;
            }
        }
        #endregion
        #endregion

        #region Camera
        /// <summary>
        /// OGSDK相关相机SDK初始化
        /// </summary>
        public static void InitCamSDK()
        {
            // Static, so it sets up the three camera libraries once for the whole process rather
            // than per board.
            CameraSDK.Net_Init();
            ipcsdk.ICE_IPCSDK_Init();
            VzClientSDK.VzLPRClient_Setup();
        } 
        /// <summary>
        /// OGSDK相关相机SDK资源释放
        /// </summary>
        public static void UnInitCamSDK()
        {
            // Each cleanup sits in its own try, so one failing library does not prevent the others
            // from being released.
            try
            {
                CameraSDK.Net_UNinit();
            }
            catch (Exception ) { }
            try
            {
                ipcsdk.ICE_IPCSDK_Fini();
            }
            catch (Exception) { }
            try
            {
                VzClientSDK.VzLPRClient_Cleanup();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 显示屏SDK初始化
        /// </summary>
        /// <returns></returns>
        public bool InitializeCam()
        {
            // Starts only the send queue; no parser, socket delegates or reconnect timer are set
            // up here.
            InitSendTimer();
            return true;
        }
        /// <summary>
        /// 显示屏SDK资源释放
        /// </summary>
        /// <returns></returns>
        public bool UnInitializeCam()
        {
            try
            {
                if (sendTimer != null)
                    sendTimer.Dispose();
            }
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// 巍视相机离线连接函数
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <returns>巍视SDK句柄</returns>
        public int AddCamera_Vz_OffLine(string ip)
        {
            // Opens on port 80 and returns the library handle; AddCam_OffLine treats 0 as failure.
            return VzClientSDK.VzLPRClient_Open(ip, 80, "admin", "admin");
        }
        /// <summary>
        /// 巍视相机离线断开函数
        /// </summary>
        /// <param name="handle">巍视相机离线连接函数</param>
        /// <returns>执行状态（数值暂时未用）</returns>
        public int DisConnCamera_Vz_OffLine(int handle)
        {
            return VzClientSDK.VzLPRClient_Close(handle);
        }
        /// <summary>
        /// 华夏视科相机离线动作函数
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <returns>华夏相机SDK句柄，能操作的资源全在此里面</returns>
        public IntPtr AddCamera_HX_OffLine(string ip)
        {
            IntPtr SID = ipcsdk.ICE_IPCSDK_OpenDevice(ip);
            // A zero handle gets exactly one more attempt before it is returned.
            if (SID == IntPtr.Zero)
            {
                SID = ipcsdk.ICE_IPCSDK_OpenDevice(ip);
            }           
            return SID;
        }

        /// <summary>
        /// 华夏关闭（断开）相机操作
        /// </summary>
        /// <param name="hSDK">华夏相机SDK句柄</param>
        public void DisConnCamera_HX_OffLine(IntPtr hSDK)
        {
            ipcsdk.ICE_IPCSDK_Close(hSDK);
        }

        /// <summary>
        /// 企业相机离线连接函数
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <returns>企业相机SDK句柄</returns>
        private int AddCamera_OffLine(string ip)
        {
            // Returns the camera id, or -1 when either adding or connecting fails.
            int nCameraId = CameraSDK.Net_AddCamera(ip);
            if (nCameraId != -1)
            {
                // Connected only when Net_ConnCamera returns 0. Otherwise the camera added by
                // Net_AddCamera is deleted again and -1 is returned.
                if (CameraSDK.Net_ConnCamera(nCameraId, 30000, 10) == 0)
                {
                    return nCameraId;
                }
                CameraSDK.Net_DelCamera(nCameraId);
            }
            return -1;
        }
        /// <summary>
        /// 根据类型引导到相应的离线相机连接函数
        /// </summary>
        /// <param name="cam">Cam类</param>
        /// <returns>相机SDK句柄</returns>
        public bool AddCam_OffLine(Cam cam)
        {
            bool Success = false;
            switch (cam.Type)
            {
                case eCamType.QY:
                    cam.ID = AddCamera_OffLine(cam.IP);
                    // The failure markers differ by type: QY fails on -1, while ZS and HX fail on
                    // 0.
                    Success = cam.ID == -1 ? false : true;
                    break;
                case eCamType.ZS:
                    cam.ID = AddCamera_Vz_OffLine(cam.IP);
                    // The ZS path also starts serial channel 0 on the handle and stores that id in
                    // SerailID.
                    cam.SerailID = VzClientSDK.VzLPRClient_SerialStart(cam.ID, 0, null, IntPtr.Zero);
                    Success = cam.ID == 0 ? false : true;
                    break;
                case eCamType.HX:
                    cam.ID = (Int32)AddCamera_HX_OffLine(cam.IP);
                    Success = cam.ID == 0 ? false : true;
                    break;
                default:
                    return false;
            }
            return Success;
        }

        /// <summary>
        /// 企业相机离线断开函数
        /// </summary>
        /// <param name="CameraID">企业相机SDK句柄</param>
        /// <returns>上面两个函数非0赋1此函数固定为1</returns>
        private int DisConnCamera_OffLine(int CameraID)
        {
            CameraSDK.Net_DisConnCamera(CameraID);
            CameraSDK.Net_DelCamera(CameraID);
            return 1;
        }
        /// <summary>
        /// 根据类型引导到相应的离线相机断开函数
        /// </summary>
        /// <param name="cam">Cam类</param>
        /// <returns>成功为true</returns>
        public bool DisConnCamera_OffLine(Cam cam)
        {
            // Returns true for every known type, whatever the library calls return, and false only
            // for an unknown type.
            switch (cam.Type)
            {
                case eCamType.QY:
                    DisConnCamera_OffLine(cam.ID);
                    break;
                case eCamType.ZS:
                    DisConnCamera_Vz_OffLine(cam.ID);
                    break;
                case eCamType.HX:
                    DisConnCamera_HX_OffLine((IntPtr)cam.ID);
                    break;
                default:
                    return false;
            }
            return true;
        }

        public bool ConnectCam(eCamType type, string ip) {
            // cam is assigned before connecting, so it stays set even when AddCam_OffLine fails,
            // and queued packets are then handed to it.
            CommType = eCommType.Rs485;
            cam = new Cam(type, ip, "");
            return AddCam_OffLine(cam);
        }

        public bool DisconnCam(eCamType type, string ip) {
            // After this, cam is null, so SendTimerTick drops Rs485 packets while CommType stays
            // Rs485.
            if (cam == null)
                return true;
            DisConnCamera_OffLine(cam);
            cam = null;
            return true;
        }

        /// <summary>
        /// A single camera per instance; ConnectCam replaces it without closing the previous one.
        /// </summary>
        Cam cam;
        private System.Timers.Timer sendTimer;
        private System.Timers.Timer reconnTimer;
        private Socket theSocket;
        private string SockErrorStr;
        /// <summary>
        /// Written under lockerIsConnectSuccess by the connect callbacks, but without that lock by
        /// SocketClose and socketDisconnectedHandler.
        /// </summary>
        private bool IsconnectSuccess;
        #endregion
    }
}
