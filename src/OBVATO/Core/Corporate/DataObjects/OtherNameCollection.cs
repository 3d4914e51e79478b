/*
 * Holds OtherName rows read through DAOtherName and built by the OtherNameCreator singleton. When
 * loaded under a CorporationInfo parent, each item's Corporation is set to that parent, so reading
 * it back needs no query. CorporationInfoCollection.FetchOtherNames also uses it without a parent,
 * to read names for many corporations at once.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class OtherNameCollection : BusinessObjectCollection<OtherName>
    {
        public OtherNameCollection(Context context = null) : base(context)
        {
        }

        public OtherNameCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<OtherName> InstanceCreator
        {
            get { return Singleton<OtherNameCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(OtherName instance)
        {
            // Under any other parent, or none, Corporation stays lazy and is read by CorporationId
            // when asked for.
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAOtherName(Context.Storage);
        }
    }
}
