using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Consigno
{
    /// <summary>
    /// The program's status of a signing order (ConsignoMetadata.OrderStatus). The request list keeps
    /// it as a JCRequestStatus, so each status is the request status it is shown as.
    /// </summary>
    public static class ConsignoOrderStatus
    {
        /// <summary>
        /// The workflow is sent and its signers have not all signed (UpdateRequests polls it).
        /// </summary>
        public const int WaitingForSigners = (int)JCRequestStatus.Waiting;

        /// <summary>
        /// Every signer has signed: the signed documents can be fetched (UpdateRequests polls it).
        /// </summary>
        public const int ReadyToRetrive = (int)JCRequestStatus.Ready;

        /// <summary>
        /// The signed documents are being fetched.
        /// </summary>
        public const int Retrieving = (int)JCRequestStatus.InProgress;

        /// <summary>
        /// The signed documents are in the matter.
        /// </summary>
        public const int Complete = (int)JCRequestStatus.Complete;

        /// <summary>
        /// The service no longer has the workflow.
        /// </summary>
        public const int Delete = (int)JCRequestStatus.Deleted;

        public const int Refused = (int)JCRequestStatus.Declined;

        public const int ErrorWhileSigning = (int)JCRequestStatus.Failed;
    }
}
