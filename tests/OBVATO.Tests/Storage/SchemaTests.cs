/*
 * Builds the firm database from scratch through Initialize and checks it in two ways. The
 * storage's own catalogue queries must report the expected tables and schema versions, and a Note
 * must survive a save followed by a fresh load. Each test calls InitializedStorage, so each one
 * works on its own initialized storage object against the fixture's shared database.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The firm's database (JCDb) built by the program's own schema classes on a fresh database,
    /// then used through the data-access layer.
    /// </summary>
    public class SchemaTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public SchemaTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private PostgresDbStorage InitializedStorage()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            return storage;
        }

        [Fact]
        public void InitializeCreatesTheTablesOfEverySchemaOfTheDatabase()
        {
            PostgresDbStorage storage = InitializedStorage();

            // The existence checks need an open connection, so it is opened here and closed in
            // finally even when an assertion throws.
            storage.Open(true);
            try
            {
                Assert.True(storage.IsTablesExist(new List<string> { "base.schema_version", "business.actor", "business.matter", "list.classification_item", "indexed_data.client" }));
                Assert.True(storage.IsSchemaCreated("base", "1.18"));
                Assert.True(storage.IsSchemaCreated("business", "1.63"));
                // An unknown table gives false, which shows the checks above do not answer true
                // for any name.
                Assert.False(storage.IsTableExist("business.no_such_table"));
            }
            finally
            {
                storage.Close();
            }
        }

        [Fact]
        public void ANoteSavedIsReadBackThroughTheDataAccessLayer()
        {
            Context context = new Context { Storage = InitializedStorage(), CurrentUserCode = "tester" };
            DateTime date = new DateTime(2024, 3, 1, 10, 30, 0);
            // The text holds an apostrophe, a semicolon and non-ASCII quote marks, to show that it
            // comes back unchanged after passing through the generated SQL.
            Note note = new Note(context) { ObjectClassId = 7, ObjectId = 42, Date = date, Value = "L'appel du client; « urgent »" };

            Assert.Equal(Status.Success, note.Save());
            Assert.NotEqual(0, note.Id);

            // This Note is built from the id alone, so every field compared below must come from
            // the row that Load reads.
            Note read = new Note(note.Id, context);
            Assert.Equal(Status.Success, read.Load());
            Assert.Equal(7, read.ObjectClassId);
            Assert.Equal(42, read.ObjectId);
            Assert.Equal(date, read.Date);
            Assert.Equal("L'appel du client; « urgent »", read.Value);
            // CreatedBy was never set on the note; it is taken from the context's CurrentUserCode
            // when the note is saved.
            Assert.Equal("tester", read.CreatedBy);
        }
    }
}
