using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Framework
{
    /// <summary>
    /// A localizable name that the screen model creates empty (and stores at once) and that the user
    /// then types in is written with the object that owns it.
    /// </summary>
    public class LocalizableNameSaveTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public LocalizableNameSaveTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheNameTypedInAnAccountScreenIsReadBackAfterSave()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            GLAccountModel account = new GLAccountModel(new GLAccount(context)) { Category = GLAccountCategory.Asset, Number = "1010" };
            account.Name.Value = "Banque";
            Assert.Equal(Status.Success, account.Save());

            GLAccountModel stored = new GLAccountModel(Singleton<GLAccountCreator>.Instance.Create(account.Id, context));
            Assert.Equal("Banque", stored.Name.Value);
        }
    }
}
