namespace EncryptionManager
{
    /// <summary>
    /// The protector whose PIN or password the dialogs ask for; None where none was given.
    /// </summary>
    public enum BitlockerPasswordType
    {
        None = 0,
        TPM_And_Pin,
        TPM_And_EnhancedPin,
        Passphrase
    }
}

// Named by a using directive of BitLockerPwdMgr.cs; nothing from it is used.
namespace BitlockerProtector
{
}
