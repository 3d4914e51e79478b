/*
 * Wraps an activity code mapping record as an editable, bindable model. Setters write through to
 * the record and raise change notifications only when the value actually changes. The list of
 * offered relation types depends on the user's permissions, but the mapping's current type is
 * always kept in that list. The output activity codes collection is built from the record's items
 * on first read and dropped when the data is detached. Validity and error text combine the base
 * model with that collection, and PreloadData loads the items' related activity codes and
 * definitions before use.
 */
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;



namespace OBVATO.Business.Model
{
    public class ActivityCodeMappingModel : BusinessObjectModel
    {

        #region Private Members
        private bool m_CanUpdateRelationType;
        #endregion


        public ActivityCodeMappingModel(ActivityCodeMapping activityCodeMapping)
            : base(activityCodeMapping)
        {
        }
        public string Name
        {
            get
            {
                return ActivityCodeMapping.Name;
            }
            set
            {
                // Comparing first means an unchanged value raises no notification.
                if (ActivityCodeMapping.Name != value)
                {
                    ActivityCodeMapping.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public ActivityCodeMappingType RelationType
        {
            get { return ActivityCodeMapping.RelationType; }
            set
            {
                if (ActivityCodeMapping.RelationType != value)
                {
                    ActivityCodeMapping.RelationType = value;
                    NotifyPropertyChanged("RelationType");
                    // IsReverseMapping is read from the record, so it is announced too and bound
                    // views re-read it after a type change.
                    NotifyPropertyChanged("IsReverseMapping");
                }
            }
        }

        public List<ActivityCodeMappingType> RelationTypes
        {
            get
            {
                PermissionManager permMan = Singleton<PermissionManager>.Instance;

                List<ActivityCodeMappingType> ret = new List<ActivityCodeMappingType>();

                // Each optional type is offered when it is the current type or the user has the
                // right. For example, a user without invoice write access who edits an Invoice
                // mapping still sees Invoice, so the current selection never drops out of the
                // list.
                if (RelationType == ActivityCodeMappingType.TimeEntry || permMan.HasAccess((int)ClassIdEnum.TimeEntry, (int)Rights.Write, Context))
                {
                    ret.Add(ActivityCodeMappingType.TimeEntry);
                }
                if (RelationType == ActivityCodeMappingType.Invoice || permMan.HasAccess((int)ClassIdEnum.Invoice, (int)Rights.Write, Context))
                {
                    ret.Add(ActivityCodeMappingType.Invoice);
                }
                // ActivityAdministration is offered without any permission check.
                ret.Add(ActivityCodeMappingType.ActivityAdministration);
                // Statistics depends on read access to time sheets, and the annual report type
                // depends on read access to the task schedule class.
                if (RelationType == ActivityCodeMappingType.Statistics || permMan.HasAccess((int)ClassIdEnum.TimeSheet, (int)Rights.Read, Context))
                {
                    ret.Add(ActivityCodeMappingType.Statistics);
                }
                if (RelationType == ActivityCodeMappingType.ActivityAnnualReport || permMan.HasAccess((int)ClassIdEnum.ActRepTaskSchedule, (int)Rights.Read, Context))
                {
                    ret.Add(ActivityCodeMappingType.ActivityAnnualReport);
                }

                return ret;
            }
        }

        public bool CanUpdateRelationType
        {
            // A new mapping can take any type. A saved mapping can change type only while it is
            // not TimeEntry, so a saved TimeEntry mapping keeps that type.
            get { return (IsNew || RelationType != ActivityCodeMappingType.TimeEntry); }
        }

        public bool IsReverseMapping
        {
            get { return ActivityCodeMapping.IsReverseMapping; }
        }

        private OutputActivityCodeCollectionModel m_OutputActivityCodes;

        public OutputActivityCodeCollectionModel OutputActivityCodes
        {
            get
            {
                // The collection is built once over the record's Items and cached. DetachData
                // clears it so the next read wraps the newly attached record.
                if (m_OutputActivityCodes == null)
                {
                    m_OutputActivityCodes = new OutputActivityCodeCollectionModel(ActivityCodeMapping.Items);
                }
                return m_OutputActivityCodes;
            }
        }

        public bool IsEditable => true;

        internal ActivityCodeMapping ActivityCodeMapping
        {
            get
            {
                return Data as ActivityCodeMapping;
            }
        }

        #region Protected Methods

        protected override void AttachData()
        {
            base.AttachData();

            // A null property name signals that every property changed, so bound views refresh all
            // values from the new record.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Clearing the cache stops OutputActivityCodes from keeping the items of the detached
            // record.
            m_OutputActivityCodes = null;
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Name", ValidateName);
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // This indent and bullet prefix puts the collection's errors under the model's own
            // errors.
            string levelFormat = "      • ";

            base.FillErrorMsg(errors, errorLevel);

            errors.Add(OutputActivityCodes.GetCollectionErrorMsg(OutputActivityCodes.Name, levelFormat, errorLevel));
        }

        public override bool IsValid()
        {
            // The output codes are checked even when the base check fails, so their validation
            // results are refreshed as well.
            bool valid = base.IsValid();

            if (!OutputActivityCodes.IsValid())
            {
                valid = false;
            }

            return valid;
        }

        protected override void PreloadData()
        {
            ActivityCodeMapping activityCodeMapping = ActivityCodeMapping;

            // Related output activity codes are loaded in one call and then attached to the items,
            // and the input activity definitions are handled the same way.
            ActivityCodeCollection relatedOutputActivityCodes = activityCodeMapping.Items.LoadRelatedActivityCodes();
            activityCodeMapping.Items.AssignActivityCodes(relatedOutputActivityCodes);

            ActivityDefinitionCollection relatedInputActivitiyDefinitions = activityCodeMapping.Items.LoadRelatedActivityDefinitions();
            activityCodeMapping.Items.AssignActivityDefinitions(relatedInputActivitiyDefinitions);
        }

        #region Validate Methods
        private void ValidateName(ValidationResult result)
        {
            ActivityCodeMapping.ValidateName(result);
        }

        #endregion
        #endregion
    }
}
