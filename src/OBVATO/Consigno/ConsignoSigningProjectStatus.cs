namespace OBVATO.Consigno
{
    /// <summary>
    /// The status a workflow is created with (WorkflowRequest.status): the codes of the service's
    /// workflow status (ConsignoRequestStatus).
    /// </summary>
    public static class ConsignoSigningProjectStatus
    {
        /// <summary>
        /// Sent to the signers at once.
        /// </summary>
        public const int OnGoing = ConsignoRequestStatus.OnGoing;
    }
}
