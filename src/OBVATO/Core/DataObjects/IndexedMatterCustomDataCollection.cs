/*
 * Serves as the collection of IndexedMatterCustomData objects: items come from the
 * IndexedMatterCustomDataCreator singleton instance and are read and written through a
 * DAIndexedMatterCustomData built on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IndexedMatterCustomDataCollection : BusinessObjectCollection<IndexedMatterCustomData>
    {
        public IndexedMatterCustomDataCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<IndexedMatterCustomData> InstanceCreator
        {
            get { return Singleton<IndexedMatterCustomDataCreator>.Instance; }
        }

        /// <summary>
        /// Left empty: items are kept as the creator builds them.
        /// </summary>
        protected override void InitializeInstance(IndexedMatterCustomData instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedMatterCustomData(Context.Storage);
        }
    }
}
