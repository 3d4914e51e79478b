/*
 * Questions in two kinds: a general question and one offering a list of choices. The static Create
 * factory maps a QuestionType to the matching subclass, and each subclass fixes its kind in the
 * read-only Type property, matching the type field that QuestionViewModelDictionaryConverter
 * reads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public abstract class QuestionViewModel
    {
        /// <summary>
        /// Any QuestionType other than General and Choice gives null.
        /// </summary>
        public static QuestionViewModel Create(QuestionType type)
        {
            switch (type)
            {
                case QuestionType.General: return new GeneralQuestionViewModel();
                case QuestionType.Choice: return new QuestionWithChoiceViewModel();
                default: return null;
            }
        }
        public abstract QuestionType Type { get; }

        public string Question { get; set; }

        public string Answer { get; set; }

        public string BlocTag { get; set; }

        public string WizardLabel { get; set; }
    }

    public class GeneralQuestionViewModel : QuestionViewModel
    {
        public override QuestionType Type
        {
            get
            {
                return QuestionType.General;
            }
        }
    }

    public class QuestionWithChoiceViewModel : QuestionViewModel
    {
        /// <summary>
        /// The choices offered for this question; AllowMultipleAnswer says whether more than one
        /// may be picked.
        /// </summary>
        public IEnumerable<FieldChoiceViewModel> Choices { get; set; }

        public bool AllowMultipleAnswer { get; set; }

        public string GroupCode { get; set; }

        public string MultipleSeparator { get; set; }

        public override QuestionType Type
        {
            get
            {
                return QuestionType.Choice;
            }
        }
    }

    public class FieldChoiceViewModel
    {
        public string AnswerRefId { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Filters, Start and End are optional; the array and the dates are null when not supplied.
        /// </summary>
        public string[] Filters { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }
    }
}
