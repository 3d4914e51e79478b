/*
 * Supplies the people tab of a matter: a menu model that builds, on first use, an actor collection
 * model for the matter and returns that model's view as its default control. The collection model
 * is cached after the first access.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCMatterPeopleMenuModel : JCMatterMenuModel
    {
        #region field


        private JCMatterActorCollectionModel m_ActorClassificationRelatedCollectionModel;
        #endregion field

        public JCMatterPeopleMenuModel(Matter matter,Context context, ContainerModel container) : base(BUIStrings.PeopleMenuTitle, new JCIcon("PersonsIcon"),matter, context, container,OBVATO.Classes.FeatureIds.MatterPeopleTab)
        {
            // The getter below reads m_Matter, so it must hold the matter before the actor
            // collection is first requested.
            m_Matter = matter;
        }

        #region properties
        
        public JCMatterActorCollectionModel ActorClassificationRelatedCollectionModel
        {

            get
            {
                if (m_ActorClassificationRelatedCollectionModel == null)
                {
                    // Created and initialized on first access only, from the matter's id rather
                    // than the matter object.
                    m_ActorClassificationRelatedCollectionModel = new JCMatterActorCollectionModel(m_Matter.Id, Context, null);
                    // Initialize is called once, right after construction. This class never resets
                    // the cached instance, so every later access returns the same initialized
                    // model.
                    m_ActorClassificationRelatedCollectionModel.Initialize();
                }
                return m_ActorClassificationRelatedCollectionModel;
            }
        }
        #endregion properties

        #region  Overridden methods

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // The people menu shows the actor collection's own view, which forces it to load.
            return ActorClassificationRelatedCollectionModel.ControlView;

        }
        #endregion  Overridden methods
    }

}
