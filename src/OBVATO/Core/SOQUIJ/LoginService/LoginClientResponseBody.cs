namespace OBVATO.Core.SOQUIJ.LoginService
{
    /// <summary>
    /// Body of the LoginClient answer: the address of the session opened for the user, empty
    /// when the login is refused.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://soquij.qc.ca/servicespubliques")]
    public class LoginClientResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string LoginClientResult;
    }
}
