/*
 * Declares the wire formats of a packet protocol: command codes plus byte-packed structs laid out
 * for Marshal.
 */
using System.Runtime.InteropServices;

namespace JallaVio
{
    public class Declare
    {
        public Declare() 
        {
        }

        /// <summary>
        /// Mirrors DATA.PACKETSIZE, the 204800-byte (200 KiB) payload capacity of each DATA packet.
        /// </summary>
        public static readonly int PACKETSIZE = DATA.PACKETSIZE;

        // 命令码
        public enum CmdDef
        {
            /// <summary>
            /// Codes count up from 1 in declaration order, so MP_DATA is 8 and MP_STOP is 13.
            /// Inserting or reordering members changes every later value.
            /// </summary>
            MP_CURRVERSION = 1,
            MP_FILELIST,
            MP_REQUEST,
            MP_ACCEPT,
            MP_REFUSE,
            MP_NEXTWILLBESENT,
            MP_NEXTWILLBEDATA,
            MP_DATA,
            MP_OVER,
            MP_OK,
            MP_FAIL,
            MP_RESEND,
            MP_STOP
        }

        // 当前版本
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CURRVERSION
        {
            /// <summary>
            /// Pack = 1 removes padding. String fields without MarshalAs are marshaled as pointers,
            /// not as inline text.
            /// </summary>
            public int cmd;
            public string sVersion;
            public string sComputername;
            public string sMac;
        }

        // 文件列表
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FILELIST
        {
            public int cmd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public char[] sFilelist;
        }

        // 请求
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct REQUEST
        {
            public int cmd;
            public string sProductName;
            public string sVersion;
            public string sFilename;
        }

        // 应答
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ACCEPT
        {
            public int cmd;
            public int nTimes;                            
            /// <summary>
            /// nFileLength is a 64-bit long, so with Pack = 1 the fields after it start at byte
            /// offset 16.
            /// </summary>
            public long nFileLength;
            public int nPacketSize;
            public int nPacketCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public char[] sFilename;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] sMD5;
        }

        // 数据包应答
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ACK
        {
            public int cmd;
            public int nID;
        }

        // 数据
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA
        {
            public const int PACKETSIZE = 204800;
            public int cmd;
            public int nID;
            public int nPacketSize;
            /// <summary>
            /// The marshaled struct always carries PACKETSIZE payload bytes, however many the
            /// packet actually uses.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PACKETSIZE)]
            public byte[] data;
        }
    }
}
