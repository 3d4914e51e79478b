/*
 * Builds the change-log entry for one Fee, filed under the object that owns the fee rather than
 * under the fee itself. StartAudit resets the shared fields, runs CanHandle, chooses create,
 * update or delete, and for a non-delete lets DoAudit fill m_Details from the fee's tracked
 * attribute changes and then its classification collection. EndAudit reads the same fields later
 * and passes them to BTBusinessObjectLogging.LogAction together with the owner's class id, entity
 * name and ObjectId. Id list attributes are split into one detail per added or removed id instead
 * of one detail per attribute.
 */
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Collects audit details for one Fee and logs them against the object the fee belongs to,
    /// using ObjectClassId and ObjectId. StartAudit must run first.
    /// </summary>
    public class HandleFeeLogging
    {
       
        /// <summary>
        /// The fee being audited. EndAudit reads its ObjectClassId and ObjectId, so they must still
        /// describe the owner when EndAudit runs.
        /// </summary>
        Fee m_Fee;
        /// <summary>
        /// Null means this fee is not audited and EndAudit logs nothing. Otherwise it holds the
        /// base details first and the classification details after them, in the order DoAudit calls
        /// the steps.
        /// </summary>
        List<BOLoggingDetailData> m_Details;
        /// <summary>
        /// Only meaningful while m_Details is not null. It becomes the entry's action and is also
        /// copied onto each base attribute detail.
        /// </summary>
        LoggingActions m_Action;
        public void StartAudit(Fee fee)
        {
            m_Fee = fee;
            // Reset before the check, so an instance reused for a fee that fails CanHandle does
            // not log the previous fee's details.
            m_Details = null;
            if (CanHandle() == false)
            {
                return;
            }
            m_Details = new List<BOLoggingDetailData>();

            // IsDeleted is checked before IsNew, so a fee that is new and deleted in the same unit
            // of work is logged as a delete.
            if (m_Fee.IsDeleted)
            {
                m_Action = LoggingActions.GenericDelete;
            }
            else
            {
                m_Action = m_Fee.IsNew ? LoggingActions.GenericCreate : LoggingActions.GenericUpdate;
            }
            DoAudit();
        }
        /// <summary>
        /// An update that yields no details is not logged and still reports success. Create and
        /// delete are always logged. entityValue is always empty.
        /// </summary>
        public Status EndAudit()
        {
            if (m_Details == null)
            {
                return Status.Success;
            }

            int? entityId;
            string entityName = string.Empty;
            string entityValue = string.Empty;

            // The fee's ObjectClassId names the owner's type, and its name is looked up from that
            // class id. ObjectId then identifies the owner row, so the entry appears in the
            // owner's history.
            entityId = new int?(m_Fee.ObjectClassId);
            entityName = BTBusinessObjectLogging.GetEntityName(m_Fee.Context, entityId.Value);
            int? entityObjectId = m_Fee.ObjectId;

            // m_Details is only set when CanHandle passed in StartAudit. If that check failed,
            // EndAudit has already returned above without logging.
            if (m_Action == LoggingActions.GenericUpdate && m_Details.Count == 0)
            {
                return Status.Success;
            }

            Status result = BTBusinessObjectLogging.LogAction(m_Action, m_Fee, m_Details, entityId, entityObjectId, entityName, entityValue);
            return result;
        }
        /// <summary>
        /// Returns false as soon as one check fails: logging disabled for the context, an unchanged
        /// fee, or an import or migration context. Only when all three pass does StartAudit create
        /// m_Details.
        /// </summary>
        private bool CanHandle()
        {
            if (BTBusinessObjectLogging.IsLoggingAllowed(m_Fee.Context) == false)
            {
                return false;
            }

            if (m_Fee.IsDirty == false)
            {
                return false;
            }
            if (m_Fee.Context.IsImportOrMigration())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// A delete records no field-level details.
        /// </summary>
        private void DoAudit()
        {
            if (m_Action == LoggingActions.GenericDelete)
            {
                return;
            }

            // Base details are added before classification details, and the logged list keeps this
            // order.
            SynchronizeLoggingBase();
            SynchronizeLoggingClassification();
        }
        private void SynchronizeLoggingBase()
        {
            // The change keys are cast to FeeAttributes below, so this tracker is expected to hold
            // only fee attributes.
            IReadOnlyDictionary<Enum, Change> changes = m_Fee.Tracker.CastTo<BOChangeTracker>().Changes;

            if (changes != null && changes.Count > 0)
            {
                foreach (KeyValuePair<Enum, Change> change in changes)
                {
                    // Attributes listed in AttributesNotToTrack produce no detail and are not
                    // handed to the id list helpers either.
                    if (!m_Fee.AttributesNotToTrack.Contains(change.Key))
                    {
                        BOLoggingDetailData details = new BOLoggingDetailData();

                        #region BoProperty
                        // ObjectId is resolved with the fee's current ObjectClassId for both the
                        // old and new id. Object ends up as the new object when there is one,
                        // otherwise the old one. No PropertyId is set in this branch.
                        if ((FeeAttributes)change.Key == FeeAttributes.ObjectId)
                        {
                            BusinessObject initialObject = null;
                            BusinessObject newObject = null;
                            // An initial id of 0 means the fee had no previous owner, so no lookup
                            // is made and OldValue stays null.
                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialObject = BTClassId.GetBusinessObject(m_Fee.ObjectClassId, change.Value.Initial.CastTo<int>(), m_Fee.Context);
                                details.Object = initialObject;
                            }
                            if (change.Value.New.CastTo<int>() != 0)
                            {
                                newObject = BTClassId.GetBusinessObject(m_Fee.ObjectClassId, change.Value.New.CastTo<int>(), m_Fee.Context);
                                details.Object = newObject;
                            }

                            details.OldValue = initialObject != null ? BTClassId.GetDisplayStringValue(initialObject) : null;
                            details.NewValue = newObject != null ? BTClassId.GetDisplayStringValue(newObject) : null;
                            details.PropertyName = "Parent";
                            // Unlike the other branches, this detail is filed under the owner's
                            // class id instead of the Fee class id.
                            details.ObjectClassId = m_Fee.ObjectClassId;
                        }
                        else if ((FeeAttributes)change.Key == FeeAttributes.LevelId)
                        {
                            ClassificationItem initialState = null;

                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                // The old level is loaded by its id as a ClassificationItem, while
                                // the new text comes from the fee's current Level. Both sides are
                                // shown by StringValue.
                                initialState = (ClassificationItem)BTClassId.GetBusinessObject(ClassIds.Get(typeof(ClassificationItem)), change.Value.Initial.CastTo<int>(), m_Fee.Context);
                            }

                            details.OldValue = initialState != null ? initialState.StringValue?.ToString() : null;
                            details.NewValue = m_Fee.Level?.StringValue?.ToString();
                            details.PropertyId = (int)FeeAttributes.LevelId;
                            details.PropertyName = $"Level";
                            details.ObjectClassId = ClassIds.Get(typeof(Fee));
                        }
                        else if ((FeeAttributes)change.Key == FeeAttributes.EmployeeIds)
                        {
                            // Employee and matter type id lists are logged per item by the
                            // helpers. continue skips the shared detail added at the end of the
                            // loop.
                            SynchronizeLoggingEmployees(change);
                            continue;
                        }
                        else if ((FeeAttributes)change.Key == FeeAttributes.MatterTypeIds)
                        {
                            SynchronizeLoggingMatterTypes(change);
                            continue;
                        }
                        else
                        {
                            // Any other attribute is logged with the ToString of its raw values
                            // and the enum description as its name.
                            details.OldValue = change.Value.Initial?.ToString();
                            details.NewValue = change.Value.New?.ToString();
                            details.PropertyId = change.Key.CastTo<int>();
                            details.PropertyName = change.Key.GetEnumDescription();
                            details.ObjectClassId = ClassIds.Get(typeof(Fee));
                        }
                        #endregion

                        // Here the action is create or update, because DoAudit returns before this
                        // method for a delete.
                        details.Action = m_Action;
                        // Keeps the parent object set above for an ObjectId change. Every other
                        // detail points at the fee.
                        if ((FeeAttributes)change.Key != FeeAttributes.ObjectId)
                        {
                            details.Object = m_Fee;
                        }
                        m_Details.Add(details);
                    }
                }
            }
        }
        /// <summary>
        /// Compares the old and new id arrays as sets. Ids only in the old array become deletes,
        /// and ids only in the new array become creates. Example: the change {1,2} to {2,3} logs a
        /// delete for 1 and a create for 3. Ids that no longer resolve to an employee are skipped.
        /// </summary>
        private void SynchronizeLoggingEmployees(KeyValuePair<Enum, Change> change)
        {
            // A null side becomes an empty array, so every id on the other side counts as a
            // change. Example: null to {4} gives no deletes and one create for 4.
            int[] initialList = change.Value.Initial != null ? change.Value.Initial.CastTo<int[]>() : new int[] { };
            int[] newList = change.Value.New != null ? change.Value.New.CastTo<int[]>() : new int[] { };

            if (initialList != null)
            {
                foreach (int initialId in initialList)
                {
                    // Each id is checked on its own, so duplicates repeat. Example: {5,5} to {}
                    // logs two deletes for 5.
                    if (newList == null || newList.Contains(initialId) == false)
                    {
                        // The id is turned into an Employee through the shared creator. A null
                        // result skips the id, so it leaves no detail.
                        Employee employee = Singleton<EmployeeCreator>.Instance.Create(initialId, m_Fee.Context);
                        if (employee != null)
                        {
                            BOLoggingDetailData details = new BOLoggingDetailData();

                            details.ObjectClassId = ClassIds.Get(typeof(Employee));
                            details.Object = employee;

                            // A delete detail fills OldValue only and leaves NewValue unset. The
                            // create pass below does the reverse.
                            details.OldValue = BTClassId.GetDisplayStringValue(employee);
                            details.PropertyId = (int)FeeAttributes.EmployeeIds;
                            details.PropertyName = "Employee";
                            details.Action = LoggingActions.GenericDelete;

                            m_Details.Add(details);
                        }
                    }
                }
            }
            if (newList != null)
            {
                // Second pass: ids present only in the new array are logged as creates, after all
                // deletes.
                foreach (int newId in newList)
                {
                    if (initialList == null || initialList.Contains(newId) == false)
                    {
                        Employee employee = Singleton<EmployeeCreator>.Instance.Create(newId, m_Fee.Context);
                        if (employee != null)
                        {
                            BOLoggingDetailData details = new BOLoggingDetailData();

                            details.ObjectClassId = ClassIds.Get(typeof(Employee));
                            details.Object = employee;

                            details.NewValue = BTClassId.GetDisplayStringValue(employee);
                            details.PropertyId = (int)FeeAttributes.EmployeeIds;
                            details.PropertyName = "Employee";
                            details.Action = LoggingActions.GenericCreate;

                            m_Details.Add(details);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same set comparison as for employees, for the MatterType classification items.
        /// Unresolved ids are skipped.
        /// </summary>
        private void SynchronizeLoggingMatterTypes(KeyValuePair<Enum, Change> change)
        {
            // Null sides become empty arrays here too, so {7} to null logs a single delete for 7.
            int[] initialList = change.Value.Initial != null ? change.Value.Initial.CastTo<int[]>() : new int[] { };
            int[] newList = change.Value.New != null ? change.Value.New.CastTo<int[]>() : new int[] { };

            if (initialList != null)
            {
                foreach (int initialId in initialList)
                {
                    if (newList == null || newList.Contains(initialId) == false)
                    {
                        // Ids are resolved as ClassificationItem objects, and each detail is filed
                        // under the ClassificationItem class id with the MatterTypeIds property
                        // id.
                        ClassificationItem classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(initialId, m_Fee.Context);
                        if (classificationItem != null)
                        {
                            BOLoggingDetailData details = new BOLoggingDetailData();

                            details.ObjectClassId = ClassIds.Get(typeof(ClassificationItem));
                            details.Object = classificationItem;

                            details.OldValue = BTClassId.GetDisplayStringValue(classificationItem);
                            details.PropertyId = (int)FeeAttributes.MatterTypeIds;
                            details.PropertyName = "MatterType";
                            details.Action = LoggingActions.GenericDelete;

                            m_Details.Add(details);
                        }
                    }
                }
            }
            if (newList != null)
            {
                foreach (int newId in newList)
                {
                    if (initialList == null || initialList.Contains(newId) == false)
                    {
                        ClassificationItem classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(newId, m_Fee.Context);

                        if (classificationItem != null)
                        {
                            BOLoggingDetailData details = new BOLoggingDetailData();

                            details.ObjectClassId = ClassIds.Get(typeof(ClassificationItem));
                            details.Object = classificationItem;

                            details.NewValue = BTClassId.GetDisplayStringValue(classificationItem);
                            details.PropertyId = (int)FeeAttributes.MatterTypeIds;
                            details.PropertyName = "MatterType";
                            details.Action = LoggingActions.GenericCreate;

                            m_Details.Add(details);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Classification changes are built by the collection itself and appended after the base
        /// details. DoAudit does not call this for a delete, so no classification details are
        /// logged then.
        /// </summary>
        private void SynchronizeLoggingClassification()
        {
            m_Details.AddRange(m_Fee.Classifications.BuildLoggingDetails());
        }
    }
}
