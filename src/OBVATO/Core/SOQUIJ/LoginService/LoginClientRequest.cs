namespace OBVATO.Core.SOQUIJ.LoginService
{
    /// <summary>
    /// Request message of the LoginClient operation of the web service; its body is the
    /// LoginClient element (LoginClientRequestBody).
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class LoginClientRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "LoginClient", Namespace = "http://soquij.qc.ca/servicespubliques", Order = 0)]
        public LoginClientRequestBody Body;

        public LoginClientRequest()
        {
        }

        public LoginClientRequest(LoginClientRequestBody Body)
        {
            this.Body = Body;
        }
    }
}
