/*
 * Turns a tracked change of one JaltetroDoc into an audit log entry. StartAudit picks the action
 * from the document's state. Except for permanent deletes, it gathers detail rows from changed
 * attributes, classifications and notes under a culture taken from the master info bureau's
 * language. EndAudit hands the action, the details and the owner class and id to
 * BTBusinessObjectLogging.LogAction. The three fields carry this state between the two calls, and
 * the action can switch from update to delete while details are gathered.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Audit;
using OBVATO.Classes;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Collects audit detail rows for one JaltetroDoc between StartAudit and EndAudit. StartAudit must
    /// run first, because EndAudit reads the document and detail list it sets.
    /// </summary>
    public class HandleJaltetroDocLogging
    {
        private JaltetroDoc m_JaltetroDoc;
        private List<BOLoggingDetailData> m_Details;
        /// <summary>
        /// Set by StartAudit; SynchronizeLoggingBase may switch it to GenericDelete when
        /// DeletedDate gets a value.
        /// </summary>
        private LoggingActions m_Action;

        public void StartAudit(JaltetroDoc jaltetroDoc)
        {
            m_JaltetroDoc = jaltetroDoc;
            // Clearing the details first keeps rows from an earlier run on the same instance out
            // of this one.
            m_Details = null;

            // When this returns early, m_Details stays null, so EndAudit after a skipped
            // start writes no entry.
            if (!CanHandle())
            {
                return;
            }

            m_Details = new List<BOLoggingDetailData>();

            // A deleted document is logged as a permanent delete with no detail rows. Otherwise a
            // new document is a create and any other document is an update.
            if (m_JaltetroDoc.IsDeleted)
            {
                m_Action = LoggingActions.JaltetroDocPermanentlyDeleted;
            }
            else
            {
                m_Action = m_JaltetroDoc.IsNew ? LoggingActions.GenericCreate : LoggingActions.GenericUpdate;
            }

            DoAudit();
        }

        public Status EndAudit()
        {
            if (m_Details == null)
            {
                return Status.Success;
            }

            string objectClassIdValue = string.Empty;
            string objectValue = string.Empty;

            int? objectClassIdNullable = m_JaltetroDoc.ObjectClassId;
            // The owner's entity name is always resolved in English, so ObjectClassId must have a
            // value here. The object display value is sent as an empty string.
            objectClassIdValue = BTBusinessObjectLogging.GetEntityName(m_JaltetroDoc.Context, objectClassIdNullable.Value, "en");

            int? objectIdNullable = m_JaltetroDoc.ObjectId;

            // Only an update without details is dropped; a create or delete is logged even with an
            // empty detail list.
            if (m_Action == LoggingActions.GenericUpdate && m_Details.Count == 0)
            {
                return Status.Success;
            }
            return BTBusinessObjectLogging.LogAction(m_Action, m_JaltetroDoc, m_Details,
                objectClassIdNullable, objectIdNullable, objectClassIdValue, objectValue);
        }

        #region Private Methods

        private bool CanHandle()
        {
            // Handling needs three things: either logging mode enabled, a dirty or deleted
            // document, and a context that is not an import or migration.
            if (!BTBusinessObjectLogging.IsLoggingAllowed(m_JaltetroDoc.Context) &&
                !BTBusinessObjectLogging.IsOldBavardAllowed(m_JaltetroDoc.Context))
            {
                return false;
            }

            if (!m_JaltetroDoc.IsDirty && !m_JaltetroDoc.IsDeleted)
            {
                return false;
            }

            if (m_JaltetroDoc.Context.IsImportOrMigration())
            {
                return false;
            }

            return true;
        }

        private void DoAudit()
        {
            if (m_Action == LoggingActions.JaltetroDocPermanentlyDeleted)
            {
                return;
            }

            // The master info bureau actor's language, when set, overrides the context culture's
            // two-letter language. The UI culture is overridden with it only around the three
            // synchronize calls.
            string language = m_JaltetroDoc.Context.Culture.TwoLetterISOLanguageName;
            InfoBureau masterInfoBureau = m_JaltetroDoc.Context.GetMasterInfoBureau();
            if (masterInfoBureau != null && masterInfoBureau.ActorRef != null && masterInfoBureau.ActorRef.Language != null)
            {
                language = masterInfoBureau.ActorRef.Language.Code;
            }

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(m_JaltetroDoc.Context, language)))
            {
                SynchronizeLoggingBase();
                SynchronizeLoggingClassification();
                SynchronizeLoggingNote();
            }
        }

        private void SynchronizeLoggingBase()
        {
            // Attribute changes come from the document's change tracker; attributes listed in
            // AttributesNotToTrack are ignored.
            IReadOnlyDictionary<Enum, Change> changes = ((object)m_JaltetroDoc.Tracker).CastTo<BOChangeTracker>().Changes;
            if (changes != null)
            {
                if (changes.Count > 0)
                {
                    foreach (KeyValuePair<Enum, Change> pair in changes)
                    {
                        if (!m_JaltetroDoc.AttributesNotToTrack.Contains(pair.Key))
                        {
                            if ((JaltetroDocAttributes)pair.Key == JaltetroDocAttributes.DeletedDate)
                            {
                                // A DeletedDate set to a value marks a soft delete: the action
                                // becomes GenericDelete and the attribute loop stops. Rows already
                                // added keep their earlier action, and DoAudit still adds
                                // classification and note rows. A cleared DeletedDate is logged
                                // like any other attribute.
                                if (!string.IsNullOrEmpty(pair.Value.New?.ToString()))
                                {
                                    m_Action = LoggingActions.GenericDelete;
                                    return;
                                }
                            }

                            BOLoggingDetailData data = new BOLoggingDetailData();
                            data.PropertyName = pair.Key.GetEnumDescription();
                            data.Action = m_Action;
                            data.PropertyId = pair.Key.CastTo<int>();
                            data.ObjectClassId = ClassIds.Get(typeof(JaltetroDoc));
                            data.Object = m_JaltetroDoc;

                            var initialValue = pair.Value.Initial?.ToString();
                            var newValue = pair.Value.New?.ToString();

                            if ((JaltetroDocAttributes)pair.Key == JaltetroDocAttributes.UserDefinedDate)
                            {
                                data.PropertyName = "ReferenceDate";
                            }
                            else if ((JaltetroDocAttributes)pair.Key == JaltetroDocAttributes.ObjectId)
                            {
                                // Parent ids are logged as display strings of the objects they
                                // point to, looked up with the document's current ObjectClassId
                                // for both sides; an id of 0 gives null. A change from 0 to 42
                                // gives OldValue null, NewValue the display string of object 42,
                                // and Object set to that object.
                                data.PropertyName = "Parent";
                                data.ObjectClassId = m_JaltetroDoc.ObjectClassId;

                                BusinessObject initialValueObject = null;
                                BusinessObject newValueObject = null;
                                if (pair.Value.Initial.CastTo<int>() != 0)
                                {
                                    initialValueObject = BTClassId.GetBusinessObject(m_JaltetroDoc.ObjectClassId, pair.Value.Initial.CastTo<int>(), m_JaltetroDoc.Context);
                                    data.Object = initialValueObject;
                                }
                                if (pair.Value.New.CastTo<int>() != 0)
                                {
                                    newValueObject = BTClassId.GetBusinessObject(m_JaltetroDoc.ObjectClassId, pair.Value.New.CastTo<int>(), m_JaltetroDoc.Context);
                                    data.Object = newValueObject;
                                }

                                initialValue = initialValueObject != null ? BTClassId.GetDisplayStringValue(initialValueObject) : null;
                                newValue = newValueObject != null ? BTClassId.GetDisplayStringValue(newValueObject) : null;
                            }
                            else if ((JaltetroDocAttributes)pair.Key == JaltetroDocAttributes.FolderId)
                            {
                                data.PropertyName = "Folder";

                                JaltetroFolder jaltetroFolder = null;
                                // The old folder is rebuilt from its id, while the new side reads
                                // the document's current Folder; both sides are logged by their
                                // PathValue.
                                int initialValueId = pair.Value.Initial.CastTo<int>();

                                if (initialValueId != 0)
                                {
                                    jaltetroFolder = Singleton<JaltetroFolderCreator>.Instance.Create(initialValueId, m_JaltetroDoc.Context);
                                }

                                initialValue = jaltetroFolder != null ? jaltetroFolder.PathValue : null;
                                newValue = m_JaltetroDoc.Folder != null ? m_JaltetroDoc.Folder.PathValue : null;
                            }

                            // Empty strings become null, so an initial "" and a new "abc" are
                            // logged as null to "abc".
                            data.OldValue = initialValue != string.Empty ? initialValue : null;
                            data.NewValue = newValue != string.Empty ? newValue : null;

                            m_Details.Add(data);
                        }
                    }
                }
            }
        }
        private void SynchronizeLoggingNote()
        {
            // Notes and classifications build their own detail rows, which are appended after the
            // attribute rows.
            m_Details.AddRange(m_JaltetroDoc.Notes.BuildLoggingDetails());
        }

        private void SynchronizeLoggingClassification()
        {
            m_Details.AddRange(m_JaltetroDoc.Classifications.BuildLoggingDetails());
        }

        #endregion
    }
}
