using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Searchable request list; the optional search words narrow the results.
    /// </summary>
    public class IndexedRequestCollection : IndexedObjectCollection<ThirdPartyData>
    {
        public IndexedRequestCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ThirdPartyData>> InstanceCreator
        {
            get { return Singleton<IndexedRequestCreator>.Instance; }
        }

        /// <summary>
        /// The entries as request list entries, for the loops that read their order fields.
        /// </summary>
        public new IEnumerator<IndexedRequest> GetEnumerator()
        {
            return this.Cast<IndexedRequest>().GetEnumerator();
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedRequest(Context.Storage);
        }
    }
}
