using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// A kind of activity as the definition screen makes it (ActivityDefinitionModel): a billable
    /// kind needs its tax group before it is saved.
    /// </summary>
    public class ActivityDefinitionModelTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ActivityDefinitionModelTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ABillableKindIsSavedOnlyWithItsTaxGroup()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            ActivityDefinitionModel kind = new ActivityDefinitionModel(new ActivityDefinition(context)) { Code = "RED", IsFacturable = true, Amount = 250m };
            Assert.Equal(Status.InvalidObject, kind.Save());
            Assert.Contains(ModelStrings.ErrTaxGroupUndefined, kind.GetErrorMsg());

            // The tax group the screen's list offers (a classification item's id).
            kind.TaxGroupId = 3;
            Assert.Equal(Status.Success, kind.Save());
            ActivityDefinition stored = Singleton<ActivityDefinitionCreator>.Instance.Create(kind.Id, context);
            Assert.Equal("RED", stored.Code);
            Assert.Equal(3, stored.TaxGroupTypeId);
            Assert.Equal(250m, stored.Price);
        }

        [Fact]
        public void AListOnSomeKindsKeepsToThemWhateverTheActiveFilter()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                Assert.Equal(Status.Success, new ActivityDefinition(context) { Code = "MEDIA", IsActive = false }.Save());
                // The list's preset, read with the active kinds only, then with all kinds.
                Criteria preset = new Criteria().Add(null, ActivityDefinitionReportAttributes.Code, "MEDIA");
                Assert.Equal(0, BTActivityDefinition.GetActDefReportCount(context, additionalCritria: BTActivityDefinition.GetActDefReportAdditionalCriteria(true, context, preset)));
                Assert.Equal(1, BTActivityDefinition.GetActDefReportCount(context, additionalCritria: BTActivityDefinition.GetActDefReportAdditionalCriteria(null, context, preset)));
            }
        }
    }
}
