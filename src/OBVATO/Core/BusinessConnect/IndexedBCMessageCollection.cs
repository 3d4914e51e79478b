/*
 * Collection of indexed message records, optionally narrowed by search words handed to the base,
 * that creates its items through IndexedBCMessageCreator and reaches the database through
 * DAIndexedBCMessage on the context storage.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessConnect.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCMessageCollection : IndexedObjectCollection<BCMessage>
    {
        private Logger m_logger;

        public IndexedBCMessageCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<BCMessage>> InstanceCreator
        {
            get { return Singleton<IndexedBCMessageCreator>.Instance; }
        }

        /// <summary>
        /// Builds a new data-access object on each call, bound to the collection's context storage.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedBCMessage(Context.Storage);
        }

        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.IndexedBCMessageCollection");

                return m_logger;
            }
        }
    }
}
