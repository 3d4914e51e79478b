/*
 * Represents one output activity code in a code-mapping editor. It wraps one
 * ActivityCodeMappingItem and edits that item's target ActivityCode, meaning the code text and its
 * French and English descriptions. It shares the whole ActivityCodeMappingItemCollection with its
 * parent collection model, so it can build the nested list of input codes mapped to the same
 * target and check the reverse-mapping limit. Its validity and error text combine its own
 * validators with those of the nested input-code collection. Cached references are resolved lazily
 * from Data and reset on detach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class OutputActivityCodeCollectionItemModel : BusinessObjectModel
    {
        /// <summary>
        /// Supplied by the constructor and kept across detach; it is the same shared collection the
        /// parent collection model wraps.
        /// </summary>
        private ActivityCodeMappingItemCollection m_ActivityCodeMappingItems;
        private ActivityCodeMappingItem m_ActivityCodeMappingItem;
        private ActivityCode m_ActivityCode;
        private InputActivityCodeCollectionModel m_InputActivityCodes;

        #region Constructor.
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputActivityCodeCollectionItemModel"/> class.
        /// </summary>
        /// <param name="activityCodeMappingItem">The activity code mapping item.</param>
        /// <param name="activityCodeMappingItems">The activity code mapping items.</param>
        public OutputActivityCodeCollectionItemModel(ActivityCodeMappingItem activityCodeMappingItem, ActivityCodeMappingItemCollection activityCodeMappingItems)
            : base(activityCodeMappingItem)
        {
            m_ActivityCodeMappingItems = activityCodeMappingItems;
        }
        #endregion

        public int CodeId
        {
            // Reads the target code without a null check, so it throws when no target code is
            // resolved.
            get { return ActivityCode.Id; }
        }

        public string Code
        {
            get
            {
                return ActivityCode.Code;
            }
            set
            {
                // Writes to the target ActivityCode, not to the mapping item itself.
                if (ActivityCode.Code != value)
                {
                    ActivityCode.Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public string DescriptionFr
        {
            get
            {
                // Returns an empty string when there is no target code or no description.
                if (ActivityCode != null && ActivityCode.Description != null)
                {
                    return ActivityCode.Description["fr"];
                }
                return string.Empty;
            }
            set
            {
                if (ActivityCode != null)
                {
                    if (ActivityCode.Description == null)
                    {
                        // When there is no description yet, a new localisable string is created
                        // with the typed value as its initial text; the "fr" entry is not written
                        // separately in this branch.
                        ActivityCode.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", value, null, Context);
                    }
                    else
                    {
                        if (ActivityCode.Description["fr"] != value)
                        {
                            ActivityCode.Description["fr"] = value;
                        }
                    }
                    // Both names are raised, outside the equality check, because both properties
                    // read the same LocalizableString and creating it can change what
                    // DescriptionEn returns.
                    NotifyPropertyChanged("DescriptionFr");
                    NotifyPropertyChanged("DescriptionEn");

                }
            }
        }

        public string DescriptionEn
        {
            get
            {
                if (ActivityCode != null && ActivityCode.Description != null)
                {
                    return ActivityCode.Description["en"];
                }
                return string.Empty;
            }
            set
            {
                if (ActivityCode != null)
                {
                    if (ActivityCode.Description == null)
                    {
                        // Same creation path as the French setter, with the English value as the
                        // initial text.
                        ActivityCode.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", value, null, Context);
                    }
                    else
                    {
                        if (ActivityCode.Description["en"] != value)
                        {
                            ActivityCode.Description["en"] = value;
                        }
                    }
                    NotifyPropertyChanged("DescriptionEn");
                    NotifyPropertyChanged("DescriptionFr");
                }
            }
        }

        public LocalizableString GetDescription()
        {
            // Returns the raw description, which may be null; unlike DescriptionFr it does not
            // check ActivityCode first.
            return ActivityCode.Description;
        }

        public InputActivityCodeCollectionModel InputActivityCodes
        {
            get
            {
                if (m_InputActivityCodes == null)
                {
                    // Built once from this row's target code and the shared collection; DetachData
                    // clears it so the next read rebuilds it.
                    m_InputActivityCodes = new InputActivityCodeCollectionModel(ActivityCode, ActivityCodeMappingItems);
                }
                return m_InputActivityCodes;
            }
        }

        protected override bool CanDelete()
        {
            // Entries of a reverse relation can never be deleted; when no mapping is linked the
            // relation type is null and the base rule decides.
            if (RelationType.HasValue && RelationType.Value == ActivityCodeMappingType.Reverse)
            {
                return false;
            }
            else
            {
                return base.CanDelete();
            }
        }

        /// <summary>
        /// Gets the type of the relation.
        /// </summary>
        public ActivityCodeMappingType? RelationType
        {
            get
            {
                // Null when the mapping item is not linked to an ActivityCodeMapping.
                if (ActivityCodeMappingItem.ActivityCodeMapping != null)
                {
                    return ActivityCodeMappingItem.ActivityCodeMapping.RelationType;
                }
                else
                {
                    return null;
                }
            }
        }


        #region Internal & protected
        internal ActivityCode ActivityCode
        {
            get
            {
                // Resolved once from the mapping item's TargetCode and cached until DetachData.
                if (m_ActivityCode == null && ActivityCodeMappingItem != null)
                {
                    m_ActivityCode = ActivityCodeMappingItem.TargetCode;
                }
                return m_ActivityCode;
            }
        }

        internal ActivityCodeMappingItem ActivityCodeMappingItem
        {
            get
            {
                if (m_ActivityCodeMappingItem == null)
                {
                    // Cast of Data; while the result is null, each read tries the cast again.
                    m_ActivityCodeMappingItem = Data as ActivityCodeMappingItem;
                }

                return m_ActivityCodeMappingItem;
            }
        }

        internal ActivityCodeMappingItemCollection ActivityCodeMappingItems
        {
            get { return m_ActivityCodeMappingItems; }
        }

        /// <summary>
        /// Attachs the BO to the model.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            // Null property name, so bindings refresh every property after new data is attached.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_ActivityCode = null;
            m_ActivityCodeMappingItem = null;
            m_InputActivityCodes = null;
        }

        /// <summary>
        /// Initializes the validation setup.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            // Each validator is registered under the property it checks, including the nested
            // InputActivityCodes list.
            ValidationManager.Register("Code", ValidateCode);
            ValidationManager.Register("DescriptionFr", ValidateDescriptionFr);
            ValidationManager.Register("DescriptionEn", ValidateDescriptionEn);
            ValidationManager.Register("InputActivityCodes", ValidateInputActivityCodes);        
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // The nested input codes' error text is added after this row's own messages, using the
            // collection's title and a bullet indentation.
            string indentation = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(InputActivityCodes.GetCollectionErrorMsg(InputActivityCodes.Name, indentation, errorLevel));
        }

        public override bool IsValid()
        {
            // Both checks always run, so the nested collection is validated even when this row
            // already failed; the result is false if either fails.
            bool isValid = base.IsValid();
            if (!InputActivityCodes.IsValid())
            {
                isValid = false;
            }
            return isValid;
        }
        #endregion

        #region Validation methods
        /// <summary>
        /// Validates if the h code is valid.
        /// </summary>
        /// <param name="result">The validation result.</param>
        private void ValidateCode(ValidationResult result)
        {
            // Null, empty and whitespace-only codes are rejected.
            if (string.IsNullOrWhiteSpace(Code))
            {
                result.ErrorMessage = ModelStrings.ErrorOutputActivityCodeCodeEmpty;
            }
        }

        /// <summary>
        /// Validates if the h description fr is valid.
        /// </summary>
        /// <param name="result">The validation result.</param>
        private void ValidateDescriptionFr(ValidationResult result)
        {
            if (string.IsNullOrWhiteSpace(DescriptionFr))
            {
                result.ErrorMessage = ModelStrings.ErrorOutputActivityCodeDescriptionFrEmpty;
            }
        }

        /// <summary>
        /// Validates if the h description en is valid.
        /// </summary>
        /// <param name="result">The validation result.</param>
        private void ValidateDescriptionEn(ValidationResult result)
        {
            if (string.IsNullOrWhiteSpace(DescriptionEn))
            {
                result.ErrorMessage = ModelStrings.ErrorOutputActivityCodeDescriptionEnEmpty;
            }
        }

        /// <summary>
        /// Validates if the input codelists is valid.
        /// </summary>
        /// <param name="result">The validation result.</param>
        private void ValidateInputActivityCodes(ValidationResult result)
        {   
            // Fails only for a reverse mapping when more than one entry of the whole shared
            // collection targets this same ActivityCode object. For example, two mapping items
            // pointing at one target code give a count of 2 and set the error.
            if (ActivityCodeMappingItem != null && ActivityCodeMappingItem.ActivityCodeMapping != null &&
                ActivityCodeMappingItem.ActivityCodeMapping.IsReverseMapping &&
                ActivityCodeMappingItems.Count(x => x.TargetCode == ActivityCode) > 1)
            {
                result.ErrorMessage = ModelStrings.ErrorOutputActivityReverseMapLimitOne;
            }
        }  
        #endregion
    }
}
