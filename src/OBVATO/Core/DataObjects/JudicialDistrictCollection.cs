/*
 * Supplies JudicialDistrict rows to the generic BusinessObjectCollection, built by the
 * JudicialDistrictCreator singleton and read through a DAJudicialDistrict on the context's
 * storage. The parent constructor forwards the parent, its id attribute and assignParentTracker to
 * the base unchanged.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JudicialDistrictCollection : BusinessObjectCollection<JudicialDistrict>
    {
        public JudicialDistrictCollection(Context context = null) : base(context)
        {
        }

        public JudicialDistrictCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JudicialDistrict> InstanceCreator
        {
            get { return Singleton<JudicialDistrictCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(JudicialDistrict instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJudicialDistrict(Context.Storage);
        }
    }
}
