/*
 * Edit view-model for a single PluralForm, displayed through a PluralFormControl bound to itself
 * and titled with the accord dialog title.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocPluralFormModel : JCBusinessObjectModel<PluralForm>
    {
        #region constructors
        public JDocPluralFormModel(Context context, PluralForm data, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        { this.Title = JDUIStrings.DlglAccordTitle; }
        #endregion

        #region framework element support
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new Control.PluralFormControl();
            control.DataContext = this;
            return control;
        }
        #endregion

        #region command handlers
        /// <summary>
        /// Create-new replaces the edited entry with a fresh form from the shared PluralFormCreator
        /// rather than clearing the fields of the current one.
        /// </summary>
        protected override bool ExecuteCreateNew(object parameter)
        {
            this.Data = Singleton<PluralFormCreator>.Instance.Create(0, Context);
            return true;
        }
        #endregion
    }
}
