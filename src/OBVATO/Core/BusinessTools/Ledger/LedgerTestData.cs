/*
 * Seeds a ledger database with demo data: a two-level account-group classification, a chart of
 * general-ledger accounts filed under those groups, system-id to account mappings, an opening
 * transaction, Canadian sales taxes with tax-group types and per-province tax groups, employee
 * fees, and a default tax group type on activity definitions. Most steps find what they need by
 * lookup rather than by passed objects: accounts by number, groups, taxes and types by system id,
 * provinces by abbreviation. So groups must exist before the chart, and the chart before mappings,
 * taxes and transactions. Some steps return early when data seems present; others add records on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// Provides methods to create data for test/demo 
    /// </summary>
	public static class LedgerTestData
	{
        #region Account groups

        /// <summary>
        /// Builds the bilingual account-group classification for GLAccount. Top-level items get a
        /// null parent, and second-level items get the most recently created top-level item as
        /// parent. The integer system ids passed here (1 to 21) are the same numbers
        /// CreateAccountingChart passes as groupSystemId, so renumbering an item here also changes
        /// which accounts land in it. The result is the status of the one save at the end.
        /// </summary>
        public static Status CreateAccountGroupClassification(Context context)
        {
            // Only the definition's existence is checked, not its items.
            var classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.AccountGroup);
            if (classificationDef != null)
            {
                // An existing definition short-circuits the whole method with Success, so a second
                // call adds no duplicate groups.
                return Status.Success;
            }
            
            // Each localized text is a language-code to text map with "fr" and "en" keys, the same
            // shape used for every bilingual name in this class.
            var descriptions = new Dictionary<string, string>
                                   {
                                        {"fr", "Regroupement de compte"},
                                        {"en", "Account group"}
                                   };
            // The definition is created for the class id of GLAccount, the only type listed, and
            // every item below is created against this object.
            var classification = BTClassification.CreateClassificationDef(descriptions, ClassificationSystemIds.AccountGroup,
                        new [] { ClassIds.Get(typeof(GLAccount)) }, context);

            // first level
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "N/D" }, { "en", "N/A" } },
                        context, null, StandardSystemIds.None, null);

            // Current assets gets system id 1 and is kept in classificationItem so that Receivable
            // (id 2) can be created as its child.
            var classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Actif à court terme" }, { "en", "Current assets" } },
                        context, null, 1, null);

            // second level
            classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "À recevoir net" }, { "en", "Receivable" } },
                        context, classificationItem, 2, null);
            
            // Long-term assets (3) and Equity (4) are top-level items without children, so their
            // return values are not kept.
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Actif à long terme" }, { "en", "Long-term assets" } },
                        context, null, 3, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Capitaux" }, { "en", "Equity" } },
                        context, null, 4, null);

            // Expenses (5) is kept as the parent of Depreciation (6), Legal disbursements (7) and
            // Salaries and treatments (8).
            classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Dépenses" }, { "en", "Expenses" } },
                        context, null, 5, null);

            // second level
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Amortissements net" }, { "en", "Depreciation" } },
                        context, classificationItem, 6, null);
            
            // Legal disbursements (7) holds only chart accounts 5010 and 5020; the other
            // disbursement expenses are filed directly under Expenses (5).
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Déboursés judiciaires net" }, { "en", "Legal disbursements" } },
                        context, classificationItem, 7, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Salaires et traitements net" }, { "en", "Salaries and treatments" } },
                        context, classificationItem, 8, null);

            
            // Fixed assets (9) parents ids 10 to 12; no chart account uses 9 itself, e.g. 1405 and
            // 1406 are filed under 12.
            classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Immobilisations" }, { "en", "Fixed assets" } },
                        context, null, 9, null);
            
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Équipement de bureau net" }, { "en", "Office equipment" } },
                        context, classificationItem, 10, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Équipement informatique net" }, { "en", "Computer equipment" } },
                        context, classificationItem, 11, null);
            
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Matériel roulant net" }, { "en", "Rolling equipment" } },
                        context, classificationItem, 12, null);

            // Current liabilities (13) parents the payroll deductions group (14) and the two tax
            // remittance groups (15 and 16).
            classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Passif à court terme" }, { "en", "Current liabilities" } },
                        context, null, 13, null);
                                    
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "DAS à payer net" }, { "en", "DAS to be paid" } },
                        context, classificationItem, 14, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "TPS/TVH à remettre net" }, { "en", "GST/HST to be paid" } },
                        context, classificationItem, 15, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "TVQ/TVP à remettre net" }, { "en", "QST/PST to be paid" } },
                        context, classificationItem, 16, null);

            // Long-term liabilities (17) and Investments (18) are top-level; no account created by
            // CreateAccountingChart refers to either id.
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Passif à long terme" }, { "en", "Long-term liabilities" } },
                        context, null, 17, null);

            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Placements" }, { "en", "Investments" } },
                        context, null, 18, null);

            // Revenues (19) parents Disbursements (20) and Fees (21), which split the fee and
            // disbursement income accounts.
            classificationItem = BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Revenus" }, { "en", "Revenues" } },
                        context, null, 19, null);
            
            // second level
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Déboursés" }, { "en", "Disbursements" } },
                        context, classificationItem, 20, null);
            
            BTClassification.CreateClassificationItem(
                        classification,
                        new Dictionary<string, string> { { "fr", "Honoraires" }, { "en", "Fees" } },
                        context, classificationItem, 21, null);
            // All items above were created against classification before this single save, whose
            // status becomes the method's result.
            return classification.Save();
        }
	    #endregion

        #region Accounting Chart
        
        /// <summary>
        /// Function to create accounts for demo or test
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void CreateAccountingChart(Context context)
        {
            // Current assets
            CreateGLAccount("1050", "Encaisse", "Cash account", 1, context,  false);
            // 1100 and 1105 are passed isSpecial true, so CreateGLAccount gives them a subcategory
            // chosen from the category it derives from the account number.
            CreateGLAccount("1100", "Banque 1", "Bank 1", 1, context,  true);
            CreateGLAccount("1105", "Banque 2", "Bank 2", 1, context,  true);
            // Group 2 is Receivable, a child of Current assets (1), so these accounts sit at the
            // second level while 1050 and 1190 sit directly under group 1.
            CreateGLAccount("1110", "Comptes à recevoir", "Receivable", 2, context,  false);
            CreateGLAccount("1115", "Provision mauvaises créances", "Provision for bad debts", 2, context,  false);
            CreateGLAccount("1120", "Avances du bureau", "Advances from the office", 2, context,  false);
            CreateGLAccount("1125", "Taxes à recevoir", "Taxes to be received", 2, context,  false);
            CreateGLAccount("1190", "Travaux en cours", "Work in progress", 1, context,  false);
            CreateGLAccount("1250", "Dépôts à terme", "Term deposits", 2, context,  false);

            // Fixed assets
            CreateGLAccount("1405", "Matériel roulant", "Rolling equipment", 12, context,  false);
            // Each accumulated-depreciation account shares its asset's group, e.g. 1405 and 1406
            // both use 12 (Rolling equipment), 1410 and 1411 use 11.
            CreateGLAccount("1406", "Amortissement cumulé matériel roulant", "Accumulated depreciation of rolling equipment", 12, context,  false);
            CreateGLAccount("1410", "Équipements informatiques", "Computer equipment", 11, context,  false);
            CreateGLAccount("1411", "Amortissement cumulé équipements informatiques", "Accumulated depreciation of computer equipment", 11, context,  false);
            CreateGLAccount("1420", "Équipements de bureau", "Office equipment", 10, context,  false);
            CreateGLAccount("1421", "Amortissement cumulé équipements de bureau", "Accumulated depreciation of office equipment", 10, context,  false);
            
            // Current liabilities
            CreateGLAccount("2100", "Emprunt 1", "Bank loan 1", 13, context,  true);
            // 2100 above is the only liability passed isSpecial true; the liabilities from 2105 to
            // 2175 are filed directly under Current liabilities (13).
            CreateGLAccount("2105", "Carte de crédit", "Credit Card", 13, context,  false);
            CreateGLAccount("2125", "Avances des clients", "Advances from the clients", 13, context,  false);
            CreateGLAccount("2150", "Comptes à payer", "Payable", 13, context,  false);
            CreateGLAccount("2175", "Salaires nets à payer", "Net salaries to be paid", 13, context,  false);
            // Accounts 2180 to 2210 use group 14, the payroll-deduction child of Current
            // liabilities (13).
            CreateGLAccount("2180", "Assurance-emploi à payer", "Employment Insurance to be paid", 14, context,  false);
            CreateGLAccount("2190", "Impôt fédéral à payer", "Federal tax to be paid", 14, context,  false);
            CreateGLAccount("2195", "RQAP à payer", "Québec parental insurance plan to be paid", 14, context,  false);
            CreateGLAccount("2200", "RRQ à payer", "Québec pension plan to be paid", 14, context,  false);
            CreateGLAccount("2205", "Impôt provincial à payer", "Provincial tax to be paid", 14, context,  false);
            CreateGLAccount("2210", "FSS à payer", "Contribution to the health services fund to be paid", 14, context,  false);
            // Sales-tax accounts split between group 15 (2350, 2351) and group 16 (2360, 2361);
            // CreateTaxes later uses 2351 and 2361 as paid accounts and 2350 and 2360 as received
            // accounts.
            CreateGLAccount("2350", "TPS / TVH perçue sur les ventes", "GST / HST on sales", 15, context,  false);
            CreateGLAccount("2351", "TPS / TVH payée", "GST / HST paid", 15, context,  false);
            CreateGLAccount("2360", "TVQ / TVP perçue sur les ventes", "QST / PST on sales", 16, context,  false);
            CreateGLAccount("2361", "TVQ / TVP remboursable payée", "QST / PST paid", 16, context,  false);

            // Equity
            CreateGLAccount("3200", "Retrait personnel", "Personal withdrawal", 4, context,  false);
            // Equity accounts all use group 4, a top-level item with no children.
            CreateGLAccount("3300", "Bénéfices non-répartis", "Profits not distributed", 4, context,  false);
            CreateGLAccount("3600", "Bénéfice net", "Net Income", 4, context,  false);

            // Income
            CreateGLAccount("4100", "Honoraires judiciaires", "Judicial fees", 21, context,  false);
            // Fee income uses group 21 (Fees), disbursement income uses 20 (Disbursements), and
            // discount, credit note, interest and other income sit directly under Revenues (19).
            CreateGLAccount("4150", "Déboursés judiciaires", "Judicial disbursements", 20, context,  false);
            CreateGLAccount("4200", "Honoraires extrajudiciaires", "Extrajudicial fees", 21, context,  false);
            CreateGLAccount("4250", "Déboursés extrajudiciaires", "Extrajudicial disbursements", 20, context,  false);
            CreateGLAccount("4280", "Escompte - Rabais", "Discount", 19, context,  false);
            CreateGLAccount("4290", "Note de crédit", "Credit note", 19, context,  false);
            CreateGLAccount("4500", "Revenus d'intérêts", "Interest income", 19, context,  false);
            CreateGLAccount("4600", "Autres revenus", "Other income", 19, context,  false);

            // Expenses - disbursement
            CreateGLAccount("5010", "Déboursés judiciaires", "Judicial disbursements", 7, context,  false);
            // 5010 and 5020 use Legal disbursements (7), while 5025 and 5030 use Expenses (5)
            // directly.
            CreateGLAccount("5020", "Huissiers", "Bailiffs", 7, context,  false);
            CreateGLAccount("5025", "Arpenteurs", "Surveyors", 5, context,  false);
            CreateGLAccount("5030", "Sténographie", "Shorthand", 5, context,  false);
            
            // Expenses - Other disbursement
            CreateGLAccount("5090", "Autres déboursés", "Other disbursements", 5, context,  false);
            CreateGLAccount("5110", "Livres et abonnements", "Books and subscriptions", 5, context,  false);
            CreateGLAccount("5120", "Poste, fret et messagerie", "Post, freight and courier", 5, context,  false);
            CreateGLAccount("5130", "Frais de représentations", "Professional fees", 5, context,  false);
            CreateGLAccount("5140", "Publicité", "Publicity", 5, context,  false);
            CreateGLAccount("5160", "Cotisation professionnelle", "Professional contribution", 5, context,  false);
            CreateGLAccount("5170", "Assurance responsabilité professionnelle", "Professional Liability Insurance", 5, context,  false);
            CreateGLAccount("5180", "Fournitures de bureau", "Office supplies", 5, context,  false);
            CreateGLAccount("5190", "Téléphone", "Phone", 5, context,  false);
            CreateGLAccount("5195", "Dépenses d'automobiles", "Car expenses", 5, context,  false);
            CreateGLAccount("5200", "Loyer", "Rent", 5, context,  false);
            CreateGLAccount("5210", "Intérêts et frais de banque", "Interest and bank charges", 5, context,  false);
            CreateGLAccount("5220", "Services professionnels", "Professional services", 5, context,  false);
            CreateGLAccount("5230", "Frais généraux du bureau", "General office expenses", 5, context,  false);
            CreateGLAccount("5240", "Mauvaises créances", "Bad debts", 5, context,  false);
            
            // Expenses - Payroll
            CreateGLAccount("5410", "Salaires et traitements", "Salaries and treatments", 8, context,  false);
            // Payroll expense accounts all use Salaries and treatments (8).
            CreateGLAccount("5420", "Assurance-emploi", "Employment Insurance", 8, context,  false);
            CreateGLAccount("5430", "RQAP", "Québec parental insurance", 8, context,  false);
            CreateGLAccount("5450", "RRQ", "Québec pension plan", 8, context,  false);
            CreateGLAccount("5455", "FSS", "Contribution to the health services fund", 8, context,  false);
            
            // Depreciation accounts
            CreateGLAccount("5900", "Amortissement matériel roulant", "Depreciation of rolling equipment", 6, context,  false);
            // Depreciation expense accounts use Depreciation (6); the trust account 6000 and
            // account 7000 that follow pass a null group, so CreateGLAccount skips the group
            // lookup for them.
            CreateGLAccount("5950", "Amortissement équipements informatiques", "Depreciation of computer equipment", 6, context,  false);
            CreateGLAccount("5960", "Amortissement équipements de bureau", "Depreciation of office equipment", 6, context,  false);
            
            // Trust accounts
            CreateGLAccount("6000", "Compte en fidéicommis 1 - honoraires", "Trust - fees", null, context,  true);
            
            // Special purpose account
            CreateGLAccount("7000", "7000", "7000", null, context,  false);
        }
        
        /// <summary>
        /// Helper function to create a general ledger account.
        /// </summary>
        /// <param name="number">account number</param>
        /// <param name="fr">account name in French</param>
        /// <param name="en">account name in English</param>
        /// <param name="groupSystemId">unique identifier representing the group (category) which the account belongs to</param>
        /// <param name="context">source context to be used when accessing the database</param>
        /// <param name="isSpecial">indicates if the account must be declared special</param>
        /// <returns></returns>
        public static Status CreateGLAccount(string number, string fr, string en, int? groupSystemId, Context context, bool isSpecial = false)
        {
            // A new account is built on every call; there is no lookup for an account that already
            // has this number.
            var account = new GLAccount(context);
            account.Number = number;

            // The name becomes a localisable string under the key "gl_account_name" built from the
            // French and English texts.
            account.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("gl_account_name", new Dictionary<string, string>{{"fr", fr}, {"en", en} }, context);
            // Category is derived from the number, not passed in, and the subcategory switch below
            // depends on it.
            account.Category = BTGL.GetCategoryFromNumber(number);

            // A null groupSystemId leaves Group unset; otherwise the item is looked up by system
            // id inside the AccountGroup classification, so CreateAccountGroupClassification must
            // have run first.
            if (groupSystemId.HasValue)
            {
                account.Group = BTClassification.GetClassificationItemBySystemId(groupSystemId.Value,
                    ClassificationSystemIds.AccountGroup, context);
            }
            
            // Only accounts passed isSpecial true get a subcategory, and only for three
            // categories: Asset and Trust become Bank, Liability becomes CreditCard.
            if (isSpecial)
            {
                switch (account.Category)
                {
                    case GLAccountCategory.Asset:
                        account.SubCategory = GLAccountSubCategory.Bank;
                        break;
                    case GLAccountCategory.Liability:
                        account.SubCategory = GLAccountSubCategory.CreditCard;
                        break;
                    case GLAccountCategory.Trust:
                        account.SubCategory = GLAccountSubCategory.Bank;
                        break;
                    // Any other category leaves SubCategory as the constructor set it, so the
                    // isSpecial flag has no effect there.
                    default:
                        break;
                }
            }
            // The save status is returned, but CreateAccountingChart discards it for every
            // account.
            return account.Save();
        }

        /// <summary>
        /// Mapping system account to user defined GLAccount.
        /// <remarks>The account must be created first by calling <see cref="CreateAccountingChart(Context)"/>
        /// before and only system account mapping can be created for the same accounting entry.</remarks>
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void CreateSystemAccountMapping(Context context)
        {
            // Keys are system ids and values are chart account numbers; several keys share one
            // account (100 and 101 use 1100, 403 and 406 use 4290, 500 and 501 use 5240). A
            // repeated key in this initializer would throw ArgumentException when the dictionary
            // is built.
            var mapping = new Dictionary<int, string>
            {
                {100, "1100"},
                {101, "1100"},
                {102, "1050"},
                {103, "1110"},
                {104, "1115"},
                {200, "2150"},
                {300, "3300"},
                {301, "3600"},
                {302, "3200"},
                {401, "4100"},
                {402, "4200"},
                {403, "4290"},
                {404, "4150"},
                {405, "4250"},
                {406, "4290"},
                {407, "4500"},
                {408, "4280"},

                {500, "5240"},
                {501, "5240"},
                {502, "5210"}
            };

            // One SystemAccount is created per entry with no check for an existing mapping, and
            // each save status is ignored.
            foreach (var element in mapping)
            {
                var accountMapping = new SystemAccount(context);
                accountMapping.SystemId = element.Key;
                // The account is resolved by number here, so the chart from CreateAccountingChart
                // must already be saved.
                accountMapping.AccountRef = BTGL.GetAccount(element.Value, context);
                accountMapping.Save();
            }
        }
        #endregion

        #region Transactions creation
        /// <summary>
        /// function to create sample transactions
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void CreateSampleTransactions(Context context)
        {
            //Transactions for banking (1 debit, 1 credit)  & enough balance on the account to pass transactions
            CreateTransaction(context, GLTransactionType.GL_OpeningBalance, "OPEN", "1105*25000", "2100*-25000");
        }

        /// <summary>
        /// Function to create sample transactions
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        /// <param name="type">type of transaction to be created</param>
        /// <param name="number">transaction number</param>
        /// <param name="posts">collection of posting enteries</param>
        /// <returns></returns>
        public static Status CreateTransaction(Context context, GLTransactionType type, string number, params string[] posts)
        {
            // Builds one transaction from postings written as "account*amount" strings and returns
            // the status of saving it.
            var transaction = new GLTransaction(context);
            transaction.TransType = type;
            // The transaction date is the current local date at the moment of the call.
            transaction.TransDate = DateTime.Today;
            // With the sample call, number "OPEN" gives the description "Sample transaction
            // #OPEN".
            transaction.Description = "Sample transaction #" + number;
            
            //Form a collection of postings
            foreach (var post in posts)
            {
                // Only entries that split into exactly two parts become postings; "1105" or
                // "1105*1*2" are skipped without any error.
                var parts = post.Split('*');
                if (parts.Length == 2)
                {
                    var posting = new GLPosting(context);
                    posting.TransactionRef = transaction;
                    // The account is looked up by number, so the chart must exist before
                    // transactions are created.
                    posting.AccountRef = BTGL.GetAccount(parts[0], context);
                    decimal amount = 0;
                    // TryParse uses the current culture; if parsing fails, amount stays 0 and
                    // neither Debit nor Credit is set, but the posting is still added.
                    if (decimal.TryParse(parts[1], out amount))
                    {
                        // The sign picks the side: "1105*25000" gives Debit 25000, "2100*-25000"
                        // gives Credit 25000, and an amount of 0 falls to the else branch as
                        // Credit 0.
                        if (amount > 0)
                        {
                            posting.Debit = amount;
                        }
                        else
                        {
                            posting.Credit = -amount;
                        }
                    }
                    // The posting is linked both ways: it references the transaction through
                    // TransactionRef and is added to the transaction's Postings.
                    transaction.Postings.Add(posting);
                }
            }

            // Debits and credits are not compared here; the sample call passes a balanced pair of
            // 25000 each.
            return transaction.Save();
        }
        #endregion

        #region Taxes
        /// <summary>
        /// Function to create sample taxes and tax groups
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void CreateTaxes(Context context)
        {
            // GST uses rate type 2 (a VariableTaxRate from CreateTaxRate) at 0.05, paid account
            // 2351 and received account 2350.
            LedgerTestData.CreateTax("TPS", "GST", 0.05m, 2, TaxSystemId.GST, BTGL.GetAccount("2351", context), BTGL.GetAccount("2350", context), context);
            // Every provincial tax, HST included, shares paid account 2361 and received account
            // 2360.
            LedgerTestData.CreateTax("TVQ", "QST", 0.09975m, 2, TaxSystemId.QcPST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVP", "PST", 0.07m, 2, TaxSystemId.BcPST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVD", "RST", 0.08m, 2, TaxSystemId.MbPST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVH", "HST", 0.15m, 2, TaxSystemId.NbHST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            // The HST taxes differ only in system id and rate: 0.15 for the Atlantic provinces and
            // 0.13 for Ontario.
            LedgerTestData.CreateTax("TVH", "HST", 0.15m, 2, TaxSystemId.NlHST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVH", "HST", 0.15m, 2, TaxSystemId.NsHST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVH", "HST", 0.13m, 2, TaxSystemId.OnHST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVH", "HST", 0.15m, 2, TaxSystemId.PeHST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            LedgerTestData.CreateTax("TVP", "PST", 0.06m, 2, TaxSystemId.SkPST, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);
            // No tax uses rate type 1, so it gets a FixedTaxRate with value 0.
            LedgerTestData.CreateTax("Aucune taxe", "No tax", 0.0m, 1, TaxSystemId.NoTax, BTGL.GetAccount("2361", context), BTGL.GetAccount("2360", context), context);

            // Types and groups are created after all taxes because CreateTaxGroups fetches taxes
            // by system id and type items from the classification.
            CreateTaxGroupTypes(context);
			CreateTaxGroups(context);
		}
        
        /// <summary>
        /// Creates a tax to the collection, the tax rate can either be a fixed or variable one with an initial rate.
        /// </summary>
        /// <param name="nameFR">tax name in French</param>
        /// <param name="nameEN">tax name in English</param>
        /// <param name="rate">tax rate to apply</param>
        /// <param name="taxRateType">type of tax rate, either a fixed or variable one. <see cref="OBVATO.Classes.TaxRateTypeId"/></param>
        /// <param name="systemId">unique identifier to indentify the tax</param>
        /// <param name="paid"><see cref="GLAccount"/> account where the amount will be recorded</param>
        /// <param name="received"><see cref="GLAccount"/> account where the amount will be received from</param>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void CreateTax(
            string nameFR, 
            string nameEN, 
            decimal rate, 
            int taxRateType, 
            int systemId,
            GLAccount paid, 
            GLAccount received, 
            Context context)
        {
            // A new Tax is created on every call, so running CreateTaxes twice adds a second set
            // of taxes.
            var tax = new Tax(context);
            var name = new Dictionary<string, string>();
            name["fr"] = nameFR;
            name["en"] = nameEN;
            // The name is stored as a localisable string under the key "tax_name".
            tax.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                "tax_name", name, context);
            tax.SystemId = systemId;
            // In CreateTaxes the received argument is always 2350 or 2360 and the paid argument
            // 2351 or 2361.
            tax.ReceivedGLAccount = received;
            tax.PaidGLAccount = paid;
            // Each tax starts with exactly one rate; rate type 1 gives a fixed rate and 2 a
            // variable one, both starting on the same fixed date.
            tax.Rates.Add(CreateTaxRate(rate, taxRateType, context));
            // The save status is not returned, so callers cannot see a failed tax save.
            tax.Save();
        }

        /// <summary>
        /// Function to create tax group types clssification item including the follow:
        /// <para>Tax Only Group (<see cref="TaxGroupTypeId.GSTTaxOnly"/>)</para>
        /// <para>Sales Tax Only Group <see cref="TaxGroupTypeId.PSTTaxOnly"/></para>
        /// <para>Tax Group with both taxes <see cref="TaxGroupTypeId.GSTPSTTaxes"/></para>
        /// <para>Group without taxes <see cref="TaxGroupTypeId.NoTax"/>.</para>
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
	    private static void CreateTaxGroupTypes(Context context)
        {
            // Creation is skipped when the TaxGroupTypes definition already has any items; the
            // definition itself must exist, since Items is read from it directly.
            var classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes);
            if (classificationDef.Items.Count > 0)
            {
                return;
            }
            // Each tuple holds the French text, the English text and the TaxGroupTypeId used as
            // the item's system id.
            var items = new List<Tuple<string, string, int>>();
            items.Add(new Tuple<string, string, int>("TPS seulement", "GST only", TaxGroupTypeId.GSTTaxOnly));
            items.Add(new Tuple<string, string, int>("TVP/TVQ seulement", "PST/QST only", TaxGroupTypeId.PSTTaxOnly));
            items.Add(new Tuple<string, string, int>("TPS + TVP/TVQ/TVH", "GST + PST/QST/HST", TaxGroupTypeId.GSTPSTTaxes));
            items.Add(new Tuple<string, string, int>("Aucune taxe", "No tax", TaxGroupTypeId.NoTax));

            // Every item is saved on its own with Definition set, unlike CreateFeeClassification,
            // which adds items to the definition and saves the definition once.
            foreach (var item in items)
            {
                var descriptions = new Dictionary<string, string>();
                descriptions.Add("fr", item.Item1);
                descriptions.Add("en", item.Item2);

                // The item's value is a localisable string under the key
                // "classification_item_value".
                var description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                    "classification_item_value",
                    descriptions, context);
                var classification = new ClassificationItem(context);
                classification.Value = description;
                classification.Definition = classificationDef;
                // The system id is what CreateTaxGroups and AssignTaxGroupToActivityDefs match
                // with FirstOrDefault to find a type.
                classification.SystemId = item.Item3;
                classification.Save();
            }
        }
        
        /// <summary>
        /// function to create a tax rate instance, either <see cref="FixedTaxRate"/> or <see cref="VariableTaxRate"/>
        /// </summary>
        /// <param name="rate">tax rate to apply</param>
        /// <param name="taxRateType">type of tax rate</param>
        /// <param name="context">source context to be used when accessing the database</param>
        /// <returns>Instance of <see cref="TaxRate"/></returns>
	    private static TaxRate CreateTaxRate(decimal rate, int taxRateType, Context context)
	    {
            TaxRate taxRate = null;
            // Rate type 1 gives FixedTaxRate and 2 gives VariableTaxRate; any other value returns
            // null before Start or Value are set.
            switch (taxRateType)
	        {
                case 1:
                    taxRate = new FixedTaxRate(context);
                    break;
                case 2:
                    taxRate = new VariableTaxRate(context);
                    break;
                default:
                    return null;
	        }
            // The start date comes from a fixed string literal parsed with DateTime.Parse in the
            // current culture.
            taxRate.Start = DateTime.Parse("2015-01-01");
            // Value is a fraction, e.g. 0.05m for GST or 0.09975m for QST.
            taxRate.Value = rate;
            
            return taxRate;
	    }

        /// <summary>
        /// Function to create tax group
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        private static void CreateTaxGroups(Context context)
	    {
            // The count is queried rather than loaded; the method returns when more than one group
            // exists, so with zero or one existing group the full set is created.
            var taxGroups = new TaxGroupCollection(context);
            if (taxGroups.QueryCount() > 1)
            {
                return;
            }

            // The types definition is read once; each FirstOrDefault below returns null if no item
            // has the requested system id, and the group is then saved with a null Type.
            var classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes);
            // ---1. Simple Tax group ---
            CreateTaxGroup("TPS seulement", "GST only", TaxGroupSystemId.GSTTaxGroup, 
                new [] { BTTax.GetBySystemId(TaxSystemId.GST, context)}, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTTaxOnly), null, context);

            // The GST-only and No-tax groups get a null division and are the only groups here not
            // tied to a province or territory.
            CreateTaxGroup("Aucune taxe", "No tax", TaxGroupSystemId.NoTax,
                new[] { BTTax.GetBySystemId(TaxSystemId.NoTax, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.NoTax), null, context);
            
            // QUEBEC GST+TVP
            var province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("QC", StringComparison.InvariantCultureIgnoreCase));
            // The Quebec division is found case-insensitively by abbreviation; First throws
            // InvalidOperationException when none matches, which stops the remaining groups while
            // those already saved remain.
            CreateTaxGroup("TVQ seulement", "QST only", TaxGroupSystemId.QcPSTTaxOnlyGroup,
                new[] { BTTax.GetBySystemId(TaxSystemId.QcPST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.PSTTaxOnly), province,context);

            // Combined groups list GST first and the provincial tax second; TaxGroupItems are
            // added in that order.
            CreateTaxGroup("TPS + TVQ", "GST + QST", TaxGroupSystemId.QcGSTPSTTaxGroup,
                new[] { BTTax.GetBySystemId(TaxSystemId.GST, context), BTTax.GetBySystemId(TaxSystemId.QcPST, context) }, 
                classificationDef.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);
            
            // BRITISH COLUMBIA GSTPST tax pair
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("BC", StringComparison.InvariantCultureIgnoreCase));
            // British Columbia follows the Quebec pattern: a PST-only group with type PSTTaxOnly
            // and a GST+PST pair with type GSTPSTTaxes.
            CreateTaxGroup("TVP seulement", "PST only", TaxGroupSystemId.BcPSTTaxOnlyGroup, 
                    new[] { BTTax.GetBySystemId(TaxSystemId.BcPST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.PSTTaxOnly), province, context);

            CreateTaxGroup("TPS + TVP", "GST + PST", TaxGroupSystemId.BcGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context), BTTax.GetBySystemId(TaxSystemId.BcPST, context) }, 
                    classificationDef.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);

            // MANITOBA RST Tax Only, GST, PST Pair
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("MB", StringComparison.InvariantCultureIgnoreCase));
            // Manitoba's RST groups reuse the same two types as the other provinces with separate
            // provincial taxes.
            CreateTaxGroup("TVD seulement", "RST only", TaxGroupSystemId.MbPSTTaxOnlyGroup,
               new[] { BTTax.GetBySystemId(TaxSystemId.MbPST, context) }, classificationDef.Items.FirstOrDefault(
                   x => x.SystemId == TaxGroupTypeId.PSTTaxOnly), province, context);

            CreateTaxGroup("TPS + TVD", "GST + RST", TaxGroupSystemId.MbGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context), BTTax.GetBySystemId(TaxSystemId.MbPST, context) }, 
                    classificationDef.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province,context);

            // NEW-BRUNWICK HST
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("NB", StringComparison.InvariantCultureIgnoreCase));
            // Each HST province gets a single group holding only its HST tax, typed GSTPSTTaxes.
            CreateTaxGroup("TVH", "HST", TaxGroupSystemId.NbGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.NbHST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province,context);
            
            // NEWFOUNDLAND HST
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("NL", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TVH", "HST", TaxGroupSystemId.NlGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.NlHST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);
            
             // NOVA SCOTIA HST
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("NS", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TVH", "HST", TaxGroupSystemId.NsGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.NsHST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);
            
             // ONTARIO HST
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("ON", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TVH", "HST", TaxGroupSystemId.OnGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.OnHST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);
            
             // PRINCE-EDWARD ISLAND HST
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("PE", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TVH", "HST", TaxGroupSystemId.PeGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.PeHST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province,  context);
            
            // SASKATCHEWAN Tax Only, GST, PST Pair
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("SK", StringComparison.InvariantCultureIgnoreCase));
            // Saskatchewan gets a PST group and a GST+PST group, both tied to the SK division.
            CreateTaxGroup("TVP", "PST", TaxGroupSystemId.SkPSTTaxOnlyGroup,
               new[] { BTTax.GetBySystemId(TaxSystemId.SkPST, context) }, classificationDef.Items.FirstOrDefault(
                   x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);

            CreateTaxGroup("TPS + TVP", "GST + PST", TaxGroupSystemId.SkGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context), BTTax.GetBySystemId(TaxSystemId.SkPST, context) }, 
                    classificationDef.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);

            // ALBERTA GST ONLY
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("AB", StringComparison.InvariantCultureIgnoreCase));
            // Alberta, Nunavut and Yukon each get a group holding only GST but tied to their own
            // division, in contrast to the national GST-only group above.
            CreateTaxGroup("TPS", "TPS", TaxGroupSystemId.AbGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province,  context);
            
            // NUNAVUT GST ONLY
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("NU", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TPS", "TPS", TaxGroupSystemId.NuGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province, context);
            
            // YUKON TERRIOTORIES GST ONLY
            province = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("YT", StringComparison.InvariantCultureIgnoreCase));
            CreateTaxGroup("TPS", "TPS", TaxGroupSystemId.YtGSTPSTTaxGroup,
                    new[] { BTTax.GetBySystemId(TaxSystemId.GST, context) }, classificationDef.Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), province,  context);
	    }
        /// <summary>
        /// function to cretae a tax group
        /// </summary>
        /// <param name="nameFR">tax name in French</param>
        /// <param name="nameEN">tax name in English</param>
        /// <param name="systemId">system identifier for the taxgroup</param>
        /// <param name="taxes">collection of <see cref="Tax"/></param>
        /// <param name="taxGroupType">type of taxgroup to assign.<see cref="TaxGroupTypeId"/></param>
        /// <param name="province">optional paramter to provide the source <see cref="Division">division</see></param>
        /// <param name="context">source context to be used when accessing the database</param>
        /// <returns></returns>
        public static Status CreateTaxGroup(
            string nameFR,
            string nameEN,
            int systemId,
            IEnumerable<Tax> taxes,
            ClassificationItem taxGroupType,
            Division province,
            Context context)
        {
            // A new group is created on every call with the given type, system id and localized
            // name.
            var taxGroup = new TaxGroup(context);
            // taxGroupType may be null when CreateTaxGroups cannot find the requested type item.
            taxGroup.Type = taxGroupType;
            taxGroup.SystemId = systemId;
            var name = new Dictionary<string, string>();
            name["fr"] = nameFR;
            name["en"] = nameEN;
            // The name is stored as a localisable string under the key "tax_group_name".
            taxGroup.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                "tax_group_name", name, context);
            // Division may be null, which CreateTaxGroups uses for the national groups.
            taxGroup.Division = province;
            // One TaxGroupItem is added per tax in the order given; an empty sequence gives a
            // group with no taxes.
            foreach (var tax in taxes)
            {
                taxGroup.Taxes.Add(new TaxGroupItem(context){Tax = tax});
            }
            // The save status is returned, though CreateTaxGroups ignores it.
            return taxGroup.Save();
        }        
        #endregion

        #region Client fees
        /// <summary>
        /// Function to create employee <see cref="Fee">fees</see> with different classifications for demo purpose
        /// </summary>
        /// <param name="context">source context to be used when accessing the database</param>
        public static void Createfees(Context context)
        {
            // Every employee is loaded; each one gets one fee per fee classification item.
            var employees = new EmployeeCollection(context);
            employees.Load();

            // With no employees the method returns before the fee classification is created.
            if (employees.Count == 0)
            {
                return;
            }

            // The classification is ensured once and shared by all employees in the loop below.
            var classDef = CreateFeeClassification(context);

            foreach (var employee in employees)
            {
                // Calls the private per-employee overload, which uses the employee's own Context
                // for the fees it saves.
                Createfees(employee, classDef);
            }
        }
        /// <summary>
        /// function to create generic fee classification
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private static ClassificationDef CreateFeeClassification(Context context)
        {
            //create a classification to apply on activity definitions
            var result = BTClassification.GetClassificationDef(context, ClassificationSystemIds.FeeClassification);
            // The existing definition is reused when it has more than one item; with zero or one
            // item, the three demo items are added to it.
            if (result.Items.Count > 1)
            {
                return result;
            }

            var items = new List<Tuple<string, string>>();
            items.Add(new Tuple<string, string>("Honoraire 1", "Fee 1"));
            items.Add(new Tuple<string, string>("Honoraire 2", "Fee 2"));
            items.Add(new Tuple<string, string>("Honoraire 3", "Fee 3"));
            foreach (var item in items)
            {
                var descriptions = new Dictionary<string, string>();
                descriptions.Add("fr", item.Item1);
                descriptions.Add("en", item.Item2);
                var description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                    "classification_item_value",
                    descriptions, context);
                var classification = new ClassificationItem(context);
                classification.Value = description;
                classification.Definition = result;
                // Items are added to the definition's Items with no system id and persisted by the
                // single result.Save below.
                result.Items.Add(classification);
            }
            result.Save();
            // The definition is returned whatever the save status was, since that status is
            // discarded.
            return result;
        }

        private static void Createfees(Employee employee, ClassificationDef classDef)
        {
            // The first fee is 100 and each later fee adds 50.
            decimal rate = 100.0m;
            var part = employee.Actor.CastTo<PhysicalActor>();
            
            // The code prefix is the first character of the first name followed by the first
            // character of the last name; First throws InvalidOperationException on an empty name.
            string identifier = string.Format("{0}{1}",part.FirstName.First(), part.LastName.First());
            
            var index = 1;
            foreach (var item in classDef.Items)
            {
                var fee = new Fee(employee.Context){Amount =rate};
                // With initials AR and three classification items, the fees get codes AR1 at 100,
                // AR2 at 150 and AR3 at 200.
                fee.Code = identifier + index++;
                // The fee is attached to the employee through its Id and ClassId, not through an
                // object reference.
                fee.ObjectId = employee.Id;
                fee.ObjectClassId = employee.ClassId;
                // Every fee starts on the same fixed date, parsed from a string literal with the
                // current culture.
                fee.Start = DateTime.Parse("2015-01-01");
                // Each fee carries exactly one classification link, to the item of the current
                // loop pass.
                fee.Classifications.Add(new ClassificationItemLink(employee.Context){ClassificationItem = item});
                fee.Save();
                rate = rate + 50.0m;
            }
        }
        #endregion

        #region Activity definition
        /// <summary>
        /// Function to update activity definiton with tax group type parameter
        /// </summary>
        /// <param name="context"><see cref="Context"/></param>
	    public static Status AssignTaxGroupToActivityDefs(Context context)
        {
            // Every activity definition gets the GSTPSTTaxes type item; FirstOrDefault yields null
            // if that item is missing, so CreateTaxes should run first.
            var taxGroupType = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes).Items.FirstOrDefault(
                    x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var collection = new ActivityDefinitionCollection(context);
            // The Load status is kept as the result; with no activity definitions it is returned
            // unchanged, even if Load failed.
            Status status = collection.Load();
	        // Each definition is saved on its own, overwriting any tax group type it already had;
	        // the first failed save is returned.
	        foreach (var item in collection)
	        {
	            item.TaxGroupType = taxGroupType;
	            status = item.Save();
	            if (status != Status.Success)
	                return status;
	        }
	        return status;
        }
        #endregion
    }
}
