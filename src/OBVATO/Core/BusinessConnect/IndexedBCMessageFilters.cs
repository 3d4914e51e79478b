/*
 * Defines the filter set for indexed messages: a date range on CreationTime, enum filters for
 * direction, type, availability, message status, priority and read status, and a yes/no
 * attachments filter. Initialize adds them all and then hands the loadItems flag to the base
 * FilterCollection. AddHasAttachmentsFilter fills in its choices only when loadItems is true.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCMessageFilters : FilterCollection
    {
        public IndexedBCMessageFilters(Context context)
            : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The date range is bound to the CreationTime attribute and the column name
            // "start_time".
            Add(new DateRangeFilter("Date", "start_time", BusinessConnectIndexedEntity.Message, IndexedBCMessageAttributes.CreationTime));
            // Each enum filter receives a display label, the message entity, its attribute key,
            // true, the context and loadItems, which is passed through so each filter can decide
            // whether to fill its own choices.
            Add(BTFilter.CreateEnumFilter<Direction>("Direction",
                                                     BusinessConnectIndexedEntity.Message,
                                                     IndexedBCMessageAttributes.Direction,
                                                     true, Context, loadItems));
            Add(BTFilter.CreateEnumFilter<MessageType>("Type",
                                                        BusinessConnectIndexedEntity.Message,
                                                        IndexedBCMessageAttributes.Type,
                                                        true, Context, loadItems));
            AddHasAttachmentsFilter(loadItems);
            Add(BTFilter.CreateEnumFilter<MessageAvailability>("Availability",
                                                        BusinessConnectIndexedEntity.Message,
                                                        IndexedBCMessageAttributes.Availability,
                                                        true, Context, loadItems));
            Add(BTFilter.CreateEnumFilter<MessageStatus>("Message status",
                                                        BusinessConnectIndexedEntity.Message,
                                                        IndexedBCMessageAttributes.MessageStatus,
                                                        true, Context, loadItems));
            Add(BTFilter.CreateEnumFilter<MessagePriority>("Priority",
                                                        BusinessConnectIndexedEntity.Message,
                                                        IndexedBCMessageAttributes.Priority,
                                                        true, Context, loadItems));
            Add(BTFilter.CreateEnumFilter<MessageReadStatus>("Read status",
                                                        BusinessConnectIndexedEntity.Message,
                                                        IndexedBCMessageAttributes.ReadStatus,
                                                        true, Context, loadItems));

            // The base Initialize runs last, after every filter has been added.
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Builds the attachments filter on the "has_attachments" column; when loadItems is false
        /// it is added with no choices.
        /// </summary>
        private void AddHasAttachmentsFilter(bool loadItems)
        {
            BooleanArrayINFilter hasAttachmentsFilter = new BooleanArrayINFilter("Has attachments",
                                                                               "has_attachments",
                                                                               BusinessConnectIndexedEntity.Message,
                                                                               IndexedBCMessageAttributes.HasAttachments,
                                                                               false);

            if(loadItems)
            {
                // These ids are the values the filter offers for the HasAttachments attribute: 0
                // is labeled yes and 1 is labeled no.
                hasAttachmentsFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                hasAttachmentsFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            Add(hasAttachmentsFilter);
        }
    }
}
