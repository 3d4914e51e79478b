using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Tools of the telephony call log.
    /// </summary>
    public static class BTBCCall
    {
        /// <summary>
        /// The call log: the calls of the signed-in extension are first synced from the platform
        /// (nothing is synced while signed out), then the indexed calls are read, latest first.
        /// Null when the sync or the read fails.
        /// </summary>
        public static IndexedBCCallCollection GetIndexedBCCalls(Context context)
        {
            BusinessConnectModule module = BusinessConnectModule.GetBusinessConnectModule(context);
            if (module != null && module.SyncCallLogs(out bool dataChanged) != Status.Success)
                return null;

            var calls = new IndexedBCCallCollection(context);
            calls.SortDescriptor.Add(BusinessConnectIndexedEntity.Call, IndexedBCCallAttributes.StartTime, SortOrder.Descending);
            return calls.Load() == Status.Success ? calls : null;
        }
    }
}
