using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The employee card (EmployeeModel), its field checks as the card shows them.
    /// </summary>
    public class EmployeeCardTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public EmployeeCardTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnIdentifierIsInUseOnlyWhenAnotherUserHoldsItWhole()
        {
            Context context = NewFirm.Open(m_db);
            Assert.Equal(Status.Success, new UserLogin(context) { UserCode = "LR", UserName = "lroy", Password = "s3cret-pass", Identifiant = "LROY" }.Save());
            EmployeeModel card = new EmployeeModel(new Employee(NewFirm.NewPerson(context, "Marc", "Roy"), context)) { Identifiant = "ROY" };
            Assert.Null(card["Identifiant"]);
            card.Identifiant = "lroy";
            Assert.NotNull(card["Identifiant"]);
        }
    }
}
