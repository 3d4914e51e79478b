/*
 * Sends company searches, name searches and incorporation requests to a back end chosen by
 * division abbreviation. "ON" goes to the RENBEDOR/ESC tools, and "QC" goes to the REQ HTTP
 * service or the CRAC tools. Anything else goes to all-jurisdiction search or to federal handling.
 * Every search answer is wrapped in a JCIncorporationResult. Incorporation requests are
 * IncorporationData records: CreateIncorporation builds them and fills them from an existing actor
 * and matter, and RestartIncorporation moves their data into a fresh record. The jurisdiction
 * pickers and the Ontario/Quebec division lookups all depend on GetCanada loading the "CA"
 * country.
 */
using OBVATO.SYRANOR;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace OBVATO.Core.Incorporation
{
    public static class BTIncorporation
	{

        /// <summary>
        /// Prefixes for the placeholder corporate names built by SetNumericName, one per
        /// jurisdiction.
        /// </summary>
        private const string c_FedNumericName = "Federal Inc.";
        private const string c_QueNumericName = "Quebec Inc.";
        private const string c_OntNumericName = "Ontario Inc.";

        /// <summary>
        /// Backing field for the Log property, which fills it on first use.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger m_logger;

		/// <summary>
		/// "ON" runs the Ontario nationwide search, and "QC" posts the search string as an NEQ to
		/// the REQ profile endpoint. Null, empty or any other abbreviation runs the
		/// all-jurisdiction search. The corporation, parameters and PreSearchKey arguments reach
		/// only the RENBEDOR paths; the QC path ignores them.
		/// </summary>
		public static JCIncorporationResult SearchEnterprise(string searchString, string divisionAbbr, Context context, RENBEDORData corporation = null, JCESCSearchParameters parameters = null, string PreSearchKey = null)
		{
            using (LoggerHelper.CreateMethodLogger(Log, "SearchEnterprise"))
            {
                if (!string.IsNullOrEmpty(divisionAbbr))
                {
                    if (divisionAbbr == "ON")
                    {
                        return new JCIncorporationResult(BTESCSearch.SendOntarioNationWideSearch(searchString, corporation, parameters, PreSearchKey, context));
                    }
                    else if (divisionAbbr == "QC")
                    {
                        var profile = new REQEnterpriseInfoProfile();
                        REQModule module = REQModule.GetREQModule(context);
                        // With no REQ module for this context, the caller still gets a REQ-typed
                        // result built from an empty profile object rather than null.
                        if (module == null)
                        {
                            return new JCIncorporationResult(new OBVATO.REQ.ServiceContract.REQServiceCompanyProfileDC());
                        }
                        string serviceUrl = module.ServiceURL;

                        // Normalises the trailing slash, so both "base" and "base/" become
                        // "base/QC/profile".
                        if (!serviceUrl.EndsWith("/"))
                        {
                            serviceUrl += "/";
                        }
                        serviceUrl += "QC/profile";

                        var Request = new OBVATO.REQ.ServiceContract.REQServiceCompanyProfileRequest();
                        Request.NEQ = searchString;

                        var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Request), Encoding.UTF8, "application/json");
                        OBVATO.REQ.ServiceContract.REQServiceCompanyProfileDC result = null;
                        // The call runs synchronously: each .Result blocks until the response and
                        // its body are available. The body is deserialized whatever the HTTP
                        // status code.
                        using (var client = new HttpClient())
                        {
                            // Any exception, such as a network failure or a body that isn't the
                            // expected JSON, is logged and swallowed. result then stays null.
                            try
                            {
                                var httpResponse = client.PostAsync(serviceUrl, content).Result;
                                var streamResult = httpResponse.Content.ReadAsStringAsync().Result;
                                result = Newtonsoft.Json.JsonConvert.DeserializeObject<OBVATO.REQ.ServiceContract.REQServiceCompanyProfileDC>(streamResult);

                            }
                            catch (Exception e)
                            {

                                Log.Error(e);
                            }
                        }
                        // A null result gives a REQ-typed JCIncorporationResult with neither
                        // ErrorMessage nor Profile set.
                        return new JCIncorporationResult(result);
                    }
                }
                return new JCIncorporationResult(BTESCSearch.SendAllJuridictionSearch(searchString, corporation, parameters, PreSearchKey, context));
            }
		}


        /// <summary>
        /// Uses the same REQ call pattern as the QC branch of SearchEnterprise, but against
        /// "QC/search" with a SearchTerm. It returns an empty list when no module is configured,
        /// when the call throws, or when deserialization yields null; otherwise it returns whatever
        /// GetEnterpriseInfos returns.
        /// </summary>
        public static List<OBVATO.REQ.REQEnterpriseInfo> REQPreSearchEnterprise(string searchString, Context context)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "REQPreSearchEnterprise"))
            {
                List<OBVATO.REQ.REQEnterpriseInfo> list = new List<OBVATO.REQ.REQEnterpriseInfo>();
                REQModule module = REQModule.GetREQModule(context);
                if (module == null)
                {
                    return list;
                }
                string serviceUrl = module.ServiceURL;

                if (!serviceUrl.EndsWith("/"))
                {
                    serviceUrl += "/";
                }
                serviceUrl += "QC/search";

                var Request = new OBVATO.REQ.ServiceContract.REQServiceCompanyListRequest();
                Request.SearchTerm = searchString;

                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Request), Encoding.UTF8, "application/json");
                OBVATO.REQ.ServiceContract.REQServiceCompanyListDC result = null;
                using (var client = new HttpClient())
                {
                    try
                    {
                        var httpResponse = client.PostAsync(serviceUrl, content).Result;
                        var streamResult = httpResponse.Content.ReadAsStringAsync().Result;
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<OBVATO.REQ.ServiceContract.REQServiceCompanyListDC>(streamResult);
                    }
                    catch (Exception e)
                    {

                        Log.Error(e);
                    }
                }

                if (result != null)
                {
                    return result.GetEnterpriseInfos();
                }
                return list;
            }
        }
        /// <summary>
        /// "ON" runs the Ontario order search through a RENBEDOR client with service exchange
        /// enabled. "QC" runs a CRAC search, and anything else runs the all-jurisdiction order
        /// search.
        /// </summary>
        public static JCIncorporationResult PreSearchEnterprise(string searchString, string divisionAbbr, Context context)
		{
			RENBEDOR.RENBEDOR renbeDor = null;
			if (!string.IsNullOrEmpty(divisionAbbr))
			{
				if (divisionAbbr == "ON")
				{
					renbeDor = new RENBEDOR.RENBEDOR(context, WithExchangeWithService: true);
					return new JCIncorporationResult(BTESCSearch.EntrepriseSearchOntarioOrder(searchString, renbeDor, context));
				}
				if (divisionAbbr == "QC")
				{
					JCCRAC syranor = new JCCRAC(context, isTest: true, useGS: false);
					long result;
					// The search string picks the CRAC search: a string that parses as a long,
					// such as "1165432987", searches by number, while "Acme" or "123 Acme"
					// searches by name.
					bool flag = long.TryParse(searchString, out result);
					if (flag)
					{
						return new JCIncorporationResult(BTCRACSearch.SearchEntrepriseByNumber(searchString, syranor));
					}
					return new JCIncorporationResult(BTCRACSearch.SearchEntrepriseByName(searchString, syranor, context));

				}
			}
			 renbeDor = new RENBEDOR.RENBEDOR(context, WithExchangeWithService: true);
			return new JCIncorporationResult(BTESCSearch.EntrepriseSearchAllJuridictionOrder(searchString, renbeDor, context));
		}
		/// <summary>
		/// NUANS and NewNUANS send the same request and differ only in WithSummary. An enum value
		/// outside the three handled cases returns null, so callers must check for null.
		/// </summary>
		public static JCIncorporationResult OntarioSearchName(string searchString, Context context, OntarioNameSearchTypes searchType)
		{
			switch (searchType)
			{
			case OntarioNameSearchTypes.NUANS:
				return new JCIncorporationResult(BTESCSearch.SendOntarioNUANSRequest(searchString, context, WithSummary: false));
			case OntarioNameSearchTypes.NewNUANS:
				return new JCIncorporationResult(BTESCSearch.SendOntarioNUANSRequest(searchString, context, WithSummary: true));
			case OntarioNameSearchTypes.StaffAssisted:
				return new JCIncorporationResult(BTESCSearch.SendOntarioStaffAssistedSearch(searchString, context));
			default:
				return null;
			}
		}
		/// <summary>
		/// Always returns a non-null REQ-typed result. Failures are carried in HasError and
		/// Messages rather than thrown. The reference number is saved only after a search that
		/// raised no error.
		/// </summary>
		public static JCIncorporationResult FederalOrQuebecSearchName(JCCRACNameSearch nameSearch, string divisionAbbr, Context context)
		{
			JCCRACResponseMessage jCCRACResponseMessage = new JCCRACResponseMessage();
			try
			{
				JCCRAC jCCRAC = new JCCRAC(context, isTest: true, useGS: true);
				jCCRACResponseMessage = jCCRAC.NameSearch(nameSearch);
			}
			catch (Exception ex)
			{
				jCCRACResponseMessage.HasError = true;
				jCCRACResponseMessage.Messages = new List<JCCRACErrorMessage>();
				jCCRACResponseMessage.Messages.Add(new JCCRACErrorMessage
				{
					Message = ex.Message
				});
			}
			if (jCCRACResponseMessage.HasError)
			{
				return new JCIncorporationResult(jCCRACResponseMessage);
			}
			// This initial value is always overwritten by one of the two SaveNameSearch calls
			// below.
			DataObjects.Status status = DataObjects.Status.Cancel;
			// The link-service reference is passed only when it is set, so the overload without it
			// is used for plain searches.
			if (nameSearch.RefNumberLinkService == null)
			{
				status = BTCRACSearch.SaveNameSearch(context, jCCRACResponseMessage.ApiRefNumber, nameSearch.Name, nameSearch.ResearchTypeName, divisionAbbr);
			}
			else
			{
				status = BTCRACSearch.SaveNameSearch(context, jCCRACResponseMessage.ApiRefNumber, nameSearch.Name, nameSearch.ResearchTypeName, divisionAbbr, nameSearch.RefNumberLinkService);
			}
			// Any Status whose underlying value is not 0 counts as a failed save. The API result
			// is then replaced with one generic error message, even though the search itself
			// succeeded.
			if (status != 0)
			{
				jCCRACResponseMessage.HasError = true;
				jCCRACResponseMessage.Messages = new List<JCCRACErrorMessage>();
				jCCRACResponseMessage.Messages.Add(new JCCRACErrorMessage
				{
					Message = CoreStrings.ErrorStatusUnknownError
				});
			}
			return new JCIncorporationResult(jCCRACResponseMessage);
		}
		/// <summary>
		/// Company search offers only Quebec, and only when the Canada country loads.
		/// GetQuebecDivision loads Canada a second time, and First throws if Canada has no "QC"
		/// division.
		/// </summary>
		public static List<Tuple<string, Division>> GetEntrepriseSearchAvalaibleJuridiction(Context context)
		{
			List<Tuple<string, Division>> list = new List<Tuple<string, Division>>();
			Country canada = GetCanada(context);
			if (canada != null)
			{
				Division division = GetQuebecDivision(context);
				list.Add(new Tuple<string, Division>(division.Name.Value, division));
			}
			return list;
		}
		/// <summary>
		/// Name search offers Ontario plus a federal entry. The federal entry is labelled with
		/// TxtFederal and carries a null Division.
		/// </summary>
		public static List<Tuple<string, Division>> GetNameSearchAvalaibleJuridiction(Context context)
		{
			List<Tuple<string, Division>> list = new List<Tuple<string, Division>>();
			Country canada = GetCanada(context);
			if (canada != null)
			{
				Division division = GetOntarioDivision(context);
				list.Add(new Tuple<string, Division>(division.Name.Value, division));
				list.Add(new Tuple<string, Division>(RENBEDORStrings.TxtFederal, null));
			}
			return list;
		}
		/// <summary>
		/// Each jurisdiction is listed only if its own permission check passes, so the result can
		/// hold zero to three entries, in the order Ontario, Quebec, federal. The federal entry's
		/// Division comes from GetCanadaDivision and is null.
		/// </summary>
		public static List<Tuple<string, Division>> GetIncorporationAvalaibleJuridiction(Context context)
		{
			List<Tuple<string, Division>> list = new List<Tuple<string, Division>>();
			Country canada = GetCanada(context);
			if (canada != null)
			{
				if (Singleton<PermissionManager>.Instance.HasAccess(-311, 1, context))
				{
					Division ontarioDivision = GetOntarioDivision(context);
					list.Add(new Tuple<string, Division>(ontarioDivision.Name.Value, ontarioDivision));
				}
				if (Singleton<PermissionManager>.Instance.HasAccess(-310, 1, context))
				{
					Division quebecDivision = GetQuebecDivision(context);
					list.Add(new Tuple<string, Division>(quebecDivision.Name.Value, quebecDivision));
				}
				if (Singleton<PermissionManager>.Instance.HasAccess(-312, 1, context))
				{
					list.Add(new Tuple<string, Division>(RENBEDORStrings.TxtFederal, GetCanadaDivision()));
				}
			}
			return list;
		}
		/// <summary>
		/// Called without a prior check, this throws NullReferenceException when Canada fails to
		/// load, and InvalidOperationException from First when no division has abbreviation "ON".
		/// </summary>
		public static Division GetOntarioDivision(Context context)
		{
			Country canada = GetCanada(context);
			Division division = canada.Divisions.First((Division x) => x.Abbreviation == "ON");
			return division;
		}
		/// <summary>
		/// Always returns null; callers represent the federal jurisdiction by a null Division.
		/// </summary>
		public static Division GetCanadaDivision()
		{
			return null;
		}
		public static Division GetQuebecDivision(Context context)
		{
			Country canada = GetCanada(context);
			Division division = canada.Divisions.First((Division x) => x.Abbreviation == "QC");
			return division;
		}
        /// <summary>
        /// Builds a new request; this method itself never calls Save. When both actorId and
        /// matterId are given, the status starts as StartIncorporation, or
        /// IncorporationInformationQuerry for Quebec, and the incorporation is filled from that
        /// actor and matter. Otherwise the status is NewIncorporation. A null or unrecognised
        /// abbreviation produces a federal incorporation object.
        /// </summary>
        public static IncorporationData CreateIncorporation(string juridictionAbbrev, Context context, int? actorId = null, int? matterId = null )
        {
            bool isFederal = false;
            bool isQuebec = false;
            bool isOntario = false;

            var requestData = new IncorporationData(context);
            requestData.RequestType = JCRequestType.Incorporation;
            requestData.RequestStatus = JCRequestStatus.CreateEnterprise;
            requestData.JuridictionAbbrev = juridictionAbbrev;

            
            if (actorId.HasValue && matterId.HasValue)
            {
                requestData.ActorId = actorId.Value;
                requestData.MatterId = matterId.Value;
                requestData.IncoStatus = JCIncorporationState.StartIncorporation;
               

            }
            else
            {
                requestData.IncoStatus = JCIncorporationState.NewIncorporation;
            }

            if (requestData.JuridictionAbbrev == "QC")
            {
                isQuebec = true;
                requestData.Incorporation = new JCCRACQuebecIncorporation();
                if (actorId.HasValue && matterId.HasValue)
                    requestData.IncoStatus = JCIncorporationState.IncorporationInformationQuerry;

            } else if (requestData.JuridictionAbbrev == "ON")
            {
                isOntario = true;
                requestData.Incorporation = new JCESCOntarioIncorporation();
            }

            else
            {
                isFederal = true;
                requestData.Incorporation = new JCCRACFederalIncorporation();
            }

            // The filling step is skipped unless the actor loads as a MoralActor and the matter as
            // a CorporateBookMatter. Federal and Ontario objects are updated in place, while
            // Quebec replaces requestData.Incorporation with the object that
            // GetIncorporationFromActor returns.
            if (actorId.HasValue && matterId.HasValue)
            {
                var moralActor = (Singleton<ActorCreator>.Instance.Create(actorId.Value, context) as MoralActor);
                var matter = Singleton<MatterCreator>.Instance.Create(matterId.Value, context) as CorporateBookMatter;

                if (moralActor != null  && matter != null)
                {
                    
                    if (isFederal && requestData.Incorporation is JCCRACFederalIncorporation)
                        BTCRACIncoFed.UpdateIncorporation(requestData.Incorporation as JCCRACFederalIncorporation, moralActor, matter.Number, context);
                    
                    
                    else if (isQuebec && requestData.Incorporation is JCCRACQuebecIncorporation)
                        requestData.Incorporation = BTCRACIncoProv.GetIncorporationFromActor(requestData.Incorporation as JCCRACQuebecIncorporation, moralActor, matter.Number, context);
                    
                        
                    else if (isOntario && requestData.Incorporation is JCESCOntarioIncorporation)
                        BTESCIncorporation.RefreshIncorporation(requestData.Incorporation as JCESCOntarioIncorporation, moralActor, context);
                }
            }


            // EmployeeId is set only when the context has a current user; otherwise it keeps
            // whatever value the IncorporationData constructor gave it.
            var employee = context.GetCurrentUser();
            if (employee != null)
                requestData.EmployeeId = employee.Id;
                    


           return requestData;
        }
        /// <summary>
        /// Only Quebec requests are updated; other jurisdictions are left unchanged. If
        /// Incorporation is not a JCCRACQuebecIncorporation, the as-cast passes null and the
        /// private overload returns at once.
        /// </summary>
        public static void UpdateIncorporationData(MoralActor actor, CorporationInfo corpo, IncorporationData incorpo)
        {
            if (incorpo.JuridictionAbbrev == "QC")
            {
                UpdateIncorporationData(actor, corpo, incorpo.Incorporation as JCCRACQuebecIncorporation);
            }
        }
      
        /// <summary>
        /// Copies the actor's display name into the incorporation. It sets the start date only when
        /// none is stored yet, and makes the cease date mirror actor.End, so a null End clears it.
        /// FillExistingInformations then adds the rest.
        /// </summary>
        private static void UpdateIncorporationData(MoralActor actor, CorporationInfo corpo, JCCRACQuebecIncorporation incorpo)
        {
            if (incorpo == null || actor == null)
                return;

            var context = actor.Context;
            incorpo.CorporateName.Name = actor.DisplayName;
            // The numeric-name flag is only ever set to true here, never cleared, when the name
            // equals the default numeric name.
            if (actor.DisplayName == CoreStrings.DefaultIncoNumericName)
                incorpo.CorporateName.IsNumericName = true;
            if (actor.Start != null && incorpo.IncorporationDate.Date == null)
                incorpo.IncorporationDate.Date = Convert.ToDateTime(actor.Start);
            if (actor.End == null)
                incorpo.CeaseToExistDate = null;
            else
                incorpo.CeaseToExistDate = actor.End;
            BTCRACIncoProv.FillExistingInformations(incorpo, actor, context);
        }

        /// <summary>
        /// Loads every third-party record of the IncorporationData type; a Load result of 0 means
        /// success. It scans them in order and re-creates the first whose MatterId matches, through
        /// the creator by Id. It returns null when the load fails or nothing matches.
        /// </summary>
        public static IncorporationData GetIncorporation(Context context, int MatterId)
        {
            ThirdPartyDataCollection thirdpartyDatas = new ThirdPartyDataCollection(context);
            if (thirdpartyDatas.Load(new Criterion(ThirdPartyEntity.ThirdPartyData, ThirdPartyDataAttributes.TypeId,
                ClassIds.Get(typeof(IncorporationData))), 0, 0) == 0)
            {
                foreach (ThirdPartyData data in thirdpartyDatas)
                {
                    if (data is IncorporationData && (data as IncorporationData).MatterId == MatterId)
                    {
                        return Singleton<ThirdPartyDataCreator>.Instance.Create(data.Id, context) as IncorporationData;
                    }
                }
            }
            return null;
        }
		/// <summary>
		/// Besides setting the actor, this moves the status to ContinueIncorporation and saves at
		/// once. SetMatterInIncorporation below does not save, so its caller must.
		/// </summary>
		public static void SetActorInIncorporation(IncorporationData request, int actorId)
		{
			request.ActorId = actorId;
			request.IncoStatus = JCIncorporationState.ContinueIncorporation;
			request.Save();
		}
		public static void SetMatterInIncorporation(IncorporationData request, int matterId)
		{
			request.MatterId = matterId;
		}
		/// <summary>
		/// A MatterId of 0 means no matter exists yet, so one is created from the actor. Otherwise
		/// the stored matter is loaded, and the as-cast yields null if that id is not a
		/// CorporateBookMatter. A null request or actor returns null.
		/// </summary>
		public static CorporateBookMatter GetMatterForIncorporation(IncorporationData request, MoralActor MoralActor, Context context)
		{
			if (request != null && MoralActor != null)
			{
				int matterId = request.MatterId;
				if (matterId == 0 )
				{
					CorporateBookMatter matter = OBVATO.Core.BusinessTools.BTMatter.CreateMatterFromIncorporation(MoralActor, context);
					return matter;
				}
				else if (matterId != 0)
				{
					CorporateBookMatter match = Singleton<MatterCreator>.Instance.Create(matterId, context) as CorporateBookMatter;
					return match;
				}
				
			}
			return null;
		}
        /// <summary>
        /// An ActorId of 0 yields a new MoralActor object. Any other id loads the stored actor,
        /// giving null if it is not a MoralActor. A null request also returns null.
        /// </summary>
        public static MoralActor GetMoralActorForIncorporation(IncorporationData request, Context context)
        {
            if (request != null)
            {
                int actorId = request.ActorId;
                if (actorId == 0)
                {
                    return new MoralActor(context, ActorType.Moral);
                }
            
                else 
                {
                    return Singleton<ActorCreator>.Instance.Create(actorId, context) as MoralActor;

                }
            }
            
            return null;
        }

        /// <summary>
        /// Saves the old record with ActorId cleared and returns a new, saved record. The new
        /// record takes the old one's incorporation data, actor, matter and jurisdiction. Its
        /// service reference, Ordered, Sended and any CRAC reference and sent date are reset so
        /// that it can be submitted again.
        /// </summary>
        public static IncorporationData RestartIncorporation (IncorporationData IncoData, Context context )
        {
            if (IncoData == null)
                return null;


            // These values are captured first because the old record's ActorId is zeroed and saved
            // just below.
            BaseMetaData meta = IncoData.Incorporation;
            int actorId = IncoData.ActorId;
            int matterId = IncoData.MatterId;
            string juridiction = IncoData.JuridictionAbbrev;

            IncoData.ActorId = 0;
            IncoData.Save();

            // Passing null builds a federal placeholder with NewIncorporation status. The lines
            // below overwrite the incorporation object, the status and the jurisdiction, but keep
            // the current-user EmployeeId.
            IncorporationData newdata = BTIncorporation.CreateIncorporation(null, context);
            newdata.Incorporation = meta;
            newdata.ActorId = actorId;
            newdata.MatterId = matterId;
            newdata.IncoStatus = JCIncorporationState.IncorporationInformationQuerry;
            newdata.ServiceRefNumber = string.Empty;
            newdata.Ordered = null;
            newdata.Sended = null;
            newdata.RequestStatus = JCRequestStatus.CreateEnterprise;
            newdata.JuridictionAbbrev = juridiction;
            if (newdata.Incorporation is JCCRACIncorporation)
            {
                (newdata.Incorporation as JCCRACIncorporation).SYRANORRefNumber = string.Empty;
                (newdata.Incorporation as JCCRACIncorporation).IncorporationSended = null;
            }
            newdata.Save();

            return newdata;
        }


        /// <summary>
        /// Builds "&lt;prefix&gt; dd/MM/yyyy HH:mm:ss" from the local clock, for example "Quebec
        /// Inc. " followed by the timestamp for "QC". In this .NET format string, "/" and ":" stand
        /// for the current culture's separators. Null or empty gives the federal prefix, and any
        /// unrecognised abbreviation gives an empty string.
        /// </summary>
        public static string SetNumericName(string divisionAbbr = null)
        {
            if (string.IsNullOrEmpty(divisionAbbr))
                return  c_FedNumericName + " " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            else if (divisionAbbr == "ON")
                return c_OntNumericName + " " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            else if (divisionAbbr == "QC")
                return c_QueNumericName + " " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            else
                return string.Empty;
        }


        /// <summary>
        /// True when the actor has a federal, Ontario or Quebec enterprise number; throws if the
        /// actor is null.
        /// </summary>
        public static bool IsIncorporated (MoralActor actor)
        {
            return actor.IdNumbers.Any(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber
                      || x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber
                      || x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber);
        }
        /// <summary>
        /// Country.Load signals success with 0; any other return value yields null, which the
        /// jurisdiction-list methods test for.
        /// </summary>
        public static Country GetCanada( Context context)
        {
            Country country = new Country(context);
            if (country.Load("CA") == 0)
            {
                return country;
            }
            return null;
        }

        /// <summary>
        /// Creates the "BTIncorporation" logger on first access and reuses it afterwards.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("BTIncorporation");
                return m_logger;
            }
        }

    }

}
