/*
 * Counts indexed actors by actor type and runs the person-list command for a tile. Reading
 * TileControl starts a dispatcher task that runs two count queries and binds a new tile control to
 * this instance. The PhysicalCount and MoralCount setters raise PropertyChanged, so the bound tile
 * picks up the numbers when the task assigns them. DoCommand builds an unfiltered actor view,
 * shows it in the container and then starts its loading.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ.SQLSubQuery;
using OBVATO.Core.UI;
using OBVATO.Core.ActorPresentation;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects.IndexedObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Tile showing counts of physical persons and legal persons; clicking it opens the full person
    /// list.
    /// </summary>
    public class JCPeopleTypeSearchModel : OBVATO.Core.UI.JCCoreView, IJCTileItem, IJCExecutableItem
    {
        public JCPeopleTypeSearchModel(OBVATO.Core.DataObjects.Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Both counts start at 0, so the tile has values to bind before the first query
            // returns.
            PhysicalCount = 0;
            MoralCount = 0;
        }

        private void LoadInfoAsync()
        {
            JCUIDispatcher.ExecuteTask(delegate()
            {
                // A fresh collection is built on each load, so no query state carries over between
                // reads of TileControl.
                OBVATO.Core.DataObjects.IndexedActorCollection col = new IndexedActorCollection(Context, null);

                // Physical and legal persons are counted with two separate queries, so the two
                // numbers may come from different moments.
                this.PhysicalCount = col.QueryCount(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.ActorType, ActorType.Physical, Criterion.Operators.Equals));
                this.MoralCount = col.QueryCount(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.ActorType, ActorType.Moral, Criterion.Operators.Equals));

            });
        }

        #region Membres
        long m_PhysicalCount;
        long m_MoralCount;
        #endregion

        #region Property PhysicalCount
        public long PhysicalCount
        {
            get
            {
                return m_PhysicalCount;
            }
            set
            {
                m_PhysicalCount = value;
                NotifyPropertyChanged("PhysicalCount");
            }
        }
        #endregion

        #region Property MoralCount
        public long MoralCount
        {
            get
            {
                return m_MoralCount;
            }
            set
            {
                m_MoralCount = value;
                NotifyPropertyChanged("MoralCount");
            }
        }
        #endregion

        public ICommand DoCommand
        {
            // A new RelayCommand is built on every read, and Do ignores its parameter.
            get { return new RelayCommand(x => Do(x)); }
            set {  }
        }

        private void Do(object parameter)
        {
            JCIndexedActorCollectionView view = null;
            view = new JCIndexedActorCollectionView(null, this.Context, this.ContainerManager, false, ActorMenuType.All);
            ((OBVATO.Core.UI.JCCoreView)view).ContainerManager.SetContent(view.ControlView);
            // The view is placed in the container before loading starts, the reverse of the people
            // menu's list button.
            view.InitializeAsync();

        }

        #region IJCTileItem Members

        public FrameworkElement TileControl
        {
            get
            {
                // Every read of TileControl starts the counts again and builds a new control.
                LoadInfoAsync();

                return new JCPeopleTypeTileControl { DataContext = this };
            }
            // Assigned controls are discarded; the getter always builds its own.
            set
            {
                
            }
        }

        #endregion
    }
}
