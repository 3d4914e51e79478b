/*
 * Connection outcome codes and the court-file categories that choose which Plumitif query runs.
 */
namespace OBVATO.Core.SOQUIJ
{
    public enum ConnectionStatus
    {
        Ok,
        NeedMfaCode,
        NeedInscription,
        InvalidLogin,
        UnknownError
    }
    public enum SoquijMatterType
    {
        Penal,
        Civil,
        Municipal,
        CivilRole
    }
}
