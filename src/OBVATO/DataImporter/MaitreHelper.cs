using OBVATO.Business.UI;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.BusinessTool;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.DataImporter
{
    /// <summary>
    /// The Maitre import of the matter lists: the outside import (JCImportMaitre) reads a matter in
    /// Maitre and leaves it in the firm's requests (ImportMaitreData, its result); here the user
    /// picks one of those not imported yet and it becomes a matter of the firm.
    /// </summary>
    public static class MaitreHelper
    {
        /// <summary>
        /// Whether the current login may import matters from Maitre (the feature ImportMaitreFeature).
        /// </summary>
        public static bool IsActivatedMaitreImport(Context context)
        {
            return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ImportMaitreFeature, BTFeaturePermission.Actions.Read, context);
        }

        /// <summary>
        /// Shows the Maitre imports that have no matter yet; the one picked is converted into a
        /// matter (its client, lawyer and intervenors first) and the request records that matter.
        /// Returns the id of the new matter, 0 when nothing was picked or nothing could be made.
        /// </summary>
        public static int ImportMatter(Context context)
        {
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderType, (int)JCRequestType.ImportMaitre, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.MatterId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            JCIndexedRequestCollectionModel requests = new JCIndexedRequestCollectionModel(criteria, context, null, true);
            requests.InitializeAsync();
            requests.AllowSelectionMultiple = false;
            int requestId = requests.ShowDialog() ? requests.GetSelectedId() : 0;
            requests.DetachCollection();
            if (requestId <= 0)
                return 0;

            ImportMaitreData import = Singleton<ThirdPartyDataCreator>.Instance.Create(requestId, context) as ImportMaitreData;
            Matter matter = BTRequest.ConvertImportMaitreToMatter(import, context);
            if (matter == null || matter.Id <= 0)
                return 0;

            // The matter stands; the request is marked imported so that it is not offered again.
            BTRequest.SaveImportedMaitreMatter(import, matter, context);
            return matter.Id;
        }
    }
}
