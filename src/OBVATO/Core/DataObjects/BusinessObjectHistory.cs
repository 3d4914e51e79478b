using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An entry of the old history of the objects (audit.business_object_history): what was done
    /// to which object, by whom and when, with its details (JSON metadata, e.g. GenericAuditMetadata
    /// for a rename). The audit log (BTBusinessObjectLogging) replaced it; AuditSchema_1_2 copies it.
    /// </summary>
    public class BusinessObjectHistory : BusinessObject
    {
        private BaseMetaData m_Details;

        public BusinessObjectHistory(Context context = null) : base(context)
        {
        }

        public BusinessObjectHistory(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BusinessObjectHistory(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABusinessObjectHistory(Context.Storage);
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectHistoryAttributes.ObjectClassId]); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectHistoryAttributes.ObjectId]); }
        }

        public HistoryActions HistoryAction
        {
            get { return Attributes[BusinessObjectHistoryAttributes.ActionId].CastTo<HistoryActions>(); }
        }

        public DateTime ActionTimestamp
        {
            get { return Attributes[BusinessObjectHistoryAttributes.ActionTimestamp].CastTo<DateTime>(); }
        }

        public string UserName
        {
            get { return Attributes[BusinessObjectHistoryAttributes.UserName] as string; }
        }

        public BaseMetaData Details
        {
            get { return GetJsonAttribute(BusinessObjectHistoryAttributes.Details, ref m_Details); }
        }
    }
}
