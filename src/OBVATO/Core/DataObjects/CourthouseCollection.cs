/*
 * Holds a list of courthouses, building each item through the shared CourthouseCreator and reading
 * rows through a DACourthouse on the context's storage, optionally tied to a parent object by an
 * id attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CourthouseCollection : BusinessObjectCollection<Courthouse>
    {
        public CourthouseCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// The parent, its id attribute and the tracker flag are handed unchanged to the base
        /// collection.
        /// </summary>
        public CourthouseCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Courthouse> InstanceCreator
        {
            get { return Singleton<CourthouseCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(Courthouse instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACourthouse(Context.Storage);
        }
    }
}
