using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds a matter of the class its type attribute names: the derived creators registered by
    /// the subclasses (CorporateBookMatterCreator...) are asked first, else a Matter is built.
    /// </summary>
    public class MatterCreator : Singleton<MatterCreator>, IBusinessObjectCreator<Matter>, IBusinessObjectCreator, IInheritableBusinessObjectCreator<Matter>
    {
        private readonly DerivedBusinessObjectCreators<Matter> m_DerivedCreators = new DerivedBusinessObjectCreators<Matter>();

        public DerivedBusinessObjectCreators<Matter> DerivedCreators
        {
            get
            {
                // The subclasses register their creators at the core's initialization.
                if (!CoreInitializer.IsInitiazed)
                    CoreInitializer.Intialize();
                return m_DerivedCreators;
            }
        }

        /// <summary>
        /// The matter read by id; null when it cannot be read.
        /// </summary>
        public Matter Create(int id, Context context)
        {
            Matter matter = new Matter(id, context);
            return matter.Load() == Status.Success ? Create(matter.Attributes, context) : null;
        }

        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return DerivedCreators.Create(attributes, context) ?? new Matter(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
