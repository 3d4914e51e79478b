using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Tools of the telephony message store.
    /// </summary>
    public static class BTBCMessage
    {
        /// <summary>
        /// The messages: those of the signed-in extension are first synced from the platform
        /// (nothing is synced while signed out), then the indexed messages are read, latest first.
        /// Null when the sync or the read fails.
        /// </summary>
        public static IndexedBCMessageCollection GetIndexedBCMessages(Context context)
        {
            BusinessConnectModule module = BusinessConnectModule.GetBusinessConnectModule(context);
            if (module != null && module.SyncMessages(out bool dataChanged) != Status.Success)
                return null;

            var messages = new IndexedBCMessageCollection(context);
            messages.SortDescriptor.Add(BusinessConnectIndexedEntity.Message, IndexedBCMessageAttributes.CreationTime, SortOrder.Descending);
            return messages.Load() == Status.Success ? messages : null;
        }
    }
}
