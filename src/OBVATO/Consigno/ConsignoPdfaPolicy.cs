namespace OBVATO.Consigno
{
    /// <summary>
    /// The PDF/A policy codes of the signing service (WorkflowRequest.pdfaPolicy); 0, the default,
    /// asks for none. No code of the service is known here beyond the name the program sends.
    /// </summary>
    public static class ConsignoPdfaPolicy
    {
        /// <summary>
        /// The policy the program asks for every workflow it creates.
        /// </summary>
        public const int ForceExtraction = 1;
    }
}
