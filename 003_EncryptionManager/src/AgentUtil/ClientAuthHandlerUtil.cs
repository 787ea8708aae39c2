/*
 * Wraps native exports that encrypt and decrypt strings and decrypt an auth token. Each wrapper
 * calls one export, converts the returned pointer to a managed string with
 * Marshal.PtrToStringAnsi, and maps a null or empty result to string.Empty with a log entry.
 * Exceptions from the call are caught and logged, so a load or entry-point failure also yields an
 * empty string. Callers therefore cannot tell a failure from a genuinely empty result.
 */
using System;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    class ClientAuthHandlerUtil
    {
        /// <summary>
        /// Strings go in as ANSI LPStr, and each export returns a raw pointer that the managed
        /// wrappers read as an ANSI string.
        /// </summary>
        [DllImport(@"..\..\..\bin\ClientAuthHandler.dll", EntryPoint = "cloudDecryptAuthToken", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr cloudDecryptAuthToken([MarshalAs(UnmanagedType.LPStr)]string encToken, [MarshalAs(UnmanagedType.LPStr)]string encDynamicKey);

        [DllImport(@"..\..\..\bin\ClientAuthHandler.dll", EntryPoint = "GetDecryptedStrDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDecryptedStrDll([MarshalAs(UnmanagedType.LPStr)]string srcStr);

        /// <summary>
        /// The isSHA256 flag is an int; Aes256EncryptS always passes 1.
        /// </summary>
        [DllImport(@"..\..\..\bin\ClientAuthHandler.dll", EntryPoint = "GetEncryptedStrDllEX", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetEncryptedStrDllEX([MarshalAs(UnmanagedType.LPStr)]string srcStr, int isSHA256);

        [DllImport(@"..\..\..\bin\ClientAuthHandler.dll", EntryPoint = "GetDecryptedStrDllS", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDecryptedStrDllS([MarshalAs(UnmanagedType.LPStr)]string srcStr);

        /// <summary>
        /// Decrypts through GetDecryptedStrDllS. An IntPtr.Zero return makes PtrToStringAnsi give
        /// null, which becomes an empty string. Empty decrypt results are logged at Info level,
        /// while the encrypt and token wrappers log them as errors.
        /// </summary>
        public static string Aes256DecryptS(string encryptedText)
        {
            string decryptedText = string.Empty;
            try
            {
                decryptedText = Marshal.PtrToStringAnsi(GetDecryptedStrDllS(encryptedText));
                if (string.IsNullOrEmpty(decryptedText))
                {
                    decryptedText = string.Empty;
                    LoggerUtil.InfoLog("ClientAuthHandlerUtil.Aes256DecryptS : Decrypted string was null or empty");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256DecryptS : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return decryptedText;
        }

        public static string Aes256Decrypt(string encryptedText)
        {
            string decryptedText = string.Empty;
            try
            {
                decryptedText = Marshal.PtrToStringAnsi(GetDecryptedStrDll(encryptedText));
                if (string.IsNullOrEmpty(decryptedText))
                {
                    decryptedText = string.Empty;
                    LoggerUtil.InfoLog("ClientAuthHandlerUtil.Aes256Decrypt : Decrypted string was null or empty");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256Decrypt : Exception Caught : {0}\n{1}",ex.Message,ex.StackTrace);
            }
            return decryptedText;
        }

        /// <summary>
        /// Encrypts through GetEncryptedStrDllEX with the flag set to 1. Returns an empty string on
        /// a null result, an empty result or an exception.
        /// </summary>
        public static string Aes256EncryptS(string plainText)
        {
            string cipherData = string.Empty;
            try
            {
                cipherData = Marshal.PtrToStringAnsi(GetEncryptedStrDllEX(plainText, 1));
                if (string.IsNullOrEmpty(cipherData))
                {
                    cipherData = string.Empty;
                    LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256EncryptS : Encrypted string was null or empty");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256EncryptS : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return cipherData;
        }

        /// <summary>
        /// Passes both encrypted values to the native export unchanged. An empty token is logged as
        /// an error and returned as string.Empty.
        /// </summary>
        public static string CloudDecryptAuthToken(string encToken, string encDynamicKey)
        {
            string authToken = string.Empty;
            try
            {
                authToken = Marshal.PtrToStringAnsi(cloudDecryptAuthToken(encToken, encDynamicKey));
                if (string.IsNullOrEmpty(authToken))
                {
                    authToken = string.Empty;
                    LoggerUtil.ErrorLog("ClientAuthHandlerUtil.CloudDecryptAuthToken : Decrypted auth token was null or empty");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.CloudDecryptAuthToken : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return authToken;
        }
    }
}
