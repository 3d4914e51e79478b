/*
 * Provides a single-selection collection of matters, with each item identified by its Id. The add
 * action first checks the matter display permission. It then opens a matter picker filtered by a
 * criterion built with the type numbers 14 and 18, and appends every matter selected there.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCChildMatterCollectionModel : JCBusinessObjectCollectionView<Matter>
    {
        public JCChildMatterCollectionModel(ObservableItemCollection<Matter> collection, Context context, JCContainerManager containerManager = null)
            : base(collection, false, context, containerManager, false)
        {
            AllowSelectionMultiple = false;
            ModelUniqueTag = "JCChildMatterCollectionModel";
        }

        protected override object GetId(object item)
        {
            // The `as` cast means an item that is not a Matter throws a NullReferenceException
            // here, not an InvalidCastException.
            return (item as Matter).Id;
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // Without the type-level display right, the picker is never opened and the collection
            // stays unchanged.
            if (!Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Matter), OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }
            //filter criterion
            ICriteria crit = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context, new int[] { 14, 18 });

            var win = new MatterReportView(crit, true, this.Context, null);
            win.InitializeAsync();
            // Matters are added only when the dialog returns true, so cancelling adds nothing.
            if (win.ShowDialog())
            {
                foreach (Matter matter in win.GetSelectedMatters())
                {
                    AddItem(matter);
                }
            }
        }
    }
}
