/*
 * Checks the two-way links between records and the ids an external system gives them, on a fresh
 * database with the base schema and the import/export schema. The constructor builds a storage on
 * the fixture's database through the nested descriptor and initializes it. It then wraps the
 * storage in the context that every BTIdMapping call takes. A link is looked up by external id,
 * external system key and class id. The first test reads a link both ways and from a second
 * system; the second test hands an external id that is already in use to another record.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The links of OBVATO.ImportExport between the program's records and the ids of an external system
    /// (BTIdMapping, as the data importers and the conflict import call it), on a fresh database
    /// with the program's import/export schema.
    /// </summary>
    public class IdMappingTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Database descriptor whose schema list is the base schema followed by the import/export
        /// schema, added in that order.
        /// </summary>
        private sealed class ImportExportDb : PostgresDb
        {
            public ImportExportDb(string name) : base(name, true) { }

            protected override void BuildSchemasList()
            {
                AddSchema("BaseSchema_1_13");
                AddSchema("ImportExportSchema_1_6");
            }
        }

        private readonly Context m_context;
        /// <summary>
        /// Class id of Phone, read once; every lookup by external id passes it along with the id
        /// and the system key.
        /// </summary>
        private readonly int m_phoneClassId = ClassIds.Get(typeof(Phone));

        public IdMappingTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new ImportExportDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        [Fact]
        public void AnExternalIdFindsTheLinkedRecordAndTheRecordItsExternalId()
        {
            // The phone only gets id 41 and is never saved, yet the lookup by external id below is
            // expected to return 41, so the link holds the record's id alone.
            Phone phone = new Phone(41, m_context);

            Assert.Equal(Status.Success, BTIdMapping.AssignBOToId(m_context, phone, "P-41", "Maitre"));

            Assert.Equal(41, BTIdMapping.GetBusinessIdFromId(m_context, "P-41", "Maitre", m_phoneClassId));
            Assert.Equal("P-41", BTIdMapping.GetBOExternalId(phone, "Maitre"));
            // The link belongs to its external system only.
            Assert.Null(BTIdMapping.GetBusinessIdFromId(m_context, "P-41", "H33", m_phoneClassId));
        }

        [Fact]
        public void AnExternalIdGivenToAnotherRecordMovesTheLinkToIt()
        {
            Phone first = new Phone(51, m_context);
            Phone second = new Phone(52, m_context);
            Assert.Equal(Status.Success, BTIdMapping.AssignBOToId(m_context, first, "P-5", "Maitre"));

            // Giving the same external id in the same system to the second phone still succeeds;
            // afterwards the id resolves to 52 and the first phone has no external id there, so
            // within one system an external id points to one record.
            Assert.Equal(Status.Success, BTIdMapping.AssignBOToId(m_context, second, "P-5", "Maitre"));

            Assert.Equal(52, BTIdMapping.GetBusinessIdFromId(m_context, "P-5", "Maitre", m_phoneClassId));
            Assert.Null(BTIdMapping.GetBOExternalId(first, "Maitre"));
            Assert.Equal("P-5", BTIdMapping.GetBOExternalId(second, "Maitre"));
        }
    }
}
