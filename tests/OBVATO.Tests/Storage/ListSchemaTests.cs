/*
 * Builds a database from only the base and list schema steps through a PostgresDb subclass, then
 * opens the storage and checks the Familial system matter type those steps create.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The lists (localized strings, classifications) that the program's own list schema steps
    /// build on a fresh database, with the migration of ListSchema_1_11 run on them.
    /// </summary>
    public class ListSchemaTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Replaces the schema list, so initialization runs only these two steps, with the list
        /// step built on the base.
        /// </summary>
        private sealed class ListDb : PostgresDb
        {
            public ListDb(string name) : base(name, true) { }

            protected override void BuildSchemasList()
            {
                AddSchema("BaseSchema_1_17");
                AddSchema("ListSchema_1_12");
            }
        }

        private readonly Context m_context;
        private readonly PostgresDbStorage m_storage;

        public ListSchemaTests(DatabaseFixture db)
        {
            m_storage = db.CreateStorage(new ListDb(db.DatabaseName));
            Assert.True(m_storage.Initialize(null, true));
            m_context = new Context { Storage = m_storage, CurrentUserCode = "tester" };
        }

        [Fact]
        public void TheSystemMatterTypesAreActiveAndGroupedOnThemselves()
        {
            // The storage is opened for the read and closed in finally, so a failed assertion
            // still releases it.
            m_storage.Open(true);
            try
            {
                ClassificationDef matterTypes = BTClassification.GetClassificationDef(m_context, ClassificationSystemIds.MatterTypes, true);

                ClassificationItem family = matterTypes.Items.Single(x => x.SystemId == MatterTypeSystemIds.Familial);
                Assert.True(family.IsActive);
                // A system type is its own group: its GroupId equals its Id.
                Assert.Equal(family.Id, family.GroupId);
                Assert.Equal("Familial", family.Value.Values["fr"]);
                Assert.Equal("Family", family.Value.Values["en"]);
            }
            finally
            {
                m_storage.Close();
            }
        }
    }
}
