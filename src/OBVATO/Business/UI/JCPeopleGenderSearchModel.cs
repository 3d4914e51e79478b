/*
 * Backs a tile showing how many indexed actors are recorded as male and how many as female, and
 * opens a list of physical actors when executed. Each read of TileControl starts the two count
 * queries through the UI dispatcher and returns a fresh tile bound to this object. The counts
 * reach the tile through MaleCount and FemaleCount, whose change notifications refresh it.
 * Executing DoCommand builds an actor collection view filtered on physical actors, places its
 * control in the container and then starts its asynchronous load.
 */
using System;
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
    public class JCPeopleGenderSearchModel : OBVATO.Core.UI.JCCoreView, IJCTileItem, IJCExecutableItem
    {
        public JCPeopleGenderSearchModel(OBVATO.Core.DataObjects.Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Counts start at zero, so the tile shows zero until the queries set them.
            MaleCount = 0;
            FemaleCount = 0;
        }

        private void LoadInfoAsync()
        {
            // The two counts are set one after the other inside this delegate, each with an
            // equality criterion on the actor gender attribute, and each setter raises its own
            // change notification.
            JCUIDispatcher.ExecuteTask(delegate()
            {
                OBVATO.Core.DataObjects.IndexedActorCollection col = new IndexedActorCollection(Context, null);

                this.MaleCount = col.QueryCount(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, Gender.Male, Criterion.Operators.Equals));
                this.FemaleCount = col.QueryCount(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, Gender.Female, Criterion.Operators.Equals));

            });
        }

        #region IJCTileItem Members

        public FrameworkElement TileControl
        {
            get
            {
               // Every read queries the counts again and returns a new control, so each tile
               // creation refreshes its numbers.
               LoadInfoAsync();   

               return new JCPeopleGenderTileControl { DataContext = this };
            }
            set
            {
                
            }
        }

        #endregion

        #region Membres
        long m_MaleCount;
        long m_FemaleCount;
        #endregion

        #region Property MaleCount
        public long MaleCount
        {
            get
            {
                return m_MaleCount;
            }
            set
            {
                m_MaleCount = value;
                NotifyPropertyChanged("MaleCount");
            }
        }
        #endregion

        #region Property FemaleCount
        public long FemaleCount
        {
            get
            {
                return m_FemaleCount;
            }
            set
            {
                m_FemaleCount = value;
                NotifyPropertyChanged("FemaleCount");
            }
        }
        #endregion

        public ICommand DoCommand
        {
            // Each read returns a new RelayCommand; the command parameter is passed to Do, which
            // does not use it.
            get { return new RelayCommand(x => Do(x)); }
            set {  }
        }

        private void Do(object parameter)
        {
            OBVATO.Core.Filter.Criterion criterionAll = new OBVATO.Core.Filter.Criterion(IndexedDataEntity.Actor, 
                                                                                    IndexedActorAttributes.ActorType, 
                                                                                    ActorType.Physical, 
                                                                                    Criterion.Operators.Equals); 
        
            JCIndexedActorCollectionView view = null;
            // The criterion limits the list to physical actors regardless of gender; the view's
            // control is put into the container before InitializeAsync starts loading it.
            view = new JCIndexedActorCollectionView(criterionAll, this.Context, this.ContainerManager, false, ActorMenuType.PhysicalActor);
            ((OBVATO.Core.UI.JCCoreView)view).ContainerManager.SetContent(view.ControlView);
            view.InitializeAsync();

        }
    }
}
