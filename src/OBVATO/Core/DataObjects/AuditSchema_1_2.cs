/*
 * Defines version 1.2 of the Audit schema, with AuditSchema_1_1 as parent, and adds a migration
 * step that copies JaltetroDoc history entries into business-object logging. Migrate runs the base
 * migration first. It then loads the history entries under a migration context and reloads each
 * referenced document. Each history action is mapped to a logging action and logged with the
 * entry's own user name and timestamp. Rename and folder-change entries also carry one
 * property-change record built from their metadata.
 */
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Services;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public sealed class AuditSchema_1_2 : Schema
    {
        #region Constants

        public const string c_name = "Audit";

        #endregion

        #region Constructors
        public AuditSchema_1_2() : base(c_name)          
        {
            this.AddParent(nameof(AuditSchema_1_1));
        }

        #endregion

        #region Override members
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAAuditSchema_1_2(storage);
        }

        /// <summary>
        /// The copy runs only after the base migration succeeds. A failed document load or logging
        /// call does not change the status this method returns.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {

            var status = base.Migrate(storage, progress);
            if(status != Status.Succeed)
            {
                return status;
            }

            // One context is shared by the history collection and every document loaded below. It
            // carries the storage, a fixed user code and Migration mode.
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            JaltetroDoc docObj = null;

            var criteria = new Criteria();
            // Only history entries whose object class is JaltetroDoc are read.
            criteria.Add(new Criterion(AuditEntity.BusinessObjectHistory, BusinessObjectHistoryAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroDoc)), Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
            var boHistories = new BusinessObjectHistoryCollection(context);
            status = boHistories.Load(criteria);
            if (status == Status.Succeed)
            {
                foreach (var boHistory in boHistories)
                {
                    // A new document object is made for each entry, so each load starts from an
                    // empty instance.
                    docObj = new JaltetroDoc(context);
                    var docCriteria = new Criteria();
                    docCriteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, boHistory.ObjectId, Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
                    // The flag is set on this document's data-access instance before Load so that
                    // it applies to this query. The query selects by the history entry's object
                    // id.
                    docObj.DataAccessInstance.LoadDeletedObject = true;
                    var docStatus = docObj.Load(docCriteria);

                    // Entries whose document cannot be loaded are skipped.
                    if (docStatus == Status.Succeed)
                    {
                        // This stays null unless the entry is a rename or folder change whose
                        // details are GenericAuditMetadata. In that case it holds exactly one
                        // change.
                        var propChanges = (List<BOLoggingDetailData>)null;
                        var action = LoggingActions.Undefined;
                        if (boHistory.HistoryAction == HistoryActions.JaltetroRename
                            || boHistory.HistoryAction == HistoryActions.JaltetroChangeFolder)
                        {
                            GenericAuditMetadata genericMeta = null;
                            if (boHistory.Details != null
                                && (boHistory.Details is GenericAuditMetadata))
                            {
                                propChanges = new List<BOLoggingDetailData>();
                                genericMeta = (boHistory.Details as GenericAuditMetadata);                                
                                var propChange = new BOLoggingDetailData();
                                propChange.ObjectClassId = ClassIds.Get(typeof(JaltetroDoc));
                                propChange.Object = docObj;
                                // Blank or whitespace-only values are stored as null. For example,
                                // an OldValue of "  " becomes null.
                                propChange.OldValue = string.IsNullOrWhiteSpace(genericMeta.OldValue) ? (string)null : genericMeta.OldValue;
                                propChange.NewValue = string.IsNullOrWhiteSpace(genericMeta.NewValue) ? (string)null : genericMeta.NewValue;

                                if (boHistory.HistoryAction == HistoryActions.JaltetroRename)
                                {
                                    propChange.PropertyId = JaltetroDocAttributes.Name.CastTo<int>();
                                    propChange.PropertyName = "Name";
                                }
                                else
                                {
                                    propChange.PropertyId = JaltetroDocAttributes.FolderId.CastTo<int>();
                                    propChange.PropertyName = "Folder";
                                }

                                propChange.Action = LoggingActions.GenericUpdate;
                                propChanges.Add(propChange);
                            }

                        }

                        // Deletes become permanent-deletion entries, and renames and folder
                        // changes become generic updates. Any other action is cast by its numeric
                        // value, so those HistoryActions values must match LoggingActions.
                        if (boHistory.HistoryAction == HistoryActions.GenericDelete)
                        {
                            action = LoggingActions.JaltetroDocPermanentlyDeleted;
                        }
                        else if (boHistory.HistoryAction == HistoryActions.JaltetroRename
                            || boHistory.HistoryAction == HistoryActions.JaltetroChangeFolder)
                        {
                            action = LoggingActions.GenericUpdate;
                        }
                        else
                        {
                            action = (LoggingActions)boHistory.HistoryAction;
                        }

                        // The history entry's own user name and timestamp are passed in place of
                        // the migration context's user.
                        BTBusinessObjectLogging.LogAction(action
                            , docObj
                            , propChanges
                            , docObj.ObjectClassId
                            , docObj.ObjectId
                            , (string)null
                            , (string)null
                            , boHistory.UserName
                            , boHistory.ActionTimestamp);

                    }
                }
            }

            // This is the status of loading the history entries.
            return status;
        }
        #endregion

        #region Private members

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AuditSchema_1_2");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
