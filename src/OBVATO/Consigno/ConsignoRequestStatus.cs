namespace OBVATO.Consigno
{
    /// <summary>
    /// The status codes of a workflow as the signing service gives them (Workflow.status), in the
    /// order of the workflow's life. No code of the service is known here beyond the names the
    /// program reads.
    /// </summary>
    public static class ConsignoRequestStatus
    {
        public const int OnGoing = 1;

        public const int Completed = 2;

        public const int Archived = 3;

        public const int Expired = 4;

        public const int Refusale = 5;

        public const int Error = 6;
    }
}
