// A new firm database as the program makes it, for the tests of the jobs that run on it: JCDb's
// schemas (with the firm's data), then the firm's first office by BTMisc.InititaliseEmptyDB, which
// gives it the number rules and sequences that the schemas made, and an administrator logged in.
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Support
{
    internal static class NewFirm
    {
        public static Context Open(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            string error;
            Assert.True(BTMisc.InititaliseEmptyDB(new Context { Storage = storage }, out error, null, "JCDb"), error);

            Context context = new Context { Storage = storage };
            UserLogin login = new UserLogin(context) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, login.Save());
            context.CurrentLoginId = login.Id;
            context.SetCurrentProfileIds();
            return context;
        }

        public static PhysicalActor NewPerson(Context context, string firstName, string lastName)
        {
            PhysicalActor person = new PhysicalActor(context) { FirstName = firstName, LastName = lastName };
            Assert.Equal(Status.Success, person.Save());
            return person;
        }

        /// <summary>
        /// A civil matter of the client (or the matter of the model given), made as the matter
        /// screen's model makes it (its number from its rule at the save).
        /// </summary>
        public static Matter NewMatter(Context context, Actor client, Actor lawyer, MatterModel model = null)
        {
            model = model ?? new MatterModel(BTMatter.CreateMatter(MatterTypeSystemIds.Civil, context));
            model.Description = "Bail";
            foreach (ClassificationItem role in model.ReferencePersonCollectionModel.Roles.Where(x => x.SystemId == IntervenorRoleSystemIds.Client || x.SystemId == IntervenorRoleSystemIds.MatterResponsible))
            {
                IntervenorCollectionItemModel person = new IntervenorCollectionItemModel(new Intervenor(context) { ActorId = role.SystemId == IntervenorRoleSystemIds.Client ? client.Id : lawyer.Id });
                model.ReferencePersonCollectionModel.Add(person);
                person.RoleId = role.Id;
            }
            Assert.Equal(Status.Success, model.Save());
            return model.GetMatter();
        }

        /// <summary>
        /// A cashing type "Chèque" of the office on the first bank account offered, as the cashing
        /// type screen saves it.
        /// </summary>
        public static int NewCashingType(Context context)
        {
            CashingTypeCollectionItemModel cashingType = new CashingTypeCollectionItemModel(context) { AccountId = BTGL.GetBanks(context).First().Key,
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", new Dictionary<string, string> { { "fr", "Chèque" }, { "en", "Cheque" } }, context) };
            Assert.Equal(Status.Success, cashingType.Save());
            return cashingType.Id;
        }

        /// <summary>
        /// A payment of the matter's client, dated today, on the first bank account, as the payment screen fills it.
        /// </summary>
        public static ClientPaymentModel NewPayment(Context context, Matter matter, int cashingTypeId, decimal amount)
        {
            ClientPaymentModel payment = new ClientPaymentModel(new ClientTransaction(context) { TransType = SubLedgerTransactionType.Payment });
            payment.MatterId = matter.Id;
            payment.PaymentDate = DateTime.Today;
            payment.SelectedBank = BTGL.GetBanks(context).First().Key;
            payment.TypeId = cashingTypeId;
            payment.Amount = amount;
            return payment;
        }
    }
}
