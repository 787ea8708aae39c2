/*
 * Wraps four functions exported by a native library behind static string methods that the rest of
 * the agent calls to encrypt and decrypt text. Each wrapper passes its input to a native function
 * as an ANSI string and reads the returned pointer back into a managed string with
 * Marshal.PtrToStringAnsi. It then turns a null or empty result into string.Empty and logs that
 * case. Exceptions are logged and swallowed, such as a failure to load the library or find an
 * export, so callers get string.Empty instead of an exception and must treat it as failure.
 */
using System;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    class ClientAuthHandlerUtil
    {
        #region DLL Imports
        /// <summary>
        /// Every import names the same relative library path with cdecl and ANSI marshalling, so
        /// the native exports take and return char* strings.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\ClientAuthHandler.dll",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr cloudDecryptAuthToken(
        [MarshalAs(UnmanagedType.LPStr)] string encToken,
        [MarshalAs(UnmanagedType.LPStr)] string encDynamicKey
        );

        [DllImport("..\\..\\..\\bin\\ClientAuthHandler.dll",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDecryptedStrDll(
        [MarshalAs(UnmanagedType.LPStr)] string srcStr
        );

        /// <summary>
        /// isSHA256 is marshalled as a 32-bit int; Aes256EncryptS is the only caller here and
        /// passes 1.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\ClientAuthHandler.dll",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetEncryptedStrDllEX(
        [MarshalAs(UnmanagedType.LPStr)] string srcStr,
        [MarshalAs(UnmanagedType.I4)] int isSHA256
        );

        [DllImport("..\\..\\..\\bin\\ClientAuthHandler.dll",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDecryptedStrDllS(
        [MarshalAs(UnmanagedType.LPStr)] string srcStr
        );
        #endregion Dll Imports

        /// <summary>
        /// Password pairs this method with Aes256EncryptS, both for its password field and for the
        /// whole contents of c.json.
        /// </summary>
        public static string Aes256DecryptS(string encryptedText)
        {
            string decryptedText = string.Empty;
            var key = string.Empty;
            IntPtr unmanagedPointer;

            try
            {
                unmanagedPointer = GetDecryptedStrDllS(encryptedText);

                // PtrToStringAnsi returns null for a zero pointer, and the check below turns that
                // into string.Empty.
                decryptedText = Marshal.PtrToStringAnsi(unmanagedPointer);

                if (string.IsNullOrEmpty(decryptedText))
                {
                    decryptedText = string.Empty;

                    // An empty decryption is logged only at info level here, while the encrypt and
                    // token wrappers log the same case as an error.
                    LoggerUtil.InfoLog("ClientAuthHandlerUtil.Aes256DecryptS : Decrypted string was null or empty");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256DecryptS : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return decryptedText;
        }

        /// <summary>
        /// Follows the same flow as Aes256DecryptS, but goes through the GetDecryptedStrDll export
        /// instead of GetDecryptedStrDllS.
        /// </summary>
        public static string Aes256Decrypt(string encryptedText)
        {
            string decryptedText = string.Empty;
            var key = string.Empty;
            IntPtr unmanagedPointer;

            try
            {
                unmanagedPointer = GetDecryptedStrDll(encryptedText);

                decryptedText = Marshal.PtrToStringAnsi(unmanagedPointer);

                if (string.IsNullOrEmpty(decryptedText))
                {
                    decryptedText = string.Empty;

                    LoggerUtil.InfoLog("ClientAuthHandlerUtil.Aes256Decrypt : Decrypted string was null or empty");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256Decrypt : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return decryptedText;
        }

        public static string Aes256EncryptS(string plainText)
        {
            string encryptedText = string.Empty;
            var key = string.Empty;
            IntPtr unmanagedPointer;

            try
            {
                // The second argument, 1, sets the native isSHA256 flag.
                unmanagedPointer = GetEncryptedStrDllEX(plainText, 1);

                encryptedText = Marshal.PtrToStringAnsi(unmanagedPointer);

                if (string.IsNullOrEmpty(encryptedText))
                {
                    encryptedText = string.Empty;

                    LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256EncryptS : Encrypted string was null or empty");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.Aes256EncryptS : {0}\n{1}", e.Message, e.StackTrace);
            }

            return encryptedText;
        }

        /// <summary>
        /// Both encrypted strings go to the native function unchanged. The result is the plain
        /// token, or string.Empty if the native call returned nothing or threw.
        /// </summary>
        public static string CloudDecryptAuthToken(string encToken, string encDynamicKey)
        {
            string data = string.Empty;
            IntPtr ptr;

            try
            {
                ptr = cloudDecryptAuthToken(encToken, encDynamicKey);

                data = Marshal.PtrToStringAnsi(ptr);

                if (string.IsNullOrEmpty(data))
                {
                    data = string.Empty;

                    LoggerUtil.ErrorLog("ClientAuthHandlerUtil.CloudDecryptAuthToken : Decrypted auth token was null or empty");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ClientAuthHandlerUtil.CloudDecryptAuthToken : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return data;
        }
    }
}
