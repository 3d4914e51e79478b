/*
 * Shows a choice question's options as a sortable, read-only grid and turns the user's selection
 * into an answer string. The constructor picks columns and filters from the choices' dates. Any
 * End date adds Start and End columns plus an active-only toggle and a permanent filter, while
 * Start dates alone add only the Start column. Answer joins the AnswerRefId of every selected
 * choice.
 */
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Filters;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using AlvoBex.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.UI.ValriRio
{
    public class WebDocSelectChoicesModel : JCCollectionView
    {
        #region Constructors

        public WebDocSelectChoicesModel(QuestionWithChoiceViewModel question) 
            : base(new List<FieldChoiceViewModel>(question.Choices), null, null, false)
        {
            this.ModelUniqueTag = "JDocSelectChoicesModel";
            this.AllowSelectionMultiple = question.AllowMultipleAnswer;

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Name, "Value", true) { IsReadOnly = true, IsSortable = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Role, "Description", true) { IsReadOnly = true, IsSortable = true });

            var hasFilter = question.Choices.Any(x => x.End != null);

            // Example: if one choice has Start set and none has End, only the Start column appears
            // and no active filter is added.
            if (hasFilter || question.Choices.Any(x => x.Start != null))
            {
                this.ColumnDefinitions.Add(new JCDateColumnDefinition(ColumnStrings.Col_Start, "Start", null, false) { IsReadOnly = true, IsSortable = true });
            }

            if(hasFilter)
            {
                this.ColumnDefinitions.Add(new JCDateColumnDefinition(ColumnStrings.Col_End, "End", null, false) { IsReadOnly = true, IsSortable = true });
                this.LeftToolbarItems.Add(new JCStandardToolbarItemModel(this.GetFilterActiveCommandButton(), null));
                this.ToggleFilterActiveVisible = System.Windows.Visibility.Visible;
                this.ShowFilterActive = true;
            }
            this.RightToolbarItems.Clear();

            this.InitializeCustomFilters(typeof(FieldChoiceViewModel));
            if (hasFilter)
            {
                this.CustomFilters.Add(new JCPermanentFilter(this.FilterActive));
            }

            this.CustomFilters.Add(new JCDelegateFilter(ColumnStrings.Col_Role, x => { return x.CastTo<FieldChoiceViewModel>().Filters; }));
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Serves as the permanent filter. With ShowFilterActive true, only choices without an End
        /// date pass; with false, only those with one pass; with null, every choice passes. Items
        /// that do not cast to FieldChoiceViewModel never pass.
        /// </summary>
        public bool FilterActive(object item)
        {
            var field = item.CastTo<FieldChoiceViewModel>();
            if (field is null)
            {
                return false;
            }

            if (this.ShowFilterActive != null)
            {
                return (this.ShowFilterActive == !field.End.HasValue);
            }

            return true;

        }
        #endregion

         #region Public properties

        public List<FieldChoiceViewModel> Choices
        {
            get { return this.Collection as List<FieldChoiceViewModel>; }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// A row's identity is its hash code, so selection tracking depends on how
        /// FieldChoiceViewModel defines GetHashCode.
        /// </summary>
        protected override object GetId(object item)
        {
            return item.GetHashCode();
        }

        #endregion

        #region Properties

        public string Answer
        {
            get
            {
                // Ids are joined with newlines. For example, two selected choices with ids 12 and
                // 15 give those two ids on separate lines, and no selection gives an empty string.
                return string.Join(Environment.NewLine, this.SelectedItems.OfType<FieldChoiceViewModel>().Select(y => y.AnswerRefId));
            }
        }

        #endregion

    }
}
