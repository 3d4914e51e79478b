/*
 * Turns imported external-actor records into the application's Actor model and keeps an existing
 * Actor in step with one. The filter methods combine free-text search words, a filter collection
 * and extra criteria into one criteria tree, and BTFilter.SyncFilters applies it against the
 * external-actor report data access. ConvertExternalActor builds a moral or physical actor from
 * the record's metadata and resolves or creates the linked company, classification definitions,
 * classification items and id numbers along the way. The private UpdateExternalActor runs that
 * conversion first and then compares the result with an existing actor piece by piece. It copies
 * the differences onto the actor only in update mode, which backs both the compare and the update
 * entry points.
 */
using Ionic.Zip;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTExternalActor
    {
        #region Filter

        /// <summary>
        /// Builds the combined criteria for the given search words, filters and extra criteria,
        /// then hands them with a report data access over context.Storage to BTFilter.SyncFilters.
        /// When nothing restricts the search, the criteria passed on are null.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            DataAccess.DAExternalActorReport daExternalActorReport = new DAExternalActorReport(context.Storage);

            ICriteria externalActorReportCriteria = BTExternalActor.BuildExternalActorReportCriteria(searchWords, filters, additionalCriteria, context);

            BTFilter.SyncFilters(daExternalActorReport, externalActorReportCriteria, filters, context);
        }

        /// <summary>
        /// Starts from the search-word criteria, or from an empty tree when searchWords is null,
        /// and ANDs the filter criteria and the extra criteria onto it. Returns null instead of an
        /// empty tree. For example, searchWords {" "} with no filters and no extra criteria gives
        /// an empty search tree, because blank words are skipped, so the result is null.
        /// </summary>
        public static Filter.Criteria BuildExternalActorReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
        {
            Filter.Criteria externalActorCriteria = null;

            if (searchWords == null)
            {
                externalActorCriteria = new Filter.Criteria();
            }
            else
            {
                externalActorCriteria = BuildSearchExternalActorReportCriteria(searchWords, context);
            }

            if (filters != null)
            {
                // The filters are ANDed onto the search part, so a row must match both the search
                // words and every active filter.
                externalActorCriteria.Add(filters.ToCriteria(), Filter.Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                externalActorCriteria.Add(additionalCritria, Filter.Criteria.LogicalOperartors.And);
            }

            // Any one non-empty part is enough for the combined tree to be returned.
            if (!externalActorCriteria.IsEmpty)
            {
                return externalActorCriteria;
            }

            return null;
        }

        /// <summary>
        /// Each non-blank word becomes a group of the form (ExternalId LIKE w OR SearchString LIKE
        /// w OR ActorName LIKE w), and the groups are ANDed together. So every word must match at
        /// least one of the three fields. For example, {"abc", "de"} needs a row where some field
        /// is like "abc" and some field is like "de". An array that is null or holds only blank
        /// words gives an empty tree.
        /// </summary>
        private static Filter.Criteria BuildSearchExternalActorReportCriteria(string[] searchWords, Context context)
        {
            Filter.Criteria externalActorCriteria = new Filter.Criteria();

            if (searchWords != null)
            {
                foreach (string situationToFind in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria searchCriteria = new Criteria();
                    // The first member of the group takes And, but since the group is new and
                    // empty this only starts it. The next two lines OR onto it.
                    searchCriteria.Add(new Criterion(BusinessEntity.ExternalActor, ExternalActorAttributes.ExternalId, situationToFind, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    searchCriteria.Add(new Criterion(BusinessEntity.ExternalActor, ExternalActorAttributes.SearchString, situationToFind, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(new Criterion(BusinessEntity.ExternalActor, ExternalActorAttributes.ActorName, situationToFind, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    externalActorCriteria.Add(searchCriteria, Criteria.LogicalOperartors.And);
                }
            }

            return externalActorCriteria;
        } 

        #endregion

        /// <summary>
        /// Returns the Actor linked to the external actor with this id. Returns null when that
        /// external actor is not found, when its ActorId is not positive, or when the linked actor
        /// cannot be created.
        /// </summary>
        public static Actor GetExistingExternalActor(Context context, int externalActorId)
        {
            ExternalActor externalActor = Singleton<ExternalActorCreator>.Instance.Create(externalActorId, context);

            if (externalActor != null && externalActor.ActorId > 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(externalActor.ActorId, context);

                if (actor != null)
                {
                    return actor;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new actor from externalActor.MetaData. A blank first name gives a moral actor
        /// named after the last name, and any other first name gives a physical actor. The returned
        /// actor is not saved here. Other records can be saved along the way: a company that had to
        /// be created for a physical actor (when saveCompany is true), its external record, and new
        /// classification items.
        /// </summary>
        public static Actor ConvertExternalActor(Context context, ExternalActor externalActor, bool saveCompany = true)
        {
            Actor actor = null;
            bool isMoral = false;

            ExternalActorMetaData externalActorMetaData = externalActor.MetaData;

            if (string.IsNullOrEmpty(externalActorMetaData.ActorFirstName))
            {
                isMoral = true;
                actor = new MoralActor(context, ActorType.Moral)
                {
                    Name = externalActorMetaData.ActorLastName
                };
            }
            else
            {
                PhysicalActor physicalActor = new PhysicalActor(context);
                physicalActor.FirstName = externalActorMetaData.ActorFirstName;
                physicalActor.LastName = externalActorMetaData.ActorLastName;

                // Only a gender starting with "F" or "f" gives Female. A null or empty gender
                // counts as Male, and so does any other text. For example, "female" gives Female,
                // while "M" and "" give Male.
                bool isMale = string.IsNullOrEmpty(externalActorMetaData.Gender) || !externalActorMetaData.Gender.ToUpper().StartsWith("F");

                physicalActor.Gender = isMale ? Gender.Male : Gender.Female;

                if (!string.IsNullOrEmpty(externalActorMetaData.Title))
                {
                    LocalizableStringList localizableStringList = Singleton<LocalizableStringManager>.Instance.GetStringList("physical_actor_title", context);

                    // Picks the first entry of the localized "physical_actor_title" list that
                    // holds the metadata title among its values. When no entry matches, Title is
                    // set to null.
                    physicalActor.Title = localizableStringList.FirstOrDefault(x => x.ContainsValue(externalActorMetaData.Title));
                }

                // Runs only after both Gender and Title have been set on the physical actor.
                BTActor.SyncTitleWithGender(physicalActor, context);

                if (!string.IsNullOrEmpty(externalActorMetaData.CompanyName))
                {
                    MoralActor moralActor = null;

                    // Looks for the company in this order when the metadata has a company external
                    // id. First it finds the external record with the same Source and that
                    // external id and uses its linked moral actor. Next it looks for a moral actor
                    // whose full name equals the company name, ignoring case. Last, it converts
                    // the company record itself. Without a company external id, only the name
                    // lookup is tried.
                    if (!string.IsNullOrEmpty(externalActorMetaData.CompanyExternalId))
                    {
                        ExternalActorCollection companyExternalActors = new ExternalActorCollection(context);

                        Filter.Criteria externalActorCriteria = new Filter.Criteria();
                        // Matching on Source as well as ExternalId keeps the lookup inside the
                        // same external source as the actor being converted.
                        externalActorCriteria.Add(new Criterion(BusinessEntity.ExternalActor, ExternalActorAttributes.Source, externalActor.Source), Filter.Criteria.LogicalOperartors.And);
                        externalActorCriteria.Add(new Criterion(BusinessEntity.ExternalActor, ExternalActorAttributes.ExternalId, externalActorMetaData.CompanyExternalId), Filter.Criteria.LogicalOperartors.And);

                        companyExternalActors.Load(externalActorCriteria, 0, 0);

                        if (companyExternalActors.Any())
                        {
                            ExternalActor companyExternalActor = companyExternalActors.First();

                            if (companyExternalActor.ActorId > 0)
                            {
                                // The "as" cast gives null when the linked actor is not a moral
                                // actor, so the code falls through to the name lookup.
                                moralActor = Singleton<ActorCreator>.Instance.Create(companyExternalActor.ActorId, context) as MoralActor;
                            }

                            if (moralActor == null)
                            {
                                ActorCollection actors = new ActorCollection(context);
                                externalActorCriteria = new Filter.Criteria();
                                externalActorCriteria.Add(new Criterion(BusinessEntity.Actor, ActorAttributes.FullName, externalActorMetaData.CompanyName, Criterion.Operators.EqualIgnoreCase), Filter.Criteria.LogicalOperartors.And);
                                actors.Load(externalActorCriteria);

                                // Only moral actors count. A physical actor with the same full
                                // name is ignored.
                                moralActor = actors.OfType<MoralActor>().FirstOrDefault();
                            }

                            if (moralActor == null)
                            {
                                // Converts the company's own external record recursively, with the
                                // default saveCompany.
                                moralActor = ConvertExternalActor(context, companyExternalActor) as MoralActor;

                                // When saveCompany is false, the converted company is still
                                // attached below without being saved, and the external record is
                                // not linked to it.
                                if (saveCompany)
                                {
                                    // A Save result of 0 counts as success. The new actor id is
                                    // then written back to the company's external record, so a
                                    // later conversion finds the company through its ActorId. Any
                                    // other result drops the company, and the physical actor is
                                    // left without one.
                                    if (moralActor.Save() == 0)
                                    {
                                        companyExternalActor.ActorId = moralActor.Id;
                                        companyExternalActor.Save();
                                    }
                                    else
                                    {
                                        moralActor = null;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ActorCollection actors = new ActorCollection(context);
                        Filter.Criteria externalActorCriteria = new Filter.Criteria();
                        externalActorCriteria.Add(new Criterion(BusinessEntity.Actor, ActorAttributes.FullName, externalActorMetaData.CompanyName, Criterion.Operators.EqualIgnoreCase), Filter.Criteria.LogicalOperartors.And);
                        actors.Load(externalActorCriteria);

                        moralActor = actors.OfType<MoralActor>().FirstOrDefault();
                    }

                    // When no company is resolved, Company and CompanyId are left as the
                    // constructor set them.
                    if (moralActor != null)
                    {
                        physicalActor.Company = moralActor;
                        physicalActor.CompanyId = moralActor.Id;
                    }
                }

                actor = physicalActor;
            }

            actor.Start = externalActorMetaData.Start;
            actor.End = externalActorMetaData.End;

            // Falls back to French when the new actor has no language.
            if (actor.Language == null)
            {
                actor.Language = new JCLanguage("fr");
            }

            #region Addresses

            if (externalActorMetaData.Addresses != null && externalActorMetaData.Addresses.Any())
            {
                // The country list is loaded once and reused for every address.
                CountryCollection countries = CountryCollection.Get(context);

                string address_type_localizable_string_system_name = "physical_address_type";
                // Every address gets one type: Office from "physical_address_type" for a physical
                // actor, or Headquarters from "moral_address_type" for a moral actor.
                int? address_type_localizable_string_system_value = (int)PhysicalActorAddressSystemIds.Office;

                if (isMoral)
                {
                    address_type_localizable_string_system_name = "moral_address_type";
                    address_type_localizable_string_system_value = (int)MoralActorAddressSystemIds.Headquarters;
                }

                foreach (ExternalActorMetaData.ExternalActorAddress metaDataAddress in externalActorMetaData.Addresses)
                {
                    NorthAmericanAddress address = new NorthAmericanAddress(actor, context);
                    
                    // The country must be set before the postal code, because the postal code is
                    // built with the country's abbreviation.
                    if (address.Country == null) // Default 'CA'
                    {
                        address.Country = countries.FirstOrDefault(x => x.Abbreviation == "CA");
                    }

                    address.City = metaDataAddress.City;
                    address.CivicAddress = metaDataAddress.Address;
                    address.PostalCode = new Core.Types.JCPostalCode(metaDataAddress.PostalCode, address.Country.Abbreviation);
                    address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address_type_localizable_string_system_name, (int)address_type_localizable_string_system_value, context);
                    address.Start = metaDataAddress.Start;
                    address.End = metaDataAddress.End;

                    actor.Addresses.Add(address);
                }
            }

            #endregion

            #region Phones

            if (externalActorMetaData.Phones != null && externalActorMetaData.Phones.Any())
            {
                string phone_type_localizable_string_system_name = "physical_phone_type";
                // Every phone gets one type: Office for a physical actor, or Phone for a moral
                // actor.
                int? phone_type_localizable_string_system_value = (int)PhysicalPhoneSystemIds.Office;

                if (isMoral)
                {
                    phone_type_localizable_string_system_name = "moral_phone_type";
                    phone_type_localizable_string_system_value = (int)MoralPhoneSystemIds.Phone;
                }

                foreach (ExternalActorMetaData.ExternalActorPhone metaDataPhone in externalActorMetaData.Phones)
                {
                    Phone phone = new Phone(actor, context);
                    // Only the number text is taken from the metadata. Each phone gets the shared
                    // type chosen above.
                    phone.Number = new Core.Types.JCPhoneNumber(metaDataPhone.Number, "");
                    phone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(phone_type_localizable_string_system_name, (int)phone_type_localizable_string_system_value, context);

                    actor.Phones.Add(phone);
                }
            }

            #endregion

            #region Email

            if (externalActorMetaData.Emails != null && externalActorMetaData.Emails.Any())
            {
                string emailType_localizable_string_system_name = "physical_email_type";
                // Every email gets the Office type from the physical or moral list, following
                // isMoral.
                int? email_type_localizable_string_system_value = (int)PhysicalActorEmailSystemIds.Office;

                if (isMoral)
                {
                    emailType_localizable_string_system_name = "moral_email_type";
                    email_type_localizable_string_system_value = (int)MoralActorEmailSystemIds.Office;
                }

                foreach (ExternalActorMetaData.ExternalActorEmail metaDataEmail in externalActorMetaData.Emails)
                {
                    Email email = new Email(actor, context);
                    email.Address = metaDataEmail.Address;
                    email.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(emailType_localizable_string_system_name, (int)email_type_localizable_string_system_value, context);

                    actor.Emails.Add(email);
                }
            }

            #endregion

            #region Classifications

            if (externalActorMetaData.Classifications != null && externalActorMetaData.Classifications.Any())
            {
                foreach (ExternalActorMetaData.ExternalActorClassification metaDataClassification in externalActorMetaData.Classifications)
                {
                    // The definition is looked up by its name. A missing one is created here,
                    // applicable to both PhysicalActor and MoralActor.
                    ClassificationDef classificationDef = BTClassification.GetClassificationDefByName(context, metaDataClassification.Definition);

                    // If not existing, create the new classification definition
                    if (classificationDef == null)
                    {
                        classificationDef = BTClassification.CreateClassificationDef(
                                                metaDataClassification.Definition,
                                                0,
                                                new int[] { OBVATO.Classes.ClassIds.Get(typeof(PhysicalActor)), OBVATO.Classes.ClassIds.Get(typeof(MoralActor)) },
                                                context);
                    }

                    // When the definition still cannot be found or created, that classification is
                    // skipped.
                    if (classificationDef != null)
                    {
                        classificationDef.LoadAllItems = true;
                        // Try to get the classification item by its name
                        ClassificationItem classificationItem = BTClassification.GetClassificationItemByName(classificationDef, metaDataClassification.Item);

                        // If not found, create the new classification
                        if (classificationItem == null)
                        {
                            // A new item gets the same metadata text as its French and English
                            // names.
                            Dictionary<string, string> names = new Dictionary<string, string>
                            {
                                { "fr", metaDataClassification.Item },
                                { "en", metaDataClassification.Item }
                            };

                            classificationItem = BTClassification.CreateClassificationItem(
                                                    classificationDef, 
                                                    names, 
                                                    context);
                            // The new item is saved right away, so it exists even if the converted
                            // actor is never saved.
                            classificationItem.Save();
                        }

                        // Only active items are linked. An inactive item that already exists is
                        // skipped without a link.
                        if (classificationItem != null && classificationItem.IsActive)
                        {
                            actor.Classifications.Add(new ClassificationItemLink(context)
                                                    {
                                                         ClassificationItem = classificationItem
                                                    });
                        }
                    }
                }
            }

            #endregion

            #region Id Numbers

            if (externalActorMetaData.IdNumbers != null && externalActorMetaData.IdNumbers.Any())
            {
                foreach (ExternalActorMetaData.ExternalActorIdNumber metaDataIdNumber in externalActorMetaData.IdNumbers)
                {
                    // Searches the id-number descriptors for the actor's class for the first one
                    // whose localized description holds the metadata description. Numbers with no
                    // matching descriptor are dropped.
                    IdNumberDescriptor description = IdNumberDescriptorCollection.Get(actor.ClassId, context).FirstOrDefault(x => x.Description.ContainsValue(metaDataIdNumber.Description));
                    if (description != null)
                    {
                        actor.IdNumbers.Add(new IdNumber(context) { Descriptor = description, Value = metaDataIdNumber.Number });
                    }
                }
            }

            #endregion

            return actor;
        }

        /// <summary>
        /// Compare an ExternalActor with an Actor for synchro/comparaison purpose
        /// </summary>
        /// <param name="externalActor"></param>
        /// <param name="actor"></param>
        /// <returns>True if different</returns>
        public static bool CompareExternalActor(ExternalActor externalActor, Actor actor)
        {
            // Compare mode leaves the actor unchanged. The conversion still runs with the default
            // saveCompany, though, so a company or classification items may be created and saved.
            return UpdateExternalActor(externalActor, actor, false);
        }

        /// <summary>
        /// Update an actor with an externalActor or compare the two
        /// </summary>
        /// <param name="externalActor"></param>
        /// <param name="actor"></param>
        /// <returns>True if the actors are different</returns>
        public static bool UpdateExternalActor(ExternalActor externalActor, Actor actor)
        {
            // Update mode writes every difference found onto the actor. It does not save the
            // actor.
            return UpdateExternalActor(externalActor, actor, true);
        }

        /// <summary>
        /// Converts the external actor in the actor's own context and then checks it against the
        /// actor field by field. It returns true as soon as any difference is found, and it keeps
        /// going to the end either way. In the collections, items are only added or, for id
        /// numbers, overwritten. Nothing is ever removed from them.
        /// </summary>
        private static bool UpdateExternalActor(ExternalActor externalActor, Actor actor, bool update)
        {
            bool isChanged = false;

            Actor convertedActor = ConvertExternalActor(actor.Context, externalActor);

            if (convertedActor.ClassId != actor.ClassId)
            {
                // A record that converts to the other kind of actor, for example one that now has
                // a first name while the actor is moral, throws an exception instead of being
                // compared.
                throw (new Exception("Could not update actor of different type"));
            }

            // Display names that differ only in case are not a change. For a moral actor, update
            // copies Name. For a physical actor, it copies the first and last names.
            if (!convertedActor.DisplayName.Equals(actor.DisplayName, StringComparison.OrdinalIgnoreCase))
            {
                if (update && actor is MoralActor)
                {
                    actor.CastTo<MoralActor>().Name = convertedActor.CastTo<MoralActor>().Name;
                }
                else if (update)
                {
                    actor.CastTo<PhysicalActor>().FirstName = convertedActor.CastTo<PhysicalActor>().FirstName;
                    actor.CastTo<PhysicalActor>().LastName = convertedActor.CastTo<PhysicalActor>().LastName;
                }

                isChanged = true;
            }

            if (actor is PhysicalActor && convertedActor is PhysicalActor)
            {
                // This comparison also fires when the converted actor has no company but the actor
                // has one. In update mode, both Company and CompanyId are then copied from the
                // converted actor.
                if (actor.CastTo<PhysicalActor>().CompanyId != convertedActor.CastTo<PhysicalActor>().CompanyId)
                {
                    if (update)
                    {
                        actor.CastTo<PhysicalActor>().Company = convertedActor.CastTo<PhysicalActor>().Company;
                        actor.CastTo<PhysicalActor>().CompanyId = convertedActor.CastTo<PhysicalActor>().CompanyId;
                    }
                    isChanged = true;
                }
            }

            foreach (Address address in convertedActor.Addresses)
            {
                // Addresses match on their formatted text, ignoring case. In update mode, the
                // converted address object itself is added.
                if (!actor.Addresses.Any(x => x.FormatedAddress.Equals(address.FormatedAddress, StringComparison.OrdinalIgnoreCase)))
                {
                    if (update)
                        actor.Addresses.Add(address);
                    isChanged = true;
                }
            }

            foreach (Phone phone in convertedActor.Phones)
            {
                // Phones match when the numbers compare as equal.
                if (!actor.Phones.Any(x => x.Number.CompareTo(phone.Number) == 0))
                {
                    if (update)
                        actor.Phones.Add(phone);
                    isChanged = true;
                }
            }

            foreach (Email email in convertedActor.Emails)
            {
                // Emails match on their address, ignoring case.
                if (!actor.Emails.Any(x => x.Address.Equals(email.Address, StringComparison.OrdinalIgnoreCase)))
                {
                    if (update)
                        actor.Emails.Add(email);
                    isChanged = true;
                }
            }
            
            foreach (ClassificationItemLink classificationItemLink in convertedActor.Classifications)
            {
                // Classifications match on the item id, so the same item is never linked twice.
                if (!actor.Classifications.Any(x => x.ClassificationItemId == classificationItemLink.ClassificationItemId))
                {
                    if (update)
                        actor.Classifications.Add(classificationItemLink);
                    isChanged = true;
                }
            }

            foreach (IdNumber idNumber in convertedActor.IdNumbers)
            {
                // Id numbers match on descriptor id. A number that exists with a different value
                // is overwritten, and a number with no match is added.
                IdNumber matchIdNumber = actor.IdNumbers.FirstOrDefault(x => x.Descriptor.Id == idNumber.Descriptor.Id);

                if (matchIdNumber != null)
                {
                    if (matchIdNumber.Value != idNumber.Value)
                    {
                        if (update)
                            matchIdNumber.Value = idNumber.Value;
                        isChanged = true;
                    }
                }
                else
                {
                    if (update)
                        actor.IdNumbers.Add(idNumber);
                    isChanged = true;
                }
            }

            return isChanged;
        }
    }
}
