/*
 * Holds ApiKey objects, which are made by ApiKeyCreator.Instance and stored through a DAApiKey on
 * the context's storage. The collection can be read on its own or under a parent object. Either
 * way, the items are given no value by the collection.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The users' api keys.
    /// </summary>
    public class ApiKeyCollection : BusinessObjectCollection<ApiKey>
    {
        public ApiKeyCollection(Context context = null)
            : base(context)
        {
        }

        /// <summary>
        /// Under a parent, the items are tied to it by parentIdAttribute. assignParentTracker is
        /// passed on to the base collection as it stands.
        /// </summary>
        public ApiKeyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(ApiKey instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<ApiKey> InstanceCreator
        {
            get { return ApiKeyCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAApiKey(Context.Storage);
        }
    }
}
