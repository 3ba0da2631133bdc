/*
 * Declares the value sets used across PelteLin: camera kinds, prompt codes, function codes, LED
 * settings, parser stages and results, link types, line commands, and a network-settings record,
 * with no behaviour of their own.
 */
using System;




namespace PelteLin
{

    /// <summary>
    /// QY is pinned to 0, so ZS and HX take 1 and 2 by implicit numbering.
    /// </summary>
    public enum eCamType
    {
        QY = 0,
        ZS,
        HX
    };
    public enum eVoiceCmd
    {
        VC_NONE = 0x00,
        VC_TTS = 0x02,
        VC_FEE = 0x03,
        VC_PLATE = 0x04,
        VC_WELCOME = 0x07,
        VC_BYE = 0x08,
        VC_FEE2 = 0x09,
        VC_VALID = 0x0A,
        VC_NOAUTH = 0x0B,
        VC_REMAIN = 0x0E,
        VC_WAIT = 0x0F,
        VC_OUTDATE = 0x10,
        VC_MONTH = 0x13,
        VC_TEMP = 0x14,
        VC_PARK = 0x15,
        VC_VIP = 0x19,
        VC_GOHOME = 0x1A,
        VC_FEEZONE = 0x1B,
        VC_SLOWGO = 0x1C,
        VC_SALF = 0x21,
        VC_ALLOW = 0x22,
        VC_LOTFULL = 0x23,
        /// <summary>
        /// At 0xFF22 this is the only member wider than one byte, and its low byte equals VC_ALLOW
        /// (0x22).
        /// </summary>
        VC_FORBID = 0xFF22
    };

    public enum eFuncCmd
    {
        SetIp = 0x33,
        Settings = 0x35,
        BarCode = 0x52,
        UpdateTime = 0x53,
        RG = 0x54,
        SetVol = 0x55,
        QUEUE = 0x12,
        BARRIER = 0x01,
        LedColor = 0x34
    };

    public enum eLedCfg
    {
        LC_INOUT = 0,
        LC_TRANSPARENT,
        LC_REVERSE,
        LC_HERTICAL,
        LC_ID,
        LC_BAUTE,
        LC_CARTYPE,
        LC_TEMPOPEN,
        LC_EXCAM
    };


    /// <summary>
    /// Results run from 0 to 5, with SEARCH_DATA_OK as 5.
    /// </summary>
    public enum SearchRusult
    {
        SEARCH_DATA_EMPTY = 0,
        SEARCH_HEAD_LEN_LESS,
        SEARCH_TYPE_LEN_LESS,
        SEARCH_LENGH_LEN_LESS,
        SEARCH_END_LEN_LESS,
        SEARCH_DATA_OK,
    };

    public enum SearchStrategy
    {
        SEARCH_HEAD = 0,
        SEARCH_TYPE,
        SEARCH_LEN,
        SEARCH_END,
        SEARCH_NONE,
    };

    /// <summary>
    /// Numbering starts at 1, so default(eCommType) is 0, which matches no member.
    /// </summary>
    public enum eCommType
    {
        Tcp = 1,
        Rs485 = 2,
        Com = 3,
    }

    public enum eLineCmd
    {
        /// <summary>
        /// The save codes run 0x41 to 0x44 in order, while the plain line codes jump from 0x6 to
        /// 0x17.
        /// </summary>
        Line1 = 0x5,
        Line2 = 0x6,
        Line3 = 0x17,
        Line4 = 0x18,
        Line1Save = 0x41,
        Line2Save = 0x42,
        Line3Save = 0x43,
        Line4Save = 0x44,
    };
    public struct LED_NETCONFIG_STRUCT
    {
        public String deviceName;
        public String srcIp;
        public String destIp;
        public Int32 port;
        public String mac;
        public Int32 reserve1;
        public Int32 reserve2;
        public String reserve3;
        public String reserve4;
        public String reserve5;
    };
}
