/*
 * Collection of indexed call records, optionally narrowed by search words handed to the base, that
 * creates its items through IndexedBCCallCreator and reaches the database through DAIndexedBCCall
 * on the context storage.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessConnect.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCCallCollection : IndexedObjectCollection<BCCall>
    {
        private Logger m_logger;

        public IndexedBCCallCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<BCCall>> InstanceCreator
        {
            get { return Singleton<IndexedBCCallCreator>.Instance; }
        }

        /// <summary>
        /// A new data-access object is built on each call, bound to the collection's context
        /// storage.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedBCCall(Context.Storage);
        }

        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.IndexedBCCallCollection");

                return m_logger;
            }
        }
    }
}
