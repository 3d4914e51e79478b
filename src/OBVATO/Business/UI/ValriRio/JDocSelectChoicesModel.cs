/*
 * Shows a question's choices in a read-only, sortable grid with a role filter, allowing single or
 * multiple selection as the question permits, and joins the selected choices' answer reference ids
 * into one string.
 */
using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocSelectChoicesModel : JCCollectionView
    {
        public JDocSelectChoicesModel(JDFieldQuestionWithChoice question) : base(question.Choices, null, null, false)
        {
            ModelUniqueTag = "JDocSelectChoicesModel";
            this.AllowSelectionMultiple = question.AllowMultipleAnswer;
            ColumnDefinitions.Add(new JCTextColumnDefinition("Nom", "Value") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Rôle", "Description") { IsReadOnly = true, IsSortable = true });

            this.RightToolbarItems.Clear();

            this.InitializeCustomFilters(typeof(JDFieldChoice));
            this.CustomFilters.Add(new JCDelegateFilter("Rôle", x => x.CastTo<JDFieldChoice>().Filters));
        }

        /// <summary>
        /// Yields null if the collection passed to the base is not a List&lt;JDFieldChoice&gt;.
        /// </summary>
        public List<JDFieldChoice> Choices => Collection as List<JDFieldChoice>;

        protected override object GetId(object item)
        {
            // Items are identified by their hash code, so identity follows JDFieldChoice's
            // GetHashCode.
            return item.GetHashCode();
        }

        /// <summary>
        /// Two selected choices with ids "A" and "B" give "A", a newline, then "B"; no selection
        /// gives an empty string.
        /// </summary>
        public string Answer => string.Join(Environment.NewLine, SelectedItems.OfType<JDFieldChoice>().Select(y => y.AnswerRefId));
       
    }
}
