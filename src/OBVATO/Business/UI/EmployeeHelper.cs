/*
 * Opens dialogs for picking employees, stenography items and fees, and the dialog for editing an
 * employee, then returns what the user chose. Each method builds Criteria from the Context, loads
 * a collection and passes it to a report or selection view. The view's ShowDialog result decides
 * whether a selection comes back; otherwise the method returns null or an empty list.
 * PermissionManager checks run before any dialog opens, and refusals are shown through JCMsgBox.
 * The employee and fee pickers can skip the dialog when the search narrows the data to a single
 * match.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public static class EmployeeHelper
    {
        /// <summary>
        /// Edit employee and display employee matter
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="context"></param>
        public static void EditEmployee(int employeeId, Context context)
        {
            // The employee is loaded through the creator singleton; if Create gives null, the
            // overload below returns without any message.
            Employee employee = EmployeeCreator.Instance.Create(employeeId, context);
            EditEmployee(employee);
        }

        /// <summary>
        /// Edit employee and display employee matter
        /// </summary>
        /// <param name="employee"></param>
        public static void EditEmployee(Employee employee)
        {
            if (employee == null)
                return;

            Context context = employee.Context;

            // Both refusals show the same InvalidUpdateRight message under the Employees title and
            // return before BTMatter is called, so a refused user never gets a matter.
            if (!PermissionManager.Instance.HasAccess(-722, 1, context))
            {
                JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(Status.InvalidUpdateRight),
                    UIStrings.Employees);
                return;
            }

            RestrictionLevel restriction = context.GetCurrentRestrictionEmployee();
            // Under a restriction level, only employees whose ActorId is among the restriction's
            // actor ids may be edited; RestrictionLevel.None skips this lookup.
            if (restriction != RestrictionLevel.None)
            {
                if (!PermissionManager.Instance.GetActorIdsFromRestriction(restriction, context).Contains(employee.ActorId))
                {
                    JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(Status.InvalidUpdateRight),
                        UIStrings.Employees);
                    return;
                }
            }

            EmployeeMatter empoyeeMatter;
            // The employee's matter comes from BTMatter; only Status.Ok opens it by id, and any
            // other status is shown as its status string.
            Status status = BTMatter.CreateOrGetEmployeeMatter(employee, out empoyeeMatter);
            if (status == Status.Ok)
            {
                MatterHelper.EditMatter(empoyeeMatter.Id, context);
            }
            else
            {
                JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(status), UIStrings.Employees);
            }
        }

        /// <summary>
        /// Choose an employee
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="context"></param>
        /// <param name="returnSingleResult"></param>
        /// <returns></returns>
        public static int? SelectEmployeeFromTimeSheet(string searchedName, EmployeeViewType viewType,
            Context context, bool returnSingleResult = true)
        {
            // CurrentUser returns the signed-in user's actor id before any permission check or
            // dialog.
            if (viewType == EmployeeViewType.CurrentUser)
                return context.GetCurrentUserActorId();

            // Every other view type needs this access; without it an InvalidReadRights error with
            // an empty title is shown and null is returned.
            if (!PermissionManager.Instance.HasAccess(-209, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights, "");
                return null;
            }

            if (viewType == EmployeeViewType.Team)
            {
                // A blank Employee is filled by loading the record whose ActorId is the current
                // user's; a failed load or no colleagues opens no dialog and ends in null.
                Employee employee = new Employee(0, context);
                Status status = employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId,
                    context.GetCurrentUserActorId()));
                if (status == Status.Ok)
                {
                    if (employee.Colleagues.Any())
                    {
                        // The In criterion matches on Id, so the list holds distinct colleague
                        // EmployeeId values plus the user's own Id. Example: colleagues 5, 7, 5
                        // and own Id 3 give [5, 7, 3].
                        List<int> actorIds = employee.Colleagues.Select(x => x.EmployeeId).Distinct().ToList();
                        actorIds.Add(employee.Id);

                        Criterion searchCriterion = new Criterion(BusinessEntity.Employee, StandardAttributes.Id,
                            actorIds.ToArray(), Criterion.Operators.In);

                        EmployeeReportView view = new EmployeeReportView(searchCriterion, context, null, false);
                        view.InitializeAsync();
                        // This branch has no single-match shortcut: searchedName only pre-fills
                        // the filter, and the dialog always opens.
                        view.Filter = searchedName;
                        view.CloseOnSelect = true;
                        bool selected = view.ShowDialog();
                        if (selected)
                        {
                            Employee employeeSelected = view.GetSelectedEmployee();
                            if (employeeSelected != null)
                                return employeeSelected.ActorId;
                        }
                    }
                }
            }
            else
            {
                Criteria criteria = new Criteria();

                // A missing bureau, or any other view type, leaves the criteria empty, so all
                // employees load.
                if (viewType == EmployeeViewType.InfoBureau)
                {
                    InfoBureau infoBureau = context.GetCurrentInfoBureau();
                    if (infoBureau != null)
                        criteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, infoBureau.Id));
                }

                var employees = new EmployeeCollection(context);
                employees.Load(criteria);

                // The indexed actor search is limited to the loaded employees' actor ids and to
                // names containing searchedName. Exactly one hit returns its Id with no dialog;
                // zero or several hits fall through to the dialog.
                if (returnSingleResult && string.IsNullOrEmpty(searchedName) == false)
                {
                    int[] actorsId = employees.Select(x => x.ActorId).ToArray();
                    var indexer = new IndexedActorCollection();
                    var indexerCriteria = new Criteria();
                    indexerCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorsId, Criterion.Operators.In));
                    indexerCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchedName, Criterion.Operators.Contains));
                    indexer.Load(indexerCriteria);

                    if (indexer.Count() == 1)
                        return indexer.First().Id;
                }

                EmployeeReportView view = new EmployeeReportView(criteria, context, null, false);
                view.InitializeFind();
                view.Filter = searchedName;
                bool selected = view.ShowDialog();
                if (selected)
                {
                    Employee employeeSelected = view.GetSelectedEmployee();
                    if (employeeSelected != null)
                        return employeeSelected.ActorId;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the Ids of employees based on the restriction level
        /// </summary>
        public static IEnumerable<int> SelectEmployeesWithRestriction(Context context, RestrictionLevel restriction)
        {
            var criteria = new Criteria();

            // With RestrictionLevel.None the criteria stay empty and every employee is offered.
            if (restriction != RestrictionLevel.None)
            {
                IEnumerable<int> ids = PermissionManager.Instance.GetActorIdsFromRestriction(restriction, context);
                criteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, ids.ToArray(), Criterion.Operators.In));
            }

            var employees = new EmployeeCollection(context);
            employees.Load(criteria);

            EmployeeReportView view = new EmployeeReportView(criteria, context, null, false)
            {
                AllowSelectionMultiple = true
            };
            view.InitializeFind();
            
            // Null, not an empty sequence, comes back when the dialog is cancelled or confirmed
            // with nothing selected, so callers must check for null.
            if (view.ShowDialog() && view.GetSelectedEmployees().Count > 0)
            {
                return view.GetSelectedEmployees().Select(x => x.ActorId);
            }

            return null;
        }

        public static IEnumerable<Stenography> SelectStenographyItems(Context context)
        {
            var coll = new StenographyCollection(context);
            // Only stenography records whose Status is not null are offered.
            coll.Load(new Criterion(BusinessEntity.Stenography, StenographyAttributes.Status,
                null, Criterion.Operators.IsNotNull));

            var stenographyModel = new JCStenographyManageCollectionModel(coll, context, null, false, false, true);
            stenographyModel.InitializeFind();
            stenographyModel.AllowSelectionMultiple = true;

            var dialogResult = stenographyModel.ShowDialog();
            // A cancelled dialog yields an empty list rather than null.
            if (dialogResult)
                return stenographyModel.SelectedItems.Cast<Stenography>().ToList();

            return new List<Stenography>();
        }

        /// <summary>
        /// Allow to pick a Fee from the code with a List<Fee> or by searching
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchString"></param>
        /// <param name="returnSingleResult"></param>
        /// <returns></returns>
        public static Fee LookForSimilarFeeCode(Context context, string searchString, int? employeeId, bool returnSingleResult = true)
        {
            Fee selectedFee = null;
            FeeCollection fees = new FeeCollection(context);

            // GetValueOrDefault treats both null and 0 as no employee, which loads every fee.
            if (employeeId.GetValueOrDefault() != 0)
            {
                fees.Load(new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, employeeId.Value));
            }
            else
                fees.Load();

            var fLookup = new FeeSelectionCollectionView(fees, context);
            fLookup.Filter = searchString;
            fLookup.UpdateFilter();

            // Without showing a dialog, this returns the only item when the filtered view holds
            // exactly one, or else the first fee whose Code equals searchString after ToUpper on
            // both. Example: "abc" matches code "ABC" even when the filter left several items.
            if (returnSingleResult)
            {
                var fCollection = fLookup.CollectionView as System.Windows.Data.CollectionView;
                if (fCollection.Count == 1)
                {
                    return fCollection.GetItemAt(0) as Fee;
                }

                if (string.IsNullOrEmpty(searchString) == false)
                {
                    var filteredFee = fees.FirstOrDefault(x => x.Code.ToUpper() == searchString.ToUpper());
                    if (filteredFee != null)
                        return filteredFee;
                }
            }

            // A cancelled dialog, or a selected item that is not a Fee, leaves the result null.
            if (fLookup.ShowDialog())
            {
                if (fLookup.SelectedItem != null && fLookup.SelectedItem is Fee)
                    selectedFee = fLookup.SelectedItem as Fee;
            }

            return selectedFee;
        }
    }
}
