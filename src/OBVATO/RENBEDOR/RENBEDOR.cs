/*
 * Wraps a generated SOAP order-management client so callers can place search, registration and
 * NUANS orders and fetch their results and files, getting back JCESC* wrapper objects. The
 * constructor sets up the module settings and, when asked, builds the client. Order calls then
 * pass the module's Username and Password, which ValidateRequiredFields checks first on several
 * paths. Search-style orders are assembled into a JCESCSearchParameters object and funnel through
 * the private processSearchOrder, while registration orders call processRegistrationOrder directly
 * with labels looked up in the static dictionaries. ValidateCredentials records the last status
 * code, which GetValidateCredentialsStatus reads back. Most errors are logged and become failure
 * results or null, but the Ontario result getters log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.RENBEDOR.RENBEDORSoap;
using System.Web.Services.Protocols;

namespace OBVATO.RENBEDOR
{
	/// <summary>
	/// Wraps the SOAP order-management client. Every order call authenticates with the module's
	/// Username and Password, and results come back as OBVATO* wrapper objects rather than raw
	/// service types.
	/// </summary>
	public class RENBEDOR
	{
		#region Static Attributes
		/// <summary>
		/// Maps internal keys to the labels sent as family names. Lookups use the indexer, so a key
		/// missing here throws KeyNotFoundException at the call site instead of sending an empty
		/// family.
		/// </summary>
		public static Dictionary<string,string> Families = new Dictionary<string, string>() { 
		{"CorpAccess","Corp Access"},
		{"NameSearchAccess","Name Search Access"},
		{"NationWideSearches","Nationwide Searches"}};

		/// <summary>
		/// Product labels sent to the service; for example, Products["DataExtractOnly"] sends "Data
		/// extract only" as the product name in OntarioDataExtract.
		/// </summary>
		public static Dictionary<string,string> Products= new Dictionary<string, string>() { 
		{"ONBISReports","ONBIS Reports"},
		{"Presearch","Presearch"},
		{"CorporateFile","Corporate File"},
        {"ArticlesOfIncorporation","Articles of Incorporation"},
        {"DataExtractOnly","Data extract only"},
        {"InitialReturnNoticeOfChange","Initial Return/Notice of Change"}};

		

		/// <summary>
		/// NuansReportOrder picks one of the two NameReservation entries from its WithSummary flag,
		/// and StaffAssistedSearch uses the StaffAssistedPresearch label.
		/// </summary>
		public static Dictionary<string,string> SubProducts = new Dictionary<string, string>() { 
		{"StaffAssistedPresearch","Staff Assisted Presearch"},
		{"CorporationProfileReport","Corporation Profile Report"},
		{"COVRProfile","COVR Profile"},
        {"NameReservationNUANSReportOnly","Name Reservation NUANS Report ONLY"},
        {"NameReservationNUANSReportWithSummary","Name Reservation NUANS (Staff Assisted Presearch & Summary Comments)"},
        {"TradeMark","Trademark Profile"}};


        /// <summary>
        /// Field names used when values are added through AddParameter or Utils.RENBEDORValue, so
        /// their exact text, spaces included, is what gets sent.
        /// </summary>
        public const string c_Client_Reference = "Client Reference";
        public const string c_Cost_Center = "Cost Center";
        public const string c_Language = "Language";
        /// <summary>
        /// Jurisdiction label for the Ontario registration orders and the Ontario corporation
        /// profile product.
        /// </summary>
        public const string c_JurisdictionOntario = "Ontario";
        /// <summary>
        /// These two are different strings. StaffAssistedSearch sends "N/A" as AdditionalInfo and
        /// "Not Applicable" as jurisdiction, while NuansReportOrder sends "Not Applicable" as
        /// AdditionalInfo.
        /// </summary>
        public const string c_NotAvailable = "N/A";
        public const string c_NotApplicable = "Not Applicable";

        public const string c_CorporationNumber = "Corporation Number";
        /// <summary>
        /// Status returned by validateUser that counts as success; any other value makes
        /// ValidateCredentials log an error and return false.
        /// </summary>
        const int c_SuccessStatusAuthentification = 1;

        #endregion

		#region RENBEDOR Parameters

        /// <summary>
        /// Values are cast to int and sent as presearchType. SubmitIncorporation sends 11, which is
        /// not a member of this enum.
        /// </summary>
        public enum PreSearchType
        {
            RENBEDOR = 1,
            MGS = 2,
            Nationwide = 4
        }

        /// <summary>
        /// Numeric codes found in RENBEDORResponse.orderStatus. GetRENBEDOROrderStatus maps them to
        /// RENBEDOROrderStatus, and the Ontario getters accept only Invoiced.
        /// </summary>
        public enum OrderStatus
        {
            Requested= 1,
            Complete=2,
            Failed=3,
            Invoiced=4,
            ListResults=5,
            Deleted=6
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Stays null when the constructor is called with WithExchangeWithService false.
        /// </summary>
        OBVATO.RENBEDOR.RENBEDORSoap.RENBEDOROrderManagementClient renbedorSoapClient;
        /// <summary>
        /// Source of the credentials, service URL and dev flag read by every call; the Username and
        /// Password setters write back into it and save its settings.
        /// </summary>
        RENBEDORModule m_RENBEDORModule;

		/// <summary>
		/// When WithExchangeWithService is false, renbedorSoapClient stays null. Calls that reach the
		/// service then throw NullReferenceException, which most methods below catch and turn into
		/// a failure result or null.
		/// </summary>
		public RENBEDOR(Context context, bool WithExchangeWithService = true)
		{
			using (LoggerHelper.CreateMethodLogger(Log, "RENBEDOR"))
			{
                m_RENBEDORModule = new RENBEDORModule(context);

                // Initialize runs before the client is built, so the settings read afterwards come
                // from an initialized module.
                m_RENBEDORModule.Initialize();

				if (WithExchangeWithService)
				{
					// Binding and endpoint both come from Utils, with the endpoint address
					// resolved from the given context.
					renbedorSoapClient = new RENBEDOROrderManagementClient(Utils.GetBinding(), Utils.GetRENBEDOREndpointAddress(context));

					if (renbedorSoapClient.Endpoint.Address.ToString().StartsWith("https://uat."))
					{
						Utils.SetCertificatePolicy(m_RENBEDORModule.RENBEDORServiceURL);
					}
				}
			}
		}

        #endregion

        #region Private Attributes

        /// <summary>
        /// Null until a validateUser response arrives. It is left unchanged when the call throws,
        /// so it can hold the status of an earlier attempt.
        /// </summary>
        Nullable<int> m_CredentialStatus=null;


		
		

        #endregion

		const string c_JurisDevUserUsername = "<DEV_USERNAME>";
        const string c_JurisDevUserPassword = "<DEV_PASSWORD>";

        const string c_JurisProdUserUsername = "<PROD_USERNAME>";
        const string c_JurisProdUserPassword = "<PROD_PASSWORD>";
		
        #region Public Functions

        /// <summary>
        /// Try to validate the User credentials. If empty, we try with the username/password provided by the module
        /// </summary>
        /// <returns></returns>
        public bool ValidateCredentials(string clientUsername = null, string clientPassword = null)
		{
			using (LoggerHelper.CreateMethodLogger(Log, nameof(ValidateCredentials)))
			{
				RENBEDORSimpleResponse retval = null;

				// Null or empty arguments fall back to the module values, so passing "" as the
				// username uses the module's Username.
				if (string.IsNullOrEmpty(clientUsername))
					clientUsername = m_RENBEDORModule.Username;

				if (string.IsNullOrEmpty(clientPassword))
					clientPassword = m_RENBEDORModule.Password;

				// Both client credentials travel inside the data payload as values with index 1
				// under the names "Client UserId" and "Client Password".
				RENBEDORValue userField = Utils.RENBEDORValue(1, "Client UserId", clientUsername);
				RENBEDORValue userPasswordField = Utils.RENBEDORValue(1, "Client Password", clientPassword);
					
				RENBEDORData properties = Utils.RENBEDORData(null, userField, userPasswordField);

                // The call itself authenticates with the module's Juris credentials, while the
                // client credentials checked are the ones in properties.
                string jurisDevUserUsername = m_RENBEDORModule.JurisUsername;
                string jurisDevUserPassword = m_RENBEDORModule.JurisPassword; 

                try
				{
                    retval = renbedorSoapClient.validateUser(jurisDevUserUsername, jurisDevUserPassword, properties);
					// The status is stored before the comparison, so GetValidateCredentialsStatus
					// also reports a failed code, for example 0.
					m_CredentialStatus = retval.status;
					if (m_CredentialStatus != RENBEDOR.c_SuccessStatusAuthentification)
					{
						// The log carries the status, Juris username, service URL and client
						// username, but no passwords.
						Log.Error($"Invalid RENBEDOR Authentification ({m_CredentialStatus}). UserUsername:{jurisDevUserUsername} ServiceURL:{ m_RENBEDORModule.RENBEDORServiceURL } ClientUsername:{ clientUsername }");
					}
					if (retval.status == RENBEDOR.c_SuccessStatusAuthentification)
						return true;
					else
					{
						 return false;
					}
				}
				catch (Exception ex)
				{
					// Any exception, including the NullReferenceException raised when no client
					// was built, yields false and leaves m_CredentialStatus as it was.
					LoggerHelper.Exception(Log, ex);
                    return false;
				}
			}
		}

		/// <summary>
		/// Null means no validateUser response has been seen yet; 1 means the last attempt
		/// succeeded.
		/// </summary>
		public Nullable<int> GetValidateCredentialsStatus()
		{
			return m_CredentialStatus;
		}


		/// <summary>
		/// Unpacks the parameter object into the full overload. A null soapCallParameters throws
		/// NullReferenceException here, before any error handling.
		/// </summary>
		public JCESCSearchResult processPreSearchOrder(JCESCSearchParameters soapCallParameters)
        {
            return processPreSearchOrder(
                soapCallParameters.PreSearchType, 
                soapCallParameters.Criteria, 
                soapCallParameters.Parameters,
                soapCallParameters);
        }
        

		public JCESCSearchResult processPreSearchOrder(
                RENBEDOR.PreSearchType presearchType,
                RENBEDORSearchCriteria criteria,
                RENBEDORData parameters,
                JCESCSearchParameters soapCallParameters)
		{
			//Safety check on mandatory data
			ValidateRequiredFields(m_RENBEDORModule.Username, m_RENBEDORModule.Password);

			// The credential check above runs outside the try, so a missing Username or Password
			// throws MissingFieldException to the caller instead of becoming a failure result.
			JCESCSearchResult retval = null;
			ESCPSResponse result = null;

			using (LoggerHelper.CreateMethodLogger(Log, nameof(processPreSearchOrder)))
			{
				try
				{
					// The enum is cast to int, so PreSearchType.Nationwide is sent as 4.
					result = renbedorSoapClient.processPreSearchOrder(m_RENBEDORModule.Username, m_RENBEDORModule.Password, (int)presearchType, criteria, parameters);
					// The enum name, for example "MGS", is passed as the label for the result.
					retval = new JCESCSearchResult(result, presearchType.ToString());
				}
				catch (SoapException se)
				{
					LoggerHelper.Exception(Log, se);
					// SoapException is caught before the general handler, so the result is built
					// from its message rather than from the exception object.
					retval = new JCESCSearchResult(se.Message);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					retval = new JCESCSearchResult(ex);
				}
			}
			return retval;
		}

		/// <summary>
		/// Log message for auth error
		/// </summary>
		public void LogAuthentificationError()
		{
			// Writes only an Info entry; no authentication is attempted here.
			Log.Info($"Authentification invalide a RENBEDOR. On va tenter de s'authentifier en utilisant le service de SYRANOR pour nous retourné RENBEDORUser et RENBEDORPassword");
		}

		public JCESCIncoResult SubmitIncorporation(JCESCOntarioIncorporation Incorporation)
        {
			//Safety check on mandatory data
			ValidateRequiredFields(m_RENBEDORModule.Username, m_RENBEDORModule.Password);
			// As in processPreSearchOrder, the credential check sits outside the try and throws
			// straight to the caller.
			JCESCIncoResult retval = null;

			RENBEDORResponse result = null;

			using (LoggerHelper.CreateMethodLogger(Log, nameof(SubmitIncorporation)))
			{
				try
				{
					// The incorporation is converted with the fixed string "12345" as the mapper's
					// second argument.
					RENBEDORData datas = Mapper.JCESCOntarioArticlesIncorporationMapper.Convert(Incorporation, "12345");
					//INIT with default value because web service ommiting presearch (so cannot be serialized)
					RENBEDORPreSearch presearch = new RENBEDORPreSearch()
					{
                        data = null,
						presearchKey = null,  
						presearchType = 11, 
						selectedElement = -1
					};

					// Sends the labels "Corp Access", "Articles of Incorporation" and "Ontario",
					// together with the placeholder presearch built above, whose selectedElement
					// is -1.
					result = renbedorSoapClient.processRegistrationOrder(
                        m_RENBEDORModule.Username, 
                        m_RENBEDORModule.Password, 
                        Families["CorpAccess"], 
                        Products["ArticlesOfIncorporation"],
                        RENBEDOR.c_JurisdictionOntario,
                        presearch, 
                        datas);

					retval = new JCESCIncoResult(result);
				}
				catch (SoapException se)
				{
					LoggerHelper.Exception(Log, se);
					retval = new JCESCIncoResult(se.Message);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					retval = new JCESCIncoResult(ex);
				}
			}

			return retval;

		}

		/// <summary>
		/// No credential check here; processSearchOrder performs it, and the MissingFieldException
		/// it throws is caught below and turned into a failure result.
		/// </summary>
		public JCESCSearchResult StaffAssistedSearch(string nameToSearch, string clientReference, Context context)
        {
			using (LoggerHelper.CreateMethodLogger(Log, nameof(StaffAssistedSearch)))
			{
				// The same label is used for the criteria and the order parameters.
				string jurisdiction = RENBEDOR.c_NotApplicable; //General (company search)
				RENBEDORResponse result = null;
				JCESCSearchResult searchResult;

				//----CrITERIA 
				RENBEDORSearchCriteria criteria = new RENBEDORSearchCriteriaByName
				{
					name = nameToSearch,
					jurisdiction = jurisdiction
				};

				//----SEARCH PARAMETERS
				JCESCSearchParameters searchByNameParameters = new JCESCSearchParameters
				{
					Family = RENBEDOR.Families["NameSearchAccess"],
					Product = RENBEDOR.Products["Presearch"],
					SubProduct = RENBEDOR.SubProducts["StaffAssistedPresearch"],
					Jurisdiction = jurisdiction,
					AdditionalInfo = RENBEDOR.c_NotAvailable,
					PsData = null,
					Criteria = criteria
				};
				searchByNameParameters.AddParameter(c_Client_Reference, clientReference);
				// Any culture whose two-letter code is not "en" gets "F"; for example, a German
				// culture ("de") also sends "F".
				if (context.Culture.TwoLetterISOLanguageName == "en")
				{
					searchByNameParameters.AddParameter("Language", "E");
				}
				else
				{
					searchByNameParameters.AddParameter("Language", "F");
				}

				//----RENBEDOR Presearch
				RENBEDORPreSearch preSearch = new RENBEDORPreSearch()
				{
					presearchType = (int)PreSearchType.RENBEDOR
				};

				// Only presearchType is set on the presearch, so its other fields keep their
				// defaults.
				searchByNameParameters.PsData = preSearch;

				// ==== Do Search
				try
				{
					// processSearchOrder swallows service errors and returns null, so result may
					// be null here. This catch mainly sees exceptions such as the credential
					// check's MissingFieldException.
					result = processSearchOrder(searchByNameParameters);
					searchResult = new JCESCSearchResult(result, searchByNameParameters.Product);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					searchResult = new JCESCSearchResult(ex);
				}

				return searchResult;
			}
		}

		/// <summary>
		/// The product is the literal "NUANS Report" rather than a Products entry. PsData stays
		/// null, so no presearch data is sent. The logger scope is labelled with the
		/// StaffAssistedSearch name.
		/// </summary>
		public JCESCSearchResult NuansReportOrder(string nameToReserve, string jurisdiction, string clientReference, Context context, bool WithSummary)
        {
			using (LoggerHelper.CreateMethodLogger(Log, nameof(StaffAssistedSearch)))
			{
				RENBEDORResponse result = null;
				JCESCSearchResult searchResult;

				//----CrITERIA 
				RENBEDORSearchCriteria criteria = new RENBEDORSearchCriteriaByName
				{
					name = nameToReserve,
					jurisdiction = jurisdiction
				};

				//----SEARCH PARAMETERS
				JCESCSearchParameters nuansReserveName = new JCESCSearchParameters
				{
					Family = RENBEDOR.Families["NameSearchAccess"],
					Product = "NUANS Report",
					SubProduct = WithSummary ? RENBEDOR.SubProducts["NameReservationNUANSReportWithSummary"] : RENBEDOR.SubProducts["NameReservationNUANSReportOnly"],
					Jurisdiction = jurisdiction,
					AdditionalInfo = RENBEDOR.c_NotApplicable,
					PsData = null,
					Criteria = criteria
				};
				// The language rule is the same as in StaffAssistedSearch: "E" only for "en",
				// otherwise "F".
				nuansReserveName.AddParameter(c_Client_Reference, clientReference);
				if (context.Culture.TwoLetterISOLanguageName == "en")
				{
					nuansReserveName.AddParameter("Language", "E");
				}
				else
				{
					nuansReserveName.AddParameter("Language", "F");
				}

				// ==== Do Search
				try
				{
					// A null result from a failed service call is still passed to the result
					// wrapper.
					result = processSearchOrder(nuansReserveName);
					searchResult = new JCESCSearchResult(result, nuansReserveName.Product);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					searchResult = new JCESCSearchResult(ex);
				}

				return searchResult;
			}
		}

		/// <summary>
		/// Retourne le résultat de pointage (processOrder) pour une commande (RENBEDOR orderId)
		/// </summary>
		/// <param name="OrderId">Identifiant unique de la commande RENBEDOR</param>
		/// <returns></returns>
		public RENBEDORResponse getResults(string OrderId)
		{
			//Safety check on mandatory data
			ValidateRequiredFields(m_RENBEDORModule.Username, m_RENBEDORModule.Password, OrderId);
			// The check above throws MissingFieldException for an empty OrderId or missing
			// credentials. After that, a null response and any caught exception both return null,
			// so callers cannot tell a failure from an empty reply.
			RENBEDORResponse result = null;
			using (LoggerHelper.CreateMethodLogger(Log, $"{ nameof(getResults) }(string orderNumber)"))
			{
				try
				{
					result = renbedorSoapClient.getResults(m_RENBEDORModule.Username, m_RENBEDORModule.Password, OrderId);
					if (result != null)
					{
						return result;
					}
				}
				catch (SoapException se)
				{
					LoggerHelper.Exception(Log, se);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
				}

				return null;
			}
		}

		/// <summary>
		/// DAta extract obtained from Government of Ontario DataBase
		/// </summary>
		/// <param name="corporationNumber"></param>
		public JCESCResult OntarioDataExtract(string corporationNumber)
        {
			// There is no credential check. A missing client causes a NullReferenceException,
			// which is caught and returned as a failure result.
			using (LoggerHelper.CreateMethodLogger(Log, nameof(OntarioDataExtract)))
			{
				try
				{
					RENBEDORResponse result = null;
					RENBEDORValue item1 = Utils.RENBEDORValue(1, c_CorporationNumber, corporationNumber);
					// The Client Reference carries the module's Username, and the cost center is
					// the fixed value "Regular".
					RENBEDORValue reference = Utils.RENBEDORValue(1, c_Client_Reference, m_RENBEDORModule.Username);
					RENBEDORValue cost = Utils.RENBEDORValue(1, c_Cost_Center, "Regular");
					RENBEDORValue comments = Utils.RENBEDORValue(1, "Comments", "");
					// Values go in this order: reference, cost center, empty comments, corporation
					// number. No presearch is sent with this order.
					RENBEDORData datas = Utils.RENBEDORData(null, reference, cost, comments, item1);

					result = renbedorSoapClient.processRegistrationOrder(
                        m_RENBEDORModule.Username,
                        m_RENBEDORModule.Password,
                        Families["CorpAccess"],
                        Products["DataExtractOnly"],
                        RENBEDOR.c_JurisdictionOntario,
                        null,
                        datas);

					// LogErrorTitleName gives the wrapper the operation name to use in its error
					// logging.
					return new JCESCResult(result) { LogErrorTitleName = nameof(OntarioDataExtract) };
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					return new JCESCResult(ex);
				}
			}
		}

		public JCESCResult SendInitialReturn(JCESCInitialReturn InitialReturn)
        {
			using (LoggerHelper.CreateMethodLogger(Log, nameof(SendInitialReturn)))
			{
				try
				{
					RENBEDORResponse result = null;
					// The mapper receives the module's Username along with the return.
					RENBEDORData datas = JCESCInitialReturnMapper.ConvertBack(InitialReturn, m_RENBEDORModule.Username);

					// Sends "Corp Access", "Initial Return/Notice of Change" and "Ontario", with a
					// null presearch.
					result = renbedorSoapClient.processRegistrationOrder(
                        m_RENBEDORModule.Username, 
                        m_RENBEDORModule.Password, 
                        Families["CorpAccess"], 
                        Products["InitialReturnNoticeOfChange"],
                        RENBEDOR.c_JurisdictionOntario,
                        null, 
                        datas);

					return new JCESCResult(result) { LogErrorTitleName = nameof(SendInitialReturn) };
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					return new JCESCResult(ex);
				}
			}
		}

		#region ONTARIO
		//-- ONTARIO --
		//--- COVR ---
		public JCESCCOVRProfile GetCOVRProfile(string orderNumber)
        {
			// Returns a profile only when the order status is Invoiced and results are non-empty;
			// otherwise it returns null, so status 2 (Complete) also gives null. Exceptions are
			// logged and rethrown, unlike in getResults, and orderNumber is not validated first.
			using (LoggerHelper.CreateMethodLogger(Log, "GetCorporateFile(string orderNumber)"))
			{
				RENBEDORResponse result = null;

				try
				{
					result = renbedorSoapClient.getResults(m_RENBEDORModule.Username, m_RENBEDORModule.Password, orderNumber);
					if (result != null)
					{
						if (result.orderStatus.HasValue)
						{
							// The status is turned into a string and then parsed. Enum.Parse
							// accepts numeric strings, so "4" becomes Invoiced, while an undefined
							// number such as 9 yields a value that fails the Invoiced test and
							// leads to null.
							var orderStatus = (RENBEDOR.OrderStatus)Enum.Parse(typeof(RENBEDOR.OrderStatus), result.orderStatus.ToString());

							if (orderStatus == RENBEDOR.OrderStatus.Invoiced)
							{
								if (result.results != null && result.results.Length > 0)
								{
									return new JCESCCOVRProfile(result.results);
								}
							}

						}
					}
				}
				catch (SoapException soapException)
				{
					LoggerHelper.Exception(Log, soapException);
					throw soapException;
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					throw ex;
				}

				return null;
			}
		}
		//--- OBNIS ---
		public JCESCOBNISCorporation GetOBNISCorporation(string orderNumber)
        {
			// Same flow as GetCOVRProfile: profile data only for Invoiced orders with non-empty
			// results, otherwise null; errors are rethrown.
			using (LoggerHelper.CreateMethodLogger(Log, nameof(GetOBNISCorporation) + "(string orderNumber)"))
			{
				RENBEDORResponse result = null;

				try
				{
					result = renbedorSoapClient.getResults(m_RENBEDORModule.Username, m_RENBEDORModule.Password, orderNumber);
					if (result != null)
					{
						if (result.orderStatus.HasValue)
						{
							var orderStatus = (RENBEDOR.OrderStatus)Enum.Parse(typeof(RENBEDOR.OrderStatus), result.orderStatus.ToString());

							if (orderStatus == RENBEDOR.OrderStatus.Invoiced)
							{
								if (result.results != null && result.results.Length > 0)
								{
									return new JCESCOBNISCorporation(result.results);
								}
							}

						}
					}
				}
				catch (SoapException soapException)
				{
					LoggerHelper.Exception(Log, soapException);
					throw soapException;
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					throw ex;
				}

				return null;
			}
		}
		#endregion

		//--- NATIONALS --
		public JCESCSearchResult OntarioNationWideSearchOrder(
                JCESCSearchParameters soapCallParameters, 
                RENBEDORData datas, 
                string presearchKey)
        {
			using (LoggerHelper.CreateMethodLogger(Log, nameof(OntarioNationWideSearchOrder)))
			{
				// The Client Reference comes from the Username property, which reads the module's
				// Username. The language is fixed to "E" whatever the culture.
				soapCallParameters.AddParameter(RENBEDOR.c_Client_Reference, Username);
				soapCallParameters.AddParameter(RENBEDOR.c_Language, "E");

				//--search infos
				var product = new RENBEDORProduct();
				// Fixed labels equal to the "CorpAccess", "ONBISReports" and
				// "CorporationProfileReport" dictionary values, set through SetProduct. The
				// product is marked "Uncertified".
				product.Family = "Corp Access";
				product.ProductName = "ONBIS Reports";
				product.SubProduct = "Corporation Profile Report";
				product.Jurisdiction = RENBEDOR.c_JurisdictionOntario;
				product.AdditionalInformation = "Uncertified";
				soapCallParameters.SetProduct(product);

				// The caller's single data block is wrapped in an array, with selectedElement 0
				// and the parameter's PreSearchType cast to int.
				RENBEDORPreSearch psData = new RENBEDORPreSearch
				{
					data = new RENBEDORData[] { datas },
					presearchType = (int)soapCallParameters.PreSearchType,
					presearchKey = presearchKey,
					selectedElement = 0
				};
				soapCallParameters.PsData = psData;

				RENBEDORResponse searchResult = null;
				try
				{
					searchResult = processSearchOrder(soapCallParameters);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					return new JCESCSearchResult(ex);
				}

				// A null response, returned by processSearchOrder after a service error, still
				// reaches the result wrapper here.
				return new JCESCSearchResult(searchResult, soapCallParameters.Product);
			}
		}



		//--- NATIONALS --
		//--- Alberta
		public JCESCSearchResult AllJuridictionsSearchOrder(
                JCESCSearchParameters soapCallParameters,
				RENBEDORData datas, 
				string presearchKey)
        {
			using (LoggerHelper.CreateMethodLogger(Log, nameof(AllJuridictionsSearchOrder)))
			{
				// The Client Reference is the fixed string "12345", and the language is fixed to
				// "E".
				soapCallParameters.AddParameter(RENBEDOR.c_Client_Reference, "12345");
				soapCallParameters.AddParameter(RENBEDOR.c_Language, "E");

				//--search infos
				var product = new RENBEDORProduct();
				product.Family = "Nationwide Searches";
				product.ProductName = "Corporate File";
				product.SubProduct = "COVR Profile";
				product.AdditionalInformation = RENBEDOR.c_NotAvailable;
				// Unlike the Ontario order, the jurisdiction comes from the caller's parameters.
				product.Jurisdiction = soapCallParameters.Jurisdiction;
				soapCallParameters.SetProduct(product);

				RENBEDORPreSearch psData = new RENBEDORPreSearch
				{
					data = new RENBEDORData[] { datas },
					presearchType = (int)soapCallParameters.PreSearchType,
					presearchKey = presearchKey,
					selectedElement = 0
				};
				soapCallParameters.PsData = psData;

				RENBEDORResponse searchResult = null;
				try
				{
					searchResult = processSearchOrder(soapCallParameters);
				}
				catch (Exception ex)
				{
					LoggerHelper.Exception(Log, ex);
					return new JCESCSearchResult(ex);
				}

				return new JCESCSearchResult(searchResult, soapCallParameters.Product);
			}
		}
       
        /// <summary>
        /// Get all the results associated to an RENBEDOR Order Number
        /// </summary>
        /// <param name="orderNumber"></param>
        /// <returns></returns>
        public List<JCESCFile> getResultFiles(string orderNumber)
        {
            //Safety check on mandatory data
            ValidateRequiredFields(m_RENBEDORModule.Username ,m_RENBEDORModule.Password,orderNumber);
			// Returns null when the service returns null, but an empty or partly filled list when
			// the call throws, so null and empty mean different things.
			List<JCESCFile> files = new List<JCESCFile>();
            RENBEDORFile[] result = null;
            using (LoggerHelper.CreateMethodLogger(Log, nameof(getResultFiles)+"(string orderNumber)"))
            {
                try
                {
					result = renbedorSoapClient.getResultFiles(m_RENBEDORModule.Username, m_RENBEDORModule.Password, orderNumber);
					if (result == null) return null;
					foreach(var file in result)
					{
						files.Add(new JCESCFile(file));
					}
                }
                catch (SoapException se)
                {
                    LoggerHelper.Exception(Log, se);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }

				return files;
            }
        }

        /// <summary>
        /// A missing status maps to Requested, and Complete (2) maps to InProgress. Codes outside
        /// the switch, for example 7, fall through and also stay Requested.
        /// </summary>
        public RENBEDOROrderStatus GetRENBEDOROrderStatus(Nullable<int> orderStatus)
        {
			RENBEDOROrderStatus state = RENBEDOROrderStatus.Requested;   //Requested by default
			if (!orderStatus.HasValue)
				return state;

			switch (orderStatus)
			{
				case (int)RENBEDOR.OrderStatus.Requested:
					state = RENBEDOROrderStatus.Requested;
					break;
				case (int)RENBEDOR.OrderStatus.Complete:
					state = RENBEDOROrderStatus.InProgress;
					break;
				case (int)RENBEDOR.OrderStatus.Invoiced:
					state = RENBEDOROrderStatus.Invoiced;
					break;
				case (int)RENBEDOR.OrderStatus.Failed:
					state = RENBEDOROrderStatus.Failed;
					break;
				case (int)RENBEDOR.OrderStatus.ListResults:
					state = RENBEDOROrderStatus.ListResult;
					break;
				case (int)RENBEDOR.OrderStatus.Deleted:
					state = RENBEDOROrderStatus.Deleted;
					break;
			}
			return state;
		}

        public string Username
        {
            get { return m_RENBEDORModule.Username; }
            // Each assignment updates the module and saves its settings at once.
            set 
            {
                m_RENBEDORModule.Username = value;
                m_RENBEDORModule.Settings.SaveSettings();
             }
        }
        public string Password
        {
            get {
                return m_RENBEDORModule.Password;
            }
            // Like Username, each assignment is saved at once.
            set 
            {
                m_RENBEDORModule.Password = value;
                m_RENBEDORModule.Settings.SaveSettings();
            }
        }
		public bool IsJCClientInDev(Context context)
        {
			// Returns the module's IsDevMode flag.
			return m_RENBEDORModule.IsDevMode;
        }
        #endregion

        #region Private
        
        /// <summary>
        /// The credential check runs outside the try and throws MissingFieldException to the
        /// caller. Service errors are logged and turn into a null return.
        /// </summary>
        private RENBEDORResponse processSearchOrder(JCESCSearchParameters soapCallParameters)
        {
            //Safety check on mandatory data
            ValidateRequiredFields(m_RENBEDORModule.Username, m_RENBEDORModule.Password);

            RENBEDORResponse result = null;
            using (LoggerHelper.CreateMethodLogger(Log, nameof(processSearchOrder)))
            {
                try
                {
                    // Arguments are passed in the service's positional order; SubJurisdiction is
                    // taken as it stands and may be unset.
                    result = renbedorSoapClient.processSearchOrder(
                        m_RENBEDORModule.Username, m_RENBEDORModule.Password,
                        soapCallParameters.Family,
                        soapCallParameters.Product,
                        soapCallParameters.SubProduct,
                        soapCallParameters.Jurisdiction,
                        soapCallParameters.SubJurisdiction,
                        soapCallParameters.AdditionalInfo,
                        soapCallParameters.Criteria,
                        soapCallParameters.PsData,
                        soapCallParameters.Parameters);
                }
                catch (SoapException se)
                {
                    LoggerHelper.Exception(Log, se);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }

				return result;
            }
        }

        private void ValidateRequiredFields(string username, string password) 
        {
            using (LoggerHelper.CreateMethodLogger(Log, "ValidateRequiredFields(string username, string password)"))
            {
                // Null and empty strings are rejected alike, each with its own
                // MissingFieldException message.
                if (string.IsNullOrEmpty(username))
                    throw new System.MissingFieldException("username required");

                if (string.IsNullOrEmpty(password))
                    throw new System.MissingFieldException("password required");
            }
        }

        /// <summary>
        /// Checks the module's own Username and Password through the two-argument overload, then
        /// rejects a null or empty orderNumber.
        /// </summary>
        private void ValidateRequiredFields(string username, string password, string orderNumber)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "ValidateRequiredFields(string username, string password, string orderNumber)"))
            {
                ValidateRequiredFields(m_RENBEDORModule.Username, m_RENBEDORModule.Password);

                if (string.IsNullOrEmpty(orderNumber))
                    throw new System.MissingFieldException("orderNumber required");
            }
        }

		#endregion

		#region Logger

        Logger m_logger;
		private Logger Log
		{
			get
			{
				// The logger is created on first access and reused after that; the constructor's
				// logging scope is the first use.
				if (m_logger == null)
					m_logger = Logger.GetLogger("RENBEDOR");
				return m_logger;
			}
		}


		#endregion
	}
}
