/*
 * Checks that changing only the sequence part of a saved matter's number rewrites the stored
 * number. The test makes a new firm, a saved client and a matter, builds the change model on the
 * reloaded matter, and reloads the matter again to read the result.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// A matter's number changed in its sequence part (MatterChangeNumberModel), split by the
    /// number expression that the matter keeps from its numbering.
    /// </summary>
    public class MatterRenumberTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public MatterRenumberTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AMatterTakesTheSequenceNumberGivenIt()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(person, true).Save());
            Matter matter = NewFirm.NewMatter(context, person, NewFirm.NewPerson(context, "Luc", "Gagnon"));

            MatterChangeNumberModel model = new MatterChangeNumberModel(Singleton<MatterCreator>.Instance.Create(matter.Id, context));
            Assert.Equal("00001", model.SequenceNumber);
            model.SequenceNumber = "42";
            Assert.Equal(Status.Success, model.Save());
            // The given 42 is padded to five digits like the original 00001, and joined by a
            // hyphen after the unchanged first part.
            Assert.Equal("00001-00042", Singleton<MatterCreator>.Instance.Create(matter.Id, context).Number);
        }
    }
}
