namespace OBVATO.Core.SOQUIJ.LoginService
{
    /// <summary>
    /// Request message of the LoginClient operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "LoginClient", WrapperNamespace = "http://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class LoginClientRequest
    {
    }
}
