/*
 * Menu entries tied to one person: the base class keeps the person given at construction, and each
 * subclass passes its own title and icon to the standard menu view and builds its content in
 * GetDefaultControl. The info entry shows the person through a read-only edit model with an added
 * edit button, and the documents entry shows the person's document list or, lacking read rights, a
 * rights placeholder.
 */
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCActorMenuModel : JCStandardMenuView
    {
        #region Field members

        /// <summary>
        /// Set only by the constructor and read by both subclasses whenever they build their
        /// controls.
        /// </summary>
        protected Actor m_Actor;
        
        #endregion

        #region Constructor

        public JCActorMenuModel(string name, JCIcon icon, Actor actor, Context context, ContainerModel containerModel, int featureId = 0)
            : base(name, icon, context, containerModel, featureId)
        {
            m_Actor = actor;
        }

        #endregion
    }

    public class JCActorInfoMenuModel : JCActorMenuModel
    {
        #region Constructor

        /// <summary>
        /// featureId keeps its default of 0 here, as in the documents entry.
        /// </summary>
        public JCActorInfoMenuModel(Actor actor, Context context, ContainerModel container)
            : base("Informations personne", new JCIcon("ActorsIcon"), actor, context, container)
        {
        }

        /// <summary>
        /// Shows the person read-only; the toolbar's edit button opens a separate editable dialog
        /// on the same person.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            // The read-only model receives ContainerManager, unlike the dialog model built below.
            JCEditActorModel model = new JCEditActorModel(m_Actor, false, ContainerManager);
            model.IsReadOnly = true;

            // The button style is looked up by key in the shared resource dictionary; if that
            // entry is not a Style, the cast yields null.
            model.RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style,
            new RelayCommand(x =>
            {
                // A new model is built on each click instead of reusing the read-only one.
                JCEditActorModel modifModel = new JCEditActorModel(m_Actor, false);
                modifModel.ShowDialog("");
                // Clears the dialog's data once it closes so it no longer holds the person.
                modifModel.Data = null;
            })));

            return model.ControlView;
        }

        #endregion
    }

    public class JCDocumentActorMenuModel : JCActorMenuModel
    {
        #region Constructor

        public JCDocumentActorMenuModel(Actor actor, Context context, ContainerModel container)
            : base(BUIStrings.DocumentsMenuTitle, new JCIcon("DocumentsIcon"), actor, context, container)
        {
        }

        #endregion

        #region Base class override

        /// <summary>
        /// Without read rights on documents a placeholder control is shown in place of the list.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            // The rights check runs every time the default control is built.
            if (Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.DocumentCRUDFeature, BTFeaturePermission.Actions.Read, Context))
            {
                JaltetroDocumentCollectionView view = new JaltetroDocumentCollectionView(m_Actor, Context, ContainerManager);
                return view.ControlView;
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }
        }

        #endregion
    }
}
