/*
 * Places corporation and name searches with the RENBEDOR service and records successful orders.
 * The Send methods each create a new client and call one order operation, turning any exception
 * into an error-carrying JCESCSearchResult. When that result has no errors, they save a pending
 * request through BTESC before returning it. The two EntrepriseSearch methods only run a
 * pre-search: BuildParameters builds the parameters, GetPreSearchType chooses search by number or
 * by name, and the parameters are attached to the result without saving anything. GetOntario and
 * GetCanada resolve the jurisdiction from the country loaded by code CA.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.RENBEDOR.RENBEDORSoap;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace OBVATO.RENBEDOR
{
    public static class BTESCSearch
    {
        private const string c_TradeMark = "Trade Mark";

        /// <summary>
        /// The jurisdiction is looked up only after the order is sent. So when CA cannot be loaded,
        /// the order has been placed, but null is returned and nothing is saved.
        /// </summary>
        public static JCESCSearchResult SendOntarioNationWideSearch(String SearchedText, RENBEDORData corporation, JCESCSearchParameters parameters, String PreSearchKey, Context context)
        {
            JCESCSearchResult Result = null;
            RENBEDOR RENBEDORClient = null;
            try
            {

                RENBEDORClient = new RENBEDOR(context,true);
                Result = RENBEDORClient.OntarioNationWideSearchOrder(parameters, corporation, PreSearchKey);
            }
            catch (Exception ex)
            {
                // Wrapping the exception keeps Result non-null, so the Error.Count check below
                // works on both paths.
                Result = new JCESCSearchResult(ex);
            }

            if (Result.Error.Count > 0)
                return Result;

            Division jurisdiction = GetOntario(context);
            if (jurisdiction == null)
                return null;
            // The Status from saving is not inspected; the caller gets Result whatever the save
            // returned.
            Status ok = BTESC.SaveEntrepriseSearch(Result, SearchedText, jurisdiction,  context);

            return Result;
        }


        public static JCESCSearchResult SendAllJuridictionSearch(String SearchedText, RENBEDORData corporation, JCESCSearchParameters parameters, String PreSearchKey, Context context)
        {
            JCESCSearchResult Result = null;
            RENBEDOR RENBEDORClient = null;
            try
            {

                RENBEDORClient = new RENBEDOR(context,true);

                JCESCPreSearchResult corporationInfo = new JCESCPreSearchResult(corporation);

                // A 'Trade Mark' jurisdiction is rewritten to 'Federal' with the TradeMark
                // sub-product; any other value is replaced with the jurisdiction name taken from
                // the corporation data. parameters is changed in place, so the caller's object
                // keeps these values.
                if (parameters.Jurisdiction == c_TradeMark)
                {
                    parameters.Jurisdiction = "Federal";
                    parameters.SubProduct = RENBEDOR.SubProducts["TradeMark"];
                }
                else
                {
                    parameters.Jurisdiction = corporationInfo.JurisdictionName;
                }
                Result = RENBEDORClient.AllJuridictionsSearchOrder(parameters, corporation, PreSearchKey);
            }
            catch (Exception ex)
            {
                Result = new JCESCSearchResult(ex);
            }

            if (Result.Error.Count > 0)
                return Result;

            // No jurisdiction is passed, so the saved request has no jurisdiction abbreviation.
            Status ok = BTESC.SaveEntrepriseSearch(Result, SearchedText, null, context);

            return Result;
        }

        public static JCESCSearchResult SendOntarioNUANSRequest(String SearchedText,  Context context, bool WithSummary = false)
        {

            // Unlike the two searches above, Ontario is resolved before any order is sent, so a
            // failed CA load returns null without contacting the service.
            Division jurisdiction = GetOntario(context);
            if (jurisdiction == null)
                return null;
            JCESCSearchResult Result = null;
            RENBEDOR RENBEDORClient = null;
            try
            {

                RENBEDORClient = new RENBEDOR(context,true);
                Result = RENBEDORClient.NuansReportOrder(SearchedText, jurisdiction.Name.Value, "12345", context, WithSummary);
            }
            catch (Exception ex)
            {
                Result = new JCESCSearchResult(ex);
            }

            if (Result.Error.Count > 0)
                return Result;

            // A NUANS order is saved as a name search, keyed by the returned order number, rather
            // than as an enterprise search.
            Status ok = BTESC.SaveNameSearch(context, Result.OrderNumber, SearchedText, jurisdiction);

            return Result;
        }

        public static JCESCSearchResult SendOntarioStaffAssistedSearch(String SearchedText, Context context)
        {

            Division jurisdiction = GetOntario(context);
            if (jurisdiction == null)
                return null;
            JCESCSearchResult Result = null;
            RENBEDOR RENBEDORClient = null;
            try
            {

                RENBEDORClient = new RENBEDOR(context,true);
                Result = RENBEDORClient.StaffAssistedSearch(SearchedText, "Test", context);
            }
            catch (Exception ex)
            {
                Result = new JCESCSearchResult(ex);
            }

            if (Result.Error.Count > 0)
                return Result;

            Status ok = BTESC.SaveEntrepriseSearch(Result, SearchedText, jurisdiction, context);

            return Result;
        }



        /// <summary>
        /// Runs a pre-search limited to Ontario, using its English name as the jurisdiction and the
        /// searched text as the client reference.
        /// </summary>
        public static JCESCSearchResult EntrepriseSearchOntarioOrder(String SearchedText, RENBEDOR RENBEDORClient, Context context)
        {
            Division jurisdiction = GetOntario(context);
            if (jurisdiction == null)
                return null;

            String ClientReference = SearchedText;
            JCESCSearchParameters parameters = BuildParameters(SearchedText, jurisdiction.Name.Values["en"], ClientReference, GetPreSearchType(SearchedText));

            JCESCSearchResult result = null;
            try
            {

                // This replaces the RENBEDORClient argument, so the passed client is never used.
                RENBEDORClient = new RENBEDOR(context,true);
                result = RENBEDORClient.processPreSearchOrder(parameters);
                // Any exception is caught and turned into an error result, including the one
                // SetPreSearchParams would throw if processPreSearchOrder returned null.
                result.SetPreSearchParams(parameters);
            }
            catch (Exception ex)
            {
                result = new JCESCSearchResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Works like the Ontario pre-search, but uses the fixed jurisdiction text 'All
        /// jurisdictions' and does no lookup. Because every path ends in a constructed result, it
        /// never returns null.
        /// </summary>
        public static JCESCSearchResult EntrepriseSearchAllJuridictionOrder(String SearchedText,  RENBEDOR RENBEDORClient, Context context)
        {
            String ClientReference = SearchedText;
            JCESCSearchParameters parameters = BuildParameters(SearchedText, "All jurisdictions", ClientReference,  GetPreSearchType(SearchedText));

            JCESCSearchResult result = null;
            try
            {

                RENBEDORClient = new RENBEDOR(context,true);
                result = RENBEDORClient.processPreSearchOrder(parameters);
                result.SetPreSearchParams(parameters);
            }
            catch (Exception ex)
            {
                result = new JCESCSearchResult(ex);
            }

            return result;
        }

        /// <summary>
        /// The searched text is upper-cased, and 'Québec' is rewritten as 'Quebec', before both go
        /// into the criteria and the parameters. Example: 'acme inc' with 'Québec' gives a by-name
        /// criteria with name 'ACME INC' and jurisdiction 'Quebec'. A 'Client Reference' parameter
        /// is added unless the reference is exactly the empty string.
        /// </summary>
        private static JCESCSearchParameters BuildParameters(String SearchedText, String juridiction, String ReferenceClient,  ESCCRACPreSearchType PreSearchType)
        {
            RENBEDORSearchCriteria criteria = new RENBEDORSearchCriteriaByName();

            if (PreSearchType == ESCCRACPreSearchType.CorpoNum)
                criteria = new RENBEDORSearchCriteriaByNumber();

            SearchedText = SearchedText.ToUpper();
            if (juridiction == "Québec")
                juridiction = "Quebec";
            if (criteria is RENBEDORSearchCriteriaByName)
            {
                (criteria as RENBEDORSearchCriteriaByName).name = SearchedText;
                (criteria as RENBEDORSearchCriteriaByName).jurisdiction = juridiction;
            }
            else
            {
                (criteria as RENBEDORSearchCriteriaByNumber).number = SearchedText;
                (criteria as RENBEDORSearchCriteriaByNumber).jurisdiction = juridiction;
            }

            JCESCSearchParameters parameters = new JCESCSearchParameters();
            parameters.Criteria = criteria;
            parameters.Jurisdiction = juridiction;
            if (ReferenceClient != String.Empty)
                parameters.AddParameter("Client Reference", ReferenceClient);

            return parameters;
        }

        private static ESCCRACPreSearchType GetPreSearchType(String SearchedText)
        {
            // Only text made entirely of one or more digits counts as a corporation number. So
            // '1234567' searches by number, while 'ACME 2000' or an empty string searches by name.
            if (Regex.IsMatch(SearchedText, "^\\d+$"))
            {
                return ESCCRACPreSearchType.CorpoNum;
            }
            else
            {
                return ESCCRACPreSearchType.Name;
            }
        }

        private static Division GetOntario(Context context)
        {
            Country HQ = GetCanada(context);
            if (HQ != null)
            {
                // First throws if Canada has no division whose English name is exactly 'Ontario';
                // only a failed country load returns null.
                return HQ.Divisions.First(x => x.Name.Values["en"] == "Ontario");
            }
            else
                return null;
        }

        private static Division GetQuebec(Context context)
        {
            Country HQ = GetCanada(context);
            if (HQ != null)
            {
                return HQ.Divisions.First(x => x.Name.Values["en"] == "Quebec");
            }
            else
                return null;
        }

        private static Country GetCanada(Context context)
        {
            Country HQ = new Country(context);
            if (HQ.Load("CA") == Status.Success)
            {
                return HQ;
            }
            else
                return null;
        }
    }
}
