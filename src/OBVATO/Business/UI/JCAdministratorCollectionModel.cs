/*
 * Presents a corporation's administrators as a director collection, grouped and sorted by the
 * actor's display name. Subclasses can supply a position comparer that replaces the name sort.
 * Opening an item edits the administrator's underlying actor in a dialog, and new instances are
 * built for the collection's parent corporation. The position list key is the fixed string
 * board_position.
 */
using System.ComponentModel;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Corporate;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.BusinessTools;
using System.Windows.Data;
using OBVATO.Core;
using OBVATO.Core.HTMLCommunHandler;
using Microsoft.Win32;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.SOQUIJ.CRM;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCAdministratorCollectionModel : JCBaseDirectorCollectionModel
    {
        public JCAdministratorCollectionModel(AdministratorCollection collection, bool showSaveCancel = false) : base(collection, showSaveCancel)
        {
        }

        public override string Name
        {
            get
            {
                return OBVATO.Core.UI.UIStrings.AdministratorsTitle;
            }
        }

        private AdministratorCollection Administrators
        {
            get
            {
                return this.Collection as AdministratorCollection;
            }
        }




        #region JCAdministratorCollectionModel Members

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // Deferring the refresh means the grouping, sort and optional comparer are applied
                // in a single rebuild of the view.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Actor.DisplayName"));
                    CollectionView.SortDescriptions.Add(new SortDescription("Actor.DisplayName", ListSortDirection.Ascending));
                    DelegateComparer<Administrator> positionComparer = GetPositionSortComparer();
                    // On a ListCollectionView, setting CustomSort clears SortDescriptions, so a
                    // non-null position comparer fully replaces the name sort added above.
                    if (positionComparer != null) (CollectionView as ListCollectionView).CustomSort = positionComparer;
                }
            }
        }

        /// <summary>
        /// Returns null by default, so the base view keeps sorting by actor display name;
        /// subclasses override this to sort by position.
        /// </summary>
        protected virtual DelegateComparer<Administrator> GetPositionSortComparer()
        {
            return null;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (parameter != null && parameter is Administrator)
            { 
                // The dialog edits the actor behind the administrator, not the administrator row
                // itself.
                JCEditActorModel editActorModel = new JCEditActorModel(((Administrator)parameter).Actor, false, null, true);
                editActorModel.ShowDialog();
                // Clearing Data after the modal dialog closes releases the model's hold on the
                // actor.
                editActorModel.Data = null;
            }
        }


        protected override BaseDirector CreateInstance(Actor actor)
        {
            // The administrator is created with a null argument; InitializeInstance then sets its
            // actor and the parent corporation, which is null when the parent is not a
            // CorporationInfo.
            Administrator administrator = new Administrator(null);
            InitializeInstance(administrator, actor, (this.Administrators.Parent as CorporationInfo));
            return administrator;
        }

        protected override string PositionListName
        {
            get
            {
                return "board_position";
            }
        }

        #endregion
    }
}
