/*
 * Builds an Ontario incorporation filing from a corporate actor, keeps it current, and moves its
 * saved request through wizard states and a remote service. RefreshIncorporation is the main path.
 * It creates a new incorporation, carries over what the user already entered in a previous one,
 * and refills the cover letter, name, registered office, directors and corporate incorporators
 * from current actor data through the private Fill helpers. Other methods convert NUANS
 * name-search records to and from the filing, submit it, poll its status, and copy a template from
 * another incorporation. All wizard steps except the start save through SaveCorpoRequest, which
 * stamps a state and saves the IncorporationData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Utils;

namespace OBVATO.RENBEDOR.BusinessTool
{
    public static class BTESCIncorporation
    {

        /// <summary>
        /// Always returns a new object rather than editing OldInco. OldInco may be null on a first
        /// build; then defaults come from the current user and from Actor.
        /// </summary>
        public static JCESCOntarioIncorporation
            RefreshIncorporation(JCESCOntarioIncorporation OldInco, MoralActor Actor, Context context)
        {
            // With no corporate actor there is nothing to refill, so the caller gets OldInco back,
            // which may itself be null.
            if (Actor == null) return OldInco;
            Actor CurrentUser = context.GetCurrentUser();
            JCESCOntarioIncorporation Incorporation = new JCESCOntarioIncorporation(context);
            // A filing date chosen earlier is kept. Otherwise today's date is used, with the time
            // cut off by .Date.
            if (OldInco != null && OldInco.EffectiveFilingDate != null) // --- System information ---
                Incorporation.EffectiveFilingDate = OldInco.EffectiveFilingDate;
            else
                Incorporation.EffectiveFilingDate = DateTime.Now.Date;

            // A reservation counts as present only when its NUANSNumber is positive; a number of
            // zero or less is replaced by an empty report.
            if ((OldInco != null) && (OldInco.FirstNUANSReservation.NUANSNumber > 0)) // --- Corporation name ---
                Incorporation.FirstNUANSReservation = OldInco.FirstNUANSReservation;
            else
                Incorporation.FirstNUANSReservation = new JCESCNUANSReport();
            if ((OldInco != null) && (OldInco.SecondNUANSReservation.NUANSNumber > 0))
                Incorporation.SecondNUANSReservation = OldInco.SecondNUANSReservation;
            else
                Incorporation.SecondNUANSReservation = new JCESCNUANSReport();

            if (OldInco != null)
            {
                Incorporation.ImportedTemplate = OldInco.ImportedTemplate;
            }

            // An ActorId of 0 means no person has been chosen for the cover letter, so the
            // logged-in user fills it. Otherwise the stored person is loaded again, so a changed
            // name, firm, address or phone shows up.
            if (OldInco == null || OldInco.CoverLetter.ActorId == 0)
            {
                Incorporation.CoverLetter = FillCoverLetter(CurrentUser, context); // --- Cover Letter ---
            }
            else
            {
                Actor person = (Actor)OBVATO.Utilities.Singleton<ActorCreator>.Instance.Create(OldInco.CoverLetter.ActorId, context);
                // If the loaded actor is not a PhysicalActor, the cast gives null and
                // FillCoverLetter returns an empty letter.
                Incorporation.CoverLetter = FillCoverLetter(person as PhysicalActor, context);

            }
            
            Incorporation.CorporationName = FillCorporateName(OldInco, Actor, context); // --- Corporate Name ---

            // This only ever sets the flag. Because FillCorporateName can return the old name
            // object, a flag that was already true stays true even when a reservation has since
            // been dropped. Example: first 123, second 0 leaves the flag unchanged.
            if (Incorporation.SecondNUANSReservation.NUANSNumber > 0 && Incorporation.FirstNUANSReservation.NUANSNumber > 0)
                Incorporation.CorporationName.Bilingual = true; // --- Corporate Name ---

            Incorporation.RegisteredOfficeAddress = FillRegistredOffice(OldInco, Actor, context); // --- Registered Office Address ---

            if (OldInco != null)
                Incorporation.MinMaxFixedNumberOfDirectors = OldInco.MinMaxFixedNumberOfDirectors; // --- Number of Directors ---

            // --- Filling the Incorporator and The Director ---
            CorporationInfo CorpInfo = new CorporationInfo(Actor, context);
            // Loads the corporation info whose ActorId equals Actor.Id. Directors and corporate
            // incorporators are filled only on Success; otherwise those properties stay as the
            // constructor left them.
            if (CorpInfo.Load(
                new OBVATO.Core.Filter.Criterion(
                    CorporateEntities.CorporationInfo,
                    CorporationInfoAttributes.ActorId,
                    Actor.Id,
                    OBVATO.Core.Filter.Criterion.Operators.Equal
                )
            ) == Core.DataObjects.Status.Success)
            {
                Incorporation.IndividualDirectorIncorporators = FillIndividualDirectorIncorporator(OldInco, CorpInfo, context);
                Incorporation.CorporateIncorporator = FillCorporateIncorporator(CorpInfo, context);
            }

            // --- Keeping already filled Fields ---
            if (OldInco != null)
            {
                // These fields have no source in the actor data, so only the user's earlier
                // entries can supply them.
                Incorporation.Restrictions = OldInco.Restrictions;
                Incorporation.ShareProvisions = OldInco.ShareProvisions;
                Incorporation.ShareTransfer = OldInco.ShareTransfer;

                // An empty old value is skipped, so it does not overwrite what the constructor
                // set.
                if (!string.IsNullOrEmpty(OldInco.ShareClasses)) Incorporation.ShareClasses = OldInco.ShareClasses;
            }

            // Must run after the cover letter is set, because the terms take their names from it.
            Incorporation.TermsConditions = FillTermsAndConditions(Incorporation.CoverLetter, context);

            return Incorporation;
        }

        /// <summary>
        /// Writes over the given cover letter in place. LawFirmName changes only when the actor has
        /// a company. The address comes from the first Office-type address and the phone from the
        /// first Office-type phone.
        /// </summary>
        public static void ConvertActorToCoverLetter(PhysicalActor Actor, JCESCCoverLetter CoverLetter, Context context)
        {
            if (Actor == null) return;

            CoverLetter.FirstName = Actor.FirstName;
            CoverLetter.LastName = Actor.LastName;

            if (Actor.Company != null)
                CoverLetter.LawFirmName = Actor.Company.DisplayName;

            CoverLetter.Address =
                BTESCAddress.ConvertToRENBEDORIncoAddress(
                    Actor.Addresses.FirstOrDefault(
                        x => x.Type.SystemId == PhysicalActorAddressSystemIds.Office
                    )
                );

            Phone FixePhone = Actor.Phones.FirstOrDefault(
                        x => x.Type.SystemId == PhysicalPhoneSystemIds.Office
                    );

            if (FixePhone != null)
                CoverLetter.Address.PhoneNumber = FixePhone.ToString();

            // Storing the id lets a later refresh and ApplyTemplateInIncorporation load this same
            // person again.
            CoverLetter.ActorId = Actor.Id;

        }

        #region MarshalData

        /// <summary>
        /// Does the reverse of SetNUANSCollectionInIncorporation. It loads the stored name-search
        /// records by CorpoRequestId and returns zero, one or two of them, first reservation first.
        /// A null incorporation gives an empty list. An entry can be null if the loaded object is
        /// not a NameSearchData.
        /// </summary>
        public static IList<NameSearchData> GetNameSearchDataCollectionFromRENBEDORIncorporation(JCESCOntarioIncorporation Incorporation, Context context)
        {

            IList<NameSearchData> result = new ObservableCollection<NameSearchData>();
            if (Incorporation != null && Incorporation.FirstNUANSReservation != null
                && Incorporation.FirstNUANSReservation.CorpoRequestId > 0)
            {
                NameSearchData nameSearch1 = OBVATO.Utilities.Singleton<ThirdPartyDataCreator>.Instance.Create(Incorporation.FirstNUANSReservation.CorpoRequestId, context) as NameSearchData;
                result.Add(nameSearch1);
            }
            if (Incorporation != null && Incorporation.SecondNUANSReservation != null
                && Incorporation.SecondNUANSReservation.CorpoRequestId > 0)
            {
                NameSearchData nameSearch2 = OBVATO.Utilities.Singleton<ThirdPartyDataCreator>.Instance.Create(Incorporation.SecondNUANSReservation.CorpoRequestId, context) as NameSearchData;
                result.Add(nameSearch2);
            }

            return result;
        }

        /// <summary>
        /// Clears both reservations, then fills them from the sequence. A report goes into the
        /// first slot while that slot's NUANSNumber is 0; every later report replaces the second
        /// slot, so with three reports the third one ends up second. Null entries are skipped.
        /// </summary>
        public static void SetNUANSCollectionInIncorporation(IEnumerable<NameSearchData> NameSearchs, JCESCOntarioIncorporation Inco, Context context)
        {
            System.Globalization.CultureInfo culture = ContextCultureInfoHelper.CreateCulture(context, "en");
            Inco.FirstNUANSReservation = null;
            Inco.SecondNUANSReservation = null;
            foreach (var nuansreport in NameSearchs)
            {
                if (nuansreport != null)
                {
                    if (Inco.FirstNUANSReservation.NUANSNumber == 0)
                    {
                        Inco.FirstNUANSReservation =
                            new JCESCNUANSReport
                            {
                                NUANSNumber = Convert.ToInt64(nuansreport.NUANSReportNumber),
                                CorporationName = nuansreport.SearchedName,
                                ReportDate = nuansreport.NUANSReportDate,
                                CorpoRequestId = nuansreport.Id
                            };
                    }
                    else
                    {
                        Inco.SecondNUANSReservation =
                            new JCESCNUANSReport
                            {
                                NUANSNumber = Convert.ToInt64(nuansreport.NUANSReportNumber),
                                CorporationName = nuansreport.SearchedName,
                                ReportDate = nuansreport.NUANSReportDate,
                                CorpoRequestId = nuansreport.Id
                            };
                    }
                }
            }
        }

        #endregion

        #region Services

        public static JCESCIncoResult SubmitIncorporationToService(JCESCOntarioIncorporation Inco, RENBEDOR Service)
        {
            return Service.SubmitIncorporation(Inco);
        }

        /// <summary>
        /// Polls only Ontario requests; the jurisdiction is compared case-insensitively with "on".
        /// Other jurisdictions and a null input return null without saving.
        /// </summary>
        public static JCESCIncoResult GetIncoStatus(IncorporationData Incorporation, RENBEDOR Service, Context context)
        {
            if (Incorporation == null) return null;

            if (Incorporation.JuridictionAbbrev.ToLower().Equals("ON".ToLower()))
            {
                // ServiceRefNumber is the reference stored by SaveSentIncoWizardStep when the
                // request was sent.
                JCESCIncoResult incoResult = new JCESCIncoResult(Service.getResults(Incorporation.ServiceRefNumber));
                
                RENBEDOROrderStatus status = Service.GetRENBEDOROrderStatus(incoResult.OrderStatus);
                // Failed maps to Failed/Failed and Invoiced maps to Finalized/Succeed. Any other
                // order status leaves both states as they were, but the record is still saved.
                if(status == RENBEDOROrderStatus.Failed)
                {
                    Incorporation.IncoStatus = JCIncorporationState.Failed;
                    Incorporation.RequestStatus = JCRequestStatus.Failed;
                }
                else if(status == RENBEDOROrderStatus.Invoiced)
                {
                    Incorporation.IncoStatus = JCIncorporationState.Finalized;
                    Incorporation.RequestStatus = JCRequestStatus.Succeed;
                }
                Incorporation.Save();
                return incoResult;
            }
            return null;
        }
        #endregion

        #region Wizard

        /// <summary>
        /// Saves directly with StartedWizard and does not attach an incorporation.
        /// </summary>
        public static void StartWizardIncorporation(IncorporationData Data)
        {
            Data.IncoStatus = JCIncorporationState.StartedWizard;
            Data.Save();
        }

        /// <summary>
        /// Puts the chosen name searches into the filing, then moves the request to
        /// AddressOrBorrowed.
        /// </summary>
        public static Status SaveNUANSReportWizardStep(JCESCOntarioIncorporation Incorporation, IncorporationData Data, IEnumerable<NameSearchData> NUANSReports, Context context)
        {
            SetNUANSCollectionInIncorporation(NUANSReports, Incorporation, context);

            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.AddressOrBorrowed);
        }

        public static Status CreateIncorporationWizardStep(JCESCOntarioIncorporation Incorporation, IncorporationData Data)
        {
            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.Created);
        }

        /// <summary>
        /// Sets the reference that GetIncoStatus polls later, marks the request Pending with both
        /// send and order times set to local now, and moves it to CommittedServices.
        /// </summary>
        public static Status SaveSentIncoWizardStep(JCESCOntarioIncorporation Incorporation, IncorporationData Data, string ServiceRefNumber)
        {
            Data.ServiceRefNumber = ServiceRefNumber;
            Data.Sended = DateTime.Now;
            Data.Ordered = DateTime.Now;
            Data.RequestStatus = JCRequestStatus.Pending;

            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.CommittedServices);
        }

        /// <summary>
        /// Saves again with the state it already has, for example after GetIncoStatus has changed
        /// it.
        /// </summary>
        public static Status SaveIncoStatusWizardStep(JCESCOntarioIncorporation Incorporation, IncorporationData Data)
        {
            return SaveCorpoRequest(Incorporation, Data, Data.IncoStatus);
        }

        #endregion

        #region Save

        /// <summary>
        /// A null incorporation keeps the one already on Data, while the state is always
        /// overwritten. The result is whatever Data.Save reports.
        /// </summary>
        public static Status SaveCorpoRequest(JCESCOntarioIncorporation Incorporation, IncorporationData Data, JCIncorporationState State)
        {
            if (Incorporation != null)
                Data.Incorporation = Incorporation;

            Data.IncoStatus = State;
            return Data.Save();
        }

        #endregion

        #region ApplyTemplate

        /// <summary>
        /// Copies a template into an existing incorporation. The template name is always recorded.
        /// The cover letter, share fields and restrictions are copied only when the template's
        /// cover-letter actor loads as a PhysicalActor. Any exception is swallowed, so the target
        /// may be only partly updated.
        /// </summary>
        public static void ApplyTemplateInIncorporation(JCESCOntarioIncorporation to, JCESCOntarioIncorporation from, string template, Context context)
        {
            try
            {
                to.ImportedTemplate = template;

                Actor act = OBVATO.Utilities.Singleton<ActorCreator>.Instance.Create(from.CoverLetter.ActorId, context);

                if (act != null && act is PhysicalActor)
                {
                    // Terms are computed here from the refreshed person. The next line then
                    // replaces the target's cover letter with the template's own object.
                    ApplyCoverLetterActorChange(to, act as PhysicalActor, context);
                    to.CoverLetter = from.CoverLetter;
                    to.ShareClasses = from.ShareClasses;
                    to.ShareProvisions = from.ShareProvisions;
                    to.ShareTransfer = from.ShareTransfer;
                    to.CoverLetter = from.CoverLetter;
                    to.Restrictions = from.Restrictions;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Refreshes the cover letter in place from the chosen person, then recomputes the terms,
        /// which depend on its names.
        /// </summary>
        public static void ApplyCoverLetterActorChange(JCESCOntarioIncorporation incorporation, PhysicalActor actor, Context context)
        {
            BTESCIncorporation.ConvertActorToCoverLetter(actor, incorporation.CoverLetter, context);
            incorporation.TermsConditions = FillTermsAndConditions(incorporation.CoverLetter, context);
        }

        #endregion

        #region Filling

        /// <summary>
        /// Terms need both names; if either is null or empty the result is null.
        /// </summary>
        private static JCESCTermCondition FillTermsAndConditions(JCESCCoverLetter CoverLetter, Context context)
        {
            if (!string.IsNullOrEmpty(CoverLetter.FirstName) && !string.IsNullOrEmpty(CoverLetter.LastName))
            {
                JCESCTermCondition terms = new JCESCTermCondition();
                terms.FirstName = CoverLetter.FirstName;
                terms.LastName = CoverLetter.LastName;
                return terms;
            }

            return null;
        }

        /// <summary>
        /// A null or moral actor gives an empty letter. Any other actor type that is not a
        /// PhysicalActor becomes null after the cast, and ConvertActorToCoverLetter returns early,
        /// so the letter also stays empty.
        /// </summary>
        private static JCESCCoverLetter FillCoverLetter(Actor Employee, Context context)
        {
            if (Employee == null || Employee is MoralActor) return new JCESCCoverLetter();

            PhysicalActor Personne = Employee as PhysicalActor;
            JCESCCoverLetter CoverLetter = new JCESCCoverLetter();
            ConvertActorToCoverLetter(Personne, CoverLetter, context);
            return CoverLetter;
        }

        /// <summary>
        /// Reuses the old name object itself, not a copy of it. When the English name is empty,
        /// both languages get the actor's display name; for example, an empty English name and a
        /// display name of "Acme" give "Acme" in English and French.
        /// </summary>
        private static JCESCCorporationName FillCorporateName(JCESCOntarioIncorporation oldInco, MoralActor Actor, Context context)
        {
            JCESCCorporationName corpname = new JCESCCorporationName();

            if (oldInco != null) corpname = oldInco.CorporationName;

            // --- Check for Empty Values ---
            if (string.IsNullOrEmpty(corpname.CorporationNameEnglish))
            {
                corpname.CorporationNameEnglish = Actor.DisplayName;
                corpname.CorporationNameFrench = Actor.DisplayName;
            }

            return corpname;
        }

        /// <summary>
        /// Always builds a new object. Only CareOf carries over; the address is read fresh from the
        /// actor's first Headquarters address and becomes null when there is none.
        /// </summary>
        private static JCESCRegisteredAddress FillRegistredOffice(JCESCOntarioIncorporation oldInco, MoralActor Actor, Context context)
        {
            JCESCRegisteredAddress Office = new JCESCRegisteredAddress();
            if (oldInco != null && oldInco.RegisteredOfficeAddress != null
                && !string.IsNullOrEmpty(oldInco.RegisteredOfficeAddress.CareOf))
            {
                Office.CareOf = oldInco.RegisteredOfficeAddress.CareOf;
            }

            Address AddressPostal = Actor.Addresses.FirstOrDefault(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters);

            if (AddressPostal != null)
            {
                Office.Address = BTESCAddress.ConvertToRENBEDORIncoAddress(AddressPostal);
            }
            else
            {
                Office.Address = null;
            }
            return Office;
        }

        /// <summary>
        /// Remplis les informations de fondateur
        /// </summary>
        /// <param name="OldInco">Vielle incorporation</param>
        /// <param name="corpoInfo">Informations de la corporation</param>
        /// <param name="context">Application Context</param>
        private static ObservableCollection<JCESCDirector> FillIndividualDirectorIncorporator(JCESCOntarioIncorporation OldInco, CorporationInfo corpoInfo, Context context)
        {
            // Administrators who are not incorporators are added first, then physical
            // incorporators, so each person is listed once with both flags merged.
            ObservableCollection<JCESCDirector> Directors = new ObservableCollection<JCESCDirector>();

            if (BTCorpo.GetAdministrators(corpoInfo).Count() > 0)
                FillAdministrators(Directors, corpoInfo);

            if (corpoInfo.Incorporators.Count > 0)
                FillPhysicalIncorporators(Directors, corpoInfo);

            // Residency is not held in actor data, so earlier answers are copied over.
            if (OldInco != null)
                SetCanadianResidency(OldInco.IndividualDirectorIncorporators, Directors);

            return Directors;
        }

        private static void FillAdministrators(ObservableCollection<JCESCDirector> Directors, CorporationInfo corpoInfo)
        {
            IEnumerable<CorpoActor> Administrators = BTCorpo.GetAdministrators(corpoInfo);

            List<Actor> CandidateList = new List<Actor>();

            foreach (CorpoActor admin in Administrators)
            {
                // Don't take the administrator if he's already registered as an Incorporator
                PhysicalActor phyActor = admin.Actor as PhysicalActor;
                if (corpoInfo.Incorporators.FirstOrDefault(x => x.ActorId == phyActor.Id) == null)
                {
                    // CandidateList drops an administrator who appears more than once in the
                    // administrator list.
                    if (CandidateList.FirstOrDefault(x => x.Id == phyActor.Id) == null)
                    {
                        JCESCDirector administrator = CreateGeneralEntityData(phyActor);

                        administrator.IsDirector = true;

                        Directors.Add(administrator);
                        CandidateList.Add(phyActor);
                    }
                }
            }
        }

        /// <summary>
        /// Only physical incorporators become directors here; moral ones are handled by
        /// FillCorporateIncorporator.
        /// </summary>
        private static void FillPhysicalIncorporators(ObservableCollection<JCESCDirector> Directors, CorporationInfo corpoInfo)
        {
            IncorporatorCollection incorporators = corpoInfo.Incorporators;

            IEnumerable<Incorporator> PhysicalIncorporators = incorporators.Where(x => x.Actor is PhysicalActor);

            foreach (var Incorp in PhysicalIncorporators)
            {
                PhysicalActor PhysicalIncorporator = Incorp.Actor as PhysicalActor;

                JCESCDirector incorporator = CreateGeneralEntityData(PhysicalIncorporator);
                incorporator.IsIncorporator = true;

                // An incorporator who is also an administrator gets both flags. FillAdministrators
                // skipped such people for this reason.
                if (BTCorpo.GetAdministrators(corpoInfo).FirstOrDefault(x => x.ActorId == PhysicalIncorporator.Id) != null)
                    incorporator.IsDirector = true;

                Directors.Add(incorporator);
            }
        }

        /// <summary>
        /// Matches by FullName, so a person whose name has changed loses the earlier answer. When
        /// names repeat, only the first match in the new list is updated.
        /// </summary>
        private static void SetCanadianResidency(ObservableCollection<JCESCDirector> OldDirectors, ObservableCollection<JCESCDirector> NewDirectors)
        {
            foreach (JCESCDirector director in OldDirectors)
            {
                JCESCDirector found = NewDirectors.FirstOrDefault(x => x.FullName == director.FullName);
                if (found != null)
                {
                    found.ISCanadianResidency = director.ISCanadianResidency;
                }
            }
        }

        /// <summary>
        /// Each moral incorporator becomes a JCESCIncorporator with its headquarters address and
        /// representative.
        /// </summary>
        private static void FillMoralIncorporators(ObservableCollection<JCESCIncorporator> Incorporators, IncorporatorCollection Fondateurs)
        {
            foreach (var fond in Fondateurs.Where(x => x.Actor is MoralActor))
            {
                MoralActor incorporator = fond.Actor as MoralActor;
                JCESCIncorporator incorp = CreateGeneralEntityData(incorporator);
                Incorporators.Add(incorp);
            }
        }

        #endregion

        #region FunctionForRENBEDOR
        /// <summary>
        /// The address comes from the first Domicile-type address. When there is none, the address
        /// is null and the province flag is not set.
        /// </summary>
        private static JCESCDirector CreateGeneralEntityData(PhysicalActor actor)
        {
            JCESCDirector result = new JCESCDirector();

            result.FirstName = actor.FirstName;
            result.LastName = actor.LastName;
            result.Address = BTESCAddress.ConvertToRENBEDORIncoAddress(actor.Addresses.FirstOrDefault(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile));

            if (result.Address != null)
                result.Address.ProvinceMandatory = true;// --- In Ontario a province or a state is mandatory

            return result;
        }

        /// <summary>
        /// The address comes from the first Headquarters-type address.
        /// </summary>
        private static JCESCIncorporator CreateGeneralEntityData(MoralActor actor)
        {
            JCESCIncorporator result = new JCESCIncorporator();

            result.CorporateName = actor.DisplayName;
            result.Address = BTESCAddress.ConvertToRENBEDORIncoAddress(actor.Addresses.FirstOrDefault(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters));

            if (result.Address != null)
                result.Address.ProvinceMandatory = true;

            // The representative is found by the French role label, in either of its two
            // spellings. Contacts without a role are skipped.
            Contact Representant = actor.Contacts.Where(x => x.Role != null && (x.Role.Values["fr"] == "Représentant" || x.Role.Values["fr"] == "Représentant(e)")).FirstOrDefault();

            // The names are filled only when the representative is a person; otherwise they keep
            // the values a new JCESCIncorporator starts with.
            if (Representant != null && Representant.Actor is PhysicalActor)
            {
                result.FirstName = (Representant.Actor as PhysicalActor).FirstName;
                result.LastName = (Representant.Actor as PhysicalActor).LastName;
            }

            return result;
        }

        private static ObservableCollection<JCESCIncorporator> FillCorporateIncorporator(CorporationInfo corpoInfo, Context context)
        {
            ObservableCollection<JCESCIncorporator> Incorporators = new ObservableCollection<JCESCIncorporator>();

            // A null incorporator collection gives an empty list.
            if (corpoInfo.Incorporators != null)
                FillMoralIncorporators(Incorporators, corpoInfo.Incorporators);

            return Incorporators;
        }
        #endregion

    }
}
