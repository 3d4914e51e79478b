namespace OBVATO.Core.SOQUIJ.LoginService
{
    /// <summary>
    /// Response message of the LoginClient operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "LoginClientResponse", WrapperNamespace = "http://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class LoginClientResponse
    {
    }
}
