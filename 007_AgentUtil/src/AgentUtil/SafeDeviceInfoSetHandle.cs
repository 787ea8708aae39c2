/*
 * Owns a device information set handle and frees it through SetupDiDestroyDeviceInfoList on
 * dispose or finalization.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace AgentUtil
{
    /// <summary>
    /// The base class treats 0 and -1 as invalid, and SafeHandle skips ReleaseHandle for them.
    /// </summary>
    class SafeDeviceInfoSetHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeDeviceInfoSetHandle()
            : base(true)
        {
        }

        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.SetupDiDestroyDeviceInfoList(handle);
        }

    }
}
