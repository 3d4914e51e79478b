using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The tables whose rows point to an owner by class id and object id, registered at start by
    /// the registers of each part (DABusinessRegister, DAJaltetroRegister...). Changing an owner's
    /// class id, or deleting its references, goes through all of them in one transaction.
    /// </summary>
    public static class ObjectClassIdUpdaters
    {
        private static readonly object s_lock = new object();
        private static readonly List<DataClassIdUpdater> s_updaters = new List<DataClassIdUpdater>();

        public static void Register(DataClassIdUpdater updater)
        {
            lock (s_lock)
            {
                if (!s_updaters.Exists(x => x.Entity.Equals(updater.Entity)))
                    s_updaters.Add(updater);
            }
        }

        public static Status Update(Context context, int oldClassId, int newClassId, int objectId)
        {
            return Run(context, (updater, storage) => updater.Update(storage, oldClassId, newClassId, objectId));
        }

        public static Status Update(Context context, int oldClassId, int newClassId, int objectId, int newObjectId)
        {
            return Run(context, (updater, storage) => updater.Update(storage, oldClassId, newClassId, objectId, newObjectId));
        }

        public static Status Delete(Context context, int classId, int objectId)
        {
            return Run(context, (updater, storage) => updater.Delete(storage, classId, objectId));
        }

        /// <summary>
        /// Runs the step on every table in one transaction; the first failure stops it and rolls
        /// everything back.
        /// </summary>
        private static Status Run(Context context, Func<DataClassIdUpdater, DbStorage, Status> step)
        {
            List<DataClassIdUpdater> updaters;
            lock (s_lock)
            {
                updaters = new List<DataClassIdUpdater>(s_updaters);
            }

            return context.Storage.Transaction(() =>
            {
                foreach (DataClassIdUpdater updater in updaters)
                {
                    Status status = step(updater, context.Storage);
                    if (status != Status.Success)
                        return status;
                }
                return Status.Success;
            });
        }
    }
}
