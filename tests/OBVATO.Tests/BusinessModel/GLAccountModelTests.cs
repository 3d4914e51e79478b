/*
 * Checks, on a PostgreSQL database shared by the class fixture, two rules of the ledger account
 * model. A trust liability account is refused until it points at a stored trust account of asset
 * type. The firm set-up wizard writes a bank account's institution, transit and folio numbers, and
 * a second wizard reads them back. Each test saves through the models and then reloads through the
 * creators to see what was stored.
 */
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The trust accounts of the ledger as the account screen makes them (GLAccountModel): the
    /// liability account of the trust is saved only when it is linked to an asset trust account; the
    /// set-up wizard keeps the numbers of a bank account.
    /// </summary>
    public class GLAccountModelTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public GLAccountModelTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Builds an unsaved model over a fresh data object; the name is set through its Value
        /// property, while the category and the number are plain properties.
        /// </summary>
        private static GLAccountModel NewAccount(Context context, string number, GLAccountCategory category, string name)
        {
            GLAccountModel model = new GLAccountModel(new GLAccount(context)) { Category = category, Number = number };
            model.Name.Value = name;
            return model;
        }

        [Fact]
        public void ATrustLiabilityIsSavedOnlyWhenLinkedToAnAssetTrustAccount()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            GLAccountModel bank = NewAccount(context, "1010", GLAccountCategory.Asset, "Banque");
            Assert.Equal(Status.Success, bank.Save());
            GLAccountModel trustBank = NewAccount(context, "1055", GLAccountCategory.Trust, "Banque en fidéicommis");
            trustBank.TrustAccountType = TrustAccountType.Asset;
            Assert.Equal(Status.Success, trustBank.Save());

            GLAccountModel liability = NewAccount(context, "2050", GLAccountCategory.Trust, "Fidéicommis des clients");
            liability.TrustAccountType = TrustAccountType.Liability;
            // A trust liability with no linked account is refused with InvalidObject, and the
            // reason is read from the model's error text.
            Assert.Equal(Status.InvalidObject, liability.Save());
            Assert.Contains(CoreStrings.NoLinkedGLAccountError, liability.GetErrorMsg());

            // The link is checked on the stored account, read back as the screen reads it.
            liability.TrustAccountLinkedGLAccount = bank.Id;
            // Linking to the ordinary asset account (category Asset, no trust type) is still
            // refused, but with a different message.
            Assert.Equal(Status.InvalidObject, liability.Save());
            Assert.Contains(CoreStrings.LinkedGLAccountWrongType, liability.GetErrorMsg());

            liability.TrustAccountLinkedGLAccount = trustBank.Id;
            Assert.Equal(Status.Success, liability.Save());
            // Reloading by id shows that both the trust type and the link were written, not just
            // held in the model.
            GLAccountModel stored = new GLAccountModel(Singleton<GLAccountCreator>.Instance.Create(liability.Id, context));
            Assert.Equal(TrustAccountType.Liability, stored.TrustAccountType);
            Assert.Equal(trustBank.Id, stored.TrustAccountLinkedGLAccount);
        }

        [Fact]
        public void TheSetUpWizardKeepsTheNumbersOfABankAccount()
        {
            Context context = NewFirm.Open(m_db);
            InitializeEntityModel wizard = new InitializeEntityModel(context);
            InitializeEntityBankAccountData bank = wizard.Data.BankAccounts.First(x => x.AccountNumber == "1100");
            bank.InstitutionNumber = "815";
            bank.TransitNumber = "30000";
            bank.Folio = "1234567";
            // Complete gives its failure text through the out parameter, which becomes the
            // assertion message.
            Assert.True(wizard.Complete(null, null, null, out string error) == Status.Success, error);

            // A fresh wizard on the same context loads its data from storage, so equal values show
            // the numbers were saved.
            InitializeEntityBankAccountData stored = new InitializeEntityModel(context).Data.BankAccounts.First(x => x.AccountNumber == "1100");
            Assert.Equal(new[] { "815", "30000", "1234567" }, new[] { stored.InstitutionNumber, stored.TransitNumber, stored.Folio });
        }
    }
}
