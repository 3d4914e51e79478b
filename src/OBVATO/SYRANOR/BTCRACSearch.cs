using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Searches of the filing service: enterprises of the Quebec registry, and the name searches
    /// recorded as requests of the firm.
    /// </summary>
    public static class BTCRACSearch
    {
        /// <summary>
        /// Enterprises of the registry with that enterprise number (NEQ); Data holds their
        /// profiles.
        /// </summary>
        public static JCCRACResponseMessage SearchEntrepriseByNumber(string enterpriseNumber, JCCRAC service)
        {
            return service.SearchEnterpriseByNumber(enterpriseNumber.Trim());
        }

        /// <summary>
        /// Enterprises of the registry whose name matches; Data holds their profiles.
        /// </summary>
        public static JCCRACResponseMessage SearchEntrepriseByName(string name, JCCRAC service, Context context)
        {
            return service.SearchEnterpriseByName(name.Trim());
        }

        /// <summary>
        /// Records a name search placed with the service as a pending name request of the current
        /// user, under the service's number; linkRefNumber ties it to the incorporation it was made
        /// for. Without a current user nothing is saved.
        /// </summary>
        public static Status SaveNameSearch(Context context, string apiRefNumber, string searchedName, JCNameSearchTypeName researchType, string divisionAbbr, string linkRefNumber = null)
        {
            Actor user = context.GetCurrentUser();
            if (user == null)
                return Status.Error3005;

            NameSearchData searchData = new NameSearchData(context);
            searchData.RequestType = JCRequestType.NameSearch;
            searchData.EmployeeId = user.Id;
            searchData.JuridictionAbbrev = divisionAbbr;
            searchData.Ordered = DateTime.Now;
            searchData.ServiceRefNumber = apiRefNumber;
            searchData.SpecificType = researchType;
            searchData.RequestStatus = JCRequestStatus.InProgress;
            searchData.SearchedName = searchedName;
            if (!string.IsNullOrEmpty(linkRefNumber))
                searchData.IncorporationRefNumber = linkRefNumber;
            return searchData.Save();
        }
    }
}
