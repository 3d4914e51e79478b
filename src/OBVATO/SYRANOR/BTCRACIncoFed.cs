/*
 * Static helpers that carry a federal incorporation request from prefill to acceptance. They fill
 * a JCCRACFederalIncorporation from a MoralActor and its stored corporation info, record NUANS
 * name-search reports on it, send it and its annexes through a JCCRAC service, and read back the
 * status to write the received name and number onto the actor. UpdateIncorporation prefills: it
 * fills only blank values, rebuilds the address choices, then rebuilds the entity list while
 * keeping fields the user entered. Each wizard step sets a state on IncorporationData and saves it
 * through SaveCorpoRequest.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.SYRANOR
{
    #region Method que serve pendant l'incorporation via SYRANOR
    public static class BTCRACIncoFed
    {

        /// <summary>
        /// Fills only what is missing. The corporate name comes from DisplayName when empty, and
        /// the date comes from Actor.Start only when no incorporation date is set yet. RefNumber is
        /// overwritten only by a non-empty matter number.
        /// </summary>
        public static void UpdateIncorporation(JCCRACFederalIncorporation Incorporation, MoralActor Actor, string matternumber, Context context)
        {

            if (string.IsNullOrEmpty(Incorporation.CorporateName.Name)) Incorporation.CorporateName.Name = Actor.DisplayName;

            if (Actor.Start.HasValue && !Incorporation.IncorporationDate.HasValue)
                Incorporation.IncorporationDate = Convert.ToDateTime(Actor.Start);

            // The head office address is resolved first, and each address list keeps only
            // addresses with a type whose End is default or later than now.
            GetHeadOfficeAddress(Actor, Incorporation, context);

            // The designated person is read before the mailing address is rebuilt and written back
            // afterward. The enterprise name is always replaced by the corporate name, so an empty
            // name filled from DisplayName above also becomes the mailing enterprise name.
            string tempMessieurs = Incorporation.MailingAddress.DesignatedPerson;
            GetMailingAddress(Actor.Addresses, Incorporation);
            if(Incorporation.MailingAddress != null)
            {
                Incorporation.MailingAddress.DesignatedPerson = tempMessieurs;
                Incorporation.MailingAddress.EntrepriseName = Incorporation.CorporateName.Name;
            }

            // Replaces the whole NewEntity list, so it must run after the name is settled;
            // shareholder conversion receives the incorporation.
            FillExistingEntity(Incorporation, Actor, context);

            if(!string.IsNullOrEmpty(matternumber)) Incorporation.RefNumber = matternumber;
        }

        /// <summary>
        /// Rebuilds the selectable addresses from the actor's active typed addresses. A current
        /// selection is kept only when it Equals one of them. Otherwise the address and enterprise
        /// name are cleared and the first active headquarters address in collection order is
        /// chosen, or the address stays null when there is none.
        /// </summary>
        private static void GetMailingAddress(AddressCollection addresses, JCCRACFederalIncorporation incorporation)
        {
            incorporation.MailingAddress.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(addresses.Where(x => x.Type != null && (x.End == default || x.End > DateTime.Now))).ToList();

            //by default on selectionne l'adresse actuelle.
            //or si l'adresse actuelle ne peux etre utilisé (cas d'une province canadienne par exemple), on selectionne l'addresse de la liste qui est le siege social.
            if (incorporation.MailingAddress.Address == null || !incorporation.MailingAddress.AvailableAddresses.Any(x => x.Equals(incorporation.MailingAddress.Address)))
            {
                incorporation.MailingAddress.Address = null;
                incorporation.MailingAddress.EntrepriseName = null;
                Address HQAddress = addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == default || x.End > DateTime.Now));

                if (HQAddress != null)
                {
                    incorporation.MailingAddress.Address = BTCRACAddress.ConvertToSYRANOR(HQAddress);
                }
            }
        }

        /// <summary>
        /// Previous entities are copied into per-role lists before NewEntity is replaced, because
        /// the new collection starts empty. An entity holding both a director and a shareholder
        /// part lands in both lists. The lists are used only to carry user-entered fields onto the
        /// rebuilt entities, matched by ActorId.
        /// </summary>
        private static void FillExistingEntity(JCCRACFederalIncorporation Incorporation, MoralActor actor, Context context)
        {
            var ExistingDirectors = new List<JCCRACFedNewEntity>(Incorporation.NewEntity.Where(x => x.Director != null).ToList());
            var ExistingShareholder = new List<JCCRACFedNewEntity>(Incorporation.NewEntity.Where(x => x.Shareholder != null).ToList());
            var ExistingIncorporator = new List<JCCRACFedNewEntity>(Incorporation.NewEntity.Where(x => x.IsIncorporator).ToList());

            Incorporation.NewEntity = new ObservableCollection<JCCRACFedNewEntity>();
            CorporationInfo corpoInfo = new CorporationInfo(actor, context);
            // When the corporation info does not load, the method returns with NewEntity left
            // empty.
            if (corpoInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) != Status.OK) return;

            #region Directeurs
            // Only administrators without an End date are taken. Because NewEntity was just
            // emptied, the lookup below finds an entity only when the same actor already appeared
            // earlier in this loop. In that case the converter updates that same entity instead of
            // adding a second one.
            foreach (CorpoActor temp in BTCorpo.GetAdministrators(corpoInfo).Where(x => !x.End.HasValue))
            {
                bool needAdd = false;
                JCCRACFedNewEntity entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    entity = BTJEActorToSYRANORFedEntity.ConvertAdministrateurToEntity(temp, context, entity);
                }
                else
                {
                    entity = BTJEActorToSYRANORFedEntity.ConvertAdministrateurToEntity(temp, context, null);
                    needAdd = true;
                }
                // Power of attorney, citizenship and address come from the old director entries.
                // When several old entries share the ActorId, the last one wins.
                foreach (var tempAdmin in ExistingDirectors.Where(x => x.ActorId == entity.ActorId && x.Director != null))
                {
                    entity.IsPowerOfAttorney = tempAdmin.IsPowerOfAttorney;
                    entity.Director.IsCanadienCitizenship = tempAdmin.Director.IsCanadienCitizenship;
                    entity.Address = tempAdmin.Address;
                }
                if (needAdd) Incorporation.NewEntity.Add(entity);
            }
            #endregion
            #region Actionnaire
            // The lookup here can find the entity built for the same actor as a director. That
            // actor then ends up as one entity with both roles, and need stays false so it is not
            // added twice.
            foreach (CorpoActor temp in BTCorpo.GetShareholders(corpoInfo).Where(x => !x.End.HasValue))
            {
                bool need = false;
                JCCRACFedNewEntity entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    entity = BTJEActorToSYRANORFedEntity.ConvertActionnaireToEntity(temp, context, Incorporation, entity);
                }
                else
                {
                    entity = BTJEActorToSYRANORFedEntity.ConvertActionnaireToEntity(temp, context, Incorporation, null);
                    need = true;
                }
                // The address copied here replaces any address copied from the director entry for
                // the same actor.
                foreach (var tempAdmin in ExistingShareholder.Where(x => x.ActorId == entity.ActorId && x.Shareholder != null))
                {
                    entity.Shareholder.HasSharesMajority = tempAdmin.Shareholder.HasSharesMajority;
                    entity.Shareholder.Rank = tempAdmin.Shareholder.Rank;
                    entity.Address = tempAdmin.Address;
                }
                if (need) Incorporation.NewEntity.Add(entity);
            }
            #endregion
            #region Incorporator
            // Incorporators are not filtered by End. An actor already present is only flagged
            // IsIncorporator and keeps its converted data. Only unknown actors go through
            // ConvertIncorporatorToEntity.
            foreach (Incorporator temp in corpoInfo.Incorporators)
            {
                bool need = false;
                JCCRACFedNewEntity entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    entity.IsIncorporator = true;
                }
                else
                {
                    entity = BTJEActorToSYRANORFedEntity.ConvertIncorporatorToEntity(temp, context);
                    need = true;
                }
                // The incorporation act fields and address are copied from the old incorporator
                // entry, so they override the shareholder or director address.
                foreach (var tempAdmin in ExistingIncorporator.Where(x => x.ActorId == entity.ActorId && x.IsIncorporator))
                {
                    entity.IncorporationAct = tempAdmin.IncorporationAct;
                    entity.IncorporationActFullName = tempAdmin.IncorporationActFullName;
                    entity.OtherIncorporationAct = tempAdmin.OtherIncorporationAct;
                    entity.Address = tempAdmin.Address;
                }
                if (need) Incorporation.NewEntity.Add(entity);
            }
            #endregion
        }

        /// <summary>
        /// Get nuans reports from database
        /// </summary>
        /// <param name="Inco"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ObservableCollection<NameSearchData> GetNameSearchDataCollectionFromInco(JCCRACFederalIncorporation Inco, Context context)
        {
            // Returns zero, one or two reports, the first name before the other name. Each is
            // created only when its NUANS number is non-empty and its request id is above zero.
            // The result of the as cast is added as it is.
            ObservableCollection<NameSearchData> NameSearchReports = new ObservableCollection<NameSearchData>();

            if (!string.IsNullOrEmpty(Inco.CorporateName.NuansNumber) && Inco.CorporateName.FirstNUANSCorpoRequestId > 0)
            {
                NameSearchData dataName = Singleton<ThirdPartyDataCreator>.Instance.Create(Inco.CorporateName.FirstNUANSCorpoRequestId, context) as NameSearchData;
                NameSearchReports.Add(dataName);
            }
            if (!string.IsNullOrEmpty(Inco.CorporateName.OtherNameNuansNumber) && Inco.CorporateName.SecondNUANSCorpoRequestId > 0)
            {
                NameSearchData dataName = Singleton<ThirdPartyDataCreator>.Instance.Create(Inco.CorporateName.SecondNUANSCorpoRequestId, context) as NameSearchData;
                NameSearchReports.Add(dataName);
            }
            return NameSearchReports;
        }

        /// <summary>
        /// set selected nuans (first and second) in the incorporation object. 
        /// </summary>
        /// <param name="NameSearchs"></param>
        /// <param name="Inco"></param>
        /// <param name="context"></param>
        public static void SetNUANSCollectionInIncorporation(IEnumerable<NameSearchData> NameSearchs, JCCRACFederalIncorporation Inco, Context context)
        {
            // The numbers and dates are cleared first so that a report missing from the input no
            // longer shows, while both request ids keep their old values. The first report with a
            // non-empty reference fills the first slot and every later one overwrites the second.
            // For example, reports A, B and C give first A and other C, and an empty input leaves
            // both numbers empty.
            Inco.CorporateName.NuansNumber = string.Empty;
            Inco.CorporateName.NuansDate = null;
            Inco.CorporateName.OtherNameNuansNumber = string.Empty;
            Inco.CorporateName.OtherNameNuansDate = null;

            foreach (NameSearchData result in NameSearchs)
            {
                if (string.IsNullOrEmpty(Inco.CorporateName.NuansNumber))
                {
                    Inco.CorporateName.NuansNumber = result.ServiceRefNumber;
                    Inco.CorporateName.NuansDate = result.Ordered;
                    Inco.CorporateName.FirstNUANSCorpoRequestId = result.Id;
                }
                else
                {
                    Inco.CorporateName.OtherNameNuansNumber = result.ServiceRefNumber;
                    Inco.CorporateName.OtherNameNuansDate = result.Ordered;
                    Inco.CorporateName.SecondNUANSCorpoRequestId = result.Id;
                }
            }
        }

        /// <summary>
        /// Builds three empty annexes with only their type set, in the order capital, restrictions,
        /// then activity limits.
        /// </summary>
        public static List<JCCRACAnnexe> FillByDefaultTheAnnexe()
        {
            List<JCCRACAnnexe> annexes = new List<JCCRACAnnexe>();
            annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.CapitalActionPDF });
            annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.RestrictionsPDF });
            annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.LimiteActivitePDF });
            return annexes;
        }

        #endregion

        #region Method du wizard
        /// <summary>
        /// Returns null without a service. On a failed incorporation its error response is returned
        /// and no annexes are sent. On success the API reference is stored first, because
        /// SendAnnexe reads it. The annex response is returned when annexes are sent, and the
        /// incorporation response otherwise.
        /// </summary>
        public static JCCRACResponseMessage CreateIncorporationQuebecToService(JCCRACFederalIncorporation Data, JCCRAC Service, Context context)
        {
            if (Service == null) return null;

            var response = Service.IncorporateFederal(Data);

            if (!response.HasError)
            {
                Data.SYRANORRefNumber = response.ApiRefNumber;
                // Annexes go out only when the user did not tick "no annexe" and the list exists.
                // SYRANORCreatedIncoDate is set only when the annexes are sent without error, so an
                // incorporation with no annexes never gets that date here.
                if (!Data.NoAnnexeChecked && Data.Annexes != null)
                {
                    JCCRACResponseMessage response2 = SendAnnexe(Data, Service);
                    if (!response2.HasError) 
                    { 
                        Data.SYRANORCreatedIncoDate = DateTime.Now; 
                        return response2; 
                    }
                    return response2;
                }
            }
            return response;
        }

        private static JCCRACResponseMessage SendAnnexe(JCCRACFederalIncorporation Data, JCCRAC Service)
        {
            var incoFed = (Data as JCCRACFederalIncorporation);
            JCCRACResponseMessage responseAnnexe = null;

            // The reference goes through Convert.ToInt32, so it must be numeric text; a null
            // reference becomes 0.
            responseAnnexe = Service.SendAnnexe(incoFed.Annexes, Convert.ToInt32(incoFed.SYRANORRefNumber), "FederalIncorporation");

            return responseAnnexe;
        }

        /// <summary>
        /// Routes to the SYRANOR or the government endpoint according to the user's choice.
        /// IncorporationSended is stamped only when the response has no error.
        /// </summary>
        public static JCCRACResponseMessage SendIncorporation(JCCRACFederalIncorporation Data, JCCRAC Service)
        {
            if (Service == null) return null;

            JCCRACResponseMessage response = null;
            if (Data.UserSelectSendToSYRANOR)
                response = Service.SendToSYRANORFed(Data);
            else
                response = Service.SendToGouvFed(Data);

            if (!response.HasError)
                Data.IncorporationSended = DateTime.Now;

            return response;
        }

        /// <summary>
        /// Queries by SYRANORRefNumber and returns early, with RequestStatus untouched, on an error
        /// or when the data is not a JCCRACIncoStatus. Only the Accepted status pushes the received
        /// name and number to the actor and corporation. RequestStatus is set on Data but not saved
        /// here.
        /// </summary>
        public static JCCRACResponseMessage GetStatusOfIncorporation(IncorporationData Data, MoralActor actor, CorporationInfo corpo,  JCCRAC Service, Context context)
        {
            if (Service == null) return null;

            JCCRACResponseMessage response = null;
            response = Service.GetIncoStatus((Data.Incorporation as JCCRACFederalIncorporation).SYRANORRefNumber, false);
            if (response.HasError || !(response.Data is JCCRACIncoStatus)) return response;
            Data.RequestStatus = (response.Data as JCCRACIncoStatus).IncoStatus;
            if (Data.RequestStatus == JCRequestStatus.Accepted)
            {
                JCCRACIncoStatus tempData = response.Data as JCCRACIncoStatus;
                (Data.Incorporation as JCCRACFederalIncorporation).CorporateName.NameReceived = tempData.Name;
                // NameReceived is set just above even when the name is empty, while
                // UpdateNameAndNEQ sets it again only for a non-empty name.
                UpdateNameAndNEQ(tempData.Name, tempData.EnterpriseNumber, (Data.Incorporation as JCCRACFederalIncorporation), actor, corpo, context);
            }
            return response;
        }

        /// <summary>
        /// The name on the actor and NameReceived change only for a non-empty name, and NEQReceived
        /// only for a non-empty number. Saves happen only where something is added, and failures
        /// are logged, not returned. The actor's new name is therefore persisted only when the id
        /// number below is added and saved.
        /// </summary>
        public static void UpdateNameAndNEQ(string companyName, string NEQ, JCCRACFederalIncorporation Data, MoralActor MoralActor, CorporationInfo CorpoInfo, Context context)
        {
            if (Data == null) return;

            if (!string.IsNullOrEmpty(companyName))
            {
                MoralActor.Name = companyName;
                Data.CorporateName.NameReceived = companyName;
            }
            if (!string.IsNullOrEmpty(NEQ))
                Data.CorporateName.NEQReceived = NEQ;

            Status status = Status.OperationCannotBeCompleted;
            // A numeric name with a number received adds the received name as another name. This
            // happens only when no existing other name matches it case-insensitively, for example
            // "ABC Inc." against "abc inc.", and only then is CorpoInfo saved.
            if (Data.CorporateName.IsNumericName && !string.IsNullOrEmpty(NEQ))
            {
                OtherName otherName = new OtherName(null);
                otherName.Corporation = CorpoInfo;
                otherName.Name = companyName;
                otherName.Start = DateTime.Now;
                if (!CorpoInfo.OtherNames.Any(x => x.Name.ToLower() == companyName.ToLower()))
                {
                    CorpoInfo.OtherNames.Add(otherName);

                    status = CorpoInfo.Save();
                    if (status != Status.OK)
                    {
                        using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Logger.GetLogger("OBVATO.SYRANOR.BTCRACIncoFed"), "UpdateNameAndNEQ(string companyName, string NEQ, JCCRACFederalIncorporation Data, MoralActor MoralActor, CorporationInfo CorpoInfo, Context context)"))
                        {
                            logger.Error("Corporation Info not saved");
                            Console.WriteLine();
                        }
                    }
                }
            }

            // The federal corporation number descriptor for MoralActor decides how the received
            // number is validated. Without that descriptor no id number is added.
            OBVATO.Core.DataObjects.IdNumberDescriptor NEQDescriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).FirstOrDefault(x => x.SystemId == MoralActorIdNumbersSystemIds.FederalCorpoNumber);
            if (NEQDescriptor != null)
            {
                OBVATO.Core.DataObjects.IdNumber NEQ2 = new OBVATO.Core.DataObjects.IdNumber(NEQDescriptor, context) { Value = NEQ };
                // The number is added only when it passes the descriptor's validation and no
                // existing id number of any type has the same value. This avoids a duplicate on
                // repeated status checks.
                if (NEQ2.IsValid() && !MoralActor.IdNumbers.Any(x => x.Value == NEQ))
                {
                    MoralActor.IdNumbers.Add(NEQ2);

                    status = MoralActor.Save();
                    if (status != Status.OK)
                    {
                        using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Logger.GetLogger("OBVATO.SYRANOR.BTCRACIncoFed"), "UpdateNameAndNEQ(string companyName, string NEQ, JCCRACFederalIncorporation Data, MoralActor MoralActor, CorporationInfo CorpoInfo, Context context)"))
                        {
                            logger.Error("MoralActor not saved");
                            Console.WriteLine();
                        }
                    }
                }
            }
        }

        public static void GetHeadOfficeAddress(MoralActor actor, JCCRACFederalIncorporation incorpo, Context context)
        {
            incorpo.HeadOfficeAddress.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(actor.Addresses.Where(x => x.Type != null && (x.End == default || x.End > DateTime.Now))).ToList();

            if ((incorpo.HeadOfficeAddress.Address == null || !incorpo.HeadOfficeAddress.AvailableAddresses.Any(x => x.Equals(incorpo.HeadOfficeAddress.Address))))
            {
                Address HQAddress = actor.Addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == default || x.End > DateTime.Now));
                incorpo.HeadOfficeAddress.Address = HQAddress != null ? BTCRACAddress.ConvertToSYRANOR(HQAddress) : null;
            }
        }

        //Wizard
        public static void StartWizardIncorporation(OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data)
        {
            // Marks the wizard as searching and saves without attaching an incorporation.
            Data.IncoStatus = JCIncorporationState.PerformingSearch;
            Data.Save();
        }

        public static Status SaveNUANSReportWizardStep(JCCRACFederalIncorporation Incorporation, OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data, IEnumerable<OBVATO.Core.ThirdParty.DataObjects.NameSearchData> NuansReports, OBVATO.Core.DataObjects.Context context)
        {
            // The NUANS reports are applied before saving so that the saved incorporation carries
            // them, and the state moves to form entry.
            SetNUANSCollectionInIncorporation(NuansReports, Incorporation, context);
            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.FormDataEntering);
        }

        //Wizard
        public static Status CreateIncorporationWizardStep(JCCRACFederalIncorporation Incorporation, OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data, string ServiceRefNumber)
        {
            // Stamps the service reference and order time, then moves the state to sending to the
            // government.
            Data.ServiceRefNumber = ServiceRefNumber;
            Data.Ordered = DateTime.Now;
            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.SendingToGov);
        }
        
        //Wizard
        public static Status SaveSentIncoWizardStep(JCCRACFederalIncorporation Incorporation, OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data)
        {
            // Stamps the send time and moves the state to sending to SYRANOR.
            Data.Sended = DateTime.Now;
            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.SendingToSYRANOR);
        }

        //Wizard
        public static Status SaveIncoStatusWizardStep(JCCRACFederalIncorporation Incorporation, OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data, OBVATO.Core.ThirdParty.DataObjects.JCIncorporationState Response)
        {
            // The state comes from the caller, typically the status returned by the service.
            return SaveCorpoRequest(Incorporation, Data, Response);
        }

        //Wizard
        public static Status SaveCorpoRequest(JCCRACFederalIncorporation Incorporation, OBVATO.Core.ThirdParty.DataObjects.IncorporationData Data, OBVATO.Core.ThirdParty.DataObjects.JCIncorporationState State)
        {
            // A null incorporation keeps the one already on Data, while the state is always
            // replaced. The save status is returned to the caller.
            if (Incorporation != null)
                Data.Incorporation = Incorporation;
            Data.IncoStatus = State;
            return Data.Save();
        }
        #endregion

    }
}
