/*
 * Extends MatterModel with the matter's children, exposed as a MatterCollectionModel, and preloads
 * related data for those children. The child collection is created on first access with the
 * model's Context and dropped on detach, so a reattach rebuilds it from the new matter's Childs.
 * PreloadData loads the children's intervenors, their actors and their classifications, then
 * assigns them level by level.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    public class MatterManagerModel : MatterModel
    {
        private MatterCollectionModel m_ChildMatters;

        public MatterManagerModel(Matter matter) : base(matter)
        {
        }

        #region Public Properties

        public MatterCollectionModel ChildMatters
        {
            get
            {
                if (m_ChildMatters == null)
                {
                    m_ChildMatters = new MatterCollectionModel(Matter.Childs, Context);
                }
                return m_ChildMatters;
            } 
        }

        #endregion

        #region Overriden Methods

        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("ChildMatters");
        }

        protected override void DetachData()
        {
            base.DetachData();

            m_ChildMatters = null;
        }

        protected override void PreloadData()
        {
            base.PreloadData();

            var matters = this.Matter.Childs;

            // Each level is loaded from the level above and then attached from the bottom up:
            // definitions onto classification items, items onto links, links and actors onto
            // intervenors, and intervenors onto the child matters last.
            var intervenors = matters.LoadRelatedIntervenors();
            // Only the listed attribute groups are requested for each actor.
            var ivActors = intervenors.LoadRelatedActors(new Enum[]
            {
                StandardAttributes.Standard,
                ActorAttributes.Basic,
                ActorAttributes.Email,
                PhysicalActorAttributes.Basic,
                PhysicalActorAttributes.OtherInformation,
                MoralActorAttributes.Basic,
                MoralActorAttributes.OtherLanguage
            });
            intervenors.AssignActors(ivActors);

            var links = intervenors.LoadRelatedClassifications();
            var classifications = links.LoadRelatedClassificationItems();
            var def = classifications.LoadRelatedClassificationDefs();
            classifications.AssignClassificationDefs(def);
            links.AssignClassificationItems(classifications);
            intervenors.AssignClassifications(links);

            matters.AssignIntervenors(intervenors);
        }

        #endregion  overriden methods
    }
}
