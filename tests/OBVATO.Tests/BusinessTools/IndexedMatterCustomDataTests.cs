/*
 * Checks the custom field search index of matters on a firm database. The test gives the civil
 * matter type a table definition and saves a matter with one row in that table. It indexes the
 * reloaded matter with SyncMatter, then runs SyncMatterTypeDefMetaData on the type and loads the
 * matter's index rows by matter id. The single cell left must keep its value and carry the English
 * label from the definition.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// The search index of a matter's custom fields (BTIndexedMatterCustomData): a matter's values
    /// are indexed, and a saved matter type definition relabels the rows of the fields it still
    /// defines.
    /// </summary>
    public class IndexedMatterCustomDataTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public IndexedMatterCustomDataTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void SavingTheMatterTypeDefinitionKeepsTheIndexedCellsOfItsTables()
        {
            Context context = NewFirm.Open(m_db);
            // The civil matter type defines a table "Parties" with a column "Nom".
            ClassificationItem civil = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, context);
            // The definition's Label dictionary holds the column's label by language, and "Name"
            // under "en" is what the index cell must carry at the end.
            civil.MatterTypeDef = new MatterTypeDefMetaData { CustomMetaDataDefSections = new List<CustomMatterMetaDataDefSection> { new CustomMatterMetaDataDefSection {
                Key = "Parties", IsTable = true, SectionName = new Dictionary<string, string> { { "fr", "Parties" }, { "en", "Parties" } },
                CustomMetaDataDefs = new List<CustomMatterMetaDataDef> { new CustomMatterMetaDataDef { Key = "Nom", Label = new Dictionary<string, string> { { "fr", "Nom" }, { "en", "Name" } } } } } } };
            Assert.Equal(Status.Success, civil.Save());

            Matter matter = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Anne", "Roy"), NewFirm.NewPerson(context, "Luc", "Gagnon"));
            // The matter's table row uses the same keys, Parties and Nom, as the definition.
            matter.CustomMetaData = new CustomMatterMetaData { Tables = new List<CustomMatterMetaDataTable> { new CustomMatterMetaDataTable { Key = "Parties",
                Rows = new List<CustomMatterMetaDataTableRow> { new CustomMatterMetaDataTableRow { Values = new List<CustomMatterMetaDataKeyValue> { new CustomMatterMetaDataKeyValue { Key = "Nom", StringValue = "Tremblay" } } } } } } };
            Assert.Equal(Status.Success, matter.Save());
            // The matter is indexed from a copy reloaded through MatterCreator, so the stored
            // custom data is what gets indexed.
            BTIndexedMatterCustomData.SyncMatter(Singleton<MatterCreator>.Instance.Create(matter.Id, context));

            // This runs after the matter is indexed, so the type definition's sync meets an
            // existing row.
            BTIndexedMatterCustomData.SyncMatterTypeDefMetaData(civil);

            IndexedMatterCustomDataCollection rows = new IndexedMatterCustomDataCollection(context);
            Assert.Equal(Status.Success, rows.Load(new Criterion(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.MatterId, matter.Id, Criterion.Operators.Equal)));
            IndexedMatterCustomData cell = Assert.Single(rows);
            // Worked example: the key Parties_Nom_1 joins the table key, the column key and the
            // row number 1, and the value is the row's Tremblay.
            Assert.Equal(new[] { "Parties_Nom_1", "Tremblay", "Name" }, new[] { cell.CustomKey, cell.CustomValue, cell.Label["en"] });
        }
    }
}
