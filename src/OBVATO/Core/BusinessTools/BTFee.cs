/*
 * Computes the fee amounts that apply to one or more employees working on a matter at a date or
 * over a range, and runs fee-report queries. GetCalculatedFees does the core work. It loads the
 * matter with its intervenors and derives the client, info bureau, matter type and fee-level
 * restriction from it. Then, for each employee, it queries candidate fees and fee impositions,
 * filters the fees by classification, groups them by code and folds each group into one amount in
 * the order set by FeeOperationSequenceComparer. GetCalculatedAmount, GetActorDefaultFee,
 * GetFeeImposition and HasAnyImposition call it with narrower arguments (a single date, a null
 * code for all codes, or imposition enforcement on) and then pick a fee or impositions from its
 * result. The report count, load, filter-sync and index methods share BuildFeeReportCriteria,
 * which combines search words, filters and extra criteria into one criteria object or null.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTFee
    {
        /// <summary>
        /// Orders fees from least to most specific owner: fees on other classes first, then
        /// employee, info bureau, client and finally matter fees, with Rank breaking ties inside a
        /// class. GetCalculatedFees sorts ascending with it, so matter fees are applied last in the
        /// fold; GetDefaultFee sorts descending, so matter-level groups come first.
        /// </summary>
        public class FeeOperationSequenceComparer : IComparer<Fee>
        {
            /// <summary>
            /// The class ids are resolved once in the static constructor and shared by every
            /// comparer instance, so the per-group instances created in GetCalculatedFees do not
            /// repeat the lookups.
            /// </summary>
            static int employeeClassId;
            static int[] matterClassIds;
            static int clientClassId;
            static int infobureauClassId;

            static FeeOperationSequenceComparer()
            {
                employeeClassId = ClassIds.Get(typeof(Employee));
                // The list holds the class ids returned for Matter and its derived classes, so a
                // fee attached to any of them gets the matter priority.
                matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true);
                clientClassId = ClassIds.Get(typeof(ClientBO));
                infobureauClassId = ClassIds.Get(typeof(InfoBureau));
            }

            public int Compare(Fee x, Fee y)
            {
                // Priority decides before Rank: a client fee (2) sorts after an employee fee (0)
                // whatever their ranks, while two client fees ranked 5 and 2 come out as 2 then 5.
                var priorityX = GetObjectClassIdPriority(x.ObjectClassId);
                var priorityY = GetObjectClassIdPriority(y.ObjectClassId);

                if (priorityX != priorityY)
                {
                    return priorityX.CompareTo(priorityY);
                }
                else
                {
                    return x.Rank.CompareTo(y.Rank);
                }
            }

            /// <summary>
            /// The matter ids are tested first; any class id outside the four known ones gets -1
            /// and therefore sorts before every known class.
            /// </summary>
            private int GetObjectClassIdPriority(int objectClassId)
            {
                if (matterClassIds.Contains(objectClassId))
                    return 3;
                else if (objectClassId == clientClassId)
                    return 2;
                else if (objectClassId == infobureauClassId)
                    return 1;
                else if (objectClassId == employeeClassId)
                    return 0;

                return -1;
            }
        }

        /// <summary>
        /// Single-date overload: start and end are both set to the given date, so fee and
        /// imposition lifetimes are matched against that single point.
        /// </summary>
        public static List<Fee> GetCalculatedFees(Context context, string code, int employeeId, int matterId, DateTime date, bool enforceImposition = false, bool detailedCalculations = false)
        {
            return GetCalculatedFees(context, code, new int[] { employeeId }, matterId, date, date, enforceImposition, detailedCalculations);
        }

        /// <summary>
        /// Same single-date expansion for several employees; each employee is computed
        /// independently and appended to one list.
        /// </summary>
        public static List<Fee> GetCalculatedFees(Context context, string code, int[] employeeIds, int matterId, DateTime date, bool enforceImposition, bool detailedCalculations)
        {
            return GetCalculatedFees(context, code, employeeIds, matterId, date, date, enforceImposition, detailedCalculations);
        }

        /// <summary>
        /// Range overload for one employee; the id is wrapped in a one-element array.
        /// </summary>
        public static List<Fee> GetCalculatedFees(Context context, string code, int employeeId, int matterId, DateTime? start, DateTime? end, bool enforceImposition, bool detailedCalculations)
        {
            return GetCalculatedFees(context, code, new int[] { employeeId }, matterId, start, end, enforceImposition, detailedCalculations);
        }

        /// <summary>
        /// Returns computed fees for each employee id against one matter and date range. In
        /// non-detailed mode the list holds at most one fee per code and employee, carrying the
        /// folded total in CalculatedAmount. In detailed mode it holds every fee taking part in
        /// each fold, each with its running amount. An employee or matter id of 0 skips loading
        /// that object; its class then gets no matching branch, and fees attached to that class are
        /// excluded.
        /// </summary>
        public static List<Fee> GetCalculatedFees(Context context, string code, int[] employeeIds, int matterId, DateTime? start, DateTime? end, bool enforceImposition, bool detailedCalculations)
        {
            var feesResult = new List<Fee>();
            // Kept for the final imposition filter; the per-employee queries build their own
            // ranges from the same start and end.
            var dateRange = new DateRange(start, end);
            // These are the same class ids the comparer uses; here they tag each object branch of
            // the fee query.
            var employeeClassId = ClassIds.Get(typeof(Employee));
            var matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true);
            var clientClassId = ClassIds.Get(typeof(ClientBO));
            var infobureauClassId = ClassIds.Get(typeof(InfoBureau));
            var matter = matterId != 0 ? Singleton<MatterCreator>.Instance.Create(matterId, context) : null;
            if (matter != null)
            {
                // The actors and classifications of the matter's intervenors are loaded and
                // attached to the matter before the client and info bureau are read from it.
                var rte = matter.Intervenors.LoadRelatedActors(null);
                matter.Intervenors.AssignActors(rte);

                var classifications = matter.Intervenors.LoadRelatedClassifications(null);
                matter.Intervenors.AssignClassifications(classifications);
            }

            // The client and the info bureau come only from the matter. With matterId 0 both are
            // null and fees on their classes are excluded. Matter type 0 means only fees without
            // matter types qualify.
            var client = matter?.GetClientMetaData();
            var infobureau = matter?.InfoBureauRef;
            var matterType = matter?.MatterTypeId ?? 0;

            // The fee level comes from the matter when the matter uses its own level, otherwise
            // from the client. When restriction is on but the level id is null, feeLevelId stays
            // 0: the query then still restricts to the classification level and to level-less
            // fees, and the level check on the representative fee further down is skipped.
            var feeLevelId = 0;
            var restrictFeeLevel = false;
            if (matter != null && matter.UseMatterFeeLevel)
            {
                restrictFeeLevel = matter.RestrictFeeLevel;
                if (restrictFeeLevel)
                {
                    feeLevelId = matter.MatterFeeLevelId ?? 0;
                }
            }
            else
            {
                if (client != null)
                {
                    restrictFeeLevel = client.RestrictFeeLevel;
                    if (restrictFeeLevel)
                    {
                        feeLevelId = client.ClientFeeLevelId ?? 0;
                    }
                }
            }

            // Each employee id runs the whole query and fold separately and adds to the same
            // result list, so two employees can each contribute an entry for the same code.
            foreach (var oneEmployeeId in employeeIds)
            {
                var employee = oneEmployeeId != 0 ? Singleton<EmployeeCreator>.Instance.Create(oneEmployeeId, context) : null;

                // Impositions are read for the matter and this employee. Their lifetime is only
                // filtered when enforceImposition is set, so otherwise an imposition of any
                // lifetime can be attached to a result.
                var feeImpositionCollection = new FeeImpositionCollection(context);
                var feeImpositionCriteria = new Criteria();
                feeImpositionCriteria.Add(
                    c1: new Criterion(
                        MatterEntity.FeeImposition,
                        field: FeeImpositionAttributes.MatterId,
                        criteria: matterId,
                        @operator: Criterion.Operators.Equal
                        ),
                    logicalOperator: Criteria.LogicalOperartors.And
                );
                feeImpositionCriteria.Add(
                    c1: new Criterion(
                        MatterEntity.FeeImposition,
                        field: FeeImpositionAttributes.EmployeeId,
                        criteria: oneEmployeeId,
                        @operator: Criterion.Operators.Equal
                        ),
                    logicalOperator: Criteria.LogicalOperartors.And
                );
                // The true flags are passed through unchanged; the same call builds the fee
                // lifetime filter further down.
                if (enforceImposition)
                {
                    BTCriteria.AddMultiDateRangeCriteria(
                        feeImpositionCriteria, MatterEntity.FeeImposition, LifetimeAttributes.Start, LifetimeAttributes.End, new DateRange(start, end), true, true);
                }

                feeImpositionCollection.Load(feeImpositionCriteria, 0, 0);

                var listOfFees = new FeeCollection(context);
                var feeCriteria = new Criteria();

                // A non-empty code matches fees with that code ignoring case, plus fees with an
                // empty or null code; those code-less fees are later folded into every coded
                // group. With a null or empty code, no code filter is added and fees of all codes
                // load.
                if (!string.IsNullOrEmpty(code))
                {
                    var nameCriteria = new Criteria();
                    nameCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.Code,
                            criteria: code,
                            @operator: Criterion.Operators.EqualIgnoreCase
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                    nameCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.Code,
                            criteria: string.Empty,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                    nameCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.Code,
                            criteria: null,
                            @operator: Criterion.Operators.IsNull
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                    feeCriteria.Add(sc: nameCriteria, logicalOperator: Criteria.LogicalOperartors.And);
                }

                // With restriction on, a fee qualifies when its level is the resolved fee level,
                // the level of the classification item looked up here, or no level at all. Without
                // restriction, the level is not filtered.
                if (restrictFeeLevel)
                {
                    var feeLevelCriteria = new Criteria();
                    if (feeLevelId != 0)
                    {
                        feeLevelCriteria.Add(
                            c1: new Criterion(
                                BusinessEntity.Fee,
                                field: FeeAttributes.LevelId,
                                criteria: feeLevelId,
                                @operator: Criterion.Operators.Equal
                                ),
                            logicalOperator: Criteria.LogicalOperartors.Or
                        );
                    }
                    // The item found here by these fixed arguments is added as an allowed level
                    // only when the lookup returns one.
                    var feeProLevelClassificationItem = BTClassification.GetClassificationItem(context, ClassificationSystemIds.FeeClassification, 0, 1, null);
                    if (feeProLevelClassificationItem != null)
                    {
                        feeLevelCriteria.Add(
                            c1: new Criterion(
                                BusinessEntity.Fee,
                                field: FeeAttributes.LevelId,
                                criteria: feeProLevelClassificationItem.Id,
                                @operator: Criterion.Operators.Equal
                                ),
                            logicalOperator: Criteria.LogicalOperartors.Or
                        );
                    }
                    //Adding fee without level
                    feeLevelCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.LevelId,
                            criteria: null,
                            @operator: Criterion.Operators.IsNull
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                    feeCriteria.Add(sc: feeLevelCriteria, logicalOperator: Criteria.LogicalOperartors.And);
                }

                // A fee qualifies when its matter type ids include the matter's type or are null;
                // with no matter type, only fees with null types pass.
                var matterTypeCriteria = new Criteria();
                if (matterType != 0)
                {
                    matterTypeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.MatterTypeIds,
                            criteria: new[] { matterType },
                            @operator: Criterion.Operators.Overlaps
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                }
                matterTypeCriteria.Add(
                    c1: new Criterion(
                        BusinessEntity.Fee,
                        field: FeeAttributes.MatterTypeIds,
                        criteria: null,
                        @operator: Criterion.Operators.IsNull
                        ),
                    logicalOperator: Criteria.LogicalOperartors.Or
                );
                feeCriteria.Add(sc: matterTypeCriteria, logicalOperator: Criteria.LogicalOperartors.And);

                // Same pattern for employees: a fee passes when it lists this employee or lists no
                // employees at all.
                var employeeCriteria = new Criteria();
                if (oneEmployeeId != 0)
                {
                    employeeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.EmployeeIds,
                            criteria: new[] { oneEmployeeId },
                            @operator: Criterion.Operators.Overlaps
                            ),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );
                }
                employeeCriteria.Add(
                    c1: new Criterion(
                        BusinessEntity.Fee,
                        field: FeeAttributes.EmployeeIds,
                        criteria: null,
                        @operator: Criterion.Operators.IsNull
                        ),
                    logicalOperator: Criteria.LogicalOperartors.Or
                );
                feeCriteria.Add(sc: employeeCriteria, logicalOperator: Criteria.LogicalOperartors.And);

                // The fee's own lifetime must match the requested range, whatever
                // enforceImposition says.
                var rangeCriteria = new Criteria();
                BTCriteria.AddMultiDateRangeCriteria(
                    rangeCriteria, BusinessEntity.Fee, LifetimeAttributes.Start, LifetimeAttributes.End, new DateRange(start, end), true, true);
                feeCriteria.Add(sc: rangeCriteria, logicalOperator: Criteria.LogicalOperartors.And);

                // Each object that is present adds an OR branch matching both its id and its
                // class; each absent object instead adds an AND exclusion of its class. A client
                // fee therefore passes only when it belongs to this matter's client, and all
                // client fees are excluded when there is no client.
                var objectCriteria = new Criteria();
                var oneObjectCriteria = new Criteria();

                if (employee != null)
                {
                    oneObjectCriteria = new Criteria();
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectId,
                            criteria: employee.Id,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: employeeClassId,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    objectCriteria.Add(sc: oneObjectCriteria, logicalOperator: Criteria.LogicalOperartors.Or);
                }
                else
                {
                    feeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: employeeClassId,
                            @operator: Criterion.Operators.NotEqual
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                }

                if (matter != null)
                {
                    oneObjectCriteria = new Criteria();
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectId,
                            criteria: matter.Id,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    // The In operator over the derived ids accepts a fee on the matter's id under
                    // any matter class.
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: matterClassIds,
                            @operator: Criterion.Operators.In
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    objectCriteria.Add(sc: oneObjectCriteria, logicalOperator: Criteria.LogicalOperartors.Or);
                }
                else
                {
                    feeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: matterClassIds,
                            @operator: Criterion.Operators.NotIn
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                }

                if (client != null)
                {
                    oneObjectCriteria = new Criteria();
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectId,
                            criteria: client.Id,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: clientClassId,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    objectCriteria.Add(sc: oneObjectCriteria, logicalOperator: Criteria.LogicalOperartors.Or);
                }
                else
                {
                    feeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: clientClassId,
                            @operator: Criterion.Operators.NotEqual
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                }

                if (infobureau != null)
                {
                    oneObjectCriteria = new Criteria();
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectId,
                            criteria: infobureau.Id,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    oneObjectCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: infobureauClassId,
                            @operator: Criterion.Operators.Equal
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                    objectCriteria.Add(sc: oneObjectCriteria, logicalOperator: Criteria.LogicalOperartors.Or);
                }
                else
                {
                    feeCriteria.Add(
                        c1: new Criterion(
                            BusinessEntity.Fee,
                            field: FeeAttributes.ObjectClassId,
                            criteria: infobureauClassId,
                            @operator: Criterion.Operators.NotEqual
                            ),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );
                }

                // The OR branches are combined into one group and ANDed with the code, level,
                // type, employee and lifetime filters.
                feeCriteria.Add(objectCriteria, Criteria.LogicalOperartors.And);

                // Limit and offset are both 0 here, as in every load call in this file.
                listOfFees.Load(feeCriteria, 0, 0);

                // Union of the classification item ids of the employee, the matter and the client;
                // the info bureau adds none.
                var currentClassifications = new HashSet<int>();

                if (employee != null)
                {
                    currentClassifications.AddRange(employee.Classifications.Select(x => x.ClassificationItemId)
                    );
                }

                if (matter != null)
                {
                    currentClassifications.AddRange(matter.Classifications.Select(x => x.ClassificationItemId)
                    );
                }

                if (client != null)
                {
                    currentClassifications.AddRange(client.Classifications.Select(x => x.ClassificationItemId)
                    );
                }

                // Code-less fees form no group of their own; they join every coded group.
                // emptyFees is a deferred query and is evaluated again for each group.
                var emptyFees = listOfFees.Where(x => string.IsNullOrEmpty(x.Code));
                var filteredList = listOfFees.Where(x => !string.IsNullOrEmpty(x.Code)).GroupBy(x => x.Code);

                foreach (var group in filteredList)
                {
                    // A fee survives only when every classification it carries is among the
                    // current ones; a fee with no classifications always survives. For example,
                    // with current ids {4, 7}, a fee classified {4} passes and one classified {4,
                    // 9} is dropped.
                    var filteredFees = group.Concat(emptyFees)
                        .Where(x => x.Classifications.All(y => currentClassifications.Any(z => z == y.ClassificationItemId))).ToList();

                    var comparer = new FeeOperationSequenceComparer();
                    var orderedFees = filteredFees.OrderBy(x => x, comparer).ToList();
                    // The reset point is the last Fixed fee that has a code. Everything sorted
                    // before it is discarded, because a Fixed step replaces the running value
                    // anyway. Code-less Fixed fees never act as the reset point, and a group
                    // without a coded Fixed fee yields nothing.
                    var lastResetFee = orderedFees.FindLastIndex(x => x.Operation == FeeOperation.Fixed && !string.IsNullOrEmpty(x.Code));

                    if (lastResetFee != -1)
                    {
                        if (lastResetFee > 0)
                        {
                            orderedFees = orderedFees.Skip(lastResetFee).ToList();
                        }
                        // The fold starts from zero in comparer order. For example, employee Fixed
                        // 100, then client Percent 10, then matter Addition 5 gives 100, then 100
                        // × (10 + 100) / 100 = 110, then 115. A code-less Fixed fee after the
                        // reset point replaces the running value, and any other operation value
                        // leaves it unchanged.
                        decimal result = decimal.Zero;

                        foreach (var fee in orderedFees)
                        {
                            switch (fee.Operation)
                            {
                                case FeeOperation.Fixed:
                                    result = fee.Amount;
                                    break;
                                case FeeOperation.Multiplication:
                                    result *= fee.Amount;
                                    break;
                                case FeeOperation.Percent:
                                    result *= (((fee.Amount + 100) / 100));
                                    break;
                                case FeeOperation.Addition:
                                    result += fee.Amount;
                                    break;
                            }
                            // In detailed mode each fee records the value reached at its own step,
                            // so the last fee of a group carries the group total.
                            if (detailedCalculations)
                            {
                                fee.CalculatedAmount = result;
                                feesResult.Add(fee);
                            }
                        }
                        if (!detailedCalculations)
                        {
                            // After the skip, the first fee is the reset fee itself, so it stands
                            // for the group. When lastResetFee is 0, nothing was skipped and index
                            // 0 is already that fee.
                            var firstFee = orderedFees.FirstOrDefault();
                            if (firstFee != null)
                            {
                                // When a fee level is in force, a group whose reset fee sits on
                                // another level (the classification level or none) is dropped, and
                                // continue moves on to the next code group.
                                if (feeLevelId != 0 && firstFee.LevelId != feeLevelId)
                                {
                                    continue;
                                }
                                firstFee.CalculatedAmount = result;
                                firstFee.CalculatedEmployee = employee;
                                firstFee.CalculatedMatter = matter;
                                // The imposition is matched on exact code equality. Among several
                                // impositions with that code, the first one loaded is taken; when
                                // none matches, the value is null.
                                firstFee.CalculatedFeeImposition = feeImpositionCollection.FirstOrDefault(x => x.FeeCode == firstFee.Code);
                                feesResult.Add(firstFee);
                            }
                        }
                    }
                }
            }

            // Applied once over all employees. If any result has an imposition alive over the
            // requested range, only those results are kept. If none does, everything is dropped
            // when the matter restricts impositions; otherwise the list is returned unfiltered.
            if (enforceImposition)
            {
                if (feesResult.Any(x => x.CalculatedFeeImposition != null && x.CalculatedFeeImposition.IsAlive(dateRange)))
                    feesResult = feesResult.Where(x => x.CalculatedFeeImposition != null && x.CalculatedFeeImposition.IsAlive(dateRange))
                        .ToList();
                else if (matter != null && matter.RestrictFeeImposition)
                    feesResult = new List<Fee>();
            }

            return feesResult;
        }

        /// <summary>
        /// Uses the single-date, non-detailed path without enforcement and picks the result whose
        /// Code equals feeCode exactly and case-sensitively, although the query matched ignoring
        /// case. It returns 0 when nothing matches. A null or empty feeCode loads all codes but
        /// matches none of them, since every non-detailed result has a code, so the result is 0.
        /// </summary>
        public static decimal GetCalculatedAmount(Context context, string feeCode, DateTime date, int employeeId, int matterId)
        {
            var fees = GetCalculatedFees(context, feeCode, employeeId, matterId, date, false, false);
            var fee = fees.FirstOrDefault(x => x.Code == feeCode);
            return fee?.CalculatedAmount ?? decimal.Zero;
        }

        /// <summary>
        /// Looks up an employee's fees by code pattern, upper-casing the code for the Like match.
        /// When the code is blank or the lookup finds nothing, it falls back to every fee of that
        /// employee, so a loaded collection is returned in both cases.
        /// </summary>
        public static IEnumerable<Fee> GetFeeFromCode(string code, int employeeId, Context context)
        {
            FeeCollection fees = null;
            if (!string.IsNullOrWhiteSpace(code))
            {
                var criteria = new Criteria();
                criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.Code, code.ToUpper(), Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, employeeId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                fees = new FeeCollection(context);
                fees.Load(criteria, 0, 0);
                if(fees.Count > 0)
                {
                    return fees;
                }
            }
            fees = new FeeCollection(context);
            fees.Load(new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, employeeId, Criterion.Operators.Equal), 0, 0);
            return fees;
        }

        /// <summary>
        /// Loads all of the employee's fees and filters them by level in memory; the returned
        /// sequence is deferred and evaluated when enumerated.
        /// </summary>
        public static IEnumerable<Fee> GetFeeFromLevelId(int levelId, int employeeId, Context context)
        {
            var fees = new FeeCollection(context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, employeeId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            fees.Load(criteria, 0, 0);
            return fees.Where(x => x.LevelId == levelId);
        }

        /// <summary>
        /// Passes matter id 0, so no matter, client or info bureau is loaded, and the object branch
        /// only admits fees attached to the employee.
        /// </summary>
        public static Fee GetActorDefaultFee(int actorId, DateTime date, Context context)
        {
            return GetActorDefaultFee(context, 0, actorId, date);
        }

        /// <summary>
        /// Resolves the actor to an employee; an id of 0 or less yields null. Fees are computed for
        /// all codes with imposition enforcement on, at occuredOn or the current time, and then
        /// reduced to one by GetDefaultFee.
        /// </summary>
        public static Fee GetActorDefaultFee(Context context, int matterId, int actorId, DateTime? occuredOn)
        {
            var employeeId = BTEmployee.GetEmployeeIdFromActorId(actorId, context);
            if (employeeId > 0)
            {
                return GetDefaultFee(GetCalculatedFees(context, null, employeeId, matterId, occuredOn ?? DateTime.Now, true, false));
            }
            return null;
        }

        /// <summary>
        /// A lone fee is returned as is. Otherwise only fees whose level belongs to the fee
        /// classification system count. They are grouped by object class, and the group with the
        /// most specific class (matter, then client, info bureau, employee) is taken; it must hold
        /// exactly one fee. Null input, no such fees, or several fees in the top group give null.
        /// </summary>
        public static Fee GetDefaultFee(IEnumerable<Fee> fees)
        {
            if (fees != null)
            {
                if (fees.Count() == 1)
                {
                    return fees.FirstOrDefault();
                }
                var comparer = new BTFee.FeeOperationSequenceComparer();

                var medianLevelFees = fees
                    .Where(x => x.Level != null && x.Level.SystemId == (int)ClassificationSystemIds.FeeClassification)
                    .GroupBy(x => x.ObjectClassId)
                    .OrderByDescending(x => x.First(), comparer)
                    .ToList();

                if (medianLevelFees.Any())
                {
                    var firstFee = medianLevelFees.First();
                    if (firstFee.Count() == 1)
                    {
                        return firstFee.First();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the fee imposition for the specified employee, at the specified matter or date.
        /// </summary>
        /// <param name="context">The Context.</param>
        /// <param name="matterId">Filter: the matter id.</param>
        /// <param name="employeeId">Filter: the employee id.</param>
        /// <param name="occuredOn">Filter: the occured on date.</param>
        /// <returns>A list of valid fee impositioins</returns>
        public static List<FeeImposition> GetFeeImposition(Context context, int matterId, int employeeId, DateTime? occuredOn)
        {
            // Start and end are both occuredOn; a null occuredOn sends null for both into the
            // range.
            return GetFeeImposition(context, matterId, employeeId, occuredOn, occuredOn);
        }

        /// <summary>
        /// Gets the fee imposition for the specified employee, at the specified matter or date.
        /// </summary>
        /// <param name="context">The Context.</param>
        /// <param name="matterId">Filter: the matter id.</param>
        /// <param name="employeeId">Filter: the employee id.</param>
        /// <param name="start">Filter: the start date.</param>
        /// <param name="end">Filter: the end date.</param>
        /// <returns>A list of valid fee impositioins</returns>
        public static List<FeeImposition> GetFeeImposition(Context context, int matterId, int employeeId, DateTime? start, DateTime? end)
        {
            // Enforcement is on, so impositions are loaded for the range, and the results are
            // already narrowed to fees with a live imposition when any exists. The attached
            // impositions are then collected and sorted by Start.
            var fees = GetCalculatedFees(context, null, employeeId, matterId, start, end, true, false);

            if (fees == null) return null;

            return fees.Where(x => x.CalculatedFeeImposition != null).Select(x => x.CalculatedFeeImposition).OrderBy(x => x.Start).ToList();
        }

        /// <summary>
        /// Reports whether any employee linked to the matter's actors has a fee valid at the
        /// current time with a matching imposition. Enforcement is off, so the impositions
        /// themselves are not filtered by date. Returns false when the matter has no actors or none
        /// of them maps to an employee.
        /// </summary>
        public static bool HasAnyImposition(Context context, int matterId)
        {
            #region load all the actors from that particular matter and get there employees

            var loader = new IndexedMatterActorCollection(context);
            // Actor ids are read from the indexed matter-actor data filtered by matter id; the
            // employees are then selected by those actor ids in one In query.
            var actorIds = loader.GetIds(IndexedMatterActorAttributes.ActorId, new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, matterId, Criterion.Operators.Equal), true);

            var employeeLoader = new EmployeeCollection(context);
            if (actorIds != null && actorIds.Count > 0)
            {
                var employeeIds = employeeLoader.GetIds(StandardAttributes.Id, new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In), true);

                if (employeeIds != null && employeeIds.Count > 0)
                {
                    // All employees go through one call, so a single matching fee for any of them
                    // is enough for true.
                    var fees = GetCalculatedFees(context, null, employeeIds.ToArray(), matterId, DateTime.Now, false, false);

                    if (fees.Any(x => x.CalculatedFeeImposition != null)) return true;
                }
            }


            #endregion

            return false;
        }

        #region fee report

        /// <summary>
        /// Counts the number of fees.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="searchWords">The terms used by the quick search function.</param>
        /// <param name="filters">Database filters.</param>
        /// <param name="additionalCriteria">Extra criteria for loading.</param>
        /// <returns>The count.</returns>
        public static long CountFeeReport(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // Count and load use the same criteria builder, so for the same inputs they apply the
            // same filter; the count ignores paging.
            var report = new FeeReport(context);
            var criteria = BuildFeeReportCriteria(context, searchWords, filters, additionalCriteria);

            return report.QueryCount(criteria);
        }

        /// <summary>
        /// Loads the fees into a report object.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sortDescriptor">Sort descriptor.</param>
        /// <param name="searchWords">The terms used by the quick search function.</param>
        /// <param name="filters">Database filters.</param>
        /// <param name="additionalCriteria">Extra criteria for loading.</param>
        /// <param name="attributes">Desired fields attributes.</param>
        /// <param name="limit">Limit: use it to perform pagination. </param>
        /// <param name="offset">Offset: use it to skip the n first records.</param>
        /// <returns>A FeeReport object.</returns>
        public static FeeReport LoadFeeReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            // The sort descriptor is set before the query runs. With attributes, only those fields
            // are queried, otherwise full rows are loaded; in both calls offset comes before
            // limit. Any status other than Success makes the method return null.
            var obj = new FeeReport(context);
            var criteria = BuildFeeReportCriteria(context, searchWords, filters, additionalCriteria);
            obj.SortDescriptor = sortDescriptor;

            var status = Status.Success;
            if (attributes != null)
            {
                status = obj.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = obj.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                obj = null;
            }

            return obj;
        }

        /// <summary>
        /// Builds a fee report criteria object from its parts.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="searchWords">The terms used by the quick search function.</param>
        /// <param name="filters">Database filters.</param>
        /// <param name="additionalCritria">Extra criteria for loading.</param>
        /// <returns>The criteria, or null when it is empty.</returns>
        public static Criteria BuildFeeReportCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Each non-blank search word becomes its own group matching Code, Description or
            // ObjectName with Like, and the groups are ANDed, so every word must hit at least one
            // field. For the words abc and x the result is (Code like abc or Description like abc
            // or ObjectName like abc) and the same group for x. Blank and null words are skipped.
            var criteria = new Criteria();

            // search terms
            if (searchWords != null)
            {
                foreach (var item in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var subCriteria = new Criteria();

                    subCriteria.Add(
                        c1: new Criterion(
                            field: FeeReportAttributes.Code,
                            criteria: item,
                            @operator: Criterion.Operators.Like),
                        logicalOperator: Criteria.LogicalOperartors.And
                    );

                    subCriteria.Add(
                        c1: new Criterion(
                            field: FeeReportAttributes.Description,
                            criteria: item,
                            @operator: Criterion.Operators.Like),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );

                    subCriteria.Add(
                        c1: new Criterion(
                            field: FeeReportAttributes.ObjectName,
                            criteria: item,
                            @operator: Criterion.Operators.Like),
                        logicalOperator: Criteria.LogicalOperartors.Or
                    );

                    criteria.Add(subCriteria, logicalOperator: Criteria.LogicalOperartors.And);
                }
            }

            // filters
            if (filters != null)
            {
                // Filters and additional criteria are each ANDed as one group after the
                // search-word groups.
                criteria.Add(filters.ToCriteria(), logicalOperator: Criteria.LogicalOperartors.And);
            }

            // additional criteria
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, logicalOperator: Criteria.LogicalOperartors.And);
            }

            // An empty builder gives null, and the report methods hand that null straight to the
            // report.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Syncs the fee report filters with the database.
        /// </summary>
        public static void SyncFeeReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // could have acess
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Fee), BTFeaturePermission.Actions.Read, context))
            {
                // get the collector
                var dac = new DAFeeReport(context.Storage);
                // Runs only when the caller could have read access to fees; otherwise nothing
                // happens. The data access object gets the culture's two-letter language code
                // before syncing. By default the criteria are built from search words and
                // additional criteria only, leaving the filters out; passing false for
                // syncWithSearchWordsOnly includes them.
                dac.Language = context.Culture.TwoLetterISOLanguageName;

                // build the whole filter criteria first
                var criteria = BuildFeeReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                // do the sync job
                BTFilter.SyncFilters(dac, criteria, filters, context);
            }
        }

        /// <summary>
        /// Returns the ids of report rows that match selectionCriteria within the report criteria,
        /// with the sort descriptor applied.
        /// </summary>
        public static List<int> GetFeeReportIndexes(Context context, ICriteria selectionCriteria, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            var obj = new FeeReport(context);

            var criteria = BuildFeeReportCriteria(context, searchWords, filters, additionalCriteria);
            obj.SortDescriptor = sortDescriptor;

            return obj.GetIndexes(selectionCriteria, criteria, null);
        }

        /// <summary>
        /// Turns a selection of ids into an In criterion, or NotIn when exclude is set. A null or
        /// empty selection gives null even with exclude. The report variant omits the entity, so it
        /// targets the report's own Id field.
        /// </summary>
        public static ICriteria GetFeeSelectionCriteria(int[] selectedIds, bool exclude, bool useReportAttributes = false)
        {
            if (selectedIds != null && selectedIds.Length > 0)
            {
                if (useReportAttributes)
                {
                    return new Criterion(field: StandardAttributes.Id, criteria: selectedIds, @operator: exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
                }
                else
                {
                    return new Criterion(BusinessEntity.Fee, StandardAttributes.Id, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
                }
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
