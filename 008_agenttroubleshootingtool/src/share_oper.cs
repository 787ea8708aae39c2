using System;
using System.Runtime.InteropServices;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The shares a machine offers (netapi32 NetShareEnum, level 1).
    /// </summary>
    class share_oper
    {
        /// <summary>
        /// The field order and types follow the native level-1 record, since entries are read
        /// straight from its buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHARE_INFO_1
        {
            public string shi1_netname;
            public uint shi1_type;
            public string shi1_remark;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaximumLength, out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// The server's shares; none when they can't be read.
        /// </summary>
        public SHARE_INFO_1[] EnumNetShares(string serverName)
        {
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int entriesRead, totalEntries, resumeHandle = 0;
                // Level 1 must match SHARE_INFO_1. Passing -1 as the preferred length asks for all
                // entries in one buffer. Any non-zero status returns no shares.
                if (NetShareEnum(serverName, 1, out buffer, -1, out entriesRead, out totalEntries, ref resumeHandle) != 0)
                {
                    return new SHARE_INFO_1[0];
                }
                SHARE_INFO_1[] shares = new SHARE_INFO_1[entriesRead];
                for (int i = 0; i < entriesRead; i++)
                {
                    // Entries lie back to back, each SizeOf apart. PtrToStructure copies the
                    // strings into managed memory before the buffer is freed.
                    shares[i] = (SHARE_INFO_1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * Marshal.SizeOf(typeof(SHARE_INFO_1))), typeof(SHARE_INFO_1));
                }
                return shares;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("share_oper.EnumNetShares : " + ex.Message);
                return new SHARE_INFO_1[0];
            }
            finally
            {
                // The buffer is freed on every path that received one, including the exception
                // path.
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
        }
    }
}
