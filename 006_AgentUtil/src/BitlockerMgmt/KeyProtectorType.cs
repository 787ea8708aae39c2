/*
 * Key protector kinds, from All_types at zero through Security_Identifier at ten; the TPM
 * combinations are separate values, not combined flags.
 */
namespace BitlockerMgmt
{
    public enum KeyProtectorType
    {
        All_types = 0,
        TPM_Only = 1,
        External_Key = 2,
        Numerical_Password = 3,
        TPM_And_Pin = 4,
        TPM_And_StartupKey = 5,
        TPM_And_Pin_And_StartupKey = 6,
        Public_Key = 7,
        Passphrase = 8,
        TPM_Certificate = 9,
        Security_Identifier = 10
    }
}
