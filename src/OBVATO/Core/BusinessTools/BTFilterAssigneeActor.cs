/*
 * Resets, pauses and resumes the AssigneeActor sync. Each method creates a DAFilterAssigneeActor
 * on the context storage, runs one call of it inside a storage transaction, and returns the
 * resulting Status unchanged.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    public static class BTFilterAssigneeActor
    {
        /// <summary>
        /// Resets AssigneeActor sync state.
        /// </summary>
        public static Status ResetAssigneeActorTable(Context context)
        {
            var daProc = new DAFilterAssigneeActor(context.Storage);

            // The reset runs inside Storage.Transaction, so the caller gets the transaction's
            // Status rather than an exception object.
            Status res = context.Storage.Transaction(() => daProc.ResetAssigneeActorTable());

            return res;
        }

        /// <summary>
        /// Pauses  AssigneeActor sync.
        /// </summary>
        public static Status PauseAssigneeActorSync(Context context)
        {
            var daProc = new DAFilterAssigneeActor(context.Storage);

            Status res = context.Storage.Transaction(() => daProc.PauseAssigneeActorSync());

            return res;
        }

        /// <summary>
        /// Resumes AssigneeActor sync.
        /// </summary>
        public static Status ResumeAssigneeActorSync(Context context)
        {
            var daProc = new DAFilterAssigneeActor(context.Storage);

            Status res = context.Storage.Transaction(() => daProc.ResumeAssigneeActorSync());

            return res;
        }
    }
}
