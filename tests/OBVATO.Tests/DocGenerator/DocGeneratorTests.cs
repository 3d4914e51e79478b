/*
 * Runs the document generator's gender and number agreement and its CSV report-data import on a
 * database built from the base and DocGenerator schemas. The nested DocGeneratorDb lists those
 * schemas and is reused by DocGeneratorContentTests; the constructor initializes a storage on it
 * and makes the context the current one. The agreement tests save a plural form, then ask
 * TextAccord to rewrite a phrase into another gender and number, while the import test runs a good
 * file and then a bad one for the same template id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.DocGenerator
{
    /// <summary>
    /// The document generator of OBVATO.Core.DocGenerator (the plural forms that texts agree through) on a fresh
    /// database with the program's DocGenerator schema.
    /// </summary>
    public class DocGeneratorTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The base and DocGenerator schemas (also for DocGeneratorContentTests).
        /// </summary>
        internal sealed class DocGeneratorDb : PostgresDb
        {
            public DocGeneratorDb(string name) : base(name, true) { }


            /// <summary>
            /// Fills the schema list with these two only, the base schema before the DocGenerator
            /// one.
            /// </summary>
            protected override void BuildSchemasList()
            {
                AddSchema("BaseSchema_1_13");
                AddSchema("DocGeneratorSchema_1_13");
            }
        }

        private readonly Context m_context;

        public DocGeneratorTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new DocGeneratorDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
            Contexts.Instance.CurrentContext = m_context;
        }

        [Fact]
        public void ATextAgreesInGenderAndNumberThroughTheStoredPluralForms()
        {
            // Id 0 gives a new plural form to fill in, which the save below stores.
            var form = Singleton<PluralFormCreator>.Instance.Create(0, m_context);
            form.MasculineSingular = "le client";
            form.FeminineSingular = "la cliente";
            form.MasculinePlural = "les clients";
            form.FemininePlural = "les clientes";
            Assert.Equal(Status.Success, form.Save());

            string result;
            // Matching ignores the capital of the input and carries it over to the result: with
            // the feminine plural code, Le client becomes Les clientes.
            Assert.True(new TextAccord(m_context).AccordText("Le client", TextAccord.c_FemininPlurielCode, out result));
            Assert.Equal("Les clientes", result);
        }

        [Fact]
        public void ATextWhosePartAfterACommaAgreesKeepsItsComma()
        {
            var form = Singleton<PluralFormCreator>.Instance.Create(0, m_context);
            form.MasculineSingular = "le notaire";
            form.FeminineSingular = "la notaire";
            form.MasculinePlural = "les notaires";
            form.FemininePlural = "les notaires";
            Assert.Equal(Status.Success, form.Save());

            string result;
            // Only the part after the comma matches a stored form; the place name, the comma and
            // its space are kept as they are. The return value is not checked here.
            new TextAccord(m_context).AccordText("Laval, le notaire", TextAccord.c_MasculinPlurielCode, out result);
            Assert.Equal("Laval, les notaires", result);
        }

        [Fact]
        public void AReportDataFileThatCannotBeReadKeepsTheDataImportedBefore()
        {
            // The first import stores one row for template 7.
            BTReportTemplate.UpdateCustomReportDataFromCsv(m_context, 7, new MemoryStream(Encoding.UTF8.GetBytes("Client;Amount\nAcme;12\n")));
            // The second row lacks its amount.
            Assert.ThrowsAny<Exception>(() => BTReportTemplate.UpdateCustomReportDataFromCsv(m_context, 7, new MemoryStream(Encoding.UTF8.GetBytes("Client;Amount\nBeta;5\nGamma\n"))));

            // The second import threw, yet the rows of template 7 are expected to hold only the
            // first file's data: one row whose Client value comes from the first file.
            var rows = new ExternalReportDataCollection(m_context);
            Assert.Equal(Status.Success, rows.Load(new Criterion(DocGeneratorEntity.ExternalReportData, ExternalReportDataAttributes.ReportTemplateId, 7)));
            // ReportData holds the row as a JSON object keyed by the CSV header names.
            Assert.Equal("Acme", (string)JObject.Parse(rows.Single().ReportData)["Client"]);
        }
    }
}
