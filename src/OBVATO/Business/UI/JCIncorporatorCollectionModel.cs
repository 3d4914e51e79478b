/*
 * Collection view for a corporation's incorporators. CreateNewItem asks the user to pick an actor
 * and adds an incorporator with the next rank, unless that actor is already listed.
 * ExecuteOpenItem edits the incorporator's actor in a dialog and, if a different actor object
 * comes back, moves every incorporator that pointed at the old actor onto the new one.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Class. Primary for incorporator.
    /// </summary>
    public class JCIncorporatorCollectionModel : OBVATO.Core.UI.JCCollectionView
    {
        

        public JCIncorporatorCollectionModel(ObservableCollection<OBVATO.Core.Corporate.DataObjects.Incorporator> collection, Context context = null, JCContainerManager containerManager = null) : base(collection, context, containerManager, false)
        {
            this.ModelUniqueTag = "JCIncorporatorCollectionModel";
        }


        #region Methods

        protected override object CreateNewItem(object parameter)
        {
            // open contact selection window
            var actor = ActorHelper.SelectActor(this.Context, OBVATO.Business.UI.ActorMenuType.All);

            if (actor != null)
            {
                // The rank is computed before the duplicate check, so a skipped duplicate uses no
                // slot in the list.
                var newRank = this.Incorporators.NextRank();

                Incorporator inco = new Incorporator(this.Context);
                // The collection's parent is cast to the corporation. A parent of any other type
                // leaves Corporate null, and the dirty toggle below is skipped.
                inco.Corporate = this.Incorporators.Parent as OBVATO.Core.Corporate.DataObjects.CorporationInfo;
                inco.Actor = actor;
                inco.Rank = newRank;

                

                if (inco.Corporate != null && inco.Corporate.IsNew)
                {
                    // Going false then true means the final assignment always changes the value,
                    // even if the flag was already true.
                    inco.Corporate.IsDirty = false;
                    inco.Corporate.IsDirty = true;
                }

                // If the chosen actor is already an incorporator, nothing is added and no message
                // is shown.
                if (this.Incorporators.Any(x => x.ActorId == inco.ActorId)==false)
                {
                    this.AddItem(inco);
                }

                
            }

            // Returns null because the item has already been added through AddItem.
            return null;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            Incorporator inco = parameter as Incorporator;

            if (inco != null)
            {
                var oldActor = inco.Actor;

                BTActor.CopyActor(this.Context, inco.Actor);

                JCEditActorModel aModel = new JCEditActorModel(inco.Actor, false)
                {
                    OnlyValidateOnSave = oldActor.IsNew,
                    DisableLookForActorCommand = true,

                };

                // Only when the dialog is accepted and returns a different actor object does every
                // incorporator holding the old actor switch over. DeferRefresh batches those
                // changes into one view refresh.
                if (aModel.ShowDialog() == true &&  aModel.Data != oldActor )
                {
                    using (this.CollectionView.DeferRefresh()) 
                    {
                        foreach (var inc in Incorporators.Where(x => x.Actor == oldActor))
                        {
                            inc.Actor = aModel.Data;
                        }
                    }

                }
                else if (aModel.Data.HasChanged == true)
                {
                    // Reached on cancel, or when the same object was edited. Data is cleared, then
                    // validation and the Actor change notification run again for the incorporator.
                    aModel.Data = null;
                    inco.IsValid();
                    inco.NotifyPropertyChanged("Actor");
                }
            }

        }



        protected override bool CanExecuteOpenItem(object paramter)
        {
            return true;
        }


        protected OBVATO.Core.Corporate.DataObjects.IncorporatorCollection Incorporators
        {
            get 
            {
                return this.Collection as OBVATO.Core.Corporate.DataObjects.IncorporatorCollection;
            }
        }

        #endregion

        protected override object GetId(object item)
        {
            return (item as Incorporator).Id; 
        }
    }
}
