/*
 * Builds a Quebec provincial incorporation request from a moral actor's stored data, then sends it
 * through the external service and records each wizard step on the saved IncorporationData.
 * GetIncorporationFromActor creates or refreshes the request. FillExistingInformations then fills
 * the head office, activities, establishments and mailing address, and, when the actor's
 * corporation info loads, the entities, other names, employee letter and signatory. Many steps
 * keep values the user entered earlier by matching new records to old ones by actor id, name or
 * postal code. Sending trims the payload with CompleteBeforeCreateToSYRANOR, posts the filing,
 * then posts annexes with the returned reference number; the status, name-validation and
 * wizard-step methods write their results back onto the request.
 */
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.DataObjects;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Workflow.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities.Logging;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Classes;

namespace OBVATO.SYRANOR
{ 
	/// <summary>
	/// Holds only static methods and no fields, so every method works on the request and data
	/// objects passed to it.
	/// </summary>
	public class BTCRACIncoProv
	{
        /// <summary>
        /// Starts a fresh request when none is given or its corporate name is empty. In that case
        /// the name comes from the actor's display name, the numeric-name flag is set when that
        /// name equals the default numeric name, and the date comes from the actor's start. An
        /// existing request only gets its name overwritten, so its date and flags stay. The matter
        /// number replaces RefNumber only when it is non-empty, so passing null keeps the earlier
        /// reference.
        /// </summary>
        public static JCCRACQuebecIncorporation GetIncorporationFromActor(JCCRACQuebecIncorporation Incorporation, MoralActor actor, string matterNo, Context context)
        {
            if (Incorporation == null || string.IsNullOrEmpty(Incorporation.CorporateName.Name))
            {
                Incorporation = new JCCRACQuebecIncorporation();

                if (string.IsNullOrEmpty(Incorporation.CorporateName.Name))
                    Incorporation.CorporateName.Name = actor.DisplayName;

                if (actor.DisplayName == CoreStrings.DefaultIncoNumericName)
                    Incorporation.CorporateName.IsNumericName = true;

                // The date is copied only when the actor has a start and the request has no date
                // yet.
                if (actor.Start.HasValue && !Incorporation.IncorporationDate.Date.HasValue)
                    Incorporation.IncorporationDate.Date = Convert.ToDateTime(actor.Start);

            }
            else
            {
                Incorporation.CorporateName.Name = actor.DisplayName;
            }

            // Both branches assign the field, so an end date removed from the actor is also
            // cleared on the request.
            if (!actor.End.HasValue)
                Incorporation.CeaseToExistDate = null;
            else
                Incorporation.CeaseToExistDate = actor.End;

            FillExistingInformations(Incorporation, actor, context);

            if (!string.IsNullOrEmpty(matterNo)) Incorporation.RefNumber = matterNo;

            return Incorporation;
        }


        /// <summary>
        /// Order matters here. The head office and activities must be set before
        /// getEstablishements, which builds the principal establishment from HeadOfficeAddress and
        /// Activity. The mailing address comes next, and its enterprise name is then synced to the
        /// corporate name. Entities, other names, employee letter and signatory are filled only
        /// when the actor's corporation info loads with Status.Ok; otherwise those parts keep their
        /// previous values.
        /// </summary>
        public static void FillExistingInformations(JCCRACQuebecIncorporation Incorporation, MoralActor actor, Context context)
        {
            GetHeadOfficeAddress(actor, Incorporation, context);

            FillExistingActivities(Incorporation, actor, context);

            Incorporation.Establishment = getEstablishements(actor, Incorporation);

            GetMailingAddress(actor.Addresses, Incorporation);

            if (Incorporation.MailingAddress != null)
            {
                Incorporation.MailingAddress.EntrepriseName = Incorporation.CorporateName.Name;
            }

            var corpo = new CorporationInfo(actor, context);
            if (corpo.Load(new Core.Filter.Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.Ok)
            {
                FillExistingEntity(Incorporation, actor, corpo, context);

                if (corpo.OtherNames != null)
                {
                    // Takes a snapshot of the old other names so that a name imported again reuses
                    // its existing object, along with whatever else was set on it.
                    var _OldOtherNames = Incorporation.OtherNames.ToList();
                    Incorporation.OtherNames = new ObservableCollection<JCCRACOtherName>();

                    // Among names whose type SystemId is 1, the one with the latest End wins, and
                    // an open-ended name counts as DateTime.MaxValue. For example, an active name
                    // beats one that ended last year. The winner becomes the other version of the
                    // corporate name and is not added to OtherNames.
                    var firstCompositeOtherName = corpo.OtherNames.Where(x => x.Type != null && x.Type.SystemId == 1).OrderByDescending(x => x.End.GetValueOrDefault(DateTime.MaxValue)).FirstOrDefault();
                    if (firstCompositeOtherName != null)
                    {
                        Incorporation.CorporateName.NameOtherVersion = firstCompositeOtherName.Name;
                    }

                    // Only names with no type or with type SystemId 0 become OtherNames entries.
                    // The list is rebuilt in corpo's order, so a name no longer in corpo drops
                    // out.
                    foreach (var oName in corpo.OtherNames.Where(x=> x.Type == null || (x.Type != null && x.Type.SystemId == 0)).ToList())
                    {
                        JCCRACOtherName _newName = null;
                        var existingName = GetExistingOtherName(oName, _OldOtherNames);
                        if (existingName != null)
                        {
                            _newName = existingName;
                        }
                        else
                        {
                            _newName = new JCCRACOtherName();
                        }

                        _newName.Name = oName.Name;
                        Incorporation.OtherNames.Add(_newName);
                    }
                }

                // The signatory is added after FillExistingEntity has rebuilt the entities, so it
                // comes after them in NewEntity.
                Incorporation.NumberOfEmployeeGroupLetter = BTCRAC.getLetterNumberOfEmployeeFromCorpo(corpo.NumberEmployees);
                getSignatory(Incorporation, context);
            }
        }

        /// <summary>
        /// Available addresses are those that have a type and either no end date or an end date in
        /// the future. An earlier mailing choice is kept only if it still equals one of them.
        /// Otherwise the choice and enterprise name are cleared and the first current headquarters
        /// address is used, or the address stays null if there is none.
        /// </summary>
        private static void GetMailingAddress(AddressCollection  addresses, JCCRACQuebecIncorporation incorporation)
        {
            incorporation.MailingAddress.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(addresses.Where(x => (x.Type != null && (x.End == null || x.End > DateTime.Now)))).ToList();
            if (incorporation.MailingAddress.Address == null || !incorporation.MailingAddress.AvailableAddresses.Any(x => x.Equals(incorporation.MailingAddress.Address)))
            {
                incorporation.MailingAddress.Address = null;
                incorporation.MailingAddress.EntrepriseName = null;

                var address = addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now));
                if (address != null)
                {
                    incorporation.MailingAddress.Address = BTCRACAddress.ConvertToSYRANOR(address);
                }
            }
        }

        /// <summary>
        /// Returns at once when the legal form cannot be incorporated, leaving NewEntity as it was.
        /// Otherwise it rebuilds NewEntity from the current administrators, directors and
        /// shareholders and from all incorporators. One actor can hold several roles: the first
        /// pass creates its entity, and later passes find that entry by ActorId and fill it instead
        /// of adding a duplicate. After each role is filled, the user's earlier choices for that
        /// role are copied back from the snapshot.
        /// </summary>
        private static void FillExistingEntity(JCCRACQuebecIncorporation Incorporation, MoralActor actor, CorporationInfo corpo, Context context)
        {
            if (!BTCRAC.CanIncorporateWithLegalForm(corpo.LegalForm))
            {
                return ;
            }

            // Snapshot of the previous entities. The role lists below are filtered from it and
            // supply the choices to restore.
            var alreadySelected = new List<REQNewEntity>(Incorporation.NewEntity);
            Incorporation.NewEntity = null;

            var selectedDirectors = new List<REQNewEntity>(alreadySelected.Where(x => x.Director != null).ToList());
            // Only administrators with no End are used; for example, one who resigned has an End
            // and is skipped.
            foreach (var temp in BTCorpo.GetAdministrators(corpo).Where(x => !x.End.HasValue))
            {
                bool addToCollection = false;
                var entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    BTJEActorToSYRANOREntity.FillExistingEntityToAdministrateur(entity, temp);
                }
                else
                {
                    addToCollection = true;
                    entity = BTJEActorToSYRANOREntity.ConvertAdministrateurToEntity(temp, actor);
                    // A null conversion result is neither added nor given restored choices.
                    if (entity == null)
                    {
                        addToCollection = false;
                    }
                }

                if (entity != null)
                {
                    // If the snapshot holds several entries for the same actor, the values of the
                    // last one are the ones kept.
                    foreach (var curSelected in selectedDirectors.Where(x => x.ActorId == entity.ActorId && x.Director != null).ToList())
                    {
                        entity.Director.SelectedFunctions = curSelected.Director.SelectedFunctions;
                        entity.IsPowerOfAttorney = curSelected.IsPowerOfAttorney;
                        entity.Address = curSelected.Address;
                        entity.Director.REQExclude = curSelected.Director.REQExclude;
                    }
                }

                if (addToCollection) Incorporation.NewEntity.Add(entity);
            }

            var selectedOfficer = new List<REQNewEntity>(alreadySelected.Where(x => x.Officer != null).ToList());
            // Works like the administrator pass, but uses the dirigeant converters and the
            // entity's Officer part.
            foreach (var temp in BTCorpo.GetDirectors(corpo).Where(x => !x.End.HasValue))
            {
                bool addToCollection = false;
                var entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    BTJEActorToSYRANOREntity.FillExistingEntityToDirigeant(entity, temp);
                }
                else
                {
                    addToCollection = true;
                    entity = BTJEActorToSYRANOREntity.ConvertDirigeantToEntity(temp, actor);
                    if (entity == null)
                    {
                        addToCollection = false;
                    }
                }

                if (entity != null)
                {
                    foreach (var curSelected in selectedOfficer.Where(x => x.ActorId == entity.ActorId && x.Officer != null).ToList())
                    {
                        entity.IsPowerOfAttorney = curSelected.IsPowerOfAttorney;
                        entity.Officer.OtherDescription = curSelected.Officer.OtherDescription;
                        entity.Address = curSelected.Address;
                        entity.Officer.SelectedFunctions = curSelected.Officer.SelectedFunctions;
                        entity.Officer.REQExclude = curSelected.Officer.REQExclude;
                    }
                }

                if (addToCollection) Incorporation.NewEntity.Add(entity);
            }

            var selectedShareholder = new List<REQNewEntity>(alreadySelected.Where(x => x.Shareholder != null).ToList());
            foreach (var temp in BTCorpo.GetShareholders(corpo).Where(x => !x.End.HasValue))
            {
                bool addToCollection = false;
                var entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    // For shareholders, the converter fills the existing entity it is given, or
                    // builds a new one when passed null.
                    BTJEActorToSYRANOREntity.ConvertActionnaireToEntity(temp, Incorporation, context, entity);
                }
                else
                {
                    entity = BTJEActorToSYRANOREntity.ConvertActionnaireToEntity(temp, Incorporation, context, null);
                    addToCollection = true;
                }

                foreach (var curSelected in selectedShareholder.Where(x => x.ActorId == entity.ActorId && x.Shareholder != null).ToList())
                {
                    entity.Shareholder.HasSharesMajority = curSelected.Shareholder.HasSharesMajority;
                    entity.Shareholder.Rank = curSelected.Shareholder.Rank;
                    entity.Address = curSelected.Address;
                }

                if (addToCollection) Incorporation.NewEntity.Add(entity);
            }



            // indexOfIncorporator starts at 1 and goes up only when a new physical-person entity
            // is created. Every physical incorporator seen up to and including that one writes the
            // means-signatory name. For example, if physical A already exists as a director and
            // physical B is new, A writes the name, B overwrites it, and any later incorporator is
            // ignored.
            int indexOfIncorporator = 1;
            var selectedIncorporator = new List<REQNewEntity>(alreadySelected.Where(x => x.IsIncorporator).ToList());
            foreach (var temp in corpo.Incorporators)
            {
                if(indexOfIncorporator == 1 && temp.Actor is PhysicalActor)
                {
                    Incorporation.CorporateName.MeansSignatoryFirstName = (temp.Actor as PhysicalActor).FirstName;
                    Incorporation.CorporateName.MeansSignatoryLastName = (temp.Actor as PhysicalActor).LastName;
                }
                bool addToCollection = false;
                var entity = Incorporation.NewEntity.FirstOrDefault(x => x.ActorId == temp.ActorId);
                if (entity != null)
                {
                    // An incorporator already present from another role is only flagged, not
                    // converted again.
                    entity.IsIncorporator = true;
                }
                else
                {
                    if (temp.Actor is PhysicalActor)
                    {
                        entity = BTJEActorToSYRANOREntity.ConvertIncorporatorToEntity(temp.Actor as PhysicalActor, context);
                        indexOfIncorporator++;
                    }
                    else
                    {
                        entity = BTJEActorToSYRANOREntity.ConvertIncorporatorToEntity(temp.Actor as MoralActor, context);
                    }
                    addToCollection = true;
                }

                // Restores the incorporation act choices and address that were saved for this
                // incorporator.
                foreach (var curSelected in selectedIncorporator.Where(x => x.ActorId == entity.ActorId && x.IsIncorporator).ToList())
                {
                    entity.IncorporationAct = curSelected.IncorporationAct;
                    entity.IncorporationActFullName = curSelected.IncorporationActFullName;
                    entity.OtherIncorporationAct = curSelected.OtherIncorporationAct;
                    entity.Address = curSelected.Address;
                }

                if (addToCollection) Incorporation.NewEntity.Add(entity);
            }
        }

        /// <summary>
        /// Takes the actor's CAE classification items in their stored order; the first two become
        /// CAE1 and CAE2. A saved description is kept only when its code is unchanged. For example,
        /// if the old CAE1 had text and the first code is the same, the text stays; a different
        /// code leaves the description empty.
        /// </summary>
        private static void FillExistingActivities(JCCRACQuebecIncorporation Incorporation, MoralActor actor, Context context) {
            var saveOldActivity = Incorporation.Activity;
			Incorporation.Activity = null;
            var codeItems = actor.Classifications.Where(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Cae)
								.Select(x => x.ClassificationItem).ToList();
			if(codeItems!= null && codeItems.Count > 0)
            {
                Incorporation.Activity.CAE1 = codeItems[0].Code;
                if (!string.IsNullOrEmpty(saveOldActivity.DescriptionActivity1) && Incorporation.Activity.CAE1 == saveOldActivity.CAE1) Incorporation.Activity.DescriptionActivity1 = saveOldActivity.DescriptionActivity1;
                if (codeItems.ElementAtOrDefault(1) != null)
                {
                    Incorporation.Activity.CAE2 = codeItems[1].Code;
                    if (!string.IsNullOrEmpty(saveOldActivity.DescriptionActivity2) && Incorporation.Activity.CAE2 == saveOldActivity.CAE2) Incorporation.Activity.DescriptionActivity2 = saveOldActivity.DescriptionActivity2;
                }
            }
		}
				

        /// <summary>
        /// When a current user exists, it is converted to a signatory entity and appended to
        /// NewEntity. The user is cast with "as PhysicalActor", so a user of any other type is
        /// passed as null.
        /// </summary>
        private static void getSignatory(JCCRACQuebecIncorporation Incorporation, Context context)
        {
            var currentActor = context.GetCurrentUser();
            if (currentActor != null)
            {
                Incorporation.NewEntity.Add(BTJEActorToSYRANOREntity.ConvertCurrentActorToSignatoryEntity(currentActor as PhysicalActor, context));
            }
        }

        /// <summary>
        /// Returns null when there is no head office, and getEstablishements then returns an empty
        /// list. Otherwise the principal establishment takes its name, activity and address from
        /// the request.
        /// </summary>
        private static REQBaseEtablishment getSiegeSocialEstablishement(JCCRACQuebecIncorporation incorporation)
        {
            if (incorporation.HeadOfficeAddress != null)
            {
                var SiegeSocial = new REQBaseEtablishment();
                SiegeSocial.IsPrincipal = true;
                SiegeSocial.Name = incorporation.CorporateName.Name;
                SiegeSocial.Activity = incorporation.Activity;
                SiegeSocial.Address = incorporation.HeadOfficeAddress;

                return SiegeSocial;
            }
            else return null;
        }


        /// <summary>
        /// Rebuilds the establishment list with the head office first as principal, followed by
        /// each current Sucursale address. Tanning and tobacco flags are restored from the first
        /// old establishment with the same postal code. If two old establishments share a postal
        /// code, new ones at that code all take the flags of the first. The method both assigns
        /// incorporation.Establishment and returns it.
        /// </summary>
        private static ObservableCollection<REQBaseEtablishment> getEstablishements(MoralActor actor, JCCRACQuebecIncorporation incorporation)
        {
            var oldEstablishements = new ObservableCollection<REQBaseEtablishment>(incorporation.Establishment);
            incorporation.Establishment = new ObservableCollection<REQBaseEtablishment>();

            REQBaseEtablishment SiegeSocial = getSiegeSocialEstablishement(incorporation);
            // Without a head office, branch establishments are not added either.
            if (SiegeSocial == null) return incorporation.Establishment;

            var tempOldSaved = oldEstablishements.FirstOrDefault(x => x.Address.PostalCode == SiegeSocial.Address.PostalCode);
            if (tempOldSaved != null) {
                SiegeSocial.OffersArtificialTanning = tempOldSaved.OffersArtificialTanning;
                SiegeSocial.SellTobacco = tempOldSaved.SellTobacco;
            }
            incorporation.Establishment.Add(SiegeSocial);

            // Keeps only branch addresses with no end date or an end date still in the future.
            var addresses = actor.Addresses.Where(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Sucursale && (x.End == null || x.End > DateTime.Now)).ToList();
            getEstablishementsAdressesSuccursale(addresses, incorporation, oldEstablishements);

            return incorporation.Establishment;
        }

        private static void getEstablishementsAdressesSuccursale(List<Address> addresses, JCCRACQuebecIncorporation incorporation, ObservableCollection<REQBaseEtablishment> oldEstablishements)
        {
            // Each branch is named after the display name of its address's actor and uses the
            // request's activity.
            foreach (Address add in addresses)
            {
                var establish = new REQBaseEtablishment();
                establish.Name = add.Actor.DisplayName;
                establish.Address = BTCRACAddress.ConvertToSYRANOR(add);
                establish.Activity = incorporation.Activity;
                var tempOldSaved = oldEstablishements.FirstOrDefault(x => x.Address.PostalCode == establish.Address.PostalCode);
                if (tempOldSaved != null)
                {
                    establish.OffersArtificialTanning = tempOldSaved.OffersArtificialTanning;
                    establish.SellTobacco = tempOldSaved.SellTobacco;
                }

                incorporation.Establishment.Add(establish);
            }
        }

        /// <summary>
        /// Matches by exact string equality, so a name that differs only in case gets a new object.
        /// </summary>
        private static JCCRACOtherName GetExistingOtherName(OtherName newOtherName, List<JCCRACOtherName> oldOtherNames)
        {
            var oldOtherName = oldOtherNames.FirstOrDefault(x => x.Name == newOtherName.Name);
            return oldOtherName;
        }

        /// <summary>
        /// Returns a new list with the four default annex types, one entry each, in this fixed
        /// order.
        /// </summary>
        public static List<JCCRACAnnexe> FillByDefaultTheAnnexe()
        {
            var Annexes = new List<JCCRACAnnexe>();
            Annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.CapitalActionPDF });
            Annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.RestrictionsPDF });
            Annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.LimiteActivitePDF });
            Annexes.Add(new JCCRACAnnexe() { AnnexeType = SYRANORAnnexe.AutreDispositionPDF });

            return Annexes;
        }
		
		/// <summary>
		/// Writes the government's results back to the actor. For a numeric-name request, the
		/// received name is added to the corporation's other names, starting now, unless an equal
		/// name already exists ignoring case. A failed save is logged and processing goes on. The
		/// received NEQ is then passed to CreateIdentificationNumbers, and the actor is saved only
		/// when it is marked dirty.
		/// </summary>
		public static void UpdateNameAndNEQ(JCCRACQuebecIncorporation inco, MoralActor actor, Context context)
        {
            var corpo = new CorporationInfo(actor, context);
            if (corpo.Load(new Core.Filter.Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.Ok)
            {
                if (inco.CorporateName.IsNumericName)
                {
                    var OName = new OtherName(null);
                    OName.Corporation = corpo;

                    OName.Name = inco.CorporateName.NameReceived;
                    OName.Start = DateTime.Now;

                    // Both sides are lowercased, so two names that differ only in letter case
                    // count as the same name.
                    if (!corpo.OtherNames.Any(x => x.Name.ToLower() == OName.Name.ToLower()))
                    {
                        corpo.OtherNames.Add(OName);
                        if (corpo.Save() != Status.Ok)
                        {
                            using (var log = Logger.GetLogger("OBVATO.SYRANOR.BTJEActorToSYRANORQuebecIncorporation").CreateMethodLogger("UpdateNameAndNEQ(JCCRACQuebecIncorporation inco, MoralActor actor, Context context)"))
                            {
                                log.Error("Corporation Info not saved");
								Console.WriteLine();
                            }
                        }
                    }
                }
            }

            // This step runs even when the corporation info fails to load.
            BTEntrepriseInfoProfile.CreateIdentificationNumbers(inco.CorporateName.NEQReceived, context, actor);
            if (actor.IsDirty)
            {
                if (actor.Save() != Status.Ok)
                {
                    using (var log = Logger.GetLogger("OBVATO.SYRANOR.BTJEActorToSYRANORQuebecIncorporation").CreateMethodLogger("UpdateNameAndNEQ(JCCRACQuebecIncorporation inco, MoralActor actor, Context context)"))
                    {
                        log.Error("MoralActor not saved");
						Console.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Trims the request in place before it is sent, so the object the caller holds loses these
        /// parts too. For numeric names, the first entity whose display name equals
        /// OriginalMeansSignatoryName is removed. Without the initial declaration, the mailing
        /// address, establishments and other names are cleared, and every entity that has a
        /// Signatory part is removed.
        /// </summary>
        public static void CompleteBeforeCreateToSYRANOR(JCCRACQuebecIncorporation incorporation)
        {
            if (incorporation.CorporateName.IsNumericName)
            {
                var firstSignatory = incorporation.NewEntity.Where(x => x.DisplayName == incorporation.CorporateName.OriginalMeansSignatoryName).FirstOrDefault();
                if (firstSignatory != null) incorporation.NewEntity.Remove(firstSignatory);
            }

            if (!incorporation.IsWithInitial)
            {
                incorporation.MailingAddress = null;
                incorporation.Establishment = null;
                incorporation.OtherNames = null;
                // ToList takes a copy, so entities can be removed from NewEntity while the loop
                // runs.
                foreach (REQNewEntity entity in incorporation.NewEntity.ToList())
                {
                    if (entity.Signatory != null)
                    {
                        incorporation.NewEntity.Remove(entity);
                    }
                }
            }

        }

        /// <summary>
        /// Refreshes AvailableAddresses on every call with the current typed addresses. The chosen
        /// head office is kept only while it still equals one of them; otherwise the first current
        /// headquarters address is used, or null if there is none.
        /// </summary>
        public static void GetHeadOfficeAddress(MoralActor actor, JCCRACQuebecIncorporation incorpo, Context context)
        {
            incorpo.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(actor.Addresses.Where(x => x.Type != null && (x.End == null || x.End > DateTime.Now))).ToList();
            if (incorpo.HeadOfficeAddress == null || !incorpo.AvailableAddresses.Any(x => x.Equals(incorpo.HeadOfficeAddress)))
            {
                var address = actor.Addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now));
                incorpo.HeadOfficeAddress = address != null ? BTCRACAddress.ConvertToSYRANOR(address) : null;
            }
        }


        /// <summary>
        /// Marks the wizard data as editing and saves it; the Status from the save is discarded.
        /// </summary>
        public static void StartWizardIncorporation(IncorporationData Data)
        {
            Data.IncoStatus = JCIncorporationState.Editing;
            Data.Save();
        }


        /// <summary>
        /// Steps run in a fixed order. The payload is trimmed first, then the filing is sent, and
        /// annexes go out only after the service returns a reference number, because SendAnnexe
        /// uses it. When annexes are sent, their response is returned instead of the filing
        /// response, while SYRANORRefNumber is already set. SYRANORCreatedIncoDate is stamped only after
        /// annexes succeed.
        /// </summary>
        public static JCCRACResponseMessage CreateIncorporationQuebecToService(JCCRACQuebecIncorporation Data, JCCRAC Service, Context context)
        {
            // A null service returns null rather than a response, so callers must check for null.
            if (Service == null) return null;

            CompleteBeforeCreateToSYRANOR(Data);

            JCCRACResponseMessage response = Service.IncorporateProvincial(Data);

            if (!response.HasError)
            {
                Data.SYRANORRefNumber = response.ApiRefNumber;
                // Annexes are skipped when NoAnnexeChecked is set or the list is null; the filing
                // response is then returned and SYRANORCreatedIncoDate is not set.
                if (!Data.NoAnnexeChecked && Data.Annexes != null)
                {
                    var resAnnexe = SendAnnexe(Data, Service, Data.IsWithInitial);
                    if (!resAnnexe.HasError)
                    {
                        Data.SYRANORCreatedIncoDate = DateTime.Now;
                    }
                    return resAnnexe;
                }

            }
            return response;
        }

        private static JCCRACResponseMessage SendAnnexe(JCCRACQuebecIncorporation Data, JCCRAC Service, bool IncoWithInitialDeclaration = false)
        {
            var incorporation = Data as JCCRACQuebecIncorporation;

            JCCRACResponseMessage resAnnexe = null;

            // SYRANORRefNumber is parsed as an int; a non-numeric string makes Convert.ToInt32 throw
            // FormatException. The form name sent depends on whether the initial declaration is
            // included.
            if (IncoWithInitialDeclaration)
                resAnnexe = Service.SendAnnexe(incorporation.Annexes, Convert.ToInt32(incorporation.SYRANORRefNumber), "QuebecIncorporationWithInitial");
            else
                resAnnexe = Service.SendAnnexe(incorporation.Annexes, Convert.ToInt32(incorporation.SYRANORRefNumber), "QuebecIncorporation");

            return resAnnexe;
        }

        /// <summary>
        /// UserSelectSendToSYRANOR picks the target: true uses SendToSYRANORProv and false uses
        /// SendToGouvProv. IncorporationSended is stamped only on a response without error, so a
        /// failed send keeps the earlier value.
        /// </summary>
        public static JCCRACResponseMessage SendIncorporation(JCCRACQuebecIncorporation Data, JCCRAC Service)
        {
            if (Service == null) return null;


            JCCRACResponseMessage response = null;
            if (Data.UserSelectSendToSYRANOR)
                response = Service.SendToSYRANORProv(Data);
            else
                response = Service.SendToGouvProv(Data);

            if (!response.HasError) Data.IncorporationSended = DateTime.Now;

            return response;
        }

        /// <summary>
        /// Looks up the status by SYRANORRefNumber, so a successful
        /// CreateIncorporationQuebecToService must come first. Only a Completed status copies the
        /// NEQ, received name, payment flag and government reference onto the request, and
        /// UpdateNameAndNEQ reads the NEQ and name later. Any other status, or data of another
        /// type, returns the response without changing Data.
        /// </summary>
        public static  JCCRACResponseMessage GetStatusOfIncorporation(JCCRACQuebecIncorporation Data, JCCRAC Service)
        {
            if (Service == null) return null;


            JCCRACResponseMessage response = null;

            response = Service.GetIncoStatus(Data.SYRANORRefNumber, true);
            if (response.Data is JCCRACIncoStatus && (response.Data as JCCRACIncoStatus).IncoStatus == JCRequestStatus.Completed)
            {
                Data.CorporateName.NEQReceived = (response.Data as JCCRACIncoStatus).EnterpriseNumber;
                Data.CorporateName.NameReceived = (response.Data as JCCRACIncoStatus).Name;
                Data.PaymentRequired = (response.Data as JCCRACIncoStatus).PaymentRequired;
                Data.GovRefNumber = (response.Data as JCCRACIncoStatus).GovRefNumber;
            }

            return response;
        }


        /// <summary>
        /// Stores the service reference and the order time, then saves with the Creating state.
        /// </summary>
        public static Status CreateIncorporationWizardStep(JCCRACQuebecIncorporation Incorporation, IncorporationData Data, string ServiceRefNumber)
        {
            Data.ServiceRefNumber = ServiceRefNumber;
            Data.Ordered = DateTime.Now;

            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.Creating);
        }

        /// <summary>
        /// Stamps the send time, resets RequestStatus to New and saves with the Sended state.
        /// </summary>
        public static Status SaveSentIncoWizardStep(JCCRACQuebecIncorporation Incorporation, IncorporationData Data)
        {
            Data.Sended = DateTime.Now;
            Data.RequestStatus = JCRequestStatus.New;
            return SaveCorpoRequest(Incorporation, Data, JCIncorporationState.Sended);
        }


        public static Status SaveIncoStatusWizardStep(JCCRACQuebecIncorporation Incorporation, IncorporationData Data, JCIncorporationState Response)
        {
            return SaveCorpoRequest(Incorporation, Data, Response);
        }

        /// <summary>
        /// A null Incorporation keeps the one already on Data, so a status-only save does not erase
        /// it. The state is always set, and the Status from the save is returned.
        /// </summary>
        public static Status SaveCorpoRequest(JCCRACQuebecIncorporation Incorporation, IncorporationData Data, JCIncorporationState State)
        {
            if (Incorporation != null) Data.Incorporation = Incorporation;
            Data.IncoStatus = State;
            return Data.Save();
        }

        /// <summary>
        /// Records the name before the call, so LatestCorporateNameValidated changes even when
        /// validation fails. WordsToPrecise is reset only on a successful word-validation response;
        /// after an error the previous list stays.
        /// </summary>
        public static JCCRACResponseMessage ValidateOfficialName(REQCorporateName corporateName,JCCRAC Service)
        {
            if (Service == null) return null;
            corporateName.LatestCorporateNameValidated = corporateName.Name;
            var response = Service.ValidateOfficialName(corporateName);
            if (!response.HasError && response.Data is JCCRACWordValidationResponse)
            {
                corporateName.WordsToPrecise = new List<JCCRACWordsToPrecise>();
                var data = response.Data as JCCRACWordValidationResponse;
                UpdateNameToPrecise(data, corporateName, response.ApiRefNumber);
            }

            return response;
        }

        /// <summary>
        /// Validates each other name in turn and returns those whose call failed or returned no
        /// data, paired with their response. An empty result means every name passed, or there was
        /// nothing to check. Unlike the official name, each name's WordsToPrecise is reset before
        /// the call, so a name that fails ends with an empty list.
        /// </summary>
        public static List<Tuple<JCCRACOtherName,JCCRACResponseMessage>> ValidateOthersName(ObservableCollection<JCCRACOtherName> otherNames,JCCRAC Service)
        {
            var errorOtherNames = new List<Tuple<JCCRACOtherName, JCCRACResponseMessage>>();
            if (Service == null || otherNames.Count == 0) return errorOtherNames;

            foreach (var otherName in otherNames)
            {
                otherName.WordsToPrecise = new List<JCCRACWordsToPrecise>();
                otherName.LatestCorporateNameValidated = otherName.Name;
                var response = Service.ValidateOthersName(otherName);
                if (!response.HasError && response.Data != null)
                {
                    var data = response.Data as JCCRACWordValidationResponse;
                    UpdateNameToPrecise(data, otherName, response.ApiRefNumber);
                }
                else
                {
                    var tuple = new Tuple<JCCRACOtherName, JCCRACResponseMessage>(otherName, response);
                    errorOtherNames.Add(tuple);
                }
            }

            return errorOtherNames;
        }

        

        /// <summary>
        /// Stores every returned word, but only words of type "INT" go into the not-allowed
        /// message, one per line after the standard sentence; for example, two such words give the
        /// sentence plus two lines. The message is left unchanged when no INT word is present. The
        /// reference number is saved even when the word list is empty or null.
        /// </summary>
        private static void UpdateNameToPrecise(JCCRACWordValidationResponse response, JCCRACNameToPrecise nameToPrecise, string APIRefNumber)
        {
            if (response.WordsToPrecise != null && response.WordsToPrecise.Count > 0)
            {
                var words_to_precise = response.WordsToPrecise.Where(p => p.Type == "INT").ToList();
                if (words_to_precise.Count > 0)
                {
                    var message = SYRANORStrings.NotAllowedWordSentence;
                    foreach (var badWord in words_to_precise)
                    {
                        message += Environment.NewLine + badWord.Word;
                    }

                    nameToPrecise.NotAllowedWordsMsg = message;
                }
                nameToPrecise.WordsToPrecise = response.WordsToPrecise;
            }
            nameToPrecise.NameValidationRefNumber = APIRefNumber;
        }
    }
}
