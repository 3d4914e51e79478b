/*
 * Wraps one input-side activity code mapping item, which links the mapping to an activity
 * definition by its id. The code and the French and English descriptions are derived from the
 * linked definition and fall back to empty strings. The relation type comes from the parent
 * mapping. Validation requires a definition. It also rejects a definition that a sibling item
 * already uses, unless the mapping is a reverse mapping. Time entry mappings skip these checks.
 * The sibling list is not found by the model itself; it must be assigned to
 * ActivityCodeMappingItems before the duplicate check can run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.DataObjects;



namespace OBVATO.Business.Model
{
    public class InputActivityCodeCollectionItemModel : BusinessObjectModel
    {
        /// <summary>
        /// This is a cached cast of Data. DetachData clears it so the next access re-reads the
        /// newly attached data.
        /// </summary>
        private ActivityCodeMappingItem m_ActivityCodeMappingItem;

        public InputActivityCodeCollectionItemModel(ActivityCodeMappingItem activityCodeMappingItem)
            : base(activityCodeMappingItem)
        {

        }
        public int? DefinitionId
        {
            get
            {
                return ActivityCodeMappingItem.ActivityDefinitionId;
            }
            set
            {
                if (ActivityCodeMappingItem.ActivityDefinitionId != value)
                {
                    ActivityCodeMappingItem.ActivityDefinitionId = value;
                    // Code and both descriptions come from the definition, so they are announced
                    // when the link changes.
                    NotifyPropertyChanged("Code");
                    NotifyPropertyChanged("DescriptionFr");
                    NotifyPropertyChanged("DescriptionEn");
                }
            }
        }

        public string Code
        {
            get
            {
                ActivityDefinition activityDefinition = ActivityCodeMappingItem.ActivityDefinition;
                // When no definition object is loaded, the code is an empty string.
                return (activityDefinition != null) ? activityDefinition.Code : string.Empty;
            }
        }

        public string DescriptionFr
        {
            get
            {
                //si l'item de modèle ou la définition ou la description est nulle, il faut retourner String.Empty
                if (ActivityCodeMappingItem == null || ActivityCodeMappingItem.ActivityDefinition == null || ActivityCodeMappingItem.ActivityDefinition.Description == null)
                {
                    return string.Empty;
                }
                // The description is keyed by language code, so this returns the "fr" entry.
                return ActivityCodeMappingItem.ActivityDefinition.Description["fr"];
            }
        }

        public string DescriptionEn
        {
            get
            {
                //si l'item de modèle ou la définition ou la description est nulle, il faut retourner String.Empty
                if (ActivityCodeMappingItem == null || ActivityCodeMappingItem.ActivityDefinition == null || ActivityCodeMappingItem.ActivityDefinition.Description == null)
                {
                    return string.Empty;
                }
                return ActivityCodeMappingItem.ActivityDefinition.Description["en"];
            }
        }

        public bool UseDefinitionDescription
        {
            get
            {
                return ActivityCodeMappingItem.UseDefinitionDescription;
            }
            set
            {
                if (ActivityCodeMappingItem.UseDefinitionDescription != value)
                {
                    ActivityCodeMappingItem.UseDefinitionDescription = value;
                    NotifyPropertyChanged("UseDefinitionDescription");
                }
            }
        }

        public ActivityCodeMappingType RelationType
        {
            get
            {
                if (ActivityCodeMappingItem.ActivityCodeMapping != null)
                {
                    return ActivityCodeMappingItem.ActivityCodeMapping.RelationType;
                }
                // An item without a parent mapping is treated as ActivityAdministration, so
                // ValidateCode still requires a definition for it.
                return ActivityCodeMappingType.ActivityAdministration;
            }
        }

        internal ActivityCodeMappingItem ActivityCodeMappingItem
        {
            get
            {
                if (m_ActivityCodeMappingItem == null)
                {
                    m_ActivityCodeMappingItem = Data as ActivityCodeMappingItem;
                }
                return m_ActivityCodeMappingItem;
            }
        }

        /// <summary>
        /// These are the sibling items used by the duplicate check. When the list is null, no
        /// duplicate check is made.
        /// </summary>
        internal ActivityCodeMappingItemCollection ActivityCodeMappingItems
        {
            get;
            set;
        }

        protected override void AttachData()
        {
            base.AttachData();

            // A null property name tells bindings to refresh every property for the new data.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            m_ActivityCodeMappingItem = null;
        }

        protected override void InitializeValidationManager()
        {
            // The rule is registered under "Code" because that is the displayed column, even
            // though it checks DefinitionId.
            ValidationManager.Register("Code", ValidateCode);
        }

        #region Validate Methods
        private void ValidateCode(ValidationResult result)
        {
            // Time entry mappings set no error here, so no definition is required for them.
            if (RelationType == ActivityCodeMappingType.TimeEntry)
            {
            }
            else if (DefinitionId.GetValueOrDefault(0) == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorInputActivityCodeCodeEmpty;
            }
            else if (ActivityCodeMappingItems != null && ActivityCodeMappingItem.ActivityCodeMapping != null && !ActivityCodeMappingItem.ActivityCodeMapping.IsReverseMapping && ActivityCodeMappingItems.Any(x => x != ActivityCodeMappingItem && x.ActivityDefinitionId == DefinitionId))
            {
                result.ErrorMessage = ModelStrings.ErrorInputActivityCodeCodeAlreadyUsed;
            }
        }
        #endregion
    }
}
