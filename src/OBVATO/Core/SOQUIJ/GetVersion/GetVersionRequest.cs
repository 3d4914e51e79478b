namespace OBVATO.Core.SOQUIJ.GetVersion
{
    /// <summary>
    /// Request message of the GetVersion operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetVersion", WrapperNamespace = "http://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetVersionRequest
    {
    }
}
