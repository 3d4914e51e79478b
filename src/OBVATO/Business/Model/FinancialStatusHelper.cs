/*
 * Builds a matter's financial status and checks a billable activity against credit limits.
 * GetFinancialStatus uses either the matter alone or all matters of its client, depending on where
 * the credit limit info comes from. ValidateCreditLimit projects used credit and time after the
 * activity and compares them with blocking limits, which set an error, and then with warning
 * limits, which set a level-1 message. It stops at the first limit crossed and can save a
 * follow-up activity assigned to a matter intervenor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public static class FinancialStatusHelper
    {
        public static FinancialStatusModel GetFinancialStatus(Matter matter)
        {
            if (matter == null) return null;

            // With matter-level credit info, only this matter counts; otherwise, every matter
            // sharing its client or supplier counts.
            if (BTMatter.CreditLimitInfoIsFromMatter(matter))
                return GetMatterFinancialStatus(matter);
            else
                return GetClientMattersFinancialStatus(matter);
        }

        private static FinancialStatusModel GetMatterFinancialStatus(Matter matter)
        {
            return new MatterFinancialStatusModel(matter.Id, matter.Context);
        }

        private static FinancialStatusModel GetClientMattersFinancialStatus(Matter matter)
        {
            Intervenor client = BTIntervenor.GetClientOrSupplier(matter);
            int[] matterIds = GetClientMatterIds(client);

            // An absent client yields an empty id array, as does a client with no matters; both
            // give a null status.
            if (matterIds.Count() == 0) return null;

            return new FinancialStatusModel(matterIds, matter.Context, client);
        }

        private static int[] GetClientMatterIds(Intervenor client)
        {
            int[] matterIds = new int[] { };
            if (client == null) return matterIds;
            IndexedMatterCollection matters = new IndexedMatterCollection(client.Context);
            // Selects matters whose client-or-supplier actor id equals the client's actor id, so
            // the current matter is included when it matches.
            Criterion mattersWithCurrentClient = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientOrSupplierActorId, client.ActorId);
            matters.Load(mattersWithCurrentClient);
            matterIds = matters.Select((x) => x.Id).ToArray();

            return matterIds;
        }

        public static void ValidateCreditLimit(ValidationResult result, Activity activity, bool saveLimitReachedActivity = false)
        {
            // Only billable activities with a matter and a definition are checked; anything else
            // leaves the result untouched.
            if (activity != null && activity.Matter != null && activity.Definition != null && activity.Definition.IsFacturable)
            {
                CreditLimitInfo countInfo = BTMatter.GetCreditLimitInfo(activity.Matter);
                if (countInfo != null && countInfo.IsUsedCreditLimit())
                {
                    // For a saved activity (Id above zero), the stored version is reloaded so its
                    // earlier amount and quantity can be subtracted, keeping the same activity
                    // from counting twice.
                    decimal initialAmount = 0;
                    decimal initialTimeSpend = 0;
                    if (activity.Id > 0)
                    {
                        Activity oldActivity = Singleton<ActivityCreator>.Instance.Create(activity.Id, activity.Context);
                        if (oldActivity != null)
                        {
                            initialAmount = oldActivity.Amount ?? 0;
                            // Outlays contribute no time, so their stored quantity is ignored.
                            if (!activity.Definition.IsOutlay) initialTimeSpend = oldActivity.Quantity ?? 0;
                        }
                    }
                    decimal newAmount = activity.Amount ?? 0;
                    // New time is the sum of the time entries' elapsed times, while old time comes
                    // from the stored quantity.
                    decimal newTimeSpend = activity.TimeEntries.Sum((x) => x.ElapsedTime);
                    // A missing client or a client with no matters gives a null status; then nothing is checked.
                    FinancialStatusModel currentFinancialStatusModel = GetFinancialStatus(activity.Matter);
                    if (currentFinancialStatusModel == null) return;
                    // Example: used credit 900, old amount 100 and new amount 250 give 1050 after
                    // the activity.
                    decimal amountAfterActivity = currentFinancialStatusModel.UsedCredit - initialAmount + newAmount;
                    decimal timeSpendAfterActivity = currentFinancialStatusModel.UsedTime - initialTimeSpend + newTimeSpend;

                    // Amount blocking applies only when the amount grows. With a limit of 1000,
                    // the numbers above block; an edit that lowers the amount never blocks, even
                    // over the limit.
                    if (newAmount > initialAmount && countInfo.CreditPriceBlocking != null && countInfo.CreditPriceBlocking.Value.AmountIsPositive() && amountAfterActivity > countInfo.CreditPriceBlocking) 
                    {
                        result.ErrorMessage = CoreStrings.TxtCreditLimitBlocked;
                        if (saveLimitReachedActivity) SaveCreditLimitReachedActivity(activity.Matter, countInfo.BlockPriceActivityDefinitionId, countInfo.BlockPriceActivityAssignee);
                        return;
                    }
                    // Time blocking likewise requires the time to grow and be positive, and it
                    // skips outlays.
                    if (newTimeSpend > initialTimeSpend && newTimeSpend > 0 && !activity.Definition.IsOutlay && countInfo.CreditTimeBlocking != null && countInfo.CreditTimeBlocking.Value.AmountIsPositive() && timeSpendAfterActivity > countInfo.CreditTimeBlocking)
                    {
                        result.ErrorMessage = CoreStrings.TxtCreditLimitBlocked;
                        if (saveLimitReachedActivity) SaveCreditLimitReachedActivity(activity.Matter, countInfo.BlockTimeActivityDefinitionId, countInfo.BlockTimeActivityAssignee);
                        return;
                    }
                    // Warnings are checked after both blocking checks, so a blocked activity
                    // returns with no warning. Unlike blocking, the amount warning fires even when
                    // the amount did not grow.
                    if (countInfo.CreditPriceLimit != null && countInfo.CreditPriceLimit.Value.AmountIsPositive() && amountAfterActivity > countInfo.CreditPriceLimit) 
                    {
                        result.ErrorMessage = CoreStrings.TxtCreditLimitWarning;
                        // Level 1 sets this warning apart from the blocking messages, which leave
                        // the level as it was.
                        result.ErrorLevel = 1;
                        if (saveLimitReachedActivity) SaveCreditLimitReachedActivity(activity.Matter, countInfo.WarnPriceActivityDefinitionId, countInfo.WarnPriceActivityAssignee);
                        return;
                    }
                    if (!activity.Definition.IsOutlay && newTimeSpend > 0 && countInfo.CreditTimeLimit != null && countInfo.CreditTimeLimit.Value.AmountIsPositive() && timeSpendAfterActivity > countInfo.CreditTimeLimit) 
                    {
                        result.ErrorMessage = CoreStrings.TxtCreditLimitWarning;
                        result.ErrorLevel = 1;
                        if (saveLimitReachedActivity) SaveCreditLimitReachedActivity(activity.Matter, countInfo.WarnTimeActivityDefinitionId, countInfo.WarnTimeActivityAssignee);
                        return;
                    }
                }
            }
        }

        private static void SaveCreditLimitReachedActivity(Matter matter, int? definitionId, AllMatterRole role)
        {
            // Nothing is created unless the matter exists and the definition id is positive, so a
            // missing id in the credit info skips creation.
            if (matter != null && definitionId.GetValueOrDefault() > 0)
            {
                Activity activity = BTActivity.CreateActivity(matter, matter.Context);
                activity.StartTime = DateTime.Now;
                activity.EndTime = DateTime.Now;
                activity.Definition = Singleton<ActivityDefinitionCreator>.Instance.Create(definitionId.GetValueOrDefault(), matter.Context);
                ActivityAssignee assignee = null;
                // The ERC is tried only for that role. Otherwise, or when no ERC is found, the ERD
                // is used; with neither, nothing is saved.
                if (role == AllMatterRole.ERC)
                {
                    Intervenor erc = BTIntervenor.GetERC(matter);
                    if (erc != null)
                    {
                        assignee = new ActivityAssignee(matter.Context);
                        assignee.Activity = activity;
                        assignee.Actor = erc.Actor;
                    }
                }
                if (assignee == null)
                {
                    Intervenor erd = BTIntervenor.GetERD(matter);
                    if (erd != null)
                    {
                        assignee = new ActivityAssignee(matter.Context);
                        assignee.Activity = activity;
                        assignee.Actor = erd.Actor;
                    }
                }
                if (assignee == null) return;
                activity.Assignees.Add(assignee);


                // The loader gets the matter directly, so merge fields in the definition
                // description resolve against that matter.
                FieldLoader90 fieldLoader = new FieldLoader90(matter.Context);
                fieldLoader.MatterRef = matter;

                CSRFusionHelper fusionHelper = new CSRFusionHelper(fieldLoader, matter.Context);
                if (activity.Definition != null && activity.Definition.Description != null)
                {
                    activity.Description = fusionHelper.FusionText(activity.Definition.Description.ToString());
                }

                activity.Save();
            }
        }
    }
}
