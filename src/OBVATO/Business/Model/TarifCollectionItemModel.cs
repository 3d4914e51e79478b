/*
 * Wraps a fee, with its lifetime, as an editable row. Scalar setters write through to the fee and
 * raise a notification only when the value changes. Employee overrides and matter types are shown
 * as id-to-name dictionaries, and the linked ids are edited as arrays. Classifications form a
 * nested collection that is built on first use and dropped on detach. It also takes part in
 * validity and error text. TarifCollectionModel uses SetCodeDuplicateFixWarning to flag fixed fees
 * whose codes clash, and IsUsedTarif checks whether any activity time references this fee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class TarifCollectionItemModel : LifetimeBusinessObjectModel
    {
        public TarifCollectionItemModel(Fee tarif)
            : base(tarif)
        { }

        public FeeOperation Operation
        {
            get { return Tarif.Operation; }
            set
            {
                if (Tarif.Operation != value)
                {
                    Tarif.Operation = value;
                    NotifyPropertyChanged("Operation");
                }
            }
        }

        public String Code
        {
            get { return Tarif.Code; }
            set
            {
                if (Tarif.Code != value)
                {
                    Tarif.Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public String Description
        {
            get { return Tarif.Description; }
            set
            {
                if (Tarif.Description != value)
                {
                    Tarif.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public Decimal Amount
        {
            get { return Tarif.Amount; }
            set
            {
                if (Tarif.Amount != value)
                {
                    Tarif.Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        public decimal? CalculatedAmount
        {
            get { return Tarif.CalculatedAmount; }
        }
        public Dictionary<int, string> Employees
        {
            get
            {
                try
                {
                    // Each override's Id maps to its actor's display name, or to null when there
                    // is no actor. If the mapping throws, for example on a repeated Id or a null
                    // list, the result is an empty dictionary.
                    return Tarif.EmployeeOverrides.ToDictionary(x => x.Id, x => x.Actor?.DisplayName);
                }
                catch
                {
                    return new Dictionary<int, string>();
                }
            }
        }
        public int[] EmployeeIds
        {
            get { return Tarif.EmployeeOverrideIds; }
            set
            {
                // The arrays are compared by reference, so assigning a new array with the same ids
                // still counts as a change and raises a notification.
                if (Tarif.EmployeeOverrideIds != value)
                {
                    Tarif.EmployeeOverrideIds = value;
                    NotifyPropertyChanged("EmployeeIds");
                }
            }
        }

        public string LevelValue
        {
            // The result is null when there is no fee or no level loaded.
            get => Tarif?.Level?.PathValue;
        }

        public int? LevelId
        {
            get { return Tarif.LevelId; }
            set
            {
                if (Tarif.LevelId != value)
                {
                    Tarif.LevelId = value;
                    NotifyPropertyChanged("LevelId");
                    // LevelValue is derived from the level, so it is announced along with the id.
                    NotifyPropertyChanged("LevelValue");
                }
            }
        }

        public Dictionary<int, string> MatterTypes
        {
            get
            {
                try
                {
                    // Each matter type's id maps to its path value. An exception produces an empty
                    // dictionary instead.
                    return Tarif.MatterTypes.ToDictionary(x => x.Id, x => x.PathValue);
                }
                catch
                {
                    return new Dictionary<int, string>();
                }
            }
        }
        public int[] MatterTypeIds
        {
            get { return Tarif.MatterTypeIds; }
            set
            {
                if (Tarif.MatterTypeIds != value)
                {
                    Tarif.MatterTypeIds = value;
                    NotifyPropertyChanged("MatterTypeIds");
                }
            }
        }

        public Int32 Rank
        {
            get { return Tarif.Rank; }
            set
            {
                if (Tarif.Rank != value)
                {
                    Tarif.Rank = value;
                    NotifyPropertyChanged("Rank");
                }
            }
        }

        private ClassificationItemModel m_Level;

        private ClassificationItemLinkCollectionModel m_Classifications;

        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                // This is built once over the fee's classifications and cached until DetachData
                // clears it.
                if (m_Classifications == null)
                {
                    m_Classifications = new ClassificationItemLinkCollectionModel(Tarif.Classifications);
                }
                return m_Classifications;
            }
        }

        public bool IsUsedTarif()
        {
            // An unsaved fee cannot be referenced yet, so no query is made.
            if (IsNew)
                return false;

            ActivityTimeCollection activityTime = new ActivityTimeCollection(Context);
            activityTime.SortDescriptor.Add(EventEntity.ActivityTime, ActivityTimeAttributes.Fee, SortOrder.Ascending);

            // This loads activity times whose Fee equals this fee's Id, passing 0 and 1 to Load.
            // The method returns true only when Load returns 0 and the collection then holds at
            // least one entry.
            return activityTime.Load(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.Fee, Id, Criterion.Operators.Equal), 0, 1) == 0 && activityTime.Count != 0;
        }

        #region Protected methods
        protected override void DetachData()
        {
            base.DetachData();
            m_Level = null;
            // The cached models are dropped so that later reads wrap the newly attached fee.
            m_Classifications = null;
        }
        #endregion Protected methods

        #region Validation
        public override bool IsValid()
        {
            bool valid = base.IsValid();

            // Classifications are checked even when the base check fails, so their results stay
            // current.
            if (!Classifications.IsValid())
            {
                valid = false;
            }

            return valid;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            string levelFormat = "      • ";

            base.FillErrorMsg(errors, errorLevel);

            // The classification errors are appended after the row's own errors, under an indented
            // bullet.
            errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name, levelFormat, errorLevel));
        }

        public void SetCodeDuplicateFixWarning(string errorMsg)
        {
            // This forces the Code result to error level 1 with the given message, marked as an
            // error and as invalid. It replaces whatever the registered validation produced.
            ValidationManager.SetValidationResult("Code", new ValidationResult() { ErrorLevel = 1, ErrorMessage = errorMsg, HasError = true, IsValid = false });
        }

        #endregion Validation

        internal Fee Tarif
        {
            get { return Data as Fee; }
        }
    }
}
