/*
 * Tracks whether an entity's transfer is in progress by attaching an EntityTransfertInfo object to
 * the entity as a metadata record. Starting a transfer writes that record with the current local
 * time, and completing it deletes the record. The queries simply look the record up, so "started"
 * means such a record exists. Every call reloads the entity's metadata collection through
 * MetaDataCollectionCreator.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public static class BTEntityTransfert
    {
        public static bool IsTransfertStarted(Entity entity)
        {
            var metaData = GetEntityTransfertMetadata(entity);
            return metaData != null;
        }

        public static DateTime? GetTransfertStartTime(Entity entity)
        {
            var transfertInfo = GetEntityTransfertInfo(entity);
            return transfertInfo?.TransfertStartTimestamp;
        }

        /// <summary>
        /// If a transfer record already exists, it is reused and only its start time is replaced,
        /// so a restart does not add a second record.
        /// </summary>
        public static Status StartTransfert(Entity entity)
        {
            var transfertInfo = new MetaData.EntityTransfertInfo()
            {
                TransfertStartTimestamp = DateTime.Now
            };
            var metaData = GetEntityTransfertMetadata(entity);
            if (metaData != null)
                metaData.MetaDataObject = transfertInfo;
            else
                metaData = new OBVATO.Core.DataObjects.MetaData(entity.Context)
                {
                    ObjectClassId = entity.ClassId,
                    ObjectId = entity.Id,
                    MetaDataObject = transfertInfo
                };
            return metaData.Save();
        }

        /// <summary>
        /// Deletes only the first matching record. When there is none, it returns OK.
        /// </summary>
        public static Status TransfertCompleted(Entity entity)
        {
            var metaDatas = GetEntityMetadataCollection(entity);
            var transfertInfo = metaDatas.FirstOrDefault(x => x.MetaDataObject is MetaData.EntityTransfertInfo);
            if (transfertInfo != null)
                return transfertInfo.Delete();
            return Status.OK;
        }

        static MetaData.EntityTransfertInfo GetEntityTransfertInfo(Entity entity)
        {
            var metaData = GetEntityTransfertMetadata(entity);
            // Returns null when the entity has no transfer record.
            return metaData?.MetaDataObject.CastTo<MetaData.EntityTransfertInfo>();
        }

        static OBVATO.Core.DataObjects.MetaData GetEntityTransfertMetadata(Entity entity)
        {
            var metaDatas = GetEntityMetadataCollection(entity);
            return metaDatas.FirstOrDefault(x => x.MetaDataObject is MetaData.EntityTransfertInfo);
        }

        static MetaDataCollection GetEntityMetadataCollection(Entity entity)
        {
            return Singleton<MetaDataCollectionCreator>
                .Instance
                .Create(
                entity,
                context: entity.Context);
        }
    }
}
