/*
 * Holds BusinessObjectHistory entries. They are made by the shared BusinessObjectHistoryCreator,
 * need no setup from the collection, and are read through a DABusinessObjectHistory on the
 * context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectHistoryCollection : BusinessObjectCollection<BusinessObjectHistory>
    {
        public BusinessObjectHistoryCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<BusinessObjectHistory> InstanceCreator
        {
            get { return Singleton<BusinessObjectHistoryCreator>.Instance; }
        }

        protected override void InitializeInstance(BusinessObjectHistory instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABusinessObjectHistory(Context.Storage);
        }
    }
}
