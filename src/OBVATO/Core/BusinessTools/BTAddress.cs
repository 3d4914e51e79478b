/*
 * Static helpers for addresses: converting between the North American and international shapes,
 * ranking address types by owner kind, creating and refreshing linked copies of an address, and
 * querying an address report. A linked copy stores the source's Id in ParentId;
 * UpdateLinkedAddresses later finds copies by that id, refreshes them through UpdateLinkedAddress
 * and saves them one by one. Every report method builds its filter through BuildCriteria, which
 * ANDs a free-text search group, the filter collection and any extra criteria. One of the search
 * terms is a raw SQL fragment produced by GetAddressTextSearchLitteral.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace OBVATO.Core.BusinessTools
{
    public class BTAddress
    {
        /// <summary>
        /// Packs the North American parts into FirstLine as up to three lines: civic address, then
        /// city and division joined by ", ", then postal code. Example: "12 Main St", "Laval",
        /// "QC", "H7A 1A1" gives "12 Main St", "Laval, QC" and "H7A 1A1" separated by
        /// Environment.NewLine. Other fields come from the InternationalAddress constructor that
        /// takes the old address.
        /// </summary>
        public static InternationalAddress ConvertToInternationalAddress(NorthAmericanAddress oldNAAddress)
        {
            InternationalAddress newIntAddress = new InternationalAddress(oldNAAddress);

            newIntAddress.FirstLine = oldNAAddress.CivicAddress;
            
            String stringToAppend = "";
            if (!string.IsNullOrEmpty(oldNAAddress.City))
            {
                stringToAppend = oldNAAddress.City;
            }

            // add , after Borough in admin level order
            if (oldNAAddress.Division != null && !string.IsNullOrEmpty(oldNAAddress.Division.ToString()))
            {
                // The division is added only when a civic address, postal code or city is also
                // present, so a division on its own produces no second line.
                if (!String.IsNullOrEmpty(oldNAAddress.CivicAddress)
                    || (oldNAAddress.PostalCode != null && !String.IsNullOrEmpty(oldNAAddress.PostalCode.ToString()))
                    || !string.IsNullOrEmpty(oldNAAddress.City))
                {
                    // The ", " separator is written only when a city is already in the buffer, so
                    // with no city the line is just the division.
                    stringToAppend += ((string.IsNullOrEmpty(stringToAppend)) ? "" : ", ") + oldNAAddress.Division;
                }
            }

            if (!string.IsNullOrEmpty(stringToAppend))
            {
                // When CivicAddress is null or empty, the concatenation still succeeds, and
                // FirstLine then begins with a line break.
                newIntAddress.FirstLine += Environment.NewLine + stringToAppend;
            }

            // Append POstal Code has new line
            stringToAppend = "";
            if (oldNAAddress.PostalCode != null && !string.IsNullOrEmpty(oldNAAddress.PostalCode.ToString()))
            {
                stringToAppend = oldNAAddress.PostalCode.ToString();
            }

            if (!string.IsNullOrEmpty(stringToAppend))
            {
                newIntAddress.FirstLine += Environment.NewLine + stringToAppend;
            }
            return newIntAddress;
        }

        public static NorthAmericanAddress ConvertToNorthAmericanAddress(InternationalAddress oldIntAddress)
        {
            // All of the parsing and mapping is left to AddressValidator, built from the
            // international address.
            AddressValidator addressValidator = new AddressValidator(oldIntAddress);

            return addressValidator.ConvertedAddress();
        }

        /// <summary>
        /// Provide rank depending of type system id and owner class id
        /// </summary>
        /// <param name="typeSystemId"></param>
        /// <param name="ownerClassId"></param>
        /// <returns>
        ///- Physical Actor:
        ///    0 : Domicile
        ///    1 : Office
        ///    2 : PO Box
        ///    3 : Residence
        ///    4 : Other
        ///- Moral Actor:
        ///    0 : Headquarters
        ///    1 : Sucursale
        ///    2 : PO Box
        ///    3 : Entrepot
        ///    4 : Other
        /// </returns>
        public static int GetTypeRank(int typeSystemId, int ownerClassId)
        {
            // Owner kinds are compared by the class id that ClassIds reports for PhysicalActor and
            // MoralActor.
            if (ownerClassId == ClassIds.Get(typeof(PhysicalActor)))
            {
                if (typeSystemId == PhysicalActorAddressSystemIds.Domicile)
                    return 0;
                else if (typeSystemId == PhysicalActorAddressSystemIds.Office)
                    return 1;
                else if (typeSystemId == PhysicalActorAddressSystemIds.POBox)
                    return 2;
                else if (typeSystemId == PhysicalActorAddressSystemIds.Residence)
                    return 3;
                else if (typeSystemId == PhysicalActorAddressSystemIds.Other)
                    return 4;
            }
            else if (ownerClassId == ClassIds.Get(typeof(MoralActor)))
            {
                if (typeSystemId == MoralActorAddressSystemIds.Headquarters)
                    return 0;
                else if (typeSystemId == MoralActorAddressSystemIds.Sucursale)
                    return 1;
                else if (typeSystemId == MoralActorAddressSystemIds.POBBox)
                    return 2;
                else if (typeSystemId == MoralActorAddressSystemIds.Warehouse)
                    return 3;
                else if (typeSystemId == MoralActorAddressSystemIds.Other)
                    return 4;
            }
            // Reached for any other owner class or for an unmatched type id, so 999 is larger than
            // every known rank.
            return 999;
        }



        /// <summary>
        /// Makes a new address of the same kind as addressToLink, owned by newAddressActor, with
        /// its fields copied. Returns null when addressToLink is neither a NorthAmericanAddress nor
        /// an InternationalAddress. No Save is called here.
        /// </summary>
        public static Address CreateLinkedAddress(Address addressToLink, Actor newAddressActor)
        {
            // The context comes from the new owner, not from the source address.
            Context context = newAddressActor.Context;

            Address newAddress = null;

            if (addressToLink is NorthAmericanAddress)
            {
                newAddress = new NorthAmericanAddress(newAddressActor, context);

                (newAddress as NorthAmericanAddress).City = (addressToLink as NorthAmericanAddress).City;
                (newAddress as NorthAmericanAddress).CivicAddress = (addressToLink as NorthAmericanAddress).CivicAddress;
                (newAddress as NorthAmericanAddress).Country = addressToLink.Country;
                (newAddress as NorthAmericanAddress).Division = (addressToLink as NorthAmericanAddress).Division;
                (newAddress as NorthAmericanAddress).PostalCode = (addressToLink as NorthAmericanAddress).PostalCode;
            }
            else if (addressToLink is InternationalAddress)
            {
                newAddress = new InternationalAddress(newAddressActor, context);

                (newAddress as InternationalAddress).Country = addressToLink.Country;
                (newAddress as InternationalAddress).FirstLine = (addressToLink as InternationalAddress).FirstLine;
                (newAddress as InternationalAddress).SecondLine = (addressToLink as InternationalAddress).SecondLine;
                (newAddress as InternationalAddress).ThirdLine = (addressToLink as InternationalAddress).ThirdLine;
            }

            if (newAddress != null)
            {
                newAddress.AdditionalDeliveryInformation = addressToLink.AdditionalDeliveryInformation;
                // The copy's rank comes from the new owner's own collection, not from the source.
                newAddress.Rank = newAddressActor.Addresses.NextRank();
                newAddress.Start = addressToLink.Start;
                // The type is always set to the Office value from PhysicalActorAddressSystemIds,
                // whatever the source's type or the owner's kind.
                newAddress.Type = Singleton<Core.DataObjects.LocalizableStringManager>.Instance.GetLocalizableString(newAddress.ListTypeName, PhysicalActorAddressSystemIds.Office, context, true);
                // ParentId is the key that UpdateLinkedAddresses uses to find this copy again.
                newAddress.ParentId = addressToLink.Id;
                // Cleared because every linked field has just been copied from the source.
                newAddress.LinkIsDirty = false;
                newAddress.IsConfidential = addressToLink.IsConfidential;
            }
            return newAddress;
        }

        /// <summary>
        /// Pushes the parent's current fields into every address whose ParentId equals
        /// parentAddress.Id, saving each one. If there are no linked addresses it returns Success.
        /// </summary>
        public static Status UpdateLinkedAddresses(Address parentAddress)
        {

            Status toReturn = Status.Success;

            AddressCollection LinkedAddresses = new AddressCollection(parentAddress.Context);
            LinkedAddresses.Load(new Criterion(BusinessEntity.Address, AddressAttributes.ParentId, parentAddress.Id, Criterion.Operators.Equal), 0, 0);

            foreach (Address linkedAddress in LinkedAddresses)
            {
                UpdateLinkedAddress(parentAddress, linkedAddress);
                // Saving stops at the first failure, and that status is returned. Copies saved
                // before it stay saved, and later ones keep their in-memory changes unsaved.
                toReturn = linkedAddress.Save();
                if (toReturn != Status.Success)
                    break;
            }

            return toReturn;
        }

        public static Country GetFromCode(string code, Context context)
        {
            // Matches the abbreviation without regard to case and returns null when no country
            // matches.
            return CountryCollection.Get(context).FirstOrDefault(x => x.Abbreviation.Equals(code, StringComparison.InvariantCultureIgnoreCase));
        }

        public static bool IsNorthAmmericanCountry(Country country)
        {
            // A null country counts as not North American.
            if (country == null)
                return false;

            // Only the abbreviations CA and US qualify, in any letter case.
            return country.Abbreviation.Equals("CA", StringComparison.InvariantCultureIgnoreCase)
                || country.Abbreviation.Equals("US", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Joins the non-blank parts with ", ", with an optional description on its own line first.
        /// Example: ("12", "Main St", "Apt 3", "Rear") gives "Rear", a line break, then "12, Main
        /// St, Apt 3". Whitespace-only parts are skipped.
        /// </summary>
        public static string FormatCivicAddress(string streetNumber, string streetName, string suite, string description = null)
        {
            StringBuilder civicAddress = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(description))
            {
                civicAddress.Append(description);
                civicAddress.AppendLine();
            }

            if (!string.IsNullOrWhiteSpace(streetNumber))
            {
                civicAddress.Append(streetNumber);
            }

            if (!string.IsNullOrWhiteSpace(streetName))
            {
                if (civicAddress.Length > 0)
                    civicAddress.Append(", ");
                civicAddress.Append(streetName);
            }

            if (!string.IsNullOrWhiteSpace(suite))
            {
                // A suite that already begins with a comma is appended without the separator, so
                // ", Apt 3" gives "12, Main St, Apt 3" rather than a doubled comma.
                if (civicAddress.Length > 0 && !suite.StartsWith(","))
                    civicAddress.Append(", ");
                civicAddress.Append(suite);
            }

            return civicAddress.ToString();
        }

        #region private
        /// <summary>
        /// Refreshes a linked copy from its parent. The kind-specific fields are copied only when
        /// both addresses are the same kind; the shared fields below are copied in every case.
        /// Rank, Type and Start are left unchanged.
        /// </summary>
        private static void UpdateLinkedAddress(Address parentAddress, Address linkedAddress)
        {
            if (parentAddress is NorthAmericanAddress && linkedAddress is NorthAmericanAddress)
            {
                NorthAmericanAddress NAParent = parentAddress as NorthAmericanAddress;
                (linkedAddress as NorthAmericanAddress).City = NAParent.City;
                (linkedAddress as NorthAmericanAddress).CivicAddress = NAParent.CivicAddress;
                (linkedAddress as NorthAmericanAddress).Division = NAParent.Division;
                (linkedAddress as NorthAmericanAddress).PostalCode = NAParent.PostalCode;
            }
            else if (parentAddress is InternationalAddress && linkedAddress is InternationalAddress)
            {
                InternationalAddress interParent = parentAddress as InternationalAddress;
                (linkedAddress as InternationalAddress).FirstLine = interParent.FirstLine;
                (linkedAddress as InternationalAddress).SecondLine = interParent.SecondLine;
                (linkedAddress as InternationalAddress).ThirdLine = interParent.ThirdLine;
            }

            linkedAddress.AdditionalDeliveryInformation = parentAddress.AdditionalDeliveryInformation;
            linkedAddress.Country = parentAddress.Country;
            // Cleared because the copy now matches the parent again.
            linkedAddress.LinkIsDirty = false;
            linkedAddress.IsConfidential = parentAddress.IsConfidential;
        }        


        #endregion

        #region Address report
        /// <summary>
        /// When attributes are given, only those columns are queried; otherwise full rows are
        /// loaded. Any status other than Success yields null rather than a partly filled report.
        /// </summary>
        public static AddressReport GetAddressReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            AddressReport result = new AddressReport(context);
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            result.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            if (attributes != null)
                status = result.Query(attributes, criteria, offset, limit);
            else
                status = result.Load(criteria, offset, limit);

            if (status != Status.Success)
                result = null;

            return result;
        }


        public static List<int> GetAddressReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum entity = null, System.Enum idAttribute = null, string @alias = null)
        {
            AddressReport result = new AddressReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            result.SortDescriptor = sortDescriptor;

            // Returns only the ids of matching rows, read through the given entity, id attribute
            // and alias, with the same criteria as GetAddressReport.
            return result.GetIds(entity, idAttribute, alias, criteria);

        }


        public static long GetAddressReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            AddressReport result = new AddressReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCritria);

            // Counts matching rows using the same criteria construction, without sorting or
            // paging.
            return result.QueryCount(criteria);
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Nothing is synchronised unless the caller could have read access to addresses. In
            // that case the filters are left untouched.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Address), BTFeaturePermission.Actions.Read, context))
            {
                DAAddressReport daReport = new DAAddressReport(context.Storage, context.Culture.TwoLetterISOLanguageName);
                // When syncWithSearchWordsOnly is true, the filters themselves are left out of the
                // criteria passed to BTFilter.SyncFilters. Only the search words and the
                // additional criteria are used.
                ICriteria itemCriteria = BuildCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(daReport, itemCriteria, filters, context);
            }
        }

        #endregion

        #region Criteria builders
        /// <summary>
        /// Each non-blank word adds four OR'd terms: delivery information, city and postal code
        /// matched with Like, plus the full-address literal. Example: ["main", "qc"] gives eight
        /// alternatives, so a row matching any single word qualifies. That group is then ANDed with
        /// the filters and the additional criteria. Returns null rather than an empty Criteria when
        /// nothing was added.
        /// </summary>
        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria result = new Criteria();

            if (searchWords != null)
            {
                Criteria searchCriteria = new Criteria();

                foreach (string word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    searchCriteria.Add(new Criterion(BusinessEntity.Address, AddressAttributes.AdditionalDeliveryInformation, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    searchCriteria.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(new Criterion(null, null, GetAddressTextSearchLitteral(word, context), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
                }

                result.Add(searchCriteria, Criteria.LogicalOperartors.And);
            }

            if (filters != null)
            {
                result.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                result.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return (!result.IsEmpty ? result : null);
        }

        /// <summary>
        /// Builds an SQL condition comparing the whole formatted address text with the search
        /// string. Both sides are lower-cased and passed through unaccent, and ILIKE is used, so
        /// matching ignores case and accents. The search string is wrapped in % so it matches
        /// anywhere: "laval" becomes the parameter "%laval%".
        /// </summary>
        public static Litteral GetAddressTextSearchLitteral(string searchString, Context context)
        {
            DbStorage storage = context.Storage;
            DAAddressReport daReport = new DAAddressReport(storage, context.Culture.TwoLetterISOLanguageName);
            QueryBuilder qb = storage.CreateQueryBuilder();
            qb += "lower(unaccent(";
            daReport.AppendAddressQuery(qb, null);
            qb += "))";
            qb += " ILIKE lower(unaccent(" + qb.FormatParam("%" + searchString + "%", false) + "))";
            // The trailing semicolon is trimmed so the text can be embedded inside a larger WHERE
            // clause.
            return new Litteral(qb.CommandText.TrimEnd(';'));
        }
        #endregion


        #region Specific address report utility method
        /// <summary>
        /// Keeps addresses with no End, or whose End is at least one whole day after now. The
        /// context argument only goes to the new collection.
        /// </summary>
        public static AddressCollection FilterActiveOnly(AddressCollection recipientActorAddresses, Context context = null)
        {
            AddressCollection addressCollection = new AddressCollection(context);
            foreach (Address address in recipientActorAddresses)
            {
                if (address.End == null)
                    addressCollection.Add(address);
                else
                {
                    // TimeSpan.Days truncates toward zero. An End 20 hours away gives 0 and is
                    // dropped, while one 30 hours away gives 1 and is kept.
                    if ((Convert.ToDateTime(address.End) - DateTime.Now).Days > 0)
                        addressCollection.Add(address);
                }
            }
            return addressCollection;
        }

        #endregion

    }
}
