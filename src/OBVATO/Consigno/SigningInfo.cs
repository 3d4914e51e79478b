/*
 * Signer kinds and second-authentication methods; SignerInfo stores the latter as ints, so member
 * order matters.
 */
namespace OBVATO.Consigno
{
    public enum ConsignoSignerType
    {
        GenericElectronicSignature,
        Certifio,
        FreeZone,
        Approver
    }

    public enum ConsignoSecondAuthenticationMethod
    {
        SMS,
        Call,
        SecretQuestion,
        // No second authentication chosen yet.
        None
    }
}
