using System;

namespace BitlockerMgmt
{
    /// <summary>
    /// Return codes of the Win32_EncryptableVolume methods that the handler tests.
    /// </summary>
    enum ErrorCodesEnum : uint
    {
        ERROR_SUCCESS = 0,
        // Returned for a locked volume (Windows documents 0x80310000 as FVE_E_LOCKED_VOLUME).
        FVE_E_OBJECT_LOCKED = 0x80310000
    }

    static class ErrorCodes
    {
        /// <summary>
        /// The code's name when it is a known one, else the code in hex.
        /// </summary>
        public static string GetErrorDescription(uint code)
        {
            if (Enum.IsDefined(typeof(ErrorCodesEnum), code))
            {
                return ((ErrorCodesEnum)code).ToString();
            }
            return String.Format("0x{0:X8}", code);
        }
    }
}
