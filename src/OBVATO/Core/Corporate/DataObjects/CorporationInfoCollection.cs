/*
 * Holds CorporationInfo objects that are read through DACorporationInfo and built by the shared
 * CorporationInfoCreator. Items get no extra setup after they are read. FetchOtherNames fills the
 * other names of every saved corporation with one query instead of one per corporation. It groups
 * the rows by corporation id and then hands each corporation its own group.
 */
using System;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class CorporationInfoCollection : BusinessObjectCollection<CorporationInfo>
    {
        public CorporationInfoCollection(Context context = null) : base(context)
        {
        }

        public CorporationInfoCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// Reads at once the other names of every corporation of the collection and gives each
        /// its own.
        /// </summary>
        public void FetchOtherNames()
        {
            // Only saved items take part, and new ones are left out of the IN list. If no saved
            // item remains, the method returns before any read and changes nothing.
            int[] ids = this.Where(x => !x.IsNew).Select(x => x.Id).ToArray();
            if (ids.Length == 0)
                return;

            OtherNameCollection otherNames = new OtherNameCollection(Context);
            // If the read does not succeed, the method returns before assigning, so every
            // corporation keeps whatever other names it already had.
            if (otherNames.Load(new Criterion(CorporateEntities.OtherName, OtherNameAttributes.CorporationId, ids, Criterion.Operators.In)) != Status.Success)
                return;

            ILookup<int, OtherName> byCorporation = otherNames.ToLookup(x => x.CorporationId);
            // A lookup returns an empty sequence for a missing key, so a corporation without rows
            // gets an empty group, never null. For example, with ids 4 and 7 and rows only for 4,
            // corporation 7 gets an empty group.
            foreach (CorporationInfo corporation in this)
                corporation.AssignOtherNames(byCorporation[corporation.Id]);
        }

        protected override IBusinessObjectCreator<CorporationInfo> InstanceCreator
        {
            get { return Singleton<CorporationInfoCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(CorporationInfo instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACorporationInfo(Context.Storage);
        }
    }
}
