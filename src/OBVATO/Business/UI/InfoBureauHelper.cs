/*
 * Lets the user pick info bureaux in a dialog and returns the chosen ones. Read permission is
 * checked first. The bureaux are then loaded with the context's restriction criteria and wrapped
 * in a multi-select collection model. Given filters can preselect entries before the dialog opens.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.UI
{
    public static class InfoBureauHelper
    {
        public static List<InfoBureau> SelectInfoBureaux(Context context, String selectedFilters = null)
        {
            return DoSelectInfoBureaux(context, true, selectedFilters);
        }

   
        /// <summary>
        /// Never returns null: denied access, a cancelled dialog or no selection all yield an empty
        /// list.
        /// </summary>
        private static List<InfoBureau> DoSelectInfoBureaux(Context context, bool multiSelection = true, String selectedFilters = null)
        {
            var result = new List<InfoBureau>();

            if(!PermissionManager.Instance.HasAccess(-206, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights, "");
                return result;
            }

            var infoBureaux = new InfoBureauCollection(context);
            infoBureaux.Load(BTInfoBureau.GetInfoBureauRestrictionCriteria(context), 0u, 0u);

            var collectionModel = new JCInfoBureauCollectionModel(infoBureaux, context, null, false, true);
            collectionModel.AllowSelectionMultiple = multiSelection;

            // Preselection happens only for a non-empty filter string.
            if(!String.IsNullOrEmpty(selectedFilters))
                collectionModel.InitSelection(selectedFilters, true);

            collectionModel.InitializeFind();

            if(collectionModel.ShowDialog() && collectionModel.SelectedItems != null)
            {
                result.AddRange(collectionModel.SelectedItems.Cast<InfoBureau>());
            }

            // Detaches the collection after the selected items have been copied into result,
            // whether the dialog was accepted or cancelled.
            collectionModel.DetachCollection();
            return result;
        }
    }
}
