/*
 * Records service orders as pending search requests and matches a person against a list of
 * corporation actors. The two save methods fill an EntrepriseSearchData or NameSearchData from the
 * current user, the jurisdiction and the service order number, then return the Status of Save. The
 * search methods in BTESCSearch call them only after a service call has produced no errors.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Types;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    public class BTESC
    {
        private const string c_CanadaAbbrev = "ca";

        /// <summary>
        /// A null current user or a null juridiction is accepted: the matching field is left unset
        /// and the record is still saved. This is how the all-jurisdiction search, which passes
        /// null, gets stored.
        /// </summary>
        public static Status SaveEntrepriseSearch(JCESCSearchResult result,  String OrderName,  Division juridiction,  Context context)
        {
            EntrepriseSearchData SearchData = new EntrepriseSearchData(context);
            SearchData.RequestType = JCRequestType.Corpo;
            Actor user = context.GetCurrentUser();
            if (user!=null)
                SearchData.EmployeeId = user.Id;
            if (juridiction != null)
                SearchData.JuridictionAbbrev = juridiction.Abbreviation;
            SearchData.Ordered = DateTime.Now;
            SearchData.ServiceRefNumber = result.OrderNumber;
            JCEntrepriseSearchTypeName EntrepriseTypeSearch;
            // SpecificType is set only when the result's ProductType is a key of TypeNames; an
            // unknown product type leaves it at its default.
            if (SearchData.TypeNames.TryGetValue((result as JCESCSearchResult).ProductType, out EntrepriseTypeSearch))
                SearchData.SpecificType = EntrepriseTypeSearch;
            SearchData.SearchedName = OrderName;
            SearchData.RequestStatus = JCRequestStatus.Pending;
            return SearchData.Save();
        }


        /// <summary>
        /// Unlike SaveEntrepriseSearch, a missing user stops the save and returns Error3005.
        /// juridiction must be non-null, because its Abbreviation is read without a check.
        /// </summary>
        public static Status SaveNameSearch(Context context, String OrderId,  String OrderName,  Division juridiction)
        {
            NameSearchData SearchData = new NameSearchData(context);
            SearchData.RequestType = JCRequestType.Name;
            Actor user = context.GetCurrentUser();
            if (user==null)
                return Status.Error3005;
            SearchData.EmployeeId =  user.Id;
            SearchData.JuridictionAbbrev = juridiction.Abbreviation;
            SearchData.Ordered = DateTime.Now;
            SearchData.ServiceRefNumber = OrderId;
            SearchData.SpecificType = JCNameSearchTypeName.Regular;
            SearchData.RequestStatus = JCRequestStatus.Pending;
            SearchData.SearchedName = OrderName;
            return SearchData.Save();
        }

        /// <summary>
        /// Returns the first PhysicalActor in corpoActors whose display name equals actor's,
        /// ignoring case, or null if there is none. When actor has a domicile InternationalAddress,
        /// the candidate must also have a domicile InternationalAddress with the same FirstLine,
        /// ignoring case; if no candidate matches, the name-only search is not tried. Example: an
        /// actor named 'Jean Roy' with no addresses matches the first 'JEAN ROY' physical actor,
        /// whatever that actor's address is.
        /// </summary>
        public static PhysicalActor GetExistingPhysicalActorInCorpoInfo(List<Actor> corpoActors, PhysicalActor actor, Context context)
        {
            bool FromAdhoc = false;
            Actor corpoActor = null;
            if (actor.Addresses.Count == 0)
            {
                FromAdhoc = true;
            }
            else
            {
                InternationalAddress domicileAdd = actor.Addresses.FirstOrDefault(x => x is InternationalAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile) as InternationalAddress;
                if (domicileAdd == null)
                    FromAdhoc = true;
                else
                    corpoActor = corpoActors.FirstOrDefault(x => x.Addresses.Any(y => y.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && y is InternationalAddress && (y as InternationalAddress).FirstLine.ToLower() == domicileAdd.FirstLine.ToLower()) && x is PhysicalActor && x.DisplayName.ToLower() == actor.DisplayName.ToLower());
            }
            if (FromAdhoc)
                corpoActor = corpoActors.FirstOrDefault(x => x is PhysicalActor && x.DisplayName.ToLower() == actor.DisplayName.ToLower());
            if (corpoActor == null)
                return null;

            return corpoActor as PhysicalActor;
        }
    }
}
