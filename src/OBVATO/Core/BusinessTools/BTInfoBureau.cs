/*
 * Static helpers for info bureaux and related reference data, with no state of their own: each
 * call builds fresh collections or entities from the given context and queries them. They pick a
 * default or master bureau, build permission criteria, resolve bureaux by identifier and count
 * them. They also map account class numbers to ledger categories, load system accounts, work out
 * the next fiscal year and the office culture, and list credit note and adjustment types.
 * GetOfficeCulture depends on GetMasterInfoBureau, and GetSystemAccounts hands off to
 * CreateMissingSystemAccounts when its query finds nothing.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Classes;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ServiceModel;
using System.Net.Mail;
using System.IO;
using System.Globalization;
namespace OBVATO.Core.BusinessTools
{
    public static class BTInfoBureau
    {
        public static IEnumerable<KeyValuePair<int, string>> GetAvailableInfoBureaux(Context context)
        {
            InfoBureauCollection col = new InfoBureauCollection(context);
            col.Load();

            // Pairs each bureau Id with its Identifiant; ToArray runs the projection now, so
            // callers get a fixed snapshot rather than a lazy query over the collection.
            return col.Select(x => new KeyValuePair<int, string>(x.Id, x.Identifiant)).ToArray();
        }

        public static InfoBureau GetDefaultInfoBureau(Context context)
        {
            InfoBureau retVal = null;
            // Walks login, then employee, then the employee's bureau; a zero id or null object at
            // any step stops the chain and leaves retVal null for the fallback below.
            if (context.CurrentLoginId != 0)
            {
                UserLogin login = Singleton<UserLoginCreator>.Instance.Create(context.CurrentLoginId, context);
                if (login != null && login.EmployeId != 0)
                {
                    Employee emp = Singleton<EmployeeCreator>.Instance.Create(login.EmployeId, context);
                    if (emp != null && emp.InfoBureauId != 0)
                        retVal = Singleton<InfoBureauCreator>.Instance.Create(emp.InfoBureauId, context);
                }
            }

            if (retVal == null)
            {
                // Use the first
                InfoBureauCollection col = new InfoBureauCollection(context);
                col.SortDescriptor.Add(BusinessEntity.InfoBureau, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                // With the ascending Id sort, the bureau kept is the one with the smallest Id; if
                // no bureau exists, FirstOrDefault leaves retVal null.
                col.Load(0, 1);
                retVal = col.FirstOrDefault();
            }

            return retVal;
        }

        /// <summary>
        /// Prefers the first bureau flagged IsMaster in Id order, otherwise the lowest Id; when the
        /// table is empty it returns a new, unloaded InfoBureau, so the result is never null.
        /// </summary>
        public static InfoBureau GetMasterInfoBureau(Context context)
        {
            InfoBureau bureau = null;
            InfoBureauCollection col = new InfoBureauCollection(context);
            col.SortDescriptor.Add(BusinessEntity.InfoBureau, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            col.Load();
            if (col.Count == 0)
            {
                bureau = new InfoBureau(context);
            }
            else
            {
                bureau = col.FirstOrDefault(x => x.IsMaster);
                if (bureau == null)
                {
                    bureau = col.First();
                }
            }
            return bureau;
        }

        public static Criteria GetInfoBureauRestrictionCriteria(Context context)
        {
            Criteria crit = new Criteria();
            // A null result from the permission manager adds no restriction, leaving crit empty.
            Criteria critBureau = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, BusinessEntity.InfoBureau, StandardAttributes.Id);
            if (critBureau != null)
                crit.Add(critBureau, Criteria.LogicalOperartors.And);

            return crit;
        }

        public static InfoBureau GetInfoBureauFromIdentifier(Context context, string infoBureauIdentifier)
        {
            InfoBureau bureau = new InfoBureau(context);
            bureau.Load(new Criterion(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, infoBureauIdentifier));
            // An Id of 0 after loading means no bureau matched the identifier.
            if (bureau.Id == 0)
                return null; // Not Found

            return bureau;
        }

        public static int GetInfoBureauIdFromIdentifier(Context context, string infoBureauIdentifier)
        {
            InfoBureau bureau = new InfoBureau(context);
            bureau.Load(new Criterion(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, infoBureauIdentifier));
            // Returns 0 when no bureau matches, the same not-found signal the method above turns
            // into null.
            return bureau.Id;
        }

        public static GLAccountCategory GetGLAccountCategoryFromClassId(int systemAccountClassId)
        {
            GLAccountCategory retVal = GLAccountCategory.NotDefined;

            // Each range covers one hundred class ids: 150 gives Asset, 250 Liability, 450
            // Revenue, 599 Expense, and 600 or above stays NotDefined; zero and negative ids also
            // fall into Asset.
            if (systemAccountClassId < 200)
                retVal = GLAccountCategory.Asset;
            else if (systemAccountClassId < 300)
                retVal = GLAccountCategory.Liability;
            else if (systemAccountClassId < 400)
                retVal = GLAccountCategory.Equity;
            else if (systemAccountClassId < 500)
                retVal = GLAccountCategory.Revenue;
            else if (systemAccountClassId < 600)
                retVal = GLAccountCategory.Expense;

            return retVal;
        }

        public static SystemAccountCollection GetSystemAccounts(Context context, int? infoBureauId = null)
        {
            SystemAccountCollection col = new SystemAccountCollection(context);
            // System Accounts are not bureau's specific (they have no InfobureauId)
            Criteria crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.InfoBureauId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            if (infoBureauId != null)
            {
                Criteria critBureau = new Criteria();
                critBureau.Add(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.InfoBureauId, infoBureauId.Value), Criteria.LogicalOperartors.And);
                critBureau.Add(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.AccountId, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                // With a bureau given, the filter becomes "InfoBureauId is null OR (InfoBureauId
                // equals the bureau AND AccountId is not null)", so shared accounts come back
                // alongside that bureau's accounts that have an account set.
                crit.Add(critBureau, Criteria.LogicalOperartors.Or);

                // An union query must have an order by if we want a consistent result
                col.SortDescriptor.Add(LedgerEntity.SystemAccount, SystemAccountAttributes.InfoBureauId, SortOrder.Ascending, SortNullOptions.Default);
            }

            // Missing accounts are created only when the query returned no rows at all; any
            // non-zero load result returns the collection as loaded.
            if (col.Load(crit) != 0)
                return col;

            CreateMissingSystemAccounts(col, context);
            return col;
        }

        private static SystemAccountCollection CreateMissingSystemAccounts(SystemAccountCollection collection, Context context)
        {
            // Ensure all system accounts are created
            LocalizableStringList sl = Singleton<LocalizableStringManager>.Instance.GetStringList("accounting_integration_account", context);
            // Without the string list there is nothing to compare against, so the collection is
            // returned unchanged and the tracker is never paused.
            if (sl == null)
                return collection;

            collection.Tracker.Pause();
            // ToList fixes the set of missing SystemIds before the loop, because the loop adds to
            // the same collection that this predicate reads.
            List<LocalizableString> list = sl.Where(x => !collection.Any(y => x.SystemId == y.SystemId)).ToList();
            foreach (LocalizableString rec in list)
            {
                SystemAccount rsa = new SystemAccount(context);
                rsa.SystemId = rec.SystemId;
                // Each new account is saved with only its SystemId set before being added to the
                // collection.
                rsa.Save();
                collection.Add(rsa);
            }

            collection.Tracker.Resume();
            return collection;
        }

        public static int GetEmployeeCount(int infobureauId, Context context)
        {
            EmployeeCollection col = new EmployeeCollection(context);
            return (int)col.QueryCount(new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, infobureauId));
        }

        public static DateRange GetNextFiscalYear(Context context, LedgerModule module = null)
        {
            if (module == null)
                module = LedgerModule.GetLedgerModule(context);

            DateTime? currentEnd = module.GetCurrentFiscalYear().End;
            if (currentEnd.HasValue)
            {
                // If the current fiscal year ends on the last day of March, the next one starts on
                // the first of April and ends on the last day of March a year later; AddYears
                // before AddDays(-1) keeps the end correct across month lengths and leap years.
                DateTime? start = currentEnd.Value.AddDays(1);
                DateTime? end = currentEnd.Value.AddDays(1).AddYears(1).AddDays(-1);
                return new DateRange(start, end);
            }
            // No current fiscal year end means the next year cannot be derived.
            return null;
        }

        public static bool IsMultiBureau(Context context)
        {
            InfoBureauCollection col = new InfoBureauCollection(context);
            // A null criterion counts every bureau; two or more make the setup multi-bureau.
            return col.QueryCount(null) > 1;
        }

        public static CultureInfo GetOfficeCulture(Context context)
        {
            // Used whenever the master bureau has no actor or the actor has no language.
            string officeCultureCode = "fr"; // default in case no default language for the bureau principal

            // Get object culture
            InfoBureau office = BTInfoBureau.GetMasterInfoBureau(context);
            if (office != null)
            {
                Actor actor = office.ActorRef;
                if ((actor != null) && (actor.Language != null)) //To determine which language to use
                    officeCultureCode = actor.Language.Code;
            }

            return ContextCultureInfoHelper.CreateCulture(context, officeCultureCode);
        }

        #region Credit Note and Adjustment
        public static List<KeyValuePair<int, string>> GetAvailableCreditNoteTypes(Context context)
        {
            var retVal = new List<KeyValuePair<int, string>>();

            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.CreditNoteTypes, false);
            if (classDef != null)
            {
                // Flattens the classification tree, orders by Rank and then by label, and keeps
                // only items that are both active and selectable.
                foreach (var item in classDef.Items.GetRecursiveList().OrderBy(x => x.Rank).ThenBy(x => x.StringValue))
                {
                    if (item.IsActive && item.IsSelectable)
                        retVal.Add(new KeyValuePair<int, string>(item.Id, item.StringValue));
                }
            }

            return retVal;
        }

        public static List<KeyValuePair<int, string>> GetAvailableAdjustmentTypes(Context context)
        {
            var retVal = new List<KeyValuePair<int, string>>();

            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.AdjustmentTypes, false);
            // The entry with key 0 is always present and always listed first, ahead of the sorted
            // classification items.
            retVal.Add(new KeyValuePair<int, string>(0, CoreStrings.AmountOverpaidUndistributedError));
            if (classDef != null)
            {
                foreach (var item in classDef.Items.GetRecursiveList().OrderBy(x => x.Rank).ThenBy(x => x.StringValue))
                {
                    if (item.IsActive && item.IsSelectable)
                    {
                        ClassificationItemLink link = new ClassificationItemLink(context);
                        Criteria crit = new Criteria();
                        crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, item.Id), Criteria.LogicalOperartors.And);
                        crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(GLAccount))), Criteria.LogicalOperartors.And);
                        // One link query runs per eligible item; the item is listed only when the
                        // load result is 0 and the loaded link points to a GLAccount with a
                        // positive ObjectId.
                        if ((int)link.Load(crit) == 0 && link.ObjectId > 0)
                            retVal.Add(new KeyValuePair<int, string>(item.Id, item.StringValue));
                    }
                }
            }

            return retVal;
        }
        #endregion
    }
}
