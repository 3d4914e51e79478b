/*
 * Provides the administration tile for managing localizable string lists. Its command, tied to the
 * list-management feature id, fetches the lists available in the context, wraps them in an
 * observable collection for the lists model and opens that model as a dialog.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Criterias;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCGestionsListsMenuModel : JCTileItemMenuModel
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="T:JCGestionsListsMenuModel"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        public JCGestionsListsMenuModel(Context context, JCContainerManager containerManager = null) : base(UIStrings.GestionListsMenuTitle, context, containerManager)
        {
            // Icone de l'item.
            Icon = new JCIcon("ListIcon");
            // Operation de l'item.
            DoCommand = new NamedRelayCommand(UIStrings.GestionListsMenuTitle, x =>
            {
                 // The lists are fetched again on every run, so the dialog starts from the current
                 // set rather than a cached one.
                 JCListsCollectionModel model = new JCListsCollectionModel(new System.Collections.ObjectModel.ObservableCollection<LocalizableStringList>(BTLocalizableStringList.GetAvailableLocalizableStringList(Context)));
                 model.ShowDialog();        

            },null, OBVATO.Classes.FeatureIds.AdminManageListFeature);
        }
    }
}
