namespace OBVATO.Core.SOQUIJ.GetVersion
{
    /// <summary>
    /// Response message of the GetVersion operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetVersionResponse", WrapperNamespace = "http://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetVersionResponse
    {
    }
}
