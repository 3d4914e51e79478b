/*
 * Each test opens its own context through CreateContext, which initializes the storage on the
 * fixture's database (creating its schemas) and sets no login. A test saves objects through that
 * context, then reads them back as new instances from the creator singletons, the search index or
 * a report, and compares the fields. One test checks instead that a failed validation refuses the
 * save and leaves the object unsaved.
 */
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.DataObjects
{
    /// <summary>
    /// The business objects saved through the context's storage and read back, on a fresh database
    /// whose schemas the program creates.
    /// </summary>
    public class BusinessObjectTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public BusinessObjectTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// A new storage on each call. Initialize is asserted true, so a database that cannot be
        /// prepared fails the test at once.
        /// </summary>
        private Context CreateContext()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            return new Context { Storage = storage };
        }

        [Fact]
        public void MatterOfAClientIsReadBackWithItsFieldsAndItsClient()
        {
            Context context = CreateContext();
            PhysicalActor client = new PhysicalActor(context) { FirstName = "Jeanne", LastName = "Tremblay" };
            Assert.Equal(Status.Success, client.Save());

            // The number is set directly here, not taken from the firm's number rules.
            Matter matter = new Matter(context) { Number = "2024-0001", Description = "Bail commercial", FixedPriceAmount = 1500m };
            matter.Intervenors.Add(new Intervenor(context) { Actor = client, ReferenceNumber = "REF-7" });
            Assert.Equal(Status.Success, matter.Save());
            Assert.NotEqual(0, matter.Id);

            // A fresh instance read by id, so the checks below test what was stored, not the
            // object in memory.
            Matter read = Singleton<MatterCreator>.Instance.Create(matter.Id, context);
            Assert.NotNull(read);
            Assert.Equal("2024-0001", read.Number);
            Assert.Equal("Bail commercial", read.Description);
            Assert.Equal(1500m, read.FixedPriceAmount);
            Intervenor intervenor = Assert.Single(read.Intervenors);
            Assert.Equal(client.Id, intervenor.ActorId);
            Assert.Equal("REF-7", intervenor.ReferenceNumber);
            // The display name of a physical person comes out as "last, first", e.g. "Tremblay,
            // Jeanne".
            Assert.Equal("Tremblay, Jeanne", intervenor.Actor.DisplayName);

            // The matter lists read the search index, which follows the save.
            IndexedMatter indexed = Singleton<IndexedMatterCreator>.Instance.Create(matter.Id, context);
            Assert.NotNull(indexed);
            Assert.Equal("2024-0001", indexed.Number);
        }

        [Fact]
        public void ActorIsReadBackWithItsAddressAndItsPhone()
        {
            Context context = CreateContext();
            MoralActor actor = new MoralActor(context) { Name = "Bouchard et associés" };
            actor.Addresses.Add(new NorthAmericanAddress(actor, context) { CivicAddress = "1000 rue Sherbrooke", City = "Montréal", Rank = 1 });
            actor.Phones.Add(new Phone(actor, context) { Number = new JCPhoneNumber("514-555-0199", ""), Rank = 1 });
            Assert.Equal(Status.Success, actor.Save());

            Actor read = Singleton<ActorCreator>.Instance.Create(actor.Id, context);
            // The creator returns the base Actor type, and IsType checks that the moral subtype
            // was kept.
            MoralActor moral = Assert.IsType<MoralActor>(read);
            Assert.Equal("Bouchard et associés", moral.Name);
            NorthAmericanAddress address = Assert.IsType<NorthAmericanAddress>(Assert.Single(moral.Addresses));
            Assert.Equal("1000 rue Sherbrooke", address.CivicAddress);
            Assert.Equal("Montréal", address.City);
            Assert.Equal(moral.Id, address.ActorId);
            Phone phone = Assert.Single(moral.Phones);
            // RawInput gives back the phone number exactly as it was entered.
            Assert.Equal("514-555-0199", phone.Number.RawInput);
        }

        [Fact]
        public void CorporateBookWithoutItsCompanyIsRefusedWithTheErrorOfTheCode()
        {
            Context context = CreateContext();
            CorporateBookMatter book = new CorporateBookMatter(context) { Number = "LIV-1" };
            // The metadata names no company, which is what the validation rejects.
            book.MatterTypeMetaData = new MetaData(context) { MetaDataObject = new CorporateBookMatterBaseMetaData() };

            Assert.False(book.IsValid());
            // The error is stored under the property name "MatterTypeMetaData" and matches the
            // text from CoreStrings.
            Assert.Equal(CoreStrings.ErrorToActorCorporateBook, book.ValidationManager.GetErrorMessage("MatterTypeMetaData"));
            Assert.Equal(Status.InvalidObject, book.Save());
            // IsNew stays true after the refused save, so nothing was written.
            Assert.True(book.IsNew);
        }

        [Fact]
        public void ActorsIdNumberIsListedWithTheColumnsAsked()
        {
            Context context = CreateContext();
            MoralActor actor = new MoralActor(context) { Name = "Gestion Roy inc." };
            // Add returns true once the number is added under the Ontario enterprise number type.
            Assert.True(BTIdNumber.Add(actor.IdNumbers, MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber, "7654321"));
            Assert.Equal(Status.Success, actor.Save());

            // Three columns are asked for: the value, the owner object's id and the row id.
            IdNumberReport numbers = BTIdNumber.GetIdNumberReport(context, attributes: new System.Enum[] { IdNumberReportAttributes.Value, IdNumberReportAttributes.ObjectId, StandardAttributes.Id });
            Assert.NotNull(numbers);
            Assert.Contains("7654321", numbers.Select(x => x.Value));
            // A report asked for the Value column alone still returns the number.
            Assert.Contains("7654321", BTIdNumber.GetIdNumberReport(context, attributes: new System.Enum[] { IdNumberReportAttributes.Value }).Select(x => x.Value));
        }
    }
}
