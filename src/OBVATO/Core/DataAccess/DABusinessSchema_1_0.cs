/*
 * Maps the business entities (addresses, territories, phones, emails, actors, contacts, employees,
 * notes, identification numbers and currencies) to tables in the "business" schema. The
 * constructor registers each entity with a table name and a callback that fills a
 * StorageAttributesMapper with attribute-to-column pairs. Most callbacks start with the "id"
 * column and then add the shared tracking columns, and for some the lifetime columns, through
 * DASchema helpers. The callbacks are delegates bound to this instance, so a virtual one resolves
 * to a subclass override, and later revisions extend a mapping that way. BuildCreateQuery supplies
 * the SQL that creates the whole schema.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema for BusinessEntities management
    /// </summary>
    internal class DABusinessSchema_1_0 : DASchema
    {
        #region Constants
        /// <summary>
        /// Schema name passed to DASchema; every table registered below carries the matching
        /// "business." prefix.
        /// </summary>
        internal static string c_name = "business";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for 1_0 version
        /// </summary>
        /// <param name="storage"></param>
        public DABusinessSchema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Constructor knowning version it is created for
        /// </summary>
        /// <param name="version"></param>
        /// <param name="storage"></param>
        public DABusinessSchema_1_0(Version version, DbStorage storage)
            : base(typeof(DataObjects.BusinessEntity), c_name, version, storage)
        {
            // Knows address objects
            RegisterTable(BusinessEntity.Address, "business.address", BuildAddressMapping);
            // The two format tables map only the id and the fields of their own format, while
            // type, format, country and owning actor are mapped on the generic address table.
            RegisterTable(BusinessEntity.NorthAmericaAddress, "business.north_america_address", BuildNorthAmericaAddressMapping);
            RegisterTable(BusinessEntity.InternationalAddress, "business.international_address", BuildInternationalAddressMapping);
            // Country and division share the TerritoryAttributes name and code; a division also
            // points to its country.
            RegisterTable(BusinessEntity.Country, "business.country", BuildCountryMapping);
            RegisterTable(BusinessEntity.Division, "business.division", BuildDivisionMapping);
            RegisterTable(BusinessEntity.Phone, "business.phone", BuildPhoneMapping);
            RegisterTable(BusinessEntity.Email, "business.email", BuildEmailMapping);

            // Knows Person related objects
            RegisterTable(BusinessEntity.Actor, "business.actor", BuildActorMapping);
            // These tables map their own fields against the id and add no tracking or lifetime
            // columns of their own.
            RegisterTable(BusinessEntity.PhysicalActor, "business.physical_actor", BuildPhysicalActorMapping);
            RegisterTable(BusinessEntity.MoralActor, "business.moral_actor", BuildMoralActorMapping);
            RegisterTable(BusinessEntity.Contact, "business.contact", BuildContactMapping);
            RegisterTable(BusinessEntity.Employee, "business.employee", BuildEmployeeMapping);

            // Knows note objects
            RegisterTable(BusinessEntity.Note, "business.note", BuildNoteMapping);

            // Know ID number descriptor
            RegisterTable(BusinessEntity.IdNumberDescriptor, "business.id_number_descriptor", BuildIdNumberDescriptorMapping);
            // An IdNumber row points to its descriptor through descriptor_id, and both tables
            // carry an object_class_id.
            RegisterTable(BusinessEntity.IdNumber, "business.id_number", BuildIdNumberMapping);

            // Knows currency objects
            RegisterTable(BusinessEntity.Currency, "business.currency", BuildCurrencyMapping);
        }

        /// <summary>
        /// Build the schema creation query
        /// </summary>
        /// <returns></returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Get the schema creation query
            QueryBuilder result = Storage.CreateQueryBuilder() +
                    BusinessSchemaRes_1_0.schema +
                    BusinessSchemaRes_1_0.types +
                    BusinessSchemaRes_1_0.storedprocs +
                    BusinessSchemaRes_1_0.sequences +
                    BusinessSchemaRes_1_0.tables +
                    BusinessSchemaRes_1_0.data;

            return result;
        }
        #endregion

        #region Build records span mapping
        /// <summary>
        /// Builds Address mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildAddressMapping(StorageAttributesMapper mapper)
        {
            // Address rows get both tracking and lifetime columns, unlike country, division, phone
            // and email, which take tracking only.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            // Links the address to a country and to the actor it belongs to.
            mapper.AddMapping(AddressAttributes.CountryId, "country_id");
            mapper.AddMapping(AddressAttributes.ActorId, "actor_id");

            // Type, extra delivery text and format are common to both address formats; the
            // format-specific fields are mapped by the two methods that follow.
            mapper.AddMapping(AddressAttributes.Type, "type");
            mapper.AddMapping(AddressAttributes.AdditionalDeliveryInformation, "delivery_info");
            mapper.AddMapping(AddressAttributes.Format, "format");

            // Rank comes from the shared RankAttributes set, which the phone, email and contact
            // mappings also use.
            mapper.AddMapping(RankAttributes.Rank, "rank");
        }

        /// <summary>
        /// Builds North America Address mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildNorthAmericaAddressMapping(StorageAttributesMapper mapper)
        {
            // No tracking or lifetime columns are mapped for this format, only the id and the
            // fields below.
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Refers to a Division row rather than directly to a country, alongside the civic
            // address, city and postal code.
            mapper.AddMapping(NorthAmericaAddressAttributes.DivisionId, "division_id");
            mapper.AddMapping(NorthAmericaAddressAttributes.CivicAddress, "civic_address");
            mapper.AddMapping(NorthAmericaAddressAttributes.City, "city");
            mapper.AddMapping(NorthAmericaAddressAttributes.PostalCode, "postal_code");
        }
        /// <summary>
        /// Builds International Address mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildInternationalAddressMapping(StorageAttributesMapper mapper)
        {
            // International addresses are stored as three free-text lines instead of structured
            // fields.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(InternationalAddressAttributes.Line1, "line_1");
            mapper.AddMapping(InternationalAddressAttributes.Line2, "line_2");
            mapper.AddMapping(InternationalAddressAttributes.Line3, "line_3");
        }

        /// <summary>
        /// Build countries attributes mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildCountryMapping(StorageAttributesMapper mapper)
        {
            // Countries take the tracking columns but no lifetime columns.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(TerritoryAttributes.Name, "name");
            // The Abbreviation attribute is stored in a column named "code"; the division mapping
            // does the same.
            mapper.AddMapping(TerritoryAttributes.Abbreviation, "code");
            // Links each country to a default currency row by id.
            mapper.AddMapping(TerritoryAttributes.DefaultCurrencyId, "default_currency_id");
        }

        /// <summary>
        /// Builds Division mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildDivisionMapping(StorageAttributesMapper mapper)
        {
            // Uses the same TerritoryAttributes as countries, so name and code map to the same
            // column names for both.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(TerritoryAttributes.Name, "name");
            mapper.AddMapping(TerritoryAttributes.Abbreviation, "code");
            // The country_id column ties a division to its country.
            mapper.AddMapping(DivisionAttributes.CountryId, "country_id");
        }

        /// <summary>
        /// Builds Phone mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildPhoneMapping(StorageAttributesMapper mapper)
        {
            // Phones carry the id and tracking columns, with no lifetime columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            // A phone row can reference both an actor and an address.
            mapper.AddMapping(PhoneAttributes.ActorId, "actor_id");
            mapper.AddMapping(PhoneAttributes.AddressId, "address_id");
            // The TypeId attribute is stored in a column named "type"; the email mapping follows
            // the same pattern.
            mapper.AddMapping(PhoneAttributes.TypeId, "type");
            mapper.AddMapping(PhoneAttributes.Number, "number");

            mapper.AddMapping(RankAttributes.Rank, "rank");
        }

        /// <summary>
        /// Builds email mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildEmailMapping(StorageAttributesMapper mapper)
        {
            // Same layout as the phone mapping, with the email text in place of the number.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            mapper.AddMapping(EmailAttributes.ActorId, "actor_id");
            mapper.AddMapping(EmailAttributes.AddressId, "address_id");
            mapper.AddMapping(EmailAttributes.TypeId, "type");
            // EmailAttributes.Address is the email value in column "address", separate from
            // AddressId, which maps to address_id.
            mapper.AddMapping(EmailAttributes.Address, "address");
          
            mapper.AddMapping(RankAttributes.Rank, "rank");
        }

        /// <summary>
        /// Builds actor mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildActorMapping(StorageAttributesMapper mapper)
        {
            // Actor rows take both tracking and lifetime columns; the physical and moral actor
            // tables map their extra fields against the same "id" column name.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(ActorAttributes.Type, "type");
            mapper.AddMapping(ActorAttributes.Language, "language");
            mapper.AddMapping(ActorAttributes.FullName, "full_name");
            mapper.AddMapping(ActorAttributes.Tags, "tags");
        }

        /// <summary>
        /// Virtual so the 1.1 schema can append company_id after these fields; the delegate
        /// registered in the constructor then calls that override.
        /// </summary>
        protected virtual void BuildPhysicalActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(PhysicalActorAttributes.FirstName, "first_name");
            mapper.AddMapping(PhysicalActorAttributes.LastName, "last_name");
            mapper.AddMapping(PhysicalActorAttributes.Gender, "gender");
            mapper.AddMapping(PhysicalActorAttributes.Title, "title");
        }

        /// <summary>
        /// Moral actors add a single name column to the id.
        /// </summary>
        protected virtual void BuildMoralActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(MoralActorAttributes.Name, "name");
        }

        /// <summary>
        /// Builds contact mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildContactMapping(StorageAttributesMapper mapper)
        {
            // Contacts take tracking and lifetime columns, and the link is held by the actor_id
            // and contact_of_id pair.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(ContactAttributes.ActorId, "actor_id");
            mapper.AddMapping(ContactAttributes.ContactOfId, "contact_of_id");

            mapper.AddMapping(RankAttributes.Rank, "rank");

        }

        /// <summary>
        /// Builds employee mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildEmployeeMapping(StorageAttributesMapper mapper)
        {
            // Employees map tracking first, then actor and position, and lifetime columns last;
            // each column is still added once.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(EmployeeAttributes.ActorId, "actor_id");
            mapper.AddMapping(EmployeeAttributes.Position, "position");

            AddLifetimeMappings(mapper);
        }

        /// <summary>
        /// Builds Note mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildNoteMapping(StorageAttributesMapper mapper)
        {
            // Notes take tracking columns but no lifetime columns.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // The object_class_id and object_id pair lets a note refer to an object by class and
            // id rather than through a column tied to one table.
            mapper.AddMapping(NoteAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(NoteAttributes.ObjectId, "object_id");
            mapper.AddMapping(NoteAttributes.Date, "date");
            mapper.AddMapping(NoteAttributes.Value, "value");
        }

        /// <summary>
        /// Builds Currency mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildCurrencyMapping(StorageAttributesMapper mapper)
        {
            // Currencies are tracked but carry no lifetime columns.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(CurrencyAttributes.IsoCode, "iso_code");
            mapper.AddMapping(CurrencyAttributes.Name, "name");
            mapper.AddMapping(CurrencyAttributes.Symbol, "symbol");
            mapper.AddMapping(CurrencyAttributes.NumberOfDecimal, "number_of_decimal");
            mapper.AddMapping(CurrencyAttributes.ChangeRate, "change_rate");
        }

        /// <summary>
        /// Builds ID number descripton mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildIdNumberDescriptorMapping(StorageAttributesMapper mapper)
        {
            // Virtual because the 1.1 schema appends a system_id column to this mapping.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(IdNumberDescriptorAttributes.Description, "description");
            // Like IdNumber, a descriptor row carries an object_class_id.
            mapper.AddMapping(IdNumberDescriptorAttributes.ObjectClassId, "object_class_id");
        }

        /// <summary>
        /// Builds ID number mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        protected virtual void BuildIdNumberMapping(StorageAttributesMapper mapper)
        {
            // Identification number rows use the same object_class_id and object_id pair as notes
            // to refer to their object.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // descriptor_id points to the IdNumberDescriptor row for this value.
            mapper.AddMapping(IdNumberAttributes.DescriptorId, "descriptor_id");
            mapper.AddMapping(IdNumberAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(IdNumberAttributes.ObjectId, "object_id");
            mapper.AddMapping(IdNumberAttributes.Value, "value");
        }        
        #endregion

        #region Properties
        /// <summary>
        /// Created on first access and then cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_0"));
        private Logger m_logger = null;
        #endregion
    }
}
