using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// A matter converted to another type by the conversion wizard (MatterConversionWizardModel),
    /// which keeps the matter and changes its type.
    /// </summary>
    public class MatterConversionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public MatterConversionTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AMatterTakesTheTypeChosenInTheWizard()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor client = NewFirm.NewPerson(context, "Marie", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            Matter matter = NewFirm.NewMatter(context, client, NewFirm.NewPerson(context, "Luc", "Gagnon"));

            // Opened with no type given: the user picks it on the first step.
            MatterConversionWizardModel wizard = new MatterConversionWizardModel(context, matter.Id, (ClassificationItem)null);
            wizard.NewMatterType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.Familial, context);
            Assert.True(wizard.ExecuteNext());
            Assert.True(wizard.ExecuteNext());
            Assert.True(wizard.ExecuteNext(), wizard.GetErrorMsg());

            Matter read = Singleton<MatterCreator>.Instance.Create(matter.Id, context);
            Assert.Equal(MatterTypeSystemIds.Familial, read.MatterTypeSystemId);
        }
    }
}
