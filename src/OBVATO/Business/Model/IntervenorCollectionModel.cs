using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The other parties of a matter: the intervenors whose role is not a reference person role for
    /// the matter type (those are in ReferencePersonCollectionModel). Both models share the matter's
    /// intervenors, so what is added or removed here is added to or removed from the matter.
    /// </summary>
    public class IntervenorCollectionModel : BusinessObjectCollectionModel<IntervenorCollectionItemModel, Intervenor>
    {
        #region Constructors

        /// <summary>
        /// The fields are set before InitializeCollection because DoInitializeCollection filters on
        /// them.
        /// </summary>
        public IntervenorCollectionModel(IntervenorCollection intervenors, int matterTypeSystemId, bool isExternal)
            : base(intervenors)
        {
            m_MatterTypeSystemId = matterTypeSystemId;
            m_IsExternal = isExternal;
            InitializeCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// An intervenor without a role is a reference person still to be given one: it stays out.
        /// </summary>
        protected override void DoInitializeCollection()
        {
            foreach (Intervenor intervenor in m_SourceCollection)
            {
                if (intervenor.Role != null &&
                    !BTIntervenor.IsIntervenorReferencePersonRole(intervenor.Role, m_MatterTypeSystemId, m_IsExternal))
                {
                    this.Add(CreateItem(intervenor));
                }
            }
        }

        protected override IntervenorCollectionItemModel CreateItem(Intervenor sourceItem)
        {
            return new IntervenorCollectionItemModel(sourceItem);
        }

        protected override Intervenor GetSourceItem(IntervenorCollectionItemModel item)
        {
            return item.Intervenor;
        }

        /// <summary>
        /// Links a new intervenor to the matter that owns the collection.
        /// </summary>
        protected override void SetCollectionParent(IntervenorCollectionItemModel item)
        {
            IntervenorCollection intervenors = m_SourceCollection as IntervenorCollection;
            Matter matter = intervenors != null ? intervenors.Parent as Matter : null;
            if (matter != null)
            {
                item.Intervenor.Matter = matter;
            }
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return ModelStrings.IntervenorCollectionModelName; }
        }

        #endregion

        #region Private fields

        private readonly int m_MatterTypeSystemId;
        private readonly bool m_IsExternal;

        #endregion
    }
}
