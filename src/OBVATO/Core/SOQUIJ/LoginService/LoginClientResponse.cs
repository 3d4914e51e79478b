namespace OBVATO.Core.SOQUIJ.LoginService
{
    /// <summary>
    /// Response message of the LoginClient operation of the web service; its body is the
    /// LoginClientResponse element (LoginClientResponseBody).
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class LoginClientResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "LoginClientResponse", Namespace = "http://soquij.qc.ca/servicespubliques", Order = 0)]
        public LoginClientResponseBody Body;
    }
}
