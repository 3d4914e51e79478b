/*
 * Wraps one FormItemCondition as a bindable model and exposes the answer that the condition
 * expects. Every answer property goes through ConditionAnswer, which creates the answer object on
 * the condition on first access, so values are stored on the condition itself. Setters raise a
 * change notification only when the stored value differs. The typed getters parse the single
 * Answer string, and AnswerIsEmpty uses the type of the condition's form item to decide which
 * store to inspect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Represente une condition applicable a un FormItem
    /// </summary>
    public class FormItemConditionCollectionItemModel : BusinessObjectModel
    {
        FormItemModel m_FormItem;
        MatterFormItemLinkCollectionModel m_Childrens;

        public FormItemConditionCollectionItemModel(FormItemCondition condition)
            : base(condition)
        {

        }

        /// <summary>
        /// Chooses the store to test from Condition.FormItem.ItemType, which it reads from the data
        /// object rather than from the cached FormItem model. Item types that are not listed fall
        /// to the default branch and count as not empty. Reading any answer property here may
        /// attach a new empty answer object to the condition through ConditionAnswer.
        /// </summary>
        public bool AnswerIsEmpty()
        {
            var item = Condition.FormItem;
            switch (item.ItemType)
            {
                case FormItemTypes.Bool:
                    // Empty unless Answer parses with bool.TryParse, so "yes" or "1" count as
                    // empty while "True" does not.
                    return GetBoolAnswer().HasValue == false;
                case FormItemTypes.Date:
                case FormItemTypes.Instrument:
                case FormItemTypes.RealEstateRemission:
                    return DateAnswer.HasValue == false;
                case FormItemTypes.Dates:
                    return DatesAnswers == null || DatesAnswers.Length == 0;
                case FormItemTypes.Decimal:
                    return GetDecimalAnswer().HasValue == false;
                case FormItemTypes.Intervenant:
                    var intervenant = GetIntArrayAnswer();
                    return intervenant == null || intervenant.Length == 0;
                case FormItemTypes.Instruments:
                    var instrument = GetIntArrayAnswer();
                    // An instruments answer is empty only when both the id list in Answer and the
                    // ServiceDocs list are empty; either one alone counts as an answer.
                    return (instrument == null || instrument.Length == 0) && (ServiceDocs == null || ServiceDocs.Count == 0);
                case FormItemTypes.Intervenants:
                    return Intervenors == null || Intervenors.Count == 0;
                case FormItemTypes.Integer:
                    return GetIntegerAnswer().HasValue == false;
                case FormItemTypes.Label:
                case FormItemTypes.Text:
                    return string.IsNullOrEmpty(Answer);
                case FormItemTypes.MultipleSelectionLov:
                    // When the metadata allows multi-selection, the MultiAnswer list is tested;
                    // when there is no metadata or the flag is off, the single Answer string is
                    // tested.
                    if (item.MetaData != null && item.MetaData.AllowMultiSelection)
                        return MultiAnswer == null || MultiAnswer.Count == 0;

                    return string.IsNullOrEmpty(Answer);
                default:
                    break;
            }
          
            return false;
        }

        public int ParentFormItemId
        {
            get { return Condition.ParentFormItemId; }
            set
            {
                if (Condition.ParentFormItemId != value)
                {
                    Condition.ParentFormItemId = value;
                    NotifyPropertyChanged("ParentFormItemId");
                }
            }
        }

        public int FormItemId
        {
            get { return Condition.FormItemId; }
            set
            {
                if (Condition.FormItemId != value)
                {
                    Condition.FormItemId = value;
                    // Clears the cached wrapper so the next FormItem read builds a new one instead
                    // of returning the model for the previous id.
                    m_FormItem = null;
                    NotifyPropertyChanged("FormItemId");
                }
            }
        }

        public FormItemModel FormItem
        {
            get
            {
                // Returns null while FormItemId is 0; otherwise the wrapper is built once from
                // Condition.FormItem and reused until FormItemId changes.
                if (FormItemId != 0 && m_FormItem == null)
                {
                    m_FormItem = new FormItemModel(Condition.FormItem);
                }
                return m_FormItem;
            }
        }

        #region Answers
        public string Answer
        {
            get { return ConditionAnswer.Answer; }
            set
            {
                if (ConditionAnswer.Answer != value)
                {
                    ConditionAnswer.Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }

        public DateTime? DateAnswer
        {
            get { return ConditionAnswer.DateAnswer; }
            set
            {
                if (ConditionAnswer.DateAnswer != value)
                {
                    ConditionAnswer.DateAnswer = value;
                    NotifyPropertyChanged("DateAnswer");
                }
            }
        }

        public DateTime?[] DatesAnswers
        {
            get { return ConditionAnswer.DatesAnswers; }
            set
            {
                // Arrays are compared by reference here, so assigning a new array with the same
                // dates still notifies, while changing elements of the current array raises
                // nothing.
                if (ConditionAnswer.DatesAnswers != value)
                {
                    ConditionAnswer.DatesAnswers = value;
                    NotifyPropertyChanged("DatesAnswers");
                }
            }

        }

        public List<Core.BusinessTools.FormDocumentData> ServiceDocs
        {
            get { return ConditionAnswer.ServiceDocs; }
            set
            {
                // The same reference comparison applies to ServiceDocs, Intervenors and
                // MultiAnswer, so adding to or removing from the current list raises no
                // notification.
                if (ConditionAnswer.ServiceDocs != value)
                {
                    ConditionAnswer.ServiceDocs = value;
                    NotifyPropertyChanged("ServiceDocs");
                }
            }

        }

        public List<Core.BusinessTools.FormIntervenorData> Intervenors
        {
            get { return ConditionAnswer.Intervenors; }
            set
            {
                if (ConditionAnswer.Intervenors != value)
                {
                    ConditionAnswer.Intervenors = value;
                    NotifyPropertyChanged("Intervenors");
                }
            }

        }

        public List<string> MultiAnswer
        {
            get { return ConditionAnswer.MultiAnswer ; }
            set
            {
                if (ConditionAnswer.MultiAnswer != value)
                {
                    ConditionAnswer.MultiAnswer = value;
                    NotifyPropertyChanged("MultiAnswer");
                }
            }

        }

        public bool? GetBoolAnswer()
        {
            bool res;
            if (bool.TryParse(Answer, out res))
                return res;

            return null;
        }

        public decimal? GetDecimalAnswer()
        {
            decimal res;
            // Parses with NumberStyles.Any under the invariant culture, so the decimal separator
            // is '.' whatever the machine settings: "12.50" gives 12.50.
            if (decimal.TryParse(Answer, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out res))
                return res;

            return null;
        }

        public int? GetIntegerAnswer()
        {
            int res;
            if (int.TryParse(Answer, out res))
                return res;

            return null;
        }

        /// <summary>
        /// Reads Answer as a comma-separated id list. For "3, 5,x,3" the result holds 3 and 5:
        /// entries that do not parse are skipped, int.TryParse accepts the leading space, and the
        /// set drops the repeated 3. A null or empty Answer gives an empty array, never null.
        /// </summary>
        public int[] GetIntArrayAnswer()
        {
            var set = new HashSet<int>();
            if (!string.IsNullOrEmpty(Answer))
            {
                var ids = Answer.Split(',');
                foreach (var id in ids)
                {
                    int res;
                    if (int.TryParse(id, out res))
                        set.Add(res);
                }
            }

            return set.ToArray();
        }

        public FormItemCondition Condition
        {
            // The "as" cast yields null when Data is not a FormItemCondition, and most members
            // then throw a NullReferenceException.
            get { return Data as FormItemCondition; }
        }

        internal Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer ConditionAnswer
        {
            get
            {
                // Getters therefore never see a null answer object, but merely reading an answer
                // fills Condition.Answer as a side effect.
                if (Condition.Answer == null)
                    Condition.Answer = new Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer();

                return Condition.Answer;
            }
        }
        #endregion
        
    }
}
