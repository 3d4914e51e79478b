/*
 * Migrates version 1.22 of the "corporate" schema, parented to 1.21, by moving each other-name
 * record's first classification into its JurisdictionId field. Records are read page by page in id
 * order, using a count taken before the loop. Each record that has classifications gets the first
 * one's item id as its jurisdiction, loses all its classifications and is saved at once. The first
 * failed save is logged with the record id and ends the migration with that status.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class CorporateSchema_1_22 : Schema
    {
        public CorporateSchema_1_22() : base("corporate")
        {
            AddParent(nameof(CorporateSchema_1_21));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_22(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var otherNames = new OtherNameCollection(context);

            var status = Status.Success;

            // The lambda loads one window of records, at the offset and limit it is given, into a
            // new collection sorted by id, so successive windows follow a stable order.
            foreach (var item in EnumerableHelper.Paginate(otherNames.QueryCount(), (offset, limit) =>
            {
                otherNames = new OtherNameCollection(context);
                otherNames.SortDescriptor.Add(CorporateEntities.OtherName, StandardAttributes.Id);
                otherNames.Load(offset, limit);
                return otherNames;
            }))
            {
                // Records with no classifications are neither changed nor saved.
                if (item.Classifications.Count() > 0)
                {
                    item.JurisdictionId = item.Classifications.First().ClassificationItemId;
                    item.Classifications.Clear();

                    // Saving each record on its own means that records before a failure stay
                    // migrated when the method returns early.
                    status = item.Save();
                    if (status != Status.Success)
                    {
                        Log.Error("Could not migrate otherName (id: {0})", item.Id);
                        return status;
                    }
                }
            }

            return status;
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_22");
                }
                return m_logger;
            }
        }
    }
}
