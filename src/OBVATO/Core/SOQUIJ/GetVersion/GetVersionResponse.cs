namespace OBVATO.Core.SOQUIJ.GetVersion
{
    /// <summary>
    /// Response message of the GetVersion operation of the web service: the version of the
    /// service, which BTSoquij compares with the version this program supports.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetVersionResponse", WrapperNamespace = "http://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetVersionResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://soquij.qc.ca/servicespubliques", Order = 0)]
        public string GetVersionResult;
    }
}
