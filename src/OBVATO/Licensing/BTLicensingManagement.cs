/*
 * Builds client-side licensing structures from the licensing item descriptions that a
 * LicensingMngtSvcHelper returns for a Context. It also pushes an AccessType to the licensing
 * server as an item description. CreateLicensingData wraps the result of CreateLicensingItems in a
 * single package. SyncAccessTypeToServer copies the access type's fields through
 * UpdateServerAccessType and sends them. On the first successful send of a new access type, it
 * reads back the id the server assigned and saves it on the access type.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Licensing
{
    using System.ServiceModel.Channels;
    using System.ServiceModel;
    using OBVATO.Core.Licensing.DataObjects;
    using OBVATO.Licensing.LicensingSvc;
    using Newtonsoft.Json;

    public static class BTLicensingManagement
    {
        /// <summary>
        /// Returns data with exactly one package, whose items are the zero-count list from
        /// CreateLicensingItems.
        /// </summary>
        public static DCLicensingData CreateLicensingData(Context context)
        {
            LicensingMngtSvcHelper helper = new LicensingMngtSvcHelper(context);
            DCLicensingData data = new DCLicensingData();
            data.Packages = new List<DCLicensingPackage>();
            data.Packages.Add(new DCLicensingPackage());
            data.Packages[0].Data = CreateLicensingItems(context);
            return data;
        }

        public static List<DCLicensingItem> CreateLicensingItems(Context context)
        {
            List<DCLicensingItem> items = new List<DCLicensingItem>();
            LicensingMngtSvcHelper helper = new LicensingMngtSvcHelper(context);
            DCLicensingItemDescription[] encodingItems = helper.GetLicensingItemCodes();
            // When the service returns null the result is an empty list. Otherwise there is one
            // item per description, ordered by ascending Order, each with Count 0 so the caller
            // starts from a blank tally.
            if (encodingItems != null)
            {
                var itemExt = from x in helper.GetLicensingItemCodes()
                              orderby x.Order
                              select x;
                foreach (var item in itemExt)
                {
                    items.Add(new DCLicensingItem() { Code = item.Code, Count = 0 });
                }
            }
            return items;
        }


        public static DCLicensingItemDescription[] GetLicensingDescription(Context context)
        {
            var helper = new LicensingMngtSvcHelper(context);
            return helper.GetLicensingItemCodes();
        }

        /// <summary>
        /// Returns false with errorMsg null when the access type has no code, and false with the
        /// fault message when the service raises a FaultException. Otherwise it returns the result
        /// of SetLicensingItemCodes. Other exceptions propagate to the caller.
        /// </summary>
        public static bool SyncAccessTypeToServer(AccessType accessType, out string errorMsg)
        {
            errorMsg = null;
            try
            {
                Context context = accessType.Context;
                var helper = new LicensingMngtSvcHelper(context);
                if (!string.IsNullOrEmpty(accessType.Code))
                {
                    // LicensingId 0 marks an access type the server has not seen, so a blank
                    // description is sent. Otherwise the server's current description is fetched
                    // and updated, with a blank one used if none is found.
                    var data = accessType.LicensingId == 0 ? new DCLicensingItemDescription() : helper.GetItemDescriptionById(accessType.LicensingId, true) ?? new DCLicensingItemDescription();
                    UpdateServerAccessType(accessType, data);
                    var result = helper.SetLicensingItemCodes(new[] { data }, true);
                    // The server assigns the id, so after a new item is created it is looked up by
                    // code and its id is stored. For example, an access type sent with id 0 comes
                    // back with its server id, and saving it makes the next sync update the item
                    // instead of creating another.
                    if (result && accessType.LicensingId == 0)
                    {
                        var d = helper.GetItemDescriptionByCode(accessType.Code, false);
                        if (d != null)
                        {
                            accessType.LicensingId = d.Id;
                            accessType.Save();
                        }
                    }
                    return result;
                }
            }
            catch (FaultException ex)
            {
                errorMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Definition and Description are only written when present, so a fetched description keeps
        /// its server values for those fields when the access type leaves them null. IsAccessType
        /// is set on every description sent from here.
        /// </summary>
        private static void UpdateServerAccessType(AccessType accessType, DCLicensingItemDescription dc)
        {
            dc.Code = accessType.Code;
            dc.IsEnabled = accessType.IsEnabled;
            dc.LimitAccessCreation = accessType.LimitAccessCreation;
            if (accessType.Definition != null)
            {
                dc.AccessTypeDefinition = JsonConvert.SerializeObject(accessType.Definition);
            }
            if (accessType.Description != null)
            {
                dc.Description_English = accessType.Description["en"];
                dc.Description_French = accessType.Description["fr"];
            }
            dc.IsAccessType = true;
        }
    }
}
