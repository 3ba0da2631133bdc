using System;
using System.Runtime.InteropServices;


namespace Camera
{
    /// <summary>
    /// Thin P/Invoke wrapper; the order is Net_Init, Net_AddCamera, then Net_ConnCamera, and
    /// Net_UNinit only after every camera is disconnected.
    /// </summary>
    internal class CameraSDK
    {
       /// <summary>
       /// Returns the connection state for an ID obtained from Net_AddCamera; the ID has to come
       /// from that call, not be invented.
       /// </summary>
       [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Net_QueryConnState(Int32 CameraID);

        /**************************************************************************
		* 名称:            Net_Init ()
		* 功能:            SDK初始化函数;初始化函数完成工作：1.动态创建资源 2.主动搜索网络设置 3.启动相机自动重连线程
		* 属性          输入/输出         类型               描重
		* 参数           输出             INT               返回成功失败     0表示成功，-1表示创建通用资源失败 -2 创建监听Socket失败
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Net_Init();
        /**************************************************************************
		* 名称:            Net_UNinit ()
		* 功能:            SDK反始化函数,需要反始化SDK动态创建的资源
		* 属性          输入/输出         类型               描重
		* 参数
		*
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void Net_UNinit();

        /**************************************************************************
		* 名称:            Net_AddCamera ()
		* 功能:            创建一个相机实例，并把它加入列表中管理
		* 属性          输入/输出         类型               描重
		* 参数           输入             const char*        相机的IP地址
        * 参数           输出             INT                相机的ID
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_AddCamera(String ip);

        /**************************************************************************
		* 名称:            Net_ConnCamera ()
		* 功能:            连接相机
		* 属性          输入/输出         类型               描重
		* 参数           输入             Int32              相机的ID
		* 参数			 输入				int32			端口号
		* 参数			 输入				int32			登陆超时时间
		* 参数           输出             INT                相机的ID临时ID（此接口连接失败也返回自增加的临时值，用来连接成功，是否可以复用ID?）
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_ConnCamera(Int32 CameraID, Int32 usPort, Int32 usTimeout);


        /**************************************************************************
		* 名称:            Net_RegImageRecv ()
		* 功能:            注册接收图像委托
		* 属性          输入/输出         类型               描重
		* 参数           输入             FGetImageCB        注册回调委托
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_RegImageRecv(FGetImageCB funCallBack);

        /**************************************************************************
		* 名称:            Net_GateSetup ()
		* 功能:            设置相机端道闸状态(------new API Not used in this sdk----------)
		* 属性          输入/输出         类型               描重
		* 参数           输入             CameraID           相机唯一标示
		* 参数			 输入				T_ControlGate			控制道闸结构体
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
		**************************************************************************/

        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_GateSetup(Int32 CameraID, ref T_ControlGate ControlGate);


        /**************************************************************************
		* 名称:            Net_StartVideo ()
		* 功能:            
		* 属性          输入/输出         类型               描重
		* 参数           输入             CameraID           相机唯一标示
		* 参数			 输入				int32			0并行相机只能为0其他相机参数暂时无用
		* 参数			 输入				int32			并行相机必须传入hWnd（0串行相机传入为NULL）
		* 属性          输入/输出         类型               描重
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_StartVideo(Int32 CameraID, Int32 StreamType, IntPtr hWnd);

        /**************************************************************************
		* 名称:             Net_ImageSnap()
		* 功能:           
		* 属性          输入/输出         类型               描重
		* 参数			 输入				Int32			CameraID
		* 参数			 输入				T_DCImageSnap	附加参数 	
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_ImageSnap(int CameraID, ref T_DCImageSnap DCImageSnapPara);

        /**************************************************************************
		* 名称:             Net_BlackWhiteListSetup()
		* 功能:             设置相机端道闸黑白名单播放状态(---------new API Not used in this sdk--------)
		* 属性          输入/输出         类型               描重
		* 参数           输入             CameraID           相机唯一标示
		* 参数			 输入				T_LprResult		相机端LED显示结果（当有黑名单传入显示黑名单结果，否则传入白名单结构）
		* 参数			 输入				T_BlackWhiteListCount名单包数 相机端黑白名单
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_BlackWhiteListSetup(int CameraID, ref T_LprResult lprResult, ref T_BlackWhiteListCount BlackWhiteList);

        /**************************************************************************
		* 名称:             Net_BlackWhiteListSend() 此API需要在Net_BlackWhiteListSetup设置黑名单后调用 
		* 功能:             设置相机端道闸黑白名单播放状态

		* 属性          输入/输出         类型               描重
		* 参数           输入             CameraID           相机唯一标示
		* 参数			 输入				白名单包结构			相机任务向相机发送数据
		* 参数			 输出				Int32			返回值： 0:成功，否则失败
	    * 说明			黑名单模式下发送数据流程： CCL首先会发送黑名单包数，然后调用Net_BlackWhiteListSend()发送数据 ，每次发送64K数据，后续调用Net_BlackWhiteListSend() 会继续发送数据直到发送完毕
		*
		**************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_BlackWhiteListSend(int CameraID, ref T_BlackWhiteList BlackWhiteList);

        /**************************************************************************
        * 名称:             Net_StopVideo()
        * 功能:             关闭显示
        * 属性          输入/输出         类型               描重
        * 参数			 输入				CameraID			相机
        * 参数			 输出				Int32			返回值： 0:成功，否则失败
	    ************************************IR/VL2000系列相机***注意*************************
        *（和new API中的Net_StopVideo() uint_32返回值有区别之处是4字节返回）
	    **************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_StopVideo(Int32 CameraID);


        /**************************************************************************
        * 名称:             Net_DisConnCamera()
        * 功能:            断开相机网络连接--网传服务器--
        * 属性          输入/输出         类型               描重
        * 参数			 输入				CameraID			相机
        * 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
	    **************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_DisConnCamera(Int32 CameraID);

        /**************************************************************************
        * 名称:             Net_DelCamera()
        * 功能:             删除相机列表中的相机实例  ----弃用 Not Use ------
        * 属性          输入/输出         类型               描重
        * 参数			 输入				CameraID			相机
        * 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
	    **************************************************************************/
        [DllImport("NetSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_DelCamera(Int32 CameraID);

        /**************************************************************************
        * 名称:             Net_SendRS485Data()
        * 功能:             发送485 数据
        * 属性          输入/输出         类型               描重
        * 参数			 输入			tHandle				相机句柄
        * 参数			 输入		ptRS485DataPara			485 结构
        * 参数			 输出				Int32			返回值： 0:成功，否则失败
	    *
	    * 输入数据长度限制在1024字节内，而底层协议一次最大只支持512字节数据为了使协议兼容，
        * 所以当输入数据长度大于512字节时，返回错误值，将数据帧分发有APP实现，APP根据需求进行
        * 数据分包。
	    **************************************************************************/
        [DllImport("NetSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 Net_SendRS485Data(
                                    Int32 tHandle,
                                    ref        T_RS485Data ptRS485Data);


        /******************************************************************************
        *                                CallBack
        * AC相机回调函数原型
        ******************************************************************************/
        /**************************************************************************
		 * 名称:            FGetImageCB ()
		 * 功能:            图像回调委托函数
		 * 属性          输入/输出         类型               描重
		 * 参数           输入             CameraID           相机ID
		 * 参数           输入             uiImageId          图像ID
		 * 参数           输入             UserInfo           用户信息结构体
		 * 参数           输入             PicInfo            图像结构体T_PicInfo
		 * 参数           输出             无
		 *
		 ***************************************************************************/
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void FGetImageCB(Int32 CameraID, Int32 uiImageId, ref T_ImageUserInfo UserInfo,
                                          ref T_PicInfo PicInfo);
    }

    /***********************黑白名单结构体****************************/
    public struct T_BlackWhiteList
    {
        public Byte LprMode;
        public Byte LprCode;
        public Byte Lprnew;
        /// <summary>
        /// Fixed 256-char inline path; paths of 256 chars or more are truncated when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String aucLplPath;
    };
    /***********************黑白名单结构体值黑名单时起作用****************************/
    public struct T_BlackWhiteListCount
    {
        /// <summary>
        /// Number of list packets the camera will expect; set this through Net_BlackWhiteListSetup
        /// before the Net_BlackWhiteListSend calls that stream the data in 64K chunks.
        /// </summary>
        public Int32 uiCount;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String aucLplPath;
    };

    public struct T_ControlGate
    {
        public Byte ucState; // 相机当前输出状态 1-常开 2-常关 3-自动
        /// <summary>
        /// Three inline chars of padding so the struct matches the native 4-byte layout alongside
        /// ucState.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public String ucReserved;

    };

    public struct T_DCImageSnap
    {
        public uint uiImageId; // 图像ID
        public byte ucLightIndex; // 点灯器编号
        /// <summary>
        /// Selects which timing the light uses: 0 takes the strobe time, 1 a specified time.
        /// </summary>
        public byte ucLightMode; // 采用不同方式传微秒（ 0-使用频闪时间 1-使用指定时间）
        public ushort usGroupId; // 点灯组ID
    };

    /// <summary>
    /// Field order and sizes mirror the native struct byte for byte with default sequential layout;
    /// reordering, adding or changing a field type breaks every field after it in the callback.
    /// </summary>
    public struct T_ImageUserInfo
    {

        public ushort usWidth;              //图像宽度
        public ushort usHeight;             //图像高度
        public byte ucVehicleColor;       //车身颜色 1-白 2-灰 3-黄 4-粉 5-红 6-紫 7-绿 8-蓝 9-棕 10-黑
        public byte ucVehicleBrand;       //车辆品牌 1-轿车 2-微型 3-小型 4-中型 5-大型  6-特大型 7-三轮车 8-摩托车
        public byte ucVehicleSize;        //车辆大小 1-轿车 2-SUV/MPV 3-皮卡 4-小型公交 5-大型公交 6-微型货车 7-小型货车 8-中型货车 9-大型货车 10-超大型货车 11-拖车 12-拖拉机 13-三轮车 14-摩托车
        public byte ucPlateColor;         //车牌颜色 1-蓝色 2-黄色 3-白色 4-绿色 5-黑色
        /// <summary>
        /// ByValTStr with SizeConst 16 reserves 16 chars including the terminator, so plate text
        /// longer than 15 characters is cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String szLprResult;       //车牌号
        /// <summary>
        /// Must hold exactly four elements when marshalled: left-top x, y, then right-bottom x, y,
        /// in full-image pixel coordinates.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] usLpBox;             //车牌所对应绝对图像中的真实坐标，usLpBox[0] usLpBox[1]为左上角 x，y 轴坐标，usLpBox[2] usLpBox[3]为右下角 x，y轴坐标
        public byte ucLprType;            //0-停车场 1-蓝牌卡口 2-黄牌卡口 3-绿牌卡口 4-白号牌 5-港牌卡口 6-使馆牌卡口 7-黑牌样本卡口 8-民航卡口 9-挂车牌卡口 10-临时号牌卡口 11-军队卡口
        public uint uiSpeed;             //区间测速速度
        /// <summary>
        /// 18 chars including the terminator; the native side fills this, so the length here must
        /// match its layout exactly or every later field shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
        public String acSnapTime;        //抓拍时间
        public byte ucViolateCode;       //卡口时违章类型；
        public byte ucLaneNo;            //卡口时触发抓拍的车道号；
        public byte ucDirection;         //卡口时行车方向；
        public uint uiVehicleId;         //卡口时查询的车辆ID
        public byte ucScore;             //可信度
        public byte ucTotalNum;          //触发抓图线圈抓图总数，卡口相机无用；
        public byte ucSnapshotIndex;     //卡口相机中间产生图像抓拍序号，卡口相机无用；
    };

    /************************显示设置T_LprResult结构体*******************************/
    public struct T_LprResult
    {
        /// <summary>
        /// Each field is a fixed 16-char inline buffer including the terminator, so at most 15
        /// characters survive.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String LprResult;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String StartTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String EndTime;
    }

    /***********************T_picInfo结构体****************************/

    public struct T_PicInfo
    {
        /// <summary>
        /// A length of zero means no panorama image came with this callback, so the matching
        /// pointer must not be read.
        /// </summary>
        public UInt32 uiPanoramaPicLen;                    // 全景图像数据长度；
        public UInt32 uiVehiclePicLen;                 	// 车牌小图像数据长度；
        /// <summary>
        /// Pointer into native memory owned by the library; copy the bytes out with Marshal.Copy
        /// using uiPanoramaPicLen inside the callback, because the buffer is not guaranteed to live
        /// after the callback returns.
        /// </summary>
        public IntPtr ptPanoramaPicBuff;        //UInt8      *ptPanoramaPicBuff    全景图像缓冲区
        public IntPtr ptVehiclePicBuff; //UInt8      *ptVehiclePicBuff;     车牌小图像缓冲区
    }

    public struct T_RS485Data
    {
        public byte  rs485Id;
        public byte  ucReserved;

        /// <summary>
        /// Count of valid bytes in data; keep it at or below 512, since the native side returns an
        /// error above that instead of splitting the frame.
        /// </summary>
        public ushort dataLen;	// 485数据长度

        /// <summary>
        /// Fixed 1024-byte inline buffer, so data must be allocated to exactly 1024 elements before
        /// marshalling or the call throws. Per the header, only the first dataLen bytes count and
        /// more than 512 is rejected, so longer payloads must be split by the caller.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] data;
    }

}
