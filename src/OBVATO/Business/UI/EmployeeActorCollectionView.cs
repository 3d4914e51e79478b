/*
 * Keeps a list of actors for editing. Adding lets the user pick employee actors and drops those
 * with no employee record or already in the list. Items are matched by actor Id. Opening an item
 * hands its Id to the actor editor.
 */
using System;
using System.Linq;
using System.Windows;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using System.Collections.ObjectModel;
using OBVATO.Classes;

using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class EmployeeActorCollectionView : BusinessObjectCollectionView
    {
        #region Constructors

        public EmployeeActorCollectionView(ObservableCollection<Actor> actors, Context context = null, JCContainerManager containerManager = null)
            : base(actors, context, containerManager)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The base Collection seen as the actor list, or null if it holds another collection type.
        /// </summary>
        protected ObservableCollection<Actor> ActorsCollection
        {
            get { return Collection as ObservableCollection<Actor>; }
        }

        #endregion
        
        #region item operation

        protected override void ExecuteAddItem(object parameter)
        {
            // The filter string asks the picker for actors with the Employee system role. Each
            // returned actor is checked again before it is added.
            foreach (Actor actor in ActorHelper.SelectActors(Context, ActorMenuType.PhysicalActor, String.Format("{0}:{1}", "systemroles", ActorPropIds.Employee)))
            {
                Int32 employeeId = BTEmployee.GetEmployeeIdFromActorId(actor.Id, Context);
                // An employee id of 0 means the actor has no employee record, so it is skipped. An
                // actor whose Id already appears in the list is skipped too, so adding the same
                // person twice does nothing.
                if ((employeeId != 0) && (!ActorsCollection.Any(x => x.Id == actor.Id)))
                {
                    AddItem(actor);
                }
            }
        }

        /// <summary>
        /// Removal is always allowed, whatever the parameter.
        /// </summary>
        protected override bool CanExecuteRemoveItem(object parameter)
        {
            return true;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (parameter != null && parameter is Actor)
                ActorHelper.EditActor((parameter as Actor).Id, Context);
        }

        /// <summary>
        /// Items that are not actors get 0 as their id instead of causing an error.
        /// </summary>
        protected override object GetId(object item)
        {
            Actor actor = item as Actor;
            if (actor != null)
            {
                return actor.Id;
            }
            return 0;
        }        

        #endregion
    }
}
