/*
 * Lists the input activity codes of one mapping output, adding rows as new
 * InputActivityCodeCollectionItemModel wrappers around fresh ActivityCodeMappingItem objects. A
 * row of type ActivityTypeToActivityCode can always be removed; any other row only while more than
 * one remains. Collection errors come from the collection model with a bullet prefix.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Collections.ObjectModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class InputActivityCodeCollectionView : BusinessObjectCollectionView
    {

        public InputActivityCodeCollectionView(InputActivityCodeCollectionModel outputActivityCodes, Context context = null, JCContainerManager containerManager = null)
            : base( outputActivityCodes, context, containerManager)
        {
        }


        protected override void ExecuteAddItem( object parameter)
        {
            // The new row wraps a new ActivityCodeMappingItem for this view's Context.
            this.AddItem(new InputActivityCodeCollectionItemModel(new ActivityCodeMappingItem(Context)));

        }

        protected override bool CanExecuteRemoveItem( object parameter)
        {

            // For example, with two rows any row can be removed, but with one row only an
            // ActivityTypeToActivityCode row can be.
            if (parameter is InputActivityCodeCollectionItemModel && (parameter as InputActivityCodeCollectionItemModel).RelationType == ActivityCodeMappingType.ActivityTypeToActivityCode)
                return true;
            return this.InputActivityCodes.Count>1;

        }

        //==================================================================================================================================================================
        // Id
        //==================================================================================================================================================================
        protected override object GetId(object item)
        {
            InputActivityCodeCollectionItemModel inputActivityModel = item as InputActivityCodeCollectionItemModel;
            if (inputActivityModel != null)
            {
                return inputActivityModel.Id;
            }
            // Items that are not an InputActivityCodeCollectionItemModel get id 0.
            return 0;
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            if (InputActivityCodes != null)
            {
                // Passes the bullet prefix and errorLvl on to the collection model, which builds
                // the message.
                return InputActivityCodes.GetCollectionErrorMsg("  • ", errorLvl);
            }

            return null;
        }

        protected InputActivityCodeCollectionModel InputActivityCodes
        {
            get
            {
                // An as cast: null when the base collection is not an
                // InputActivityCodeCollectionModel.
                return Collection as InputActivityCodeCollectionModel;
            }
        }
    }
}
