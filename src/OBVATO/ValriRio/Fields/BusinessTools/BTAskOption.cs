/*
 * Supports ask options, the questions tied to field codes: it offers the tags a choice question
 * can use, resets or sets an option's tag values, finds the bloc that owns a bloc tag, and turns a
 * set of field codes into question objects. GetQuestionsFromCodes parses each code beginning with
 * "JASK" into a JDAskOption and builds either a choice question, whose choices come from the
 * FieldLoader90, or a general question whose default answer is merged through the
 * WordFusionHelper. SetBlocTag stores a bloc's FieldCode, and GetBlockNameFromTag finds the bloc
 * again from that code.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields.BusinessTools
{
    public static class BTAskOption
    {
        /// <summary>
        /// Offers just two tags, "PER" and "CRA", with captions taken from CoreStrings; both are
        /// among the prefixes that GetQuestionsFromCodes turns into choice questions.
        /// </summary>
        public static List<Tuple<string, string>> GetAvailableTag()
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();

            returnValue.Add(new Tuple<string, string>("PER", CoreStrings.ActorObject));
            returnValue.Add(new Tuple<string, string>("CRA", CoreStrings.CorpoActorObject));

            return returnValue;
        }

        /// <summary>
        /// Clears the tag and the default answer together, so a default written for one tag is not
        /// kept once the tag is emptied.
        /// </summary>
        public static void ResetTagAndDefault(JDAskOption option)
        {
            option.Tag = string.Empty;
            option.DefaultAnswer = string.Empty;
        }

        public static void SetBlocTag(ContentBase block, JDAskOption option)
        {
            // A null block clears the bloc tag; otherwise the block's field code is stored, which
            // GetBlockNameFromTag can later match.
            if (block == null) option.BlocTag = string.Empty;
            else option.BlocTag = block.FieldCode;
        }

        public static ContentBase GetBlockNameFromTag(string code, Context context)
        {
            // A null or empty code returns null without loading any content.
            if (string.IsNullOrEmpty(code)) return null;
            // Only blocs (documents and texts) can own a bloc tag; the code is
            // matched case-insensitively.
            var blocks = ContentBaseCollection.GetContentOfTypes(context, ContentType.Doc, ContentType.Text);
            // Returns the first bloc whose code matches, or null when none does; a bloc with a
            // null FieldCode would throw during the search.
            return blocks.FirstOrDefault(x => x.FieldCode.ToLower() == code.ToLower());
        }

        /// <summary>
        /// Builds a question for each ask code; entries are keyed by the full code, so a code given
        /// twice yields one entry. Null codes give an empty dictionary.
        /// </summary>
        public static Dictionary<string, IJDFieldQuestion> GetQuestionsFromCodes(IEnumerable<string> codes, FieldLoader90 fieldLoader, WordFusionHelper fusionHelper)
        {
            var returnList = new Dictionary<string, IJDFieldQuestion>();
            JDAskOption option;
            IJDFieldQuestion question;
            JDFieldQuestionWithChoice questionWithChoice;

            if (codes != null)
            {
                // The prefix test is case-sensitive, so codes such as "jask..." are skipped.
                foreach (var code in codes.Where(x => x.StartsWith("JASK")))
                {
                    option = new JDAskOption(code);
                    if (!returnList.TryGetValue(option.Question, out question))
                    {
                        // Tags beginning with any of these five prefixes become choice questions;
                        // every other tag, including an empty one, becomes a general question.
                        if (option.Tag.StartsWith("ADM")
                         || option.Tag.StartsWith("DIR")
                         || option.Tag.StartsWith("SHR")
                         || option.Tag.StartsWith("PER")
                         || option.Tag.StartsWith("CRA"))
                        {
                            questionWithChoice = new JDFieldQuestionWithChoice();
                            questionWithChoice.GroupCode = option.Tag;
                            questionWithChoice.Choices = fieldLoader.BuildChoices(option);
                            questionWithChoice.Question = option.Question;
                            // Multiple answers are allowed only when the option allows them and
                            // also names a bloc tag.
                            questionWithChoice.AllowMultipleAnswer = option.AllowMultiple && !string.IsNullOrEmpty(option.BlocTag);
                            questionWithChoice.BlocTag = option.BlocTag;
                            questionWithChoice.MultipleSeparator = option.MultipleSeparator;
                            questionWithChoice.SelectedCorpoTitle = option.SelectedCorpoTitle;
                            // A positive column count replaces the separator with "^c" and the
                            // count, so 3 columns give "^c3"; zero or less keeps the option's
                            // separator.
                            if (option.NbrColumn > 0) questionWithChoice.MultipleSeparator = "^c" + option.NbrColumn.ToString();
                            returnList[code] = questionWithChoice;
                        }
                        else
                        {
                            question = new JDFieldQuestionGeneral();
                            question.Question = option.Question;
                            // The default answer is passed through the fusion helper before it is
                            // shown, rather than used as raw text.
                            question.Anwser = fusionHelper.FusionText(option.DefaultAnswer);
                            question.BlocTag = option.BlocTag;
                            returnList[code] = question;
                        }
                    }
                }
            }

            return returnList;
        }
    }
}
