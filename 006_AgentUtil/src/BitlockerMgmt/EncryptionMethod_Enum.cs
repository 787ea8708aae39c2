/*
 * Defines the encryption method numbers and the set of volume operations that an error can be tied
 * to.
 */
namespace BitlockerMgmt
{
    public enum EncryptionMethod
    {
        /// <summary>
        /// Unknown = -1 sits below None, so an unknown reading cannot collide with any named method
        /// number.
        /// </summary>
        Unknown = -1,
        None = 0,
        Aes_128_With_Diffuser = 1,
        Aes_256_With_Diffuser = 2,
        Aes_128 = 3,
        Aes_256 = 4,
        Hardware_Encryption = 5,
        Xts_Aes_128 = 6,
        Xts_Aes_256 = 7,
        /// <summary>
        /// Default is int.MaxValue (2147483647), the largest value an int-backed enum can hold,
        /// well apart from the numbered methods 0 to 7.
        /// </summary>
        Default = 2147483647
    }

    /// <summary>
    /// One member per volume operation, numbered 0 to 41 in listed order, with Unknown = -1 outside
    /// that range; casting an int above 41 still compiles but yields an unnamed value.
    /// </summary>
    public enum ErrorType
    {
        Unknown = -1,
        BackupRecoveryInformationToActiveDirectory = 0,
        ChangeExternalKey = 1,
        ChangePassphrase = 2,
        ClearAllAutoUnlockKeys = 3,
        Decrypt = 4,
        DeleteKeyProtector = 5,
        DeleteKeyProtectors = 6,
        DisableAutoUnlock = 7,
        DisableKeyProtectors = 8,
        EnableAutoUnlock = 9,
        EnableKeyProtectors = 10,
        Encrypt = 11,
        EncryptAfterHardwareTest = 12,
        GetConversionStatus = 13,
        GetEncryptionMethod = 14,
        GetHardwareEncryptionStatus = 15,
        GetHardwareTestStatus = 16,
        GetKeyPackage = 17,
        GetKeyProtectorExternalKey = 18,
        GetKeyProtectorFriendlyName = 19,
        GetKeyProtectorNumericalPassword = 20,
        GetKeyProtectorPlatformValidationProfile = 21,
        GetKeyProtectors = 22,
        GetKeyProtectorType = 23,
        GetLockStatus = 24,
        GetProtectionStatus = 25,
        GetVersion = 26,
        IsAutoUnlockEnabled = 27,
        IsKeyProtectorAvailable = 28,
        IsNumericalPasswordValid = 29,
        Lock = 30,
        PauseConversion = 31,
        ProtectKeyWithExternalKey = 32,
        ProtectKeyWithNumericalPassword = 33,
        ProtectKeyWithPassphrase = 34,
        ProtectKeyWithTPM = 35,
        ProtectKeyWithTPMAndPIN = 36,
        ResumeConversion = 37,
        SaveExternalKeyToFile = 38,
        UnlockWithExternalKey = 39,
        UnlockWithPassphrase = 40,
        UnlockWithNumericalPassword = 41
    }
}
