using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// A new client's number (ClientModel starts it in automatic numbering): the client card checks
    /// it with ClientBO.ValidateNumber and saves the ClientBO. The card itself can't be made here:
    /// its constructor reads the office's licence, which has no key.
    /// </summary>
    public class ClientNumberTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ClientNumberTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private static ValidationResult CheckNumber(ClientBO client)
        {
            ValidationResult result = new ValidationResult();
            client.ValidateNumber(result);
            return result;
        }

        [Fact]
        public void ClientsTakeTheNumbersOfTheirRuleAndNoneIsRefusedWhereTheRuleIsManual()
        {
            Context context = NewFirm.Open(m_db);
            foreach (string number in new[] { "00001", "00002" })
            {
                ClientBO client = BTActor.GetClientBO(NewFirm.NewPerson(context, "Marie", "Roy" + number), true);
                Assert.False(CheckNumber(client).HasError);
                Assert.Equal(Status.Success, client.Save());
                Assert.Equal(number, client.Number);
            }

            NumberExpression rule = BTNumberExpression.Get(NumberExpression.c_ClientExpressionName, context);
            rule.Expression = null;
            Assert.Equal(Status.Success, rule.Save());
            ClientBO manual = BTActor.GetClientBO(NewFirm.NewPerson(context, "Luc", "Côté"), true);
            ValidationResult refused = CheckNumber(manual);
            Assert.True(refused.HasError);
            Assert.Equal(CoreStrings.ResourceManager.GetString("ErrorClientNumberEmpty", CoreStrings.Culture), refused.ErrorMessage);
        }
    }
}
