namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// The values that a request list entry (IndexedRequest) holds for a request that follows an
    /// order: its status (IndexedRequestAttributes.Status) and its mode (IndexedRequestAttributes.RequestMode,
    /// the order's kind, RequestBaseMetaData.OrderType).
    /// </summary>
    public static class IndexedRequestData
    {
        /// <summary>
        /// The order's status, stored as its JCRequestStatus.
        /// </summary>
        public enum RecordStatus
        {
            /// <summary>
            /// A signing order that is out with its signers (ConsignoOrderStatus.WaitingForSigners).
            /// </summary>
            WaitingForSending = (int)JCRequestStatus.Waiting,
        }

        /// <summary>
        /// The order's kind, stored as an int.
        /// </summary>
        public enum RequestMode
        {
            /// <summary>
            /// A signing workflow created from a signing project (ConsignoOrderType.Create).
            /// </summary>
            Create = 0,
            ConsumerInquiry = 1,
        }
    }
}
