/*
 * Base for grids of directors: adding an item runs the actor editor's create command on a new
 * physical actor, and a subclass turns the resulting actor into a director. Subclasses supply
 * CreateInstance and PositionListName, and can use InitializeInstance to link the director to its
 * actor and corporation.
 */
using System.Collections;
using System.Collections.Generic;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Business.UI
{
    public abstract class JCBaseDirectorCollectionModel : JCLifetimeCollectionView<BaseDirector>
    {
        public JCBaseDirectorCollectionModel(IList collection, bool showSaveCancel) : base(collection, showSaveCancel)
        {
        }

        #region public methods

        protected override object CreateNewItem(object parameter)
        {
            JCEditActorModel actorModel = new JCEditActorModel(new Core.DataObjects.PhysicalActor(), false);
            actorModel.CreateNewCommand.Execute(null);
            // A null Data after the create command means no actor was produced, so no director is
            // added.
            if (actorModel.Data == null)
            {
                return null;
            }

            return CreateInstance(actorModel.Data);
        }

        #endregion


        #region protected methods

        protected abstract BaseDirector CreateInstance(Actor actor);

        protected void InitializeInstance(BaseDirector director, Actor actor, CorporationInfo corporate)
        {
            director.Actor = actor;
            director.Corporate = corporate;
        }

        #endregion

        #region private methods

        private void StartEditActor(object data, JCColumnDefinition columnDefinition)
        {
            // Anything that is not a BaseDirector is ignored; otherwise the director's actor opens
            // in the editor dialog.
            BaseDirector director = data as BaseDirector;
            if (director != null)
            {
                JCEditActorModel actorModel = new JCEditActorModel(director.Actor, false);
                actorModel.ShowDialog();
            }
        }

        #endregion

        #region abstract properties

        protected abstract string PositionListName
        {
            get;
        }

        #endregion
    }
}
